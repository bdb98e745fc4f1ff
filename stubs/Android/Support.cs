// Stand-in for the Android Support v4 and v7 libraries (fragments, the fragment pager, the view
// pager, AppCompatActivity) as the app uses them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity() { SupportFragmentManager = new FragmentManager(this); }
        public FragmentManager SupportFragmentManager { get; }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(FragmentActivity activity) { Activity = activity; }
        internal FragmentActivity Activity { get; }
        public List<Fragment> Fragments { get; } = new List<Fragment>();

        /// <summary>Takes a page through attach, view creation, start and resume, as for a resumed activity.</summary>
        internal void Add(Fragment fragment, ViewGroup container)
        {
            Fragments.Add(fragment);
            fragment.Activity = Activity;
            fragment.OnAttach(Activity);
            fragment.View = fragment.OnCreateView(Activity.LayoutInflater, container, null);
            if (fragment.View != null)
                container.AddView(fragment.View);
            fragment.OnStart();
            fragment.OnResume();
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public FragmentActivity Activity { get; internal set; }
        public Android.Views.View View { get; internal set; }

        public virtual void OnAttach(Context context) { }
        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroy() { }
        public string GetString(int resId) => Activity.GetString(resId);
    }

    public abstract class FragmentPagerAdapter : Java.Lang.Object
    {
        protected FragmentPagerAdapter(FragmentManager fm) { Manager = fm; }
        internal FragmentManager Manager { get; }
        public abstract int Count { get; }
        public abstract Fragment GetItem(int position);
    }
}

namespace Android.Support.V4.View
{
    using Android.Support.V4.App;

    /// <summary>Holds one page view per adapter item; the current one is on screen.</summary>
    public class ViewPager : ViewGroup
    {
        FragmentPagerAdapter adapter;

        public ViewPager(Context context) : base(context) { }

        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public int CurrentItem { get; private set; }

        public FragmentPagerAdapter Adapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                // Every page is added and resumed as soon as the adapter is set, unlike the
                // support library's ViewPager, which creates only the current page and its
                // neighbours.
                for (var i = 0; i < value.Count; i++)
                    value.Manager.Add(value.GetItem(i), this);
            }
        }

        /// <summary>
        /// smoothScroll is ignored, and PageSelected is raised on each call, even for the page
        /// already shown, where the support library's ViewPager raises nothing.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            CurrentItem = item;
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
    }
}
