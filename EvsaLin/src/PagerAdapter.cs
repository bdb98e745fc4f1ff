/*
 * Supplies a view pager with four tab fragments, built once in the constructor in a fixed order.
 * The pager reads Count for the page total and calls GetItem for each index.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using ClassLibrary;
using EvsaLin.Resources.layout;
using SQLite;
using System.Collections.Generic;


namespace EvsaLin
{
    public class PagerAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// The position in this list is the tab's page index, so competition_tab is page 0.
        /// </summary>
        List<Android.Support.V4.App.Fragment> fragments;
        int fragmentCount;
        public PagerAdapter(Android.Support.V4.App.FragmentManager fm) : base(fm)
        {
            fragments = new List<Android.Support.V4.App.Fragment>();
            fragments.Add(new competition_tab());
            fragments.Add(new fight_tab());
            fragments.Add(new listings_tab());
            fragments.Add(new notifications_tab());

            // The count is stored once here, so Count does not follow later changes to the list.
            fragmentCount = fragments.Count;


        }

        public override int Count
        {
            get
            {
                return fragmentCount;
            }
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // The same stored instance is returned on every call. A position outside 0 to 3 throws
            // ArgumentOutOfRangeException.
            return fragments[position];
        }


    }
}
