/*
 * Lists the fights of the current competition in a ListView, filtered by the fight filter held in
 * Settings. A menu choice (OnMenuItemClicked) or attaching the fragment maps the filter to a
 * service name through GetFightSelection. GetFightList then fetches the id list from GetFightIds
 * and loads each fight with GetItem, appending one MyItem per fight to the shared static
 * MainActivity._fights. MyAdapter reads that same collection, and NotifyUpdate asks the list to
 * redraw after each change. The CancellationTokenSource in cts lets a newer load stop an older
 * one, and tapping a row stores its fight id in MainActivity.ShowFightById and moves the pager to
 * page 1.
 */
using System;
using Android.App;
using Android.Content;
using AndroidApp1.Resources.layout;
using ClassLibrary.DataLayer;
using ClassLibrary.Network;
using ClassLibrary.Models;
using ClassLibrary;
using Android.Widget;
using System.Json;
using System.Collections.Generic;
using Android.Views;
using Android.Runtime;
using Android.OS;
using System.Threading.Tasks;
using Android.Support.V4.App;
using System.Threading;
using Android;

namespace EvsaLin
{
  /// <summary>
  /// One list row: name holds the whole display text, fight the formatted fight number and id the
  /// server fight id. An id of 0 marks a fight that failed to load.
  /// </summary>
  public class MyItem
  {
    public string name { get; set; }
    public string fight { get; set; }
    public int id { get; set; }

    // Constructor
    public MyItem()
    {
      name = "";
      fight = "";
      id = 0;
    }

    private MyItem GetInstance()
    {
      return this;
    }

  }


  /// <summary>
  /// Adapts the shared observable collection to the ListView by keeping a reference to it, so items
  /// added or cleared elsewhere appear once NotifyDataSetChanged runs. OnMenuItemClick returns
  /// false, so menu clicks are not consumed here.
  /// </summary>
  public class MyAdapter : BaseAdapter, IMenuItemOnMenuItemClickListener
  {
    private readonly System.Collections.ObjectModel.ObservableCollection<MyItem> _list;
    private readonly Activity _context;
    protected MenuItemOnMenuItemClickEventArgs listener;

    public MyAdapter(Activity context, System.Collections.ObjectModel.ObservableCollection<MyItem> list)
    {
      _context = context;
      _list = list;
    }

    public override int Count
    {
      // A null collection is reported as zero rows.
      get { return _list?.Count ?? 0; }
    }

    public override Java.Lang.Object GetItem(int position)
    {
      // Callers in C# use GetMyItem instead to get the MyItem itself without the wrapper;
      // lv_SelectedFight does so.
      return new Android.JU.JavaObjectWrapper<MyItem> { Obj = _list[position] };
    }

    public MyItem GetMyItem(int position)
    {
      // The position must lie within 0 to Count - 1, otherwise the collection indexer throws.
      return _list[position];
    }

    public override long GetItemId(int position)
    {
      // The row position doubles as its id, so ids shift whenever the list is cleared and
      // refilled; the fight id lives in MyItem.id.
      return position;
    }

    public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
    {
      MyItem item = null;
      // When the position is at or beyond Count, item stays null and the first SetText below
      // throws into the empty catch, so the row is returned without new text.
      if (_list.Count > position)
      {
        item = _list[position];
      }

      // Reuses the recycled row when Android passes one, otherwise inflates lv_test without
      // attaching it to parent; the as-cast gives null if the root is not a LinearLayout.
      var view = (convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.lv_test, parent, false)) as
          LinearLayout;

      TextView nameTextView = view.FindViewById(Resource.Id.nameText) as TextView;
      TextView idTextView = view.FindViewById(Resource.Id.idText) as TextView;

      // Any exception while filling the row is swallowed, so GetView still returns its view.
      try
      {
        nameTextView.SetText(item.name, TextView.BufferType.Normal);


        if (idTextView != null)
        {
          idTextView.SetText(item.id.ToString(), TextView.BufferType.Normal);
        }
        else
        {
          idTextView.SetText("0", TextView.BufferType.Normal);
        }
      }
      catch (System.Exception)
      {
      }
      return view;
    }
    bool IMenuItemOnMenuItemClickListener.OnMenuItemClick(IMenuItem item)
    {
      return false;
    }
  }

}

namespace EvsaLin.Resources.layout
{
  public class listings_tab : Android.Support.V4.App.Fragment
  {
    private MyAdapter myListAdapter { set; get; }
    public MyMenuAdapter adp { set; get; }
    private ListView lv { get; set; }
    private MySpinner spinner { set; get; }
    private bool bIsFetchingList { set; get; }
    /// <summary>
    /// Source of the token for the load in progress. OnMenuItemClicked cancels it before starting a
    /// new load, and null means there is nothing to cancel.
    /// </summary>
    private CancellationTokenSource cts { get; set; }

    public bool Cancelled { set; get; }

    public override void OnStart()
    {
      bIsFetchingList = false;
      base.OnStart();
    }

    public override void OnResume()
    {
      try
      {

        // Filters up to NONE in enum order do not reload here. Loading also waits until
        // MainActivity.bIsResumed is set.
        if (Settings.selected_fight_filter > FIGHT_FILTER.NONE)
        {
          if (!((MainActivity)(this.Activity)).bIsResumed)
          {
            base.OnResume();
            return;
          }
          // GetFightSelection writes the filter back into Settings. No fetch starts here, so
          // NotifyUpdate only redraws the items already in MainActivity._fights.
          var item = GetFightSelectionFromSettings();
          GetFightSelection(item);
          NotifyUpdate();
        }
        base.OnResume();
      }
      catch (System.Exception)
      {
      }
    }

    public override void OnAttach(Context context)
    {
      // As in OnResume, filters up to NONE in enum order skip loading and only the base call runs.
      if (!(Settings.selected_fight_filter > FIGHT_FILTER.NONE))
      {
        base.OnAttach(context);
        return;
      }
      var item = GetFightSelectionFromSettings();
      // GetFightSelection also stores the filter in Settings; this runs before the bIsResumed
      // check, so it happens even when no load follows.
      var input = GetFightSelection(item);
      if (!((MainActivity)(this.Activity)).bIsResumed)
      {
        base.OnAttach(context);
        return;
      }
      try
      {
        // The field keeps the source, so a filter picked from the menu cancels this load.
        cts = new CancellationTokenSource();
        // GetFightList is not awaited: it runs until its first await, and the rest of the load
        // continues after OnAttach has returned.
        GetFightList(input, cts.Token, item);
      }
      catch (System.OperationCanceledException)
      {
        MainActivity._fights.Clear();
        NotifyUpdate();
        cts = null;
      }
      // When the view is not inflated yet, FindViewById gives null and NotifyUpdate does nothing
      // until OnCreateView sets lv.
      lv = (ListView)Activity.FindViewById(Resource.Id.lvCompanies);
      NotifyUpdate();

      base.OnAttach(context);
    }

    /// <summary>
    /// The lower-case name makes this separate from the OnCreateView override; it inflates the
    /// layout without wiring the adapter or the click handler.
    /// </summary>
    public View onCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      var view = inflater.Inflate(Resource.Layout.listings_tab, container, false);
      return view;
    }

    /// <summary>
    /// Stores the tapped row's fight id, not its position, in MainActivity.ShowFightById and
    /// scrolls the pager to page 1 with animation. Any exception is swallowed, so a tap cannot
    /// crash the list.
    /// </summary>
    private void lv_SelectedFight(object sender, AdapterView.ItemClickEventArgs e)
    {
      try
      {
        var listView = (ListView)sender;
        MainActivity.ShowFightById = ((MyAdapter)listView.Adapter).GetMyItem(e.Position).id;

        ((MainActivity)(this.Activity)).pager.SetCurrentItem(1, true);
      }
      catch (System.Exception)
      {
      }
    }

    public override void OnDestroy()
    {
      base.OnDestroy();
    }

    /// <summary>
    /// The adapter is built on the shared MainActivity._fights, so items loaded before the view
    /// existed appear straight away. Any failure returns null, which leaves the fragment without a
    /// view.
    /// </summary>
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      try
      {
        var view = inflater.Inflate(Resource.Layout.listings_tab, container, false);
        lv = (ListView)view.FindViewById(Resource.Id.lvCompanies);
        myListAdapter = new MyAdapter(this.Activity, MainActivity._fights);

        if (lv.Id == Resource.Id.lvCompanies)
        {
          lv.Adapter = myListAdapter;
          lv.ItemClick += lv_SelectedFight;
        }
        return view;
      }
      catch (System.Exception)
      {
      }
      return null;
    }

    async void OnDraw(object sender, AdapterView.ItemSelectedEventArgs e)
    {
      try
      {
        var spinner = (Spinner)sender;
      }
      catch (System.Exception)
      {
      }
    }


    # region Business logic

    /// <summary>
    /// Json data to a string;
    /// </summary>
    /// <param name="value"></param>
    /// <param name="oneObject"></param>
    /// <param name="sub"></param>
    /// <returns></returns>
    private string ConstructJsonValue(string value, JsonObject oneObject, bool sub = false)
    {
      var mystring = "";

      try
      {
        // Starting as a JSON string keeps element non-null before the lookup. On a missing key
        // TryGetValue sets it to null, ToString then throws, and the catch returns the empty
        // string.
        JsonValue element = "";

        oneObject.TryGetValue(value, out element);

        mystring = element.ToString();

        if (!string.IsNullOrEmpty(mystring))
        {
          if (mystring.Length > 0)
          {
            // ToString of a JSON string includes its quotes, so a stored Smith arrives as "Smith"
            // and becomes Smith; every double quote character is removed, not only the outer pair.
            mystring = element.ToString().Replace("\"", "");

            if (sub && mystring.Length > 0)
            {
              // With sub set, only the first character is kept, e.g. Anna gives A; ConstructNames
              // uses this for the initials.
              mystring = mystring.Substring(0, 1);
            }
          }

        }
      }
      catch (System.Exception)
      {
      }

      return mystring;
    }

    /// <summary>
    /// last name first name, estimate begin time
    /// </summary>
    /// <param name="oneObject"></param>
    /// <param name="result"></param>
    /// <returns></returns>
    private string ConstructCompetitorNames(JsonObject oneObject, int result)
    {
      var mystring = "";

      try
      {
        var lastName = ConstructJsonValue("LastName", oneObject);
        var firstName = ConstructJsonValue("Name", oneObject);

        var begin_time = ConstructJsonValue("EstimateTime", oneObject);

        // Missing fields come back empty but their separating spaces stay, e.g. only a LastName of
        // Smith gives Smith followed by two spaces.
        mystring = lastName + " " + firstName + " " + begin_time;

      }
      catch (System.Exception)
      {
      }

      return mystring;
    }

    /// <summary>
    /// Construct the string names beginning with the first letter of the first name
    /// Leading to a final string looking like this: "A.Smith vs B.Jones"
    /// </summary>
    /// <param name="oneObject"></param>
    /// <param name="filter"></param>
    /// <returns></returns>
    private string ConstructNames(JsonObject oneObject, int filter)
    {
      var mystring = "";
      var append = "";

      try
      {
        var name1 = ConstructJsonValue("Name1", oneObject, true);
        var name2 = ConstructJsonValue("Name2", oneObject, true);

        var lastname1 = ConstructJsonValue("LastName1", oneObject);
        var lastname2 = ConstructJsonValue("LastName2", oneObject);

        // A missing or empty last name shows as Unknown.
        if (lastname1 == "")
        {
          lastname1 = "Unknown";
        }

        if (lastname2 == "")
        {
          lastname2 = "Unknown";
        }

        if (name1.Length > 0)
        {
          mystring = mystring + name1 + "." + lastname1;
        }

        // Without a first initial, the last name is followed by a space instead of being preceded
        // by the initial and a dot.
        if (name1.Length == 0)
        {
          mystring = mystring + lastname1 + " ";
        }

        // For COMING with first names Anna and Bo and last names Smith and Jones, the steps give
        // A.Smith, then A.Smith - , then A.Smith -  vs B.Jones. MYTEAM and MYCOMPEITOR add no
        // separator and give A.Smith vs B.Jones.
        if (filter == (int)FIGHT_FILTER.COMING || filter == (int)FIGHT_FILTER.ALL)
        {
          mystring += " - ";
        }

        if (filter == (int)FIGHT_FILTER.ENDED)
        {
          var MyResult = ConstructJsonValue("Result", oneObject);
          mystring = mystring + " " + MyResult + " ";
        }

        // For ALL the winner code becomes a suffix after the second name: 0 gives N/A, 1 Blue and
        // 2 Red, and for 1 or 2 the Opgave text follows. Any other code adds nothing.
        if (filter == (int)FIGHT_FILTER.ALL)
        {
          var Winner = ConstructJsonValue("Winner", oneObject);

          if (string.Compare("0", Winner) == 0)
            append = ", N/A";

          if (string.Compare("1", Winner) == 0)
            append = ", Blue";

          if (string.Compare("2", Winner) == 0)
            append = ", Red";

          if (string.Compare("1", Winner) == 0 || string.Compare("2", Winner) == 0)
            append = append + " " + FightPageInfo.OpgaveToString(ConstructJsonValue("Opgave", oneObject));
        }

        mystring += " vs ";


        if (name2.Length > 0)
        {
          mystring = mystring + name2 + "." + lastname2;
        }

        if (name2.Length == 0)
        {
          mystring += lastname2;
        }
      }
      catch (System.Exception)
      {
      }
      return mystring + append;
    }

    /// <summary>
    /// Returns the ids for the filter; the list is empty when the fetch fails, gives null or cannot
    /// be parsed.
    /// </summary>
    public async Task<List<int>> GetFightIds(int _type, int teamnumber = 0, string firstname = "", string lastname = "")
    {
      List<int> res = new List<int>();

      try
      {
        // Filters up to ENDED in enum order never send team or competitor values, so the
        // request covers the whole competition.
        if (_type <= (int)ClassLibrary.DataLayer.FIGHT_FILTER.ENDED)
        {
          firstname = "";
          lastname = "";
          teamnumber = 0;
        }

        JsonValue json = null;
        // The names are encoded, so a space or '&' in a name stays part of it.
        var myString = "http://api.example/api/competition/getFightIds?ref_id=" + Settings.ref_id + "&_type=" + _type + "&team=" + teamnumber + "&fname=" + Uri.EscapeDataString(firstname) + "&lname=" + Uri.EscapeDataString(lastname);

        json = await ((MainActivity)(this.Activity)).FetchAsyncData(myString);

        if (json != null)
        {
          // The reply text is a JSON array such as [12,15,20]; dropping its first and last
          // characters leaves 12,15,20, which is split on commas.
          var MyStrings = json.ToString();
          // remove brackets
          MyStrings = MyStrings.Remove(MyStrings.Length - 1, 1);
          MyStrings = MyStrings.Remove(0, 1);


          var result = MyStrings.Split(',');
          foreach (var i in result)
          {
            // A piece that is not an integer throws into the catch, which returns the ids added so
            // far. An empty array leaves an empty string, which also throws, so the result is
            // empty.
            res.Add(System.Convert.ToInt32(i));
          }
        }
      }
      catch (System.Exception)
      {
      }

      return res;
    }

    private async Task<MyItem> GetItem(int _id, int _type, CancellationToken ct)
    {
      // Any failure, including a null or non-object reply, leaves the fields at their MyItem
      // defaults, so id 0 signals the failure to GetFightList.
      MyItem item = new MyItem();

      try
      {
        var myString = "http://api.example/api/competition/getFightById?id=" + _id;

        var result = await ((MainActivity)(this.Activity)).FetchAsyncData(myString);

        var fightJson = (JsonObject)result;

        JsonValue json = "", jsonId = "", jsonFightNumber = "";

        var combined = "";
        // Each filter picks its own fields: ALL and COMING add the estimate time and fight type,
        // ENDED the fight time, winner and Opgave, MYCOMPEITOR the estimate time, winner and
        // Opgave, and MYTEAM only the estimate time. NONE adds nothing.
        switch (Settings.selected_fight_filter)
        {
          case ClassLibrary.DataLayer.FIGHT_FILTER.ALL:
            {

              combined += ConstructNames(fightJson, (int)FIGHT_FILTER.ALL);
              fightJson.TryGetValue("EstimateTime", out json);
              combined = combined + " " + json.ToString().Replace("\"", "") + ", ";
              fightJson.TryGetValue("FightType", out json);
              combined = combined + " " + json.ToString().Replace("\"", "");
              break;
            }
          case ClassLibrary.DataLayer.FIGHT_FILTER.COMING:
            {
              combined += ConstructNames(fightJson, (int)FIGHT_FILTER.COMING);
              fightJson.TryGetValue("EstimateTime", out json);
              combined = combined + " " + json.ToString().Replace("\"", "") + ", ";
              fightJson.TryGetValue("FightType", out json);
              combined = combined + " " + json.ToString().Replace("\"", "");
              break;
            }
          case ClassLibrary.DataLayer.FIGHT_FILTER.ENDED:
            {
              combined += ConstructNames(fightJson, (int)FIGHT_FILTER.ENDED);
              fightJson.TryGetValue("FightTime", out json);
              combined = combined + " " + json.ToString().Replace("\"", "") + ", ";
              fightJson.TryGetValue("Winner", out json);
              // The winner must be numeric once the quotes are removed; otherwise Int32.Parse
              // throws and the whole item falls back to id 0.
              combined = combined + " " + FightPageInfo.WinnerToString(Int32.Parse(json.ToString().Replace("\"", "")));
              fightJson.TryGetValue("Opgave", out json);
              combined = combined + " " + FightPageInfo.OpgaveToString(json.ToString().Replace("\"", ""));
              break;
            }

          case ClassLibrary.DataLayer.FIGHT_FILTER.MYCOMPEITOR:
            {
              combined += ConstructNames(fightJson, (int)FIGHT_FILTER.MYCOMPEITOR);
              fightJson.TryGetValue("EstimateTime", out json);
              combined = combined + " " + json.ToString().Replace("\"", "");
              fightJson.TryGetValue("Winner", out json);
              combined = combined + " " + FightPageInfo.WinnerToString(Int32.Parse(json.ToString().Replace("\"", "")));

              fightJson.TryGetValue("Opgave", out json);
              combined = combined + " " + FightPageInfo.OpgaveToString(json.ToString().Replace("\"", ""));
              break;
            }

          case ClassLibrary.DataLayer.FIGHT_FILTER.MYTEAM:
            {
              combined += ConstructNames(fightJson, (int)FIGHT_FILTER.MYTEAM);
              fightJson.TryGetValue("EstimateTime", out json);
              combined = combined + " " + json.ToString().Replace("\"", "");
              break;
            }
        }

        fightJson.TryGetValue("id", out jsonId);
        fightJson.TryGetValue("FightNumber", out jsonFightNumber);
        item.fight = FightPageInfo.ConstructFightNumber((string)jsonFightNumber);
        item.name = item.fight + " " + combined;
        // The id is set last, so an item only gets a non-zero id when every earlier step has
        // succeeded.
        item.id = Convert.ToInt32(jsonId.ToString());
      }
      catch (System.Exception)
      {
      }

      return item;
    }

    /// <summary>
    /// Builds a one-button dialog whose OK button just cancels it. It needs the fragment attached,
    /// since it uses Activity and GetString.
    /// </summary>
    public void ShowAlertDialog(string title, string message)
    {
      var alert = new AlertDialog.Builder(this.Activity).Create();
      alert.SetIcon(Resource.Drawable.ic_launcherx);
      alert.SetTitle(title);
      alert.SetMessage(message);
      alert.SetButton(GetString(Resource.String.ok), (s, args) =>
      {
        alert.Cancel();
      });
      alert.Show();
    }

    public void NotifyUpdate()
    {
      try
      {
        // Does nothing until lv and the adapter are both set; any error is swallowed.
        if (lv != null && myListAdapter != null)
        {
          // NotifyDataSetChanged makes the ListView read Count and GetView again, and
          // InvalidateViews redraws the rows already on screen.
          myListAdapter.NotifyDataSetChanged();
          lv.InvalidateViews();
          lv.RefreshDrawableState();
        }
      }
      catch (System.Exception)
      {
      }
    }

    /// <summary>
    /// Returns false when it declines to load (another pager page, a coach without a team or
    /// competitor, the NONE filter or an empty service name) and true otherwise, even when nothing
    /// was fetched.
    /// </summary>
    private async Task<bool> GetFightList(string t, CancellationToken ct, FIGHT_FILTER pos = 0)
    {
      try
      {
        // Handling UI performance ..
        var mainActivity = (MainActivity)this.Activity;
        if (mainActivity != null)
        {
          // Loading happens only while the pager shows page 2; on any other page the list is left
          // as it is.
          if (mainActivity.pager.CurrentItem != 2)
          {
            return false;
          }
        }
        // TEAM_COACH users who choose the team listing need a team id. Both "0" and empty count as
        // unset.
        if ((Settings.license == LICENCE.TEAM_COACH) && ("0").CompareTo(Settings.defaultSelected_team_id) == 0 && (String.Compare("GetMyTeamMembers", t) == 0) && pos == FIGHT_FILTER.MYTEAM
          || (Settings.license == LICENCE.TEAM_COACH) && String.IsNullOrEmpty(Settings.defaultSelected_team_id) && (String.Compare("GetMyTeamMembers", t) == 0) && pos == FIGHT_FILTER.MYTEAM)
        {
          ShowAlertDialog(GetString(Resource.String.aydabr), GetString(Resource.String.pste));
          return false;
        }
        // TEAM_COACH users who choose the competitor listing need a competitor. Both "0" and empty count
        // as unset.
        if ((Settings.license == LICENCE.TEAM_COACH) && ("0").CompareTo(Settings.defaultSelected_competitor_id) == 0 && (String.Compare("GetMyTeamMembers", t) == 0) && pos == FIGHT_FILTER.MYCOMPEITOR
          || (Settings.license == LICENCE.TEAM_COACH) && String.IsNullOrEmpty(Settings.defaultSelected_competitor_id) && (String.Compare("GetMyTeamMembers", t) == 0) && pos == FIGHT_FILTER.MYCOMPEITOR)
        {
          ShowAlertDialog(GetString(Resource.String.aydabr), GetString(Resource.String.pstc));
          return false;
        }
        if (Settings.selected_fight_filter == FIGHT_FILTER.NONE)
        {
          return false;
        }
        if (String.IsNullOrEmpty(t))
        {
          return false;
        }

        String CompetitorFirstName = "";
        String CompetitorLastName = "";

        Cancelled = false;

        try
        {
          // The competitor setting is split on spaces: the first word is the first name and the
          // second the last name, e.g. Anna Smith gives Anna and Smith. A single word throws on
          // index 1 and leaves the last name empty, and any further words are dropped.
          if (!string.IsNullOrEmpty(Settings.defaultSelected_competitor))
          {
            CompetitorFirstName = Settings.defaultSelected_competitor.Split(' ')[0];
          }
          if (!string.IsNullOrEmpty(Settings.defaultSelected_competitor))
          {
            CompetitorLastName = Settings.defaultSelected_competitor.Split(' ')[1];
          }
        }
        catch (System.Exception)
        {
        }

        //  0 => all, otherwise team number
        var TeamNumber = 0;
        // A non-numeric team id throws here, and the outer catch ends the load with the list
        // untouched and a result of true.
        if (!string.IsNullOrEmpty(Settings.defaultSelected_team_id))
        {
          TeamNumber = System.Convert.ToInt32(Settings.defaultSelected_team_id);
        }
        var ids = await GetFightIds((int)Settings.selected_fight_filter, TeamNumber, CompetitorFirstName, CompetitorLastName);

        var count = ids.Count;

        // Clearing waits until the ids arrive, so the old rows stay visible during the id request;
        // an empty id list clears them in the else branch.
        if (count > 0)
        {
          // lv is looked up again so that NotifyUpdate reaches the list currently on screen.
          lv = (ListView)this.Activity.FindViewById(Resource.Id.lvCompanies);
          MainActivity._fights.Clear();

          for (var i = 0; i < count; i++)
          {
            // An error other than cancellation skips only this id, and the loop goes on with the
            // next one.
            try
            {
              MyItem MyItem = null;
              // When MainActivity.bIsResumed turns false mid-loop, the list is emptied and the loop
              // stops.
              if (mainActivity.bIsResumed)
              {
                try
                {
                  // Cancellation is checked before and after each item. A cancel stops the loop and
                  // leaves the list to the load that cancelled it, which clears it once its ids
                  // arrive.
                  ct.ThrowIfCancellationRequested();
                  MyItem = await GetItem(ids[i], (int)Settings.selected_fight_filter, ct);
                  ct.ThrowIfCancellationRequested();
                  // A failed fetch still adds a row, with an error text as its name, so the list
                  // keeps one row per id.
                  if (MyItem.id == 0)
                  {
                    MyItem.name = "Something went wrong, please try again.";
                    MainActivity._fights.Add(MyItem);
                    NotifyUpdate();
                    continue;
                  }
                  MainActivity._fights.Add(MyItem);
                  NotifyUpdate();
                }
                catch (System.OperationCanceledException)
                {
                  break;
                }
              }
              else
              {
                MainActivity._fights.Clear();
                NotifyUpdate();
                return true;
              }
            }
            catch (System.Exception)
            {
            }
          }
        }
        else
        {
          MainActivity._fights.Clear();
          NotifyUpdate();
        }
      }
      catch (System.Exception)
      {
      }

      return true;
    }

    /// <summary>
    /// The adapter reads the same collection, so clearing it and notifying empties the list on
    /// screen.
    /// </summary>
    public void EmptyList()
    {
      MainActivity._fights.Clear();
      NotifyUpdate();
    }

    private FIGHT_FILTER GetFightSelectionFromSettings()
    {
      // Any stored value that is not one of the six named filters gives the enum's zero value.
      FIGHT_FILTER FightFilter = 0;
      if (Settings.selected_fight_filter == FIGHT_FILTER.ALL) FightFilter = FIGHT_FILTER.ALL;
      if (Settings.selected_fight_filter == FIGHT_FILTER.COMING) FightFilter = FIGHT_FILTER.COMING;
      if (Settings.selected_fight_filter == FIGHT_FILTER.ENDED) FightFilter = FIGHT_FILTER.ENDED;
      if (Settings.selected_fight_filter == FIGHT_FILTER.MYTEAM) FightFilter = FIGHT_FILTER.MYTEAM;
      if (Settings.selected_fight_filter == FIGHT_FILTER.MYCOMPEITOR) FightFilter = FIGHT_FILTER.MYCOMPEITOR;
      if (Settings.selected_fight_filter == FIGHT_FILTER.NONE) FightFilter = FIGHT_FILTER.NONE;
      return FightFilter;
    }

    /// <summary>
    /// Returns the service name for the filter and also writes the filter into Settings. Both
    /// MYTEAM and MYCOMPEITOR use GetMyTeamMembers. NONE and unknown values return an empty
    /// string.
    /// </summary>
    private string GetFightSelection(FIGHT_FILTER input)
    {
      var input_fightselection = "";

      switch (input)
      {
        case FIGHT_FILTER.ALL:
          {
            Settings.selected_fight_filter = FIGHT_FILTER.ALL;
            input_fightselection = "getAllfights";
            break;
          }
        case FIGHT_FILTER.COMING:
          {
            Settings.selected_fight_filter = FIGHT_FILTER.COMING;
            input_fightselection = "getComingFights";
            break;
          }
        case FIGHT_FILTER.ENDED:
          {
            Settings.selected_fight_filter = FIGHT_FILTER.ENDED;
            input_fightselection = "getAllEndedFights";
            break;
          }
        case FIGHT_FILTER.MYTEAM:
          {
            Settings.selected_fight_filter = FIGHT_FILTER.MYTEAM;
            input_fightselection = "GetMyTeamMembers";
            break;
          }
        case FIGHT_FILTER.MYCOMPEITOR:
          {
            Settings.selected_fight_filter = FIGHT_FILTER.MYCOMPEITOR;
            input_fightselection = "GetMyTeamMembers";
            break;
          }
        case FIGHT_FILTER.NONE:
          {
            Settings.selected_fight_filter = FIGHT_FILTER.NONE;
            return input_fightselection;
          }
      }

      return input_fightselection;
    }

    /// <summary>
    /// Menu position 0 maps to the filter with value 1, e.g. position 2 gives the filter with value
    /// 3. The cast is by number, so the menu order has to follow the enum order.
    /// </summary>
    public async void OnMenuItemClicked(object sender, int position)
    {
      try
      {
        // update to the filter
        String t = "";

        var ref_id = Settings.ref_id;

        // A ref_id of "0" means no competition is picked; the user is alerted and nothing loads. A
        // null ref_id makes CompareTo throw, and the last catch returns.
        if (ref_id.CompareTo("0") == 0)
        {
          ShowAlertDialog(GetString(Resource.String.aydabr), GetString(Resource.String.pstpy));
          return;
        }

        t = GetFightSelection((FIGHT_FILTER)(position + 1));

        if (Settings.selected_fight_filter == FIGHT_FILTER.NONE)
        {
          return;
        }

        if (t.Length > 0)
        {
          try
          {
            // The previous load is cancelled before a new source replaces it; the old GetFightList
            // sees this at its next ThrowIfCancellationRequested and stops adding items.
            if (cts != null)
            {
              this.cts.Cancel();
            }

            cts = new CancellationTokenSource();
            // Because of the await, the trailing NotifyUpdate runs after this load has finished. A
            // later menu click can still cancel the load in the meantime, since it reads cts
            // again.
            await GetFightList(t, cts.Token, ((FIGHT_FILTER)(position + 1)));
          }
          catch (System.OperationCanceledException)
          {
          }
          catch (System.Exception)
          {
            MainActivity._fights.Clear();
            NotifyUpdate();
            cts = null;
          }
          NotifyUpdate();
        }
      }
      catch (Android.OS.OperationCanceledException)
      {
        MainActivity._fights.Clear();
        NotifyUpdate();
        return;
      }
      catch (System.Exception)
      {
        return;
      }
    }

    #endregion Business logic

  }

}
