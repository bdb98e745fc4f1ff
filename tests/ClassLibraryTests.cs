/*
 * Exercises the class library's local store, its browse queries, the toasted alert flags, the
 * static Settings and several model helpers through xUnit facts. xUnit creates a new class
 * instance for each fact, so each fact gets its own ItemManager over a temporary file named with a
 * fresh Guid. Dispose deletes that file afterwards. The helpers build competitions whose ref_id
 * comes from the org id, insert them through SafeInsert and join menu names for short assertions.
 * Settings is static, so facts that depend on sortopt or user set those values first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClassLibrary.DataAccessLayer;
using ClassLibrary.DataLayer;
using ClassLibrary.Models;
using Xunit;

namespace Tests
{
    // The class library's jobs: the local store, its browse queries, the toasted alerts, Settings and the models' rules.
    public class ClassLibraryTests : IDisposable
    {
        /// <summary>
        /// A Guid in "N" form is 32 hex digits with no dashes, so each instance gets its own file
        /// in the temp directory.
        /// </summary>
        readonly string path = Path.Combine(Path.GetTempPath(), "cltest-" + Guid.NewGuid().ToString("N") + ".db3");
        readonly ItemManager store;

        /// <summary>
        /// The store is opened with null and the per-test path, and the same path is passed again
        /// to SafeInsert and GetCounts below.
        /// </summary>
        public ClassLibraryTests() { store = new ItemManager(null, path); }

        /// <summary>
        /// File.Delete does not throw when the file is already gone.
        /// </summary>
        public void Dispose() { File.Delete(path); }

        /// <summary>
        /// The ref_id is "r" plus the org id, so org 3 gives "r3". Both dates default to the same
        /// day.
        /// </summary>
        static CompetitionItem Item(string country, string place, string name, int org, string start = "2016-03-01", string end = "2016-03-01")
        {
            return new CompetitionItem { country = country, place = place, name = name, org_id = org, ref_id = "r" + org, startDate = start, endDate = end };
        }

        /// <summary>
        /// Joins names in query order, so an assertion checks both membership and order. A null
        /// list stays null so that null results can be asserted.
        /// </summary>
        static string Names(IEnumerable<CompetitionMenuItem> list) { return list == null ? null : string.Join(",", list.Select(m => m.name)); }

        /// <summary>
        /// Inserts one by one in the given order, so the first item with a given org id is kept
        /// when a later one repeats it.
        /// </summary>
        void InsertAll(params CompetitionItem[] items) { foreach (var i in items) store.SafeInsert(i, path); }

        [Fact]
        public void Store_SavesGetsListsAndDeletes()
        {
            var c = Item("France", "Paris", "Open", 1);
            store.SaveCompetitionItem(c);
            c.name = "Open 2";
            Assert.Equal(c.id, store.SaveCompetitionItem(c)); // a known id updates in place
            // GetCompetition looks up by ref_id, "r1" from org 1 here, and sees the renamed row.
            // The list still holds only one row.
            Assert.Equal("Open 2", store.GetCompetition("r1").name);
            Assert.Single(store.GetCompetitions());

            var a = new AlertItem { ref_id = "r1", org_id = 1, estimateTime = "10:30" };
            store.SaveAlertItem(a);
            Assert.Equal("10:30", store.GetAlert(a.id).estimateTime);
            Assert.Single(store.GetAlerts());

            Assert.Equal(0, store.DeleteItem(c.id, 3)); // unknown type deletes nothing
            // Type 1 deletes from alerts and type 2 from competitions, and each returns the number
            // of rows removed.
            Assert.Equal(1, store.DeleteItem(a.id, 1));
            Assert.Equal(1, store.DeleteItem(c.id, 2));
            Assert.Empty(store.GetAlerts());
            Assert.Empty(store.GetCompetitions());
            // A missing ref_id gives null.
            Assert.Null(store.GetCompetition("r1"));
        }

        [Fact]
        public void SafeInsert_SkipsAnItemWhoseOrgIdIsStored()
        {
            // The second item repeats org id 1, so it is skipped even though its place and name
            // differ.
            InsertAll(Item("France", "Paris", "Open", 1), Item("France", "Lyon", "Other name", 1), Item("France", "Lyon", "Cup", 2));
            Assert.Equal(new[] { "Open", "Cup" }, store.GetCompetitions().Select(c => c.name));

            // Alerts follow the same rule: the second alert for org 7 is skipped although its
            // ref_id differs.
            store.SafeInsert(new AlertItem { ref_id = "r1", org_id = 7 }, path);
            store.SafeInsert(new AlertItem { ref_id = "r2", org_id = 7 }, path);
            Assert.Equal("r1", store.GetAlerts().Single().ref_id);
        }

        [Fact]
        public void SafeUpdate_SetsTheEstimateOfTheMatchingAlertItemOnly()
        {
            store.SaveAlertItem(new AlertItem { ref_id = "5", org_id = 1, estimateTime = "10:00" });
            store.SaveAlertItem(new AlertItem { ref_id = "6", org_id = 1, estimateTime = "10:00" });
            // SafeUpdate matches ref_id "5", so only that alert's estimate changes and the alert
            // with ref_id "6" keeps its value.
            store.SafeUpdate(new AlertItem { ref_id = "5", org_id = 1, estimateTime = "11:15" });
            store.SafeUpdate(new Alert(1, "3", "12:00", "", 1, 5, false, false)); // not an AlertItem: ignored
            Assert.Equal(new[] { "11:15", "10:00" }, store.GetAlerts().Select(a => a.estimateTime));
        }

        [Fact]
        public void GetCompetitionsByDate_AppliesYearMonthAndTwoDayRules()
        {
            InsertAll(Item("F", "P", "a", 1, "2016-03-01", "2016-03-02"),
                      Item("F", "P", "b", 2, "2015-12-30", "2016-01-02"),       // crosses a year
                      Item("F", "P", "c", 3, "2016-03-30", "2016-04-01"),       // crosses a month
                      Item("F", "P", "d", 4, "2016-03-13", "2016-03-13"),       // two days before, at 00:00
                      Item("F", "P", "e", 5, "2016-03-17 09:00", "2016-03-17"), // past two days after
                      Item("F", "P", "f", 6, "2016-03-17", "2016-04-20"),       // two days after at 00:00; ends in April
                      Item("F", "Q", "g", 7, "2016-03-15", "2016-03-15"));      // another place
            // YEAR keeps items whose start and end both fall in the query year. b starts the year
            // before and drops out, while c and f stay although they end the next month.
            Settings.sortopt = SORTOPT.YEAR;
            Assert.Equal("a,c,d,e,f", Names(store.GetCompetitions("F", "P", "2016-03-15")));
            // MONTH needs both dates in the query month, so c and f, which end the next month,
            // drop out.
            Settings.sortopt = SORTOPT.MONTH;
            Assert.Equal("a,d,e", Names(store.GetCompetitions("F", "P", "2016-03-15")));
            // DAY looks only at the start time. d starts exactly 48 hours before midnight of the
            // query day and f exactly 48 hours after, so both stay. e starts at 09:00 on f's day,
            // past the window, and a is weeks away. f ending a month later does not matter.
            Settings.sortopt = SORTOPT.DAY;
            Assert.Equal("d,f", Names(store.GetCompetitions("F", "P", "2016-03-15")));
            Assert.Equal("a,b,c,d,e,f", Names(store.GetCompetitions("F", "P", ""))); // no date: no date rule
            // An empty country gives null, and so does a date that cannot be parsed.
            Assert.Null(store.GetCompetitions("", "P", "2016-03-15"));
            Assert.Null(store.GetCompetitions("F", "P", "not a date"));
            // With NONE and a date given, the query gives null rather than an unfiltered list.
            Settings.sortopt = SORTOPT.NONE;
            Assert.Null(store.GetCompetitions("F", "P", "2016-03-15"));
        }

        [Fact]
        public void GetSortOpt_MapsExactNamesAndGivesZeroOtherwise()
        {
            // Only the exact upper-case names map, to 1, 2 and 3. NONE, a lower-case name and null
            // all give 0.
            Assert.Equal(new[] { 1, 2, 3, 0, 0, 0 }, new[] { "YEAR", "MONTH", "DAY", "NONE", "year", null }.Select(Settings.GetSortOpt));
        }

        [Fact]
        public void CitiesAndCompetitions_AreThoseOfTheGivenCountry()
        {
            // Paris exists in two countries and France has two Paris events, so city lists and
            // competition lists must filter by country too.
            InsertAll(Item("France", "Paris", "Paris Open", 1), Item("USA", "Paris", "Texas Classic", 2),
                      Item("France", "Lyon", "Lyon Trophy", 3), Item("USA", "Austin", "Austin Open", 4),
                      Item("France", "Paris", "Alpha Cup", 5));
            // Countries and cities come back distinct and in alphabetical order. A null country
            // gives an empty list, not null.
            Assert.Equal(new[] { "France", "USA" }, store.GetCountries());
            Assert.Equal(new[] { "Lyon", "Paris" }, store.GetCities("France"));
            Assert.Equal(new[] { "Austin", "Paris" }, store.GetCities("USA"));
            Assert.Empty(store.GetCities(null));
            // Competitions for a country and city are sorted by name, so Alpha Cup comes first. A
            // pair with no match gives an empty list.
            Assert.Equal("Alpha Cup,Paris Open", Names(store.GetCompetitions("France", "Paris")));
            Assert.Equal("Texas Classic", Names(store.GetCompetitions("USA", "Paris")));
            Assert.Empty(store.GetCompetitions("USA", "Lyon"));
        }

        [Fact]
        public void GetCounts_CountsDistinctCountriesCitiesAndNames()
        {
            Assert.Equal((0, 0, 0), Triple(store.GetCounts(path)));
            // Three rows hold two countries, two cities (Paris appears twice) and two names (Open
            // appears twice), so distinct counting gives 2, 2 and 2.
            InsertAll(Item("France", "Paris", "Open", 1), Item("USA", "Paris", "Open", 2), Item("France", "Lyon", "Cup", 3));
            Assert.Equal((2, 2, 2), Triple(store.GetCounts(path)));
        }

        /// <summary>
        /// Puts the three Counts fields in one tuple so that they compare in a single assertion.
        /// </summary>
        static (int, int, int) Triple(Counts c) { return (c.countries, c.cities, c.competitions); }

        [Fact]
        public void ToastedFlags_ReadTheirOwnNumberAndUpdateWritesToastedOne()
        {
            // The arguments are flag number, org id and ref_id: flag 1 reads toasted1 and flag 2
            // reads toasted2. A wrong org id, a zero org id or an empty ref_id gives false.
            store.SaveAlertItem(new AlertItem { ref_id = "5", org_id = 1, toasted1 = 0, toasted2 = 1 });
            Assert.False(store.GetToastedFlag(1, 1, "5"));
            Assert.True(store.GetToastedFlag(2, 1, "5"));
            Assert.False(store.GetToastedFlag(2, 2, "5")); // no such row
            Assert.False(store.GetToastedFlag(2, 0, "5"));
            Assert.False(store.GetToastedFlag(2, 1, ""));

            // After this update toasted1 is 1 and toasted2 is still 1 although the alert's second
            // boolean is false, so only toasted1 is written.
            store.UpdateToastedFlag(new Alert(1, "3", "10:00", "09:50", 1, 5, true, false));
            Assert.True(store.GetToastedFlag(1, 1, "5"));
            Assert.Equal((1, 1), (store.GetAlerts()[0].toasted1, store.GetAlerts()[0].toasted2));
            // A false first boolean writes toasted1 back to 0.
            store.UpdateToastedFlag(new Alert(1, "3", "10:00", "09:50", 1, 5, false, false));
            Assert.False(store.GetToastedFlag(1, 1, "5"));
        }

        [Fact]
        public void GetAlertEstimateTime_GivesTheEstimateOfTheMatchingAlert()
        {
            store.SaveAlertItem(new AlertItem { ref_id = "5", org_id = 1, estimateTime = "10:30" });
            store.SaveAlertItem(new AlertItem { ref_id = "6", org_id = 1, estimateTime = "11:45" });
            // The ref_id comes first as a number, then the org id. No row for org 2 gives an empty
            // string, but a ref_id of 0 gives null, so callers must handle both.
            Assert.Equal("11:45", store.GetAlertEstimateTime(6, 1));
            Assert.Equal("", store.GetAlertEstimateTime(5, 2));
            Assert.Null(store.GetAlertEstimateTime(0, 1));
        }

        [Fact]
        public void Settings_InitializeThenClearMeanNoCompetition()
        {
            // Nulling user first shows that Initialize creates a new user whose names are empty.
            Settings.user = null;
            Settings.Initialize();
            Assert.Equal(("0", "Select Country", "Select City", "Select Competition"), (Settings.ref_id, Settings.lastSelected_country, Settings.lastSelected_city, Settings.lastSelected_competition));
            Assert.Equal((SORTOPT.YEAR, LICENCE.UNKNOWN, FIGHT_FILTER.NONE), (Settings.sortopt, Settings.license, Settings.selected_fight_filter));
            Assert.Equal("", Settings.user.firstname);

            // Clear resets these fields too, but it leaves the city empty rather than showing the
            // Select City prompt that Initialize sets.
            Settings.ref_id = "42"; Settings.lastSelected_city = "Paris"; Settings.areas = 3;
            Settings.sortopt = SORTOPT.DAY; Settings.user.lastname = "Doe";
            Settings.Clear();
            Assert.Equal(("0", "", 0, SORTOPT.YEAR, ""), (Settings.ref_id, Settings.lastSelected_city, Settings.areas, Settings.sortopt, Settings.user.lastname));
        }

        [Fact]
        public void Settings_ClearCompetitionKeepsLicenceDefaultsAndUser()
        {
            Settings.Initialize();
            Settings.license = LICENCE.FREE; Settings.defaultSelected_team = "Team A"; Settings.user.firstname = "Ann";
            Settings.ref_id = "42"; Settings.areas = 2; Settings.startDate = "2016-03-01"; Settings.selected_fight_filter = FIGHT_FILTER.ENDED;
            // Resets ref_id, areas, startDate and the fight filter, sets the three selections to
            // the texts given, and keeps the licence, default team and user.
            Settings.ClearCompetition("France", "Paris", "Pick one");
            Assert.Equal(("0", "France", "Paris", "Pick one", 0, "", FIGHT_FILTER.NONE), (Settings.ref_id, Settings.lastSelected_country, Settings.lastSelected_city, Settings.lastSelected_competition, Settings.areas, Settings.startDate, Settings.selected_fight_filter));
            Assert.Equal((LICENCE.FREE, "Team A", "Ann"), (Settings.license, Settings.defaultSelected_team, Settings.user.firstname));
        }

        [Fact]
        public void FightPageInfo_FormatsWinnerEndTypeAndFightNumber()
        {
            // 0 is Tie, 1 is Blue and 2 is Red, and another value such as -1 also reads as Red.
            Assert.Equal(new[] { "Tie", "Blue", "Red", "Red" }, new[] { 0, 1, 2, -1 }.Select(FightPageInfo.WinnerToString));
            // Only K and X get labels. Empty, null and unknown codes give an empty string.
            Assert.Equal(new[] { "(KO)", "(DSQ)", "", "", "" }, new[] { "K", "X", "", null, "Z" }.Select(FightPageInfo.OpgaveToString));
            // A leading zero and the colon are dropped, so "05:3" gives "53". A B becomes a ".B"
            // suffix, so "05B3" gives "53.B". A one-character code or null gives an empty string.
            Assert.Equal(new[] { "53", "153", "53.B", "153.B", "", "" }, new[] { "05:3", "15:3", "05B3", "15B3", "5", null }.Select(FightPageInfo.ConstructFightNumber));
        }

        [Fact]
        public void CompareAlerts_DistinctDropsOnlyRepeatedHeaders()
        {
            var alert1 = new Alert(1, "3", "10:00", "09:50", 1, 5, false, false);
            var alert2 = new Alert(1, "3", "10:00", "09:50", 1, 5, false, false);
            // Headers with the same two texts count as equal, so the repeated Area 1 / Fights
            // header is dropped, while one with a different second text stays.
            var list = new List<AlertListItem> { new Header("Area 1", "Fights"), alert1, new Header("Area 1", "Fights"), new Header("Area 1", "Other"), alert2 };
            var distinct = list.Distinct(new CompareAlerts()).ToList();
            Assert.Equal(new[] { list[0], alert1, list[3], alert2 }, distinct);
            // Alerts built from identical arguments are still unequal, so Distinct keeps both.
            // Comparing with null gives false.
            Assert.False(new CompareAlerts().Equals(alert1, alert2));
            Assert.False(new CompareAlerts().Equals(list[0], null));
        }

        [Fact]
        public void UserLogin_EmptyResetsCookieAndStatusButKeepsUser()
        {
            var user = new ClassLibrary.Models.User { username = "ann" };
            var login = new UserLogin { cookie = "abc", cookie_name = "session", status = "ok", user = user };
            // Empty sets cookie, cookie name and status to empty strings but keeps the same user
            // reference.
            login.Empty();
            Assert.Equal(("", "", "", user), (login.cookie, login.cookie_name, login.status, login.user));
        }
    }
}
