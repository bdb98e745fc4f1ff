using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;
using Android.Host;
using ClassLibrary.DataLayer;
using ClassLibrary.Models;
using CompetitionServer;
using EvsaLin;
using EvsaLin.Resources.layout;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The app on the stand-in device, against the stand-in server.</summary>
    public class AppTests : IDisposable
    {
        /// <summary>
        /// A new Guid per instance keeps tests from reading each other's shared_prefs.json; the
        /// same folder is reused by every Launch within one test, which is what lets a second start
        /// restore the first one's choices.
        /// </summary>
        readonly string storage = Path.Combine(Path.GetTempPath(), "evsalin-" + Guid.NewGuid());
        WebApplication server;

        public AppTests()
        {
            Directory.CreateDirectory(storage);
            StartServer(Path.Combine(AppContext.BaseDirectory, "data.json"));
        }

        public void Dispose()
        {
            // The server is stopped before the folder goes, and Delete with true removes the saved
            // preferences and any copied data file with it.
            server.StopAsync().Wait();
            Directory.Delete(storage, true);
        }

        void StartServer(string dataFile)
        {
            // Null on the first call from the constructor; a test that calls StartServer again
            // with its own data file stops the earlier server first, so only one is ever
            // answering.
            server?.StopAsync().Wait();
            // Port 0 lets the system pick a free port; the chosen address only appears in
            // server.Urls after Start, which is why the proxy is set after it.
            server = Server.Create(dataFile, "http://127.0.0.1:0");
            server.Start();
            WebRequest.DefaultWebProxy = new WebProxy(server.Urls.First());
        }

        // A new start, as in a new process: the shared statics begin empty.
        Device Launch()
        {
            MainActivity._fights.Clear();
            MainActivity.alarmIntents.Clear();
            MainActivity.bIsShowed = false;
            MainActivity.ShowFightById = 0;
            // The storage folder is not cleared here, so preferences saved by an earlier start in
            // the same test are read back.
            var device = new Device(storage);
            device.Launch(typeof(MainActivity).Assembly);
            return device;
        }

        // Sweden, Kristianstad, Kristianstad Open (ref 7, three areas).
        static void ChooseCompetition(Device device)
        {
            device.Do("page 0");
            device.Do("tap selectCountry");
            // Index 2 is Sweden in the alphabetical country list Denmark, Norway, Sweden that the
            // second test checks.
            device.Do("pick 2");
            device.Do("tap selectCity");
            device.Do("pick 0");
            device.Do("tap competition");
            device.Do("pick 0");
        }

        [Fact]
        public void StartShowsTheFourTabs()
        {
            // Launch does not reset this static, so the test sets it to know what page 1 prints as
            // fightnumber.
            FightPageInfo.FightNumber = "5.3";
            var device = Launch();

            // The date button shows today in the current culture's short date format until a date
            // is picked.
            Assert.Contains("== page 0 ==\nselectCountry: Select Country\nselectCity: Select City\nselectDate: " + DateTime.Now.ToShortDateString() + "\ncompetition: Select Competition\n", device.Screen());
            Assert.Contains("competition: Select Competition\nstart_date: \nfightnumber: 5.3\n", device.Do("page 1"));
            Assert.Contains("lvCompanies: ", device.Do("page 2"));
            Assert.Contains("editButton: Edit\ndeleteNotifications: Delete\nlistNotificationView: ", device.Do("page 3"));
        }

        [Fact]
        public void ChosenCompetitionIsSavedAndRestored()
        {
            var device = Launch();
            // A city picked before any country lists nothing.
            Assert.DoesNotContain("  0 ", device.Do("tap selectCity"));
            // Closes the empty city dialog so the next tap opens a new one.
            device.Do("ok");
            Assert.Contains("  0 Denmark\n  1 Norway\n  2 Sweden\n", device.Do("tap selectCountry"));
            device.Do("pick 2");
            // Kristianstad of Norway is not listed for Sweden.
            Assert.EndsWith("== dialog: Select City ==\n  0 Kristianstad\n  1 Malmö\n", device.Do("tap selectCity"));
            device.Do("pick 0");
            Assert.EndsWith("== dialog: Select Competition ==\n  0 Kristianstad Open\n", device.Do("tap competition"));
            Assert.Contains("competition: Kristianstad Open\nareas: 3\n", device.Do("pick 0"));
            device.Do("tap selectDate");
            device.Do("date 2026-05-17");
            // The page-1 start date stays 2026-05-16 although 2026-05-17 was picked; only the
            // selectDate button takes the picked date after the restart.
            Assert.Contains("competition: Kristianstad Open\nstart_date: 2026-05-16\n", device.Do("page 1"));
            // Comparing one tuple checks all five settings at once; ref_id is kept as the string
            // "7" and areas as the number 3.
            Assert.Equal(("Sweden", "Kristianstad", "Kristianstad Open", "7", 3), (Settings.lastSelected_country, Settings.lastSelected_city, Settings.lastSelected_competition, Settings.ref_id, Settings.areas));
            device.Do("quit");

            // Read after quit, which is expected to have written the preferences; areas is stored
            // under the key jury as the string "3".
            var saved = File.ReadAllText(Path.Combine(storage, "shared_prefs.json"));
            Assert.Contains("\"SelectedCountry\":\"Sweden\"", saved);
            Assert.Contains("\"jury\":\"3\"", saved);
            device = Launch();
            Assert.Contains("selectCountry: Sweden\nselectCity: Kristianstad\nselectDate: " + new DateTime(2026, 5, 17).ToShortDateString() + "\ncompetition: Kristianstad Open\nareas: 3\n", device.Screen());
            Assert.Equal("7", Settings.ref_id);
            // The second start stored nothing twice.
            Assert.EndsWith("== dialog: Select Competition ==\n  0 Kristianstad Open\n", device.Do("tap competition"));
        }

        [Fact]
        public void FilterListsFightsAndATappedFightShowsOnTheFightTab()
        {
            var device = Launch();
            ChooseCompetition(device);

            // Filter 1 gives five rows, 0 to 4, for fights 104 to 108; each row reads position,
            // fight number, names, time, area text and fight id after the bar.
            var screen = device.Do("menu 1");
            Assert.Contains("== page 2 ==\nlvCompanies: \n  0 22 A.Berg -  vs J.Nyström 10:30,  Pool A | 104\n", screen);
            Assert.EndsWith("  4 122.x G.Holm -  vs K.Moberg 13:15,  Semifinal | 108\n", screen);
            // Row 3 is fight 107 with number 121.x; tapping it switches to page 1 and shows that
            // number there.
            Assert.Contains("== page 1 ==\ncompetition: Kristianstad Open\nstart_date: 2026-05-16\nfightnumber: 121.x\n", device.Do("item lvCompanies 3"));
        }

        [Fact]
        public void AFilterPickedWhileALoadRunsGetsTheListAlone()
        {
            var device = Launch();
            ChooseCompetition(device);
            // Index 2 is the listings tab because the pager adds its pages in adapter order.
            var tab = (listings_tab)((MainActivity)device.Activity).SupportFragmentManager.Fragments[2];
            List<int> added = null;
            // At the first row of "Coming", "All" is picked while the next "Coming" row is fetched.
            NotifyCollectionChangedEventHandler pick = (s, e) =>
            {
                // The first Add comes from the coming filter (fight 104) and is not recorded; Post
                // puts the pick of filter 0 after the current step, so it lands while the coming
                // load is still fetching rows.
                if (e.Action == NotifyCollectionChangedAction.Add && added == null)
                {
                    added = new List<int>();
                    SynchronizationContext.Current.Post(_ => tab.OnMenuItemClicked(device.Activity, 0), null);
                }
                else if (e.Action == NotifyCollectionChangedAction.Add)
                    added.Add(((MyItem)e.NewItems[0]).id);
            };
            MainActivity._fights.CollectionChanged += pick;
            try
            {
                device.Do("menu 1");
            }
            finally
            {
                // Removed in finally because _fights is static and would keep calling this handler
                // in later tests.
                MainActivity._fights.CollectionChanged -= pick;
            }
            // Fights 101 to 108 are all eight of ref 7 in id order: the all filter's rows alone,
            // with none of the coming rows fetched after the switch added between or after them.
            Assert.Equal(new[] { 101, 102, 103, 104, 105, 106, 107, 108 }, added);
            Assert.Equal(added, MainActivity._fights.Select(f => f.id));
        }

        [Fact]
        public void EndedFilterShowsResultsAndWinners()
        {
            var device = Launch();
            ChooseCompetition(device);

            var screen = device.Do("menu 2");
            // Ended rows carry the result text before vs and a colour and reason after the time;
            // only the three ended fights 101 to 103 are listed.
            Assert.Contains("  0 11 A.Berg 1D00 + 3 - 1  vs C.Dahl 02:41,  Blue (PTG) | 101\n  1 12 E.Ek 1D00 + 0 - 0  vs F.Falk 01:12,  Red (KO) | 102\n  2 21 G.Holm 1D00 + 2 - 4  vs I.Lund 03:00,  Red (SUP) | 103\n", screen);
            Assert.DoesNotContain("  3 ", screen);
        }

        [Fact]
        public void FilterWithoutCompetitionOrTeamShowsItsAlert()
        {
            var device = Launch();
            Assert.Contains("== dialog: No fights to list ==\nPlease select a competition first.\n[OK]\n", device.Do("menu 0"));
            Assert.DoesNotContain("== dialog", device.Do("ok"));

            ChooseCompetition(device);
            // With this licence, filter 3 needs a team id in Settings; setting it to "3" before
            // dismissing the alert lets the next try list the team's fights, which end with 104
            // and 107.
            Settings.license = LICENCE.TEAM_COACH;
            Assert.Contains("== dialog: No fights to list ==\nPlease select a team first.\n", device.Do("menu 3"));
            Settings.defaultSelected_team_id = "3";
            device.Do("ok");
            Assert.EndsWith("  2 22 A.Berg vs J.Nyström 10:30 | 104\n  3 121.x F.Falk vs A.Berg 13:00 | 107\n", device.Do("menu 3"));
        }

        [Fact]
        public void NotificationsScheduleAlarmsToastAndDelete()
        {
            var now = DateTime.Now;
            var data = JsonSerializer.Deserialize<System.Text.Json.Nodes.JsonObject>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            // The five open fights of ref 7 are 104 to 108; their estimated times become now+5 for
            // the first and now+31 to now+34 for the others.
            var fights = data["fights"].AsArray().Where(f => (int)f["ref_id"] == 7 && !(bool)f["Ended"]).ToList();
            // One fight whose alarm is past, the others ahead.
            for (var i = 0; i < fights.Count; i++)
                fights[i]["EstimateTime"] = now.AddMinutes(i == 0 ? 5 : 30 + i).ToString("HH:mm");
            var file = Path.Combine(storage, "data.json");
            File.WriteAllText(file, data.ToJsonString());
            // The server is restarted over the edited copy so the app fetches these times.
            StartServer(file);
            var device = Launch();
            ChooseCompetition(device);
            device.Do("menu 1");
            device.Do("page 3");

            Assert.Contains("== dialog: Notifications ==\nok: OK\n", device.Do("tap editButton"));
            var screen = device.Do("tap ok");
            // An alarm is 12 minutes before the estimate: 5 minus 12 gives now-7, already past,
            // and 34 minus 12 gives now+22.
            Assert.Contains("listNotificationView: \n  0 - Area: 0 | FN: 22 | est: " + now.AddMinutes(5).ToString("HH:mm") + " | Alarm: " + now.AddMinutes(-7).ToString("HH:mm") + "  | 104\n", screen);
            Assert.Contains("  4 - Area: 0 | FN: 122.x | est: " + now.AddMinutes(34).ToString("HH:mm") + " | Alarm: " + now.AddMinutes(22).ToString("HH:mm") + "  | 108\n", screen);
            // Only the four alarms ahead are scheduled; the earliest is now+19, that is 31 minus
            // 12, for the fight estimated at now+31.
            Assert.StartsWith("alarms: 4\n  " + now.AddMinutes(19).ToString("yyyy-MM-dd HH:mm") + " Kristianstad Open: 31 " + now.AddMinutes(31).ToString("HH:mm") + "\n", device.Do("alarms"));
            // Firing the earliest alarm shows its text as a toast.
            Assert.Contains("toast: Kristianstad Open: 31 " + now.AddMinutes(31).ToString("HH:mm") + "\n", device.Do("fire"));

            // Delete empties the list, cancels every alarm and clears alarmIntents; pressing edit
            // again schedules the same four.
            Assert.DoesNotContain("  0 ", device.Do("tap deleteNotifications"));
            Assert.Equal("alarms: 0\n", device.Do("alarms"));
            Assert.Empty(MainActivity.alarmIntents);
            device.Do("tap editButton");
            Assert.StartsWith("alarms: 4\n", device.Do("alarms"));
        }

        [Fact]
        public void CreateAlarmNeedsBothPartsAndATimeAhead()
        {
            var alert = new Alert();
            DateTime al;
            // An empty hour gives false and leaves the out value at DateTime.MinValue.
            Assert.False(notifications_tab.bCreateAlarm(DateTime.Now, "", "30", alert, out al));
            Assert.Equal(DateTime.MinValue, al);

            var past = DateTime.Now.AddMinutes(-1);
            // A time one minute ago puts the alarm 13 minutes in the past, so none is created.
            Assert.False(notifications_tab.bCreateAlarm(past, past.Hour.ToString(), past.Minute.ToString(), alert, out al));

            var ahead = DateTime.Now.AddMinutes(20);
            // A time 20 minutes ahead puts the alarm 8 minutes ahead, and alertTime is set to that
            // moment, 12 minutes before.
            Assert.True(notifications_tab.bCreateAlarm(ahead, ahead.Hour.ToString(), ahead.Minute.ToString(), alert, out al));
            Assert.Equal(ahead.AddMinutes(-12).ToString("HH:mm"), alert.alertTime);
        }

        [Fact]
        public void AtMostTwentyAlarmsAreScheduled()
        {
            var device = Launch();
            // Index 3 is the notifications tab in the pager's order.
            var tab = (notifications_tab)((MainActivity)device.Activity).SupportFragmentManager.Fragments[3];
            var tomorrow = DateTime.Now.AddDays(1);
            // Twenty-five toasts are asked for tomorrow with ids 1 to 25; only 20 of them get an
            // alarm.
            for (var id = 1; id <= 25; id++)
                tab.CreateToast("t", "fight", id.ToString(), tomorrow, id);

            Assert.Equal(20, MainActivity.alarmIntents.Count);
            // Each alarm is set on its own day.
            Assert.StartsWith("alarms: 20\n  " + tomorrow.ToString("yyyy-MM-dd HH:mm") + " ", device.Do("alarms"));
        }
    }
}
