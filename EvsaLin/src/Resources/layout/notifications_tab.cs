/*
 * Lists the fights in MainActivity._fights and schedules an exact alarm for each, twelve minutes
 * before its estimated time. The edit button runs openNotificationList, which shows an alert
 * dialog once and then calls ConstructNotificationsList; that method fetches each fight's
 * EstimateTime from the web API, bCreateAlarm derives the alarm time, and CreateToast hands future
 * ones to CreateAlarm, which registers a broadcast to AlarmReceiver and records it in
 * MainActivity.alarmIntents. The delete button cancels every recorded intent and clears both
 * lists. The view and adapter live in static properties until OnDestroy.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Runtime;
using System.Collections.ObjectModel;
using Android.Widget;
using Android.Support.V4.App;
using System;
using System.Net.Http;
using System.Json;
using System.Threading.Tasks;
using System.Linq;
using Android.Content;
using ClassLibrary;
using ClassLibrary.DataLayer;
using Java.Util;
using Android.Util;
using ClassLibrary.Models;

namespace EvsaLin.Resources.layout
{
    public class notifications_tab : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Static, so every instance shares it; OnCreateView and openNotificationList replace it,
        /// and OnDestroy sets it to null.
        /// </summary>
        public static MyAdapter myListAdapter { get; set; }
        public Android.Widget.ListView lv { get; set; }
        AlarmManager alarmMgr { get; set; }
        PendingIntent alarmIntent { get; set; }
        public static int id { get; set; }
        /// <summary>
        /// Null until ConstructNotificationsList runs. Each run assigns a new collection, so an
        /// adapter built earlier keeps the old one.
        /// </summary>
        ObservableCollection<MyItem> notifications { get; set; }

        public static View notificationView { get; set; }

        /// <summary>
        /// Inflation errors are swallowed and null is returned.
        /// </summary>
        public View onCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View v = null;
            try
            {
                v = inflater.Inflate(Resource.Layout.notifications_tab, container, false);
            }
            catch (Exception)
            {
            }

            return v;
        }

        public void CreateToast(string title,string t1,string t2, DateTime Estimate,int id)
        {
            // CreateAlarm rethrows its exceptions, and they are logged here, so one failed alarm
            // does not stop the caller's loop over fights.
            try
            {  
                   // Alarms are only scheduled while the shared list exists and holds fewer than
                   // twenty entries, so at most twenty are added.
                   if (MainActivity.alarmIntents != null && MainActivity.alarmIntents.Count < 20)
                    {
                        CreateAlarm(Estimate, title, t1,t2,id);
                       Log.Info("DALREVO_Alarm", t1 + " " + t2 + " " + Estimate.Hour + ":" + Estimate.Minute);
                    }
            }
            catch(Exception ex)
                {
                Log.Error("DALREVO_Alarm", ex.Message + " " + ex.StackTrace);
                }

        }

        public TimeSpan GetAlertTime(DateTime al)
        {
           // Positive once the alert time has passed: for al at 10:00 and now at 10:05 the result
           // is five minutes.
           return DateTime.Now.Subtract(al);
        }


        void notif_removeOnClick(object sender, EventArgs e)
        {
            // Nothing happens before ConstructNotificationsList has built the list. After that,
            // bIsPressedUpdateAlarms, which openNotificationList sets true, is turned back off.
            if (notifications != null)
            {
                MainActivity.bIsPressedUpdateAlarms = false;

                foreach (var alarm in MainActivity.alarmIntents)
                {
                    // A failed cancel is logged and the loop goes on. With no alarm manager stored
                    // nothing is cancelled, yet both lists are still cleared below.
                    try
                    {
                        if (MainActivity.alarmManager != null)
                        {
                            MainActivity.alarmManager.Cancel(alarm);
                        }
                    }
                    catch (Exception ex)
                    {
                        Android.Util.Log.Error("EvsaLin_error", ex.Message);
                    }
                }
                // Both the shown list and MainActivity.alarmIntents are emptied, so alarms can be
                // made again.
                notifications.Clear();
                MainActivity.alarmIntents.Clear();
            }
        }

        /// <summary>
        /// Derives the alarm time al as the estimate, placed on estimateTime's date, minus twelve
        /// minutes, and returns true only if al is still ahead. For hours "14", minutes "30" and
        /// now 14:00, al is 14:18 and x is 18, so the result is true; at 14:20 x is -2 and the
        /// result is false.
        /// </summary>
        public static bool bCreateAlarm(DateTime estimateTime, string hours, string minutes, ClassLibrary.Models.Alert alert, out DateTime al)
        {
            bool bRet = false;

            // A missing hour or minute gives DateTime.MinValue and false, and alert is left
            // untouched.
            if (string.IsNullOrEmpty(hours) || string.IsNullOrEmpty(minutes))
            {
                al = DateTime.MinValue;
                return false;
            }

            // Convert.ToInt32 and the DateTime constructor run outside the try, so a non-numeric
            // or out-of-range part such as "25" throws to the caller.
            DateTime dt = new DateTime(estimateTime.Year, estimateTime.Month, estimateTime.Day, Convert.ToInt32(hours), Convert.ToInt32(minutes), 0);

            // The subtraction can cross midnight: an estimate of 00:05 gives 23:53 on the previous
            // day, which is already past.
            al = dt.Subtract(new TimeSpan(0, 12, 0));

            var x = (al - DateTime.Now).TotalMinutes;

            try
            {

                // alertTime and toasted1 are set whether or not the alarm lies ahead.
                alert.alertTime = al.ToString("HH:mm");
                alert.toasted1 = true;

                if (x > 0)
                {
                    bRet = true;
                }
                else
                {
                    bRet = false;
                }

            }
            catch (Exception ex)
            {
                Log.Error("EvsaLin", ex.Message + " " + ex.StackTrace);
            }
            Log.Error("DALREVO_Alarm", "Minutes: " + x);
            return bRet;
        }

        public async void OnRestart()
        {
        }

        public override async void OnResume()
        {
            base.OnResume();
        }

        public Android.Views.View GetView()
        {
            // Returns the static view from the last OnCreateView, or null after OnDestroy or
            // before any view was made.
            Android.Views.View v = null;

            try
            {
                 v = notifications_tab.notificationView;
            }
            catch (Exception)
            {
            }
            return v;
        }

        public async Task ConstructNotificationsList(Android.Views.View view)
        {
            try
            {
                ListView listView;


                // The given view is searched first, otherwise the activity. When no list view is
                // found, the method returns without touching notifications.
                if (view != null)
                {
                    listView = (ListView)view.FindViewById(Resource.Id.listNotificationView);
                } else
                     listView = Activity.FindViewById<ListView>(Resource.Id.listNotificationView);




                    if (listView == null)
                {
                    return;
                }

                // One row a listed fight; its alarm goes twelve minutes before the estimate, while
                // that is still ahead.
                notifications = new ObservableCollection<MyItem>();
                // Fights with id 0 are skipped, and each fetch is awaited in turn, so rows follow
                // the order of _fights. Any exception, such as a failed fetch, ends the loop
                // silently and leaves the rows added so far.
                foreach (var fight in MainActivity._fights.Where(f => f.id != 0).ToList())
                {
                    var json = (JsonObject)await ((MainActivity)this.Activity).FetchAsyncData("http://api.example/api/competition/getFightById?id=" + fight.id);
                    var alert = new ClassLibrary.Models.Alert(Settings.lastSelectedArea, fight.fight, (string)json["EstimateTime"], "", fight.id, Convert.ToInt32(Settings.ref_id), false, false);
                    // EstimateTime is split on ':'. With no colon the minutes part is empty, so
                    // bCreateAlarm returns false and the row is still added without an alarm.
                    var estimate = alert.estimateTime.Split(':');
                    DateTime al;
                    // DateTime.Now supplies the date, so every alarm falls on today.
                    if (bCreateAlarm(DateTime.Now, estimate[0], estimate.Length > 1 ? estimate[1] : "", alert, out al))
                    {
                        CreateToast(Settings.lastSelected_competition, fight.fight, alert.estimateTime, al, fight.id);
                    }
                    notifications.Add(new MyItem { name = alert.ToString(), fight = fight.fight, id = fight.id });
                }
            }
            catch (Exception)
            {

            }
        }

        public void CreateAlarm(DateTime alarm,string title, string t1, string t2, int id)
        {
            try
            {
                // The action is the fight id and the request code is always 0, so each fight id
                // maps to one PendingIntent. UpdateCurrent replaces the extras of an existing one,
                // but it is still added to alarmIntents again.
                Intent alarmIntent = new Intent(this.Activity, typeof(AlarmReceiver));
                alarmIntent.PutExtra("message", t1 + " " + t2);
                alarmIntent.PutExtra("title", title);
                alarmIntent.PutExtra("id", id.ToString());
                alarmIntent.SetAction(id.ToString());
                 PendingIntent pendingIntent = PendingIntent.GetBroadcast(Application.Context, 0, alarmIntent, PendingIntentFlags.UpdateCurrent);

                 // Kept in MainActivity so that notif_removeOnClick can cancel the alarms later.
                 MainActivity.alarmManager = (AlarmManager)Application.Context.GetSystemService(Context.AlarmService);

                // Only year, month, day, hour and minute are set, all from the alarm's own time;
                // seconds and milliseconds keep their current values.
                Calendar calendar = Calendar.Instance;
                calendar.Set(CalendarField.Year, alarm.Year);
                // java.util.Calendar months start at 0, so May (5) is stored as 4.
                calendar.Set(CalendarField.Month, alarm.Month - 1);
                calendar.Set(CalendarField.Date, alarm.Day);
                calendar.Set(CalendarField.HourOfDay, alarm.Hour);
                calendar.Set(CalendarField.Minute, alarm.Minute);

                // RtcWakeup uses wall-clock time and wakes the device when the alarm fires.
                MainActivity.alarmManager.SetExact(AlarmType.RtcWakeup, calendar.TimeInMillis, pendingIntent);

                MainActivity.alarmIntents.Add(pendingIntent);
            }
            catch (Exception)
            {
            // CreateToast logs the failure instead of the alarm.
            throw;
            }
        }


        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
             // The view is stored statically for GetView and openNotificationList. The adapter
             // gets notifications, which is null on a first show. Both buttons are assumed present
             // in the layout; otherwise wiring them throws.
             View v = inflater.Inflate(Resource.Layout.notifications_tab, container, false);

             notificationView = v;
              Log.Info("DALREVO_view", "Override, OnCreateView:" +notificationView);

            myListAdapter = new MyAdapter(Activity, notifications);

            if (v != null)
            {
                Button edit = v.FindViewById<Button>(Resource.Id.editButton);
                edit.Click += openNotificationList;
                Button again = v.FindViewById<Button>(Resource.Id.deleteNotifications);
                again.Click += notif_removeOnClick;               
            }
            return v;
        }

        void OkConfirmAlert(object sender, EventArgs e)
        {
            // Closes the dialog opened by openNotificationList.
            MainActivity.EndDialog();
        }

        public async void openNotificationList(object sender, object eventArgs)
        {
            // This is async void, so the caller cannot await it and all errors are caught and
            // logged here. A ref_id of "0", which competition_tab sets when no competition is
            // saved, stops it at once.
            try
            {
                 if (Settings.ref_id.CompareTo("0") == 0)
                { return; }

                MainActivity.bIsPressedUpdateAlarms = true;

                 // The alert dialog opens only while MainActivity.bIsShowed is not true. This
                 // method then sets it to true, so later presses skip the dialog while it stays
                 // true.
                 if (Settings.ref_id.CompareTo("0") != 0  && MainActivity.bIsShowed != true)
                    {
                    MainActivity.my_dialog = new Dialog(this.Activity);
                    MainActivity.my_dialog.SetContentView(Resource.Layout.alert);
                    MainActivity.my_dialog.SetCanceledOnTouchOutside(false);
                    MainActivity.my_dialog.SetCancelable(true);
                        Button ok = (Button)MainActivity.my_dialog.FindViewById(Resource.Id.ok);
                    ok.Click += OkConfirmAlert;
                        MainActivity.my_dialog.SetTitle(GetString(Resource.String.alert));
                         MainActivity.my_dialog.Show();
                    MainActivity.bIsShowed = true;
                }

                Android.Util.Log.Info("DALREVO_view", "openNotificationList :: notificationView::" + notificationView);

                Android.Views.View view;

                if (notificationView == null)
                {
                    // Without a stored view the ListView itself is used. View.FindViewById returns
                    // the view itself when its id matches, so the later lookups still find it.
                    view = this.Activity.FindViewById<View>(Resource.Id.listNotificationView);
                }
                else
                {
                    view = notificationView;
                }

                Android.Util.Log.Info("DALREVO_view", "openNotificationList :: view           ::" +view);

                    if (view != null)
                {
                    await ConstructNotificationsList(view);
                    lv = (ListView)view.FindViewById(Resource.Id.listNotificationView);
                    // A new adapter over the rebuilt collection replaces the static one, and
                    // ItemClick gains one more handler on every call.
                    myListAdapter = new MyAdapter(this.Activity, notifications);
                    lv.Adapter = myListAdapter;
                    lv.ItemClick += lv_SelectedNotification;
                } 
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error("EvsaLin_error", ex.Message);
            }
        }

        void lv_SelectedNotification(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            var listView = (ListView)sender;
            try
            {
                MyAdapter ma = (MyAdapter)listView.Adapter;
                MyItem mi= ma.GetMyItem(e.Position);
            }
            catch (Exception)
            {
            }
        }

        public override void OnDestroy()
        {
            // The static view and adapter hold this tab's activity: released with the tab.
            notificationView = null;
            myListAdapter = null;
            base.OnDestroy();
        }

        public override void OnAttach(Android.Content.Context context)
        {
            // Refreshes the list only when both the ListView and the static adapter from an
            // earlier OnCreateView still exist. This runs before base.OnAttach.
            lv = (ListView)Activity.FindViewById(Resource.Id.listNotificationView);
            if (lv != null && notifications_tab.myListAdapter != null) { 
                notifications_tab.myListAdapter.NotifyDataSetChanged();
            lv.InvalidateViews();
            lv.RefreshDrawableState();
            }
            base.OnAttach(context);

        }
    }
}
