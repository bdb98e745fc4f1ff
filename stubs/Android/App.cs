// Stand-in for Android.App, Android.Content and Android.Preferences of Mono.Android: activities,
// dialogs, intents, alarms and shared preferences, with just enough behaviour to run the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.OS;
using Android.Views;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";

        public string GetString(int resId) => Android.Host.Resources.String(resId);

        /// <summary>
        /// Only the alarm name yields a service here; any other name gives null, whereas Android
        /// returns the matching system service for each name it defines.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == AlarmService ? Android.Host.Device.Current.AlarmManager : null;
    }

    public class Intent : Java.Lang.Object
    {
        public Intent(Context context, Type type) { Component = type; }
        public Type Component { get; }
        public string Action { get; private set; }
        public Dictionary<string, string> Extras { get; } = new Dictionary<string, string>();

        public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
        public string GetStringExtra(string name) => Extras.TryGetValue(name, out var v) ? v : null;
        public Intent SetAction(string action) { Action = action; return this; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        void Apply();
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }
}

namespace Android.Preferences
{
    using Android.Content;

    /// <summary>Default shared preferences, kept as JSON in the device's storage folder.</summary>
    public static class PreferenceManager
    {
        /// <summary>
        /// Each call builds a new object that rereads the file; Android instead hands back one
        /// shared preferences instance per file.
        /// </summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => new Preferences();

        class Preferences : ISharedPreferences, ISharedPreferencesEditor
        {
            readonly string file = Path.Combine(Android.Host.Device.Current.Storage, "shared_prefs.json");
            readonly Dictionary<string, string> values;

            public Preferences()
            {
                values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
            }

            public string GetString(string key, string defValue) => values.TryGetValue(key, out var v) ? v : defValue;
            public ISharedPreferencesEditor Edit() => this;
            /// <summary>
            /// PutString changes the very dictionary GetString reads, so a put value shows before
            /// Apply, unlike Android's editor, which keeps changes apart until Apply or Commit.
            /// </summary>
            public ISharedPreferencesEditor PutString(string key, string value) { values[key] = value; return this; }
            /// <summary>
            /// Apply writes the file synchronously, where Android updates memory at once and writes
            /// the disk in the background.
            /// </summary>
            public void Apply() => File.WriteAllText(file, JsonSerializer.Serialize(values));
        }
    }
}

namespace Android.App
{
    using Android.Content;

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
    }

    public class Application : Context
    {
        /// <summary>The running activity stands for the application's context.</summary>
        public static Context Context => Android.Host.Device.Current.Activity;
    }

    public class Activity : Context
    {
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public View ContentView { get; private set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public void SetContentView(int layoutResID) { ContentView = LayoutInflater.Inflate(layoutResID, null, false); }
        public View FindViewById(int id) => ContentView?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    /// <summary>A shown dialog sits over the screen until it is dismissed.</summary>
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context) { Context = context; }
        public Context Context { get; }
        public View ContentView { get; private set; }
        public string Title { get; private set; }

        public void SetContentView(int layoutResID) { ContentView = new LayoutInflater(Context).Inflate(layoutResID, null, false); }
        public View FindViewById(int id) => ContentView?.FindViewById(id);
        public void SetTitle(string title) { Title = title; }
        /// <summary>
        /// Both flags are ignored here; Android's dialog keeps them to decide whether back presses
        /// and outside touches cancel it.
        /// </summary>
        public void SetCancelable(bool flag) { }
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void Show() => Android.Host.Device.Current.Dialogs.Add(this);
        public void Dismiss() => Android.Host.Device.Current.Dialogs.Remove(this);
        public void Cancel() => Dismiss();
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context) { }
        public string Message { get; private set; }
        public string[] Items { get; private set; }
        public List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> Buttons { get; } = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();
        EventHandler<DialogClickEventArgs> itemHandler;

        public void SetIcon(int iconId) { }
        public void SetMessage(string message) { Message = message; }
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => Buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));

        /// <summary>Choosing an item runs its handler and closes the dialog, as Android does.</summary>
        internal void Pick(int which)
        {
            Dismiss();
            itemHandler(this, new DialogClickEventArgs(which));
        }

        public class Builder
        {
            readonly AlertDialog dialog;
            public Builder(Context context) { dialog = new AlertDialog(context); }
            public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { dialog.Items = items; dialog.itemHandler = handler; return this; }
            public AlertDialog Create() => dialog;
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        readonly EventHandler<DateSetEventArgs> callBack;

        /// <summary>monthOfYear is 0-based, as in Java.</summary>
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            this.callBack = callBack;
            Date = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        public DateTime Date { get; private set; }

        internal void Set(DateTime date)
        {
            Date = date;
            Dismiss();
            callBack(this, new DateSetEventArgs(date));
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) { Date = date; }
            public DateTime Date { get; }
        }
    }

    [Flags]
    public enum PendingIntentFlags { UpdateCurrent = 134217728 }

    public class PendingIntent : Java.Lang.Object
    {
        public Intent Intent { get; private set; }
        public int RequestCode { get; private set; }

        /// <summary>
        /// Context and flags are ignored and every call returns a new object, whereas Android
        /// returns the existing matching pending intent and, with UpdateCurrent, replaces its
        /// extras.
        /// </summary>
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { Intent = intent, RequestCode = requestCode };

        /// <summary>Same receiver, action and request code, as Android's intent matching.</summary>
        internal bool Matches(PendingIntent other) => other.RequestCode == RequestCode && other.Intent.Component == Intent.Component && other.Intent.Action == Intent.Action;
    }

    public enum AlarmType { RtcWakeup = 0 }

    /// <summary>Records alarms; the device fires them into their receiver.</summary>
    public class AlarmManager : Java.Lang.Object
    {
        public List<KeyValuePair<long, PendingIntent>> Alarms { get; } = new List<KeyValuePair<long, PendingIntent>>();

        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Cancel(operation);
            Alarms.Add(new KeyValuePair<long, PendingIntent>(triggerAtMillis, operation));
        }

        public void Cancel(PendingIntent operation) => Alarms.RemoveAll(a => a.Value.Matches(operation));
    }
}
