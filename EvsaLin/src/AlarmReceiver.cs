using Android.Content;
using Android.Widget;

namespace EvsaLin
{
    /// <summary>
    /// Receives the alarms that notifications_tab schedules and shows each as a toast.
    /// </summary>
    public class AlarmReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            Toast.MakeText(context, intent.GetStringExtra("title") + ": " + intent.GetStringExtra("message"), ToastLength.Long).Show();
        }
    }
}
