/*
 * Fills the competition tab's controls from saved preferences when the fragment starts. OnStart
 * reads eight preference keys through MainActivity.LoadFromPref, copies the reference id, date,
 * country, city, competition and area count into the static Settings fields, and writes labels
 * onto buttons looked up in the host activity. Settings.ref_id ends as "0" when no competition is
 * saved, and notifications_tab.openNotificationList treats that as nothing to schedule.
 * OnCreateView inflates the tab's layout.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using System;
using Android.Content;
using Android.Util;
using ClassLibrary.DataLayer;
using Android.Runtime;
using System.Net.Http;
using System.IO;
using Android.App;
using System.Runtime.CompilerServices;

namespace EvsaLin.Resources.layout
{
    public class competition_tab : Android.Support.V4.App.Fragment
    {
        public View onCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.competition_tab, container, false);
        }
        public List<string> items { get; set; }

        public override void OnStart()
        {
            // The host must be MainActivity; any other activity makes this cast throw
            // InvalidCastException.
            MainActivity m = (MainActivity)base.Activity;

            string selectCountry = MainActivity. LoadFromPref<string>("SelectedCountry", m, Convert.ToString);
            string selectCity = MainActivity. LoadFromPref<string>("SelectedCity", m, Convert.ToString);
            string defCountry = MainActivity. LoadFromPref<string>("defaultCountry", m, Convert.ToString);
            string defCity = MainActivity. LoadFromPref<string>("defaultCity", m, Convert.ToString);
            string ref_id = MainActivity. LoadFromPref<string>("ref_id", m, Convert.ToString);
            string selectCompetition = MainActivity. LoadFromPref<string>("SelectedCompetition", m, Convert.ToString);
            string areas = MainActivity. LoadFromPref<string>("jury", m, Convert.ToString);
            string selectDate = MainActivity. LoadFromPref<string>("selected_date", m, Convert.ToString);

            // Both are set before any button lookup, so they hold the saved values even when the
            // buttons are absent; ref_id may be replaced further down.
            Settings.ref_id = ref_id;
            Settings.selected_date = selectDate;

            // Buttons are searched in the activity's whole view hierarchy, not in this fragment's
            // view. Each lookup can return null, so each block is guarded.
            Button dateSelect = m.FindViewById<Button>(Resource.Id.selectDate);
            if (dateSelect != null)
            {
                // An empty saved date only changes the label to today's short date;
                // Settings.selected_date stays empty.
                if (!string.IsNullOrEmpty(selectDate))
                { dateSelect.Text = selectDate; }
                else
                { dateSelect.Text = DateTime.Now.ToShortDateString(); }
            }
     
            Button country = base.Activity.FindViewById<Button>(Resource.Id.selectCountry);
            if (country != null)
            {
                // A saved selection wins over the default on the label: default "A" with selection
                // "B" shows "B", while Settings.lastSelected_country still holds "A".
                if (!string.IsNullOrEmpty(defCountry))
                {
                    Settings.lastSelected_country = string.IsNullOrEmpty(defCountry) ? base.GetString(Resource.String.lastSelected_country) : defCountry;
                    country.Text = defCountry;
                }
                if (!string.IsNullOrEmpty(selectCountry))
                {
                    country.Text = selectCountry;
                }
            }

            // Same order as country: the default sets Settings.lastSelected_city and the label,
            // then a saved selection overwrites only the label.
            Button city = base.Activity.FindViewById<Button>(Resource.Id.selectCity);
            if (city != null)
            {
                if (!string.IsNullOrEmpty(defCity))
                {
                    Settings.lastSelected_city = string.IsNullOrEmpty(defCity) ? base.GetString(Resource.String.lastSelected_city) : defCity;
                    city.Text = Settings.lastSelected_city;
                }
                if (!string.IsNullOrEmpty(selectCity))
                {
                    city.Text = selectCity;
                }
            }

            Button competition = base.Activity.FindViewById<Button>(Resource.Id.competition);
            if (competition != null)
            {
                // With no saved competition, the label and Settings use the resource text and
                // ref_id becomes "0"; otherwise the saved ref_id is kept.
                Settings.lastSelected_competition = string.IsNullOrEmpty(selectCompetition) ? base.GetString(Resource.String.lastSelected_competition) : selectCompetition;
                Settings.ref_id = string.IsNullOrEmpty(selectCompetition) ? "0" : ref_id;
                competition.Text = Settings.lastSelected_competition;
            }

            if (!string.IsNullOrEmpty(areas))
            {
                // Convert.ToInt32 throws FormatException on a non-numeric value, and nothing here
                // catches it.
                Settings.areas = Convert.ToInt32(areas);
            }

            // An empty preference leaves Settings.areas at its previous value, so areas from an
            // earlier start may still be shown.
            if (Settings.areas > 0)
            {
                ((MainActivity)base.Activity).ShowHideAreas(Settings.areas.ToString(), false);
            }

            base.OnStart();
        }
        public override void OnStop()
        {
            base.OnStop();
        }
        public override void OnPause()
        {
            base.OnPause();
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
        }
        public override void OnResume()
        {
            base.OnResume();
        }
        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);
        }
        /// <summary>
        /// Any inflation error is swallowed and null is returned, leaving the fragment without a
        /// view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View v = null;
            try
            {

                v = inflater.Inflate(Resource.Layout.competition_tab, container, false);
                                           
            }
            catch (Exception)
            {
            }
            return v;
        }
    }
}
