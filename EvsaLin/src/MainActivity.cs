/*
 * Runs the main screen: OnCreate opens the competition store through ItemManager, attaches the
 * pager, and starts a background download that inserts the server's competitions into that store.
 * Each Select handler reads the store, shows a picker, and keeps the choice in both Settings and
 * shared preferences; later pickers read earlier choices from preferences, so the city list
 * follows the saved country, and the competition list follows the saved country, city and date.
 * The options menu switches to page 2 and forwards the filter to listings_tab, while moving to
 * page 1 fills the fight tab from Settings and, when ShowFightById is set, from the server.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Json;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Preferences;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using ClassLibrary.DataAccessLayer;
using ClassLibrary.DataLayer;
using ClassLibrary.Models;
using ClassLibrary.Network;
using EvsaLin.Resources.layout;

namespace EvsaLin
{
    /// <summary>
    /// The start: a pager over the four tabs and the local competition store, which it fills from
    /// the server. It also holds what the tabs share: the listed fights, the alarms, the dialog.
    /// </summary>
    [Activity(Label = "EvsaLin", MainLauncher = true, Icon = "@drawable/ic_launcherx")]
    public class MainActivity : AppCompatActivity
    {
        /// <summary>
        /// Base address; requests append an endpoint, getCompetitions or getFightById with the id
        /// as query.
        /// </summary>
        const string api = "http://api.example/api/competition/";
        // Options menu entries in FIGHT_FILTER order; entry N is filter N + 1.
        static readonly string[] filters = { "All", "Coming", "Ended", "My team", "My competitor" };

        public static ObservableCollection<MyItem> _fights = new ObservableCollection<MyItem>();
        public static List<PendingIntent> alarmIntents = new List<PendingIntent>();
        public static AlarmManager alarmManager;
        public static bool bIsPressedUpdateAlarms;
        public static bool bIsShowed;
        public static Dialog my_dialog;
        // Id of the fight tapped on the listings tab; the fight tab shows it.
        public static int ShowFightById;

        public ViewPager pager;
        // True while the activity is resumed.
        public bool bIsResumed;
        /// <summary>
        /// Both are set in OnCreate and used by StoreCompetitions and the Select handlers, which
        /// therefore must not run earlier.
        /// </summary>
        ItemManager itemManager;
        string dbPath;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Settings.Initialize();
            SetContentView(Resource.Layout.Main);

            dbPath = Path.Combine(Android.OS.Environment.DataDirectory.AbsolutePath, "competitions.db3");
            itemManager = new ItemManager(null, dbPath);

            pager = FindViewById<ViewPager>(Resource.Id.pager);
            pager.PageSelected += pager_PageSelected;
            pager.Adapter = new PagerAdapter(SupportFragmentManager);

            // StoreCompetitions is async void: OnCreate returns at its first await, the inserts
            // run later on the UI thread's context, and its errors are caught inside because none
            // could reach a caller.
            StoreCompetitions();
        }

        protected override void OnResume()
        {
            base.OnResume();
            bIsResumed = true;
        }

        protected override void OnPause()
        {
            bIsResumed = false;
            base.OnPause();
        }

        /// <summary>
        /// A missing key hands the empty string to convert, so convert must accept it;
        /// Convert.ToString returns it unchanged.
        /// </summary>
        public static T LoadFromPref<T>(string key, Activity activity, Func<string, T> convert)
        {
            return convert(PreferenceManager.GetDefaultSharedPreferences(activity).GetString(key, ""));
        }

        // Saves pairs of key and value.
        static void SaveToPref(Activity activity, params string[] pairs)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(activity).Edit();
            // Reads pairs as key, value, key, value, e.g. ("ref_id", "7", "jury", "3") puts two
            // strings; an odd count throws at pairs[i + 1].
            for (var i = 0; i < pairs.Length; i += 2)
            {
                editor.PutString(pairs[i], pairs[i + 1]);
            }
            editor.Apply();
        }

        public static void EndDialog()
        {
            if (my_dialog != null)
            {
                my_dialog.Dismiss();
                my_dialog = null;
            }
        }

        public void ShowHideAreas(string areas, bool hide)
        {
            var view = FindViewById<TextView>(Resource.Id.areas);
            view.Text = areas;
            view.Visibility = hide ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Builds a GET request, awaits the body and parses it with System.Json; a failed request
        /// or unparsable body throws, and both callers here catch it.
        /// </summary>
        public async Task<JsonValue> FetchAsyncData(string url)
        {
            var client = new HttpJsonWebClient();
            client.Initialize(new Uri(url));
            var request = WebRequest.Create(client.Uri);
            request.ContentType = "application/json";
            request.Method = "GET";
            return JsonValue.Parse(await client.DoRequestAsync(request));
        }

        // Stores the server's competitions; SafeInsert skips those already stored.
        async void StoreCompetitions()
        {
            try
            {
                var json = await FetchAsyncData(api + "getCompetitions");
                // The JsonValue is turned back into text and read by System.Text.Json;
                // Convert.ToInt32 makes a null org_id 0 and throws on non-numeric text.
                foreach (var c in JsonSerializer.Deserialize<List<Competition>>(json.ToString()))
                {
                    itemManager.SafeInsert(new CompetitionItem { name = c.name, jury = c.jury, startDate = c.startDate, endDate = c.endDate, organizer = c.organizer, internetID = c.internetId, place = c.place, ref_id = c.red_id.ToString(), countryID = c.countryID, country = c.country, org_id = Convert.ToInt32(c.org_id) }, dbPath);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop; competitions inserted before it stay stored.
                Log.Error("EvsaLin_error", ex.Message);
            }
        }

        void ShowPicker(int title, IList<string> items, Action<int> picked)
        {
            // e.Which is the tapped row's index into items, which each caller maps back to the
            // list it passed in.
            new AlertDialog.Builder(this).SetTitle(GetString(title)).SetItems(items.ToArray(), (s, e) => picked(e.Which)).Show();
        }

        public void SelectCountry(View v)
        {
            var countries = itemManager.GetCountries();
            ShowPicker(Resource.String.lastSelected_country, countries, i =>
            {
                Settings.lastSelected_country = countries[i];
                // Saved to preferences as well as Settings because SelectCity and
                // SelectCompetition read the preferences.
                SaveToPref(this, "SelectedCountry", countries[i]);
                ((Button)v).Text = countries[i];
            });
        }

        public void SelectCity(View v)
        {
            var cities = itemManager.GetCities(LoadFromPref<string>("SelectedCountry", this, Convert.ToString));
            ShowPicker(Resource.String.lastSelected_city, cities, i =>
            {
                Settings.lastSelected_city = cities[i];
                SaveToPref(this, "SelectedCity", cities[i]);
                ((Button)v).Text = cities[i];
            });
        }

        public void SelectDate(View v)
        {
            var today = DateTime.Now;
            // DatePickerDialog takes a 0-based month, so May (5) is passed as 4.
            new DatePickerDialog(this, (s, e) =>
            {
                // ToShortDateString follows the current culture, and this text is what
                // SelectCompetition later hands to GetCompetitions.
                Settings.selected_date = e.Date.ToShortDateString();
                SaveToPref(this, "selected_date", Settings.selected_date);
                ((Button)v).Text = Settings.selected_date;
            }, today.Year, today.Month - 1, today.Day).Show();
        }

        public void SelectCompetition(View v)
        {
            var competitions = itemManager.GetCompetitions(LoadFromPref<string>("SelectedCountry", this, Convert.ToString),
                LoadFromPref<string>("SelectedCity", this, Convert.ToString), LoadFromPref<string>("selected_date", this, Convert.ToString)) ?? new List<CompetitionMenuItem>();
            ShowPicker(Resource.String.lastSelected_competition, competitions.Select(c => c.name).ToList(), i =>
            {
                // The full item is reloaded by ref_id; the menu item supplies only the name for
                // the picker and the ref_id.
                var item = itemManager.GetCompetition(competitions[i].ref_id);
                Settings.lastSelected_competition = item.name;
                Settings.ref_id = item.ref_id;
                Settings.startDate = item.startDate;
                // jury is taken as the area count: "3" shows the areas text 3, while 0 or less
                // hides it; Convert.ToInt32 gives 0 for null and throws on non-numeric text.
                Settings.areas = Convert.ToInt32(item.jury);
                SaveToPref(this, "SelectedCompetition", item.name, "ref_id", item.ref_id, "jury", item.jury);
                ((Button)v).Text = item.name;
                ShowHideAreas(item.jury, Settings.areas <= 0);
            });
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            for (var i = 0; i < filters.Length; i++)
            {
                // Each item's id is its index, so OnOptionsItemSelected forwards 0 to 4 to
                // listings_tab.
                menu.Add(0, i, i, filters[i]);
            }
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Page 2 is shown before the listings fragment at adapter position 2 gets the item id.
            pager.SetCurrentItem(2, true);
            ((listings_tab)((PagerAdapter)pager.Adapter).GetItem(2)).OnMenuItemClicked(this, item.ItemId);
            return true;
        }

        // The fight tab shows the chosen competition and the fight tapped on the listings tab.
        async void pager_PageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            if (e.Position != 1)
            {
                return;
            }
            var view = ((PagerAdapter)pager.Adapter).GetItem(1).View;
            view.FindViewById<TextView>(Resource.Id.competition).Text = Settings.lastSelected_competition;
            view.FindViewById<TextView>(Resource.Id.start_date).Text = Settings.startDate;
            // Zero means no fight was tapped; the competition and start date are shown regardless.
            if (ShowFightById == 0)
            {
                return;
            }
            try
            {
                // The fetch resumes on the UI context, so the view can be set after it; a failed
                // request or unexpected reply is logged and leaves the previous fight number
                // shown.
                var fight = (JsonObject)await FetchAsyncData(api + "getFightById?id=" + ShowFightById);
                FightPageInfo.FightNumber = FightPageInfo.ConstructFightNumber((string)fight["FightNumber"]);
                view.FindViewById<TextView>(Resource.Id.fightnumber).Text = FightPageInfo.FightNumber;
            }
            catch (Exception ex)
            {
                Log.Error("EvsaLin_error", ex.Message);
            }
        }
    }
}
