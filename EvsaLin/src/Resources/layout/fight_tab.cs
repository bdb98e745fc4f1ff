/*
 * Shows the fight tab of the pager: it fills the competition name, start date and fight number
 * from the static Settings and FightPageInfo values, and enables or dims the listings button by
 * licence. OnCreateView fills the freshly inflated layout and then passes it to
 * CheckAreaListingButton. OnAttach writes the same three values into whatever matching views the
 * host activity already holds. OnResume asks two image views in the activity to redraw. The
 * fragment keeps no fields of its own, so each refresh reads the shared static values at the
 * moment of the call.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V4.App;
using System.Json;
using ClassLibrary.Network;
using ClassLibrary;
using ClassLibrary.Models;

namespace EvsaLin.Resources.layout
{
  [Activity( Label = "fight_tab")]
  public class fight_tab : Android.Support.V4.App.Fragment
  {

    /// <summary>
    /// The lower-case name makes this a separate method from the OnCreateView override below; it
    /// inflates the layout without filling any text or setting the button.
    /// </summary>
    public View onCreateView(LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
    {
      // Passing false leaves attaching the view to container to the fragment manager; true would
      // also add it to the container here.
      var view = inflater.Inflate(Resource.Layout.fight_tab, container, false);
      return view;
    }
  
    public override Android.Views.View OnCreateView(LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
    {
      var view = inflater.Inflate(Resource.Layout.fight_tab, container, false);
      // Each lookup is null-checked, so a layout without that id keeps its default text instead of
      // throwing.
      var name = view.FindViewById<TextView>(Resource.Id.competition);
      if (name != null)
      {
        name.Text = ClassLibrary.DataLayer.Settings.lastSelected_competition;
      }


      var sub_title = view.FindViewById<TextView>(Resource.Id.start_date);
      if (sub_title != null)
      {
        sub_title.Text = ClassLibrary.DataLayer.Settings.startDate;
      }

      var number = view.FindViewById<TextView>(Resource.Id.fightnumber);
      if (number != null)
      {
        number.Text = ClassLibrary.Models.FightPageInfo.FightNumber;
      }

      // Called on the new view before it is returned, so the licence-based button state is already
      // in place when the tab first shows.
      CheckAreaListingButton( view);

      return view;
    }

    /// <summary>
    /// UNKNOWN and PREVIEW get a non-clickable button at half opacity. The other listed licences get a
    /// fully opaque, clickable button. A licence value not listed in the switch leaves the button
    /// in whatever state it already has.
    /// </summary>
    public void CheckAreaListingButton( View view) {
      var listingsButton = view.FindViewById<Button>( Resource.Id.create_new_company_button);
      if ( listingsButton != null) {
        switch ( ClassLibrary.DataLayer.Settings.license) {
          case ClassLibrary.DataLayer.LICENCE.UNKNOWN:
          case ClassLibrary.DataLayer.LICENCE.PREVIEW:
            listingsButton.Clickable = false;
            listingsButton.Activated = false;
            listingsButton.Alpha = 0.5f;
            break;
          case ClassLibrary.DataLayer.LICENCE.FREE:
          case ClassLibrary.DataLayer.LICENCE.PRO_COMPETITOR:
          case ClassLibrary.DataLayer.LICENCE.DEBUG:
          case ClassLibrary.DataLayer.LICENCE.TEAM_COACH:
          case ClassLibrary.DataLayer.LICENCE.LEAGUE:
            listingsButton.Clickable = true;
            listingsButton.Activated = true;
            listingsButton.Alpha = 1.0f;
            break;
        }
      }
    }


    public override void OnDestroy()
    {
      base.OnDestroy();
    }

    public override void OnAttach(Context context)
    {
      // These lookups search the activity's view hierarchy, not this fragment's own view, so they
      // update whichever views with these ids the activity shows at this moment; missing ones are
      // skipped.
      var name = Activity.FindViewById<TextView>(Resource.Id.competition);
      if (name != null)
      {
        name.Text = ClassLibrary.DataLayer.Settings.lastSelected_competition;
      }


      var subtitle = Activity.FindViewById<TextView>(Resource.Id.start_date);
      if (subtitle != null)
      {
        subtitle.Text = ClassLibrary.DataLayer.Settings.startDate;
      }
      var number = Activity.FindViewById<TextView>(Resource.Id.fightnumber);
      if (number != null)
      {
        number.Text = ClassLibrary.Models.FightPageInfo.FightNumber;
      }

      base.OnAttach(context);
    }

    public override void OnResume()
    {
      Android.Widget.ImageView iv = (Android.Widget.ImageView)Activity.FindViewById(Resource.Id.imageViewBlue2);
      Android.Widget.ImageView iv2 = (Android.Widget.ImageView)Activity.FindViewById(Resource.Id.imageViewBlue3);


      // Invalidate only schedules a redraw of the two images; it does not change what they
      // display.
      iv.Invalidate();
      iv2.Invalidate();


      base.OnResume();
    }

  }

}
