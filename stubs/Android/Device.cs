// Stand-in for the Android device and its one UI thread: launches the app's main activity, runs
// its input, alarms and lifecycle, and prints its screen as text. The device program and the tests
// drive it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    /// <summary>Reads ids from the app's Resource class and files from its Resources folder.</summary>
    public static class Resources
    {
        static Type designer;
        static string folder;

        internal static void Load(Assembly app)
        {
            designer = app.GetType(app.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>().FullName);
            folder = Path.Combine(Path.GetDirectoryName(app.Location), "Resources");
        }

        public static int Id(string kind, string name) => (int)designer.GetNestedType(kind).GetField(name).GetValue(null);

        public static string Name(string kind, int id) => designer.GetNestedType(kind).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name;

        internal static XElement Layout(int id) => XElement.Load(Path.Combine(folder, "layout", Name("Layout", id) + ".axml"));

        internal static string String(int id) => XElement.Load(Path.Combine(folder, "values", "strings.xml")).Elements("string").First(e => (string)e.Attribute("name") == Name("String", id)).Value;
    }

    /// <summary>The UI thread's queue: posted work runs when the device pumps it.</summary>
    class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int operations;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() { Interlocked.Decrement(ref operations); queue.Add(() => { }); }

        /// <summary>Runs the action on this thread, then all that follows from it until no async handler is left running.</summary>
        public void Run(Action action)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                action();
                while (queue.TryTake(out var work) || operations > 0 && queue.TryTake(out work, TimeSpan.FromSeconds(60)))
                    work();
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }

    public class Device
    {
        public static Device Current { get; private set; }

        readonly UiThread ui = new UiThread();
        readonly List<IMenuItem> menu = new List<IMenuItem>();

        public Device(string storage)
        {
            Directory.CreateDirectory(storage);
            Storage = storage;
            Current = this;
        }

        public string Storage { get; }
        public Activity Activity { get; private set; }
        public AlarmManager AlarmManager { get; } = new AlarmManager();
        public List<Dialog> Dialogs { get; } = new List<Dialog>();
        public List<string> Toasts { get; } = new List<string>();

        /// <summary>Starts the app's [Activity(MainLauncher = true)] class and builds its options menu.</summary>
        public void Launch(Assembly app)
        {
            Resources.Load(app);
            var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Activity = (Activity)Activator.CreateInstance(type);
            menu.Clear();
            ui.Run(() =>
            {
                Activity.OnCreate(null);
                Activity.OnStart();
                Activity.OnResume();
                Activity.OnCreateOptionsMenu(new Menu(menu));
            });
        }

        public ViewPager Pager => Find<ViewPager>(Activity.ContentView).FirstOrDefault();

        /// <summary>Runs one command (see the device program's usage) and returns the screen after it.</summary>
        public string Do(string command)
        {
            var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var arg = words.Length > 1 ? words[1] : null;
            var dialog = Dialogs.LastOrDefault();
            ui.Run(() =>
            {
                switch (words.FirstOrDefault())
                {
                    case "page": Pager.SetCurrentItem(int.Parse(arg), true); break;
                    case "tap": View(arg).PerformClick(); break;
                    case "item": ((ListView)View(arg)).PerformItemClick(int.Parse(words[2])); break;
                    case "menu":
                        if (arg != null)
                            Activity.OnOptionsItemSelected(menu[int.Parse(arg)]);
                        break;
                    case "pick": ((AlertDialog)dialog).Pick(int.Parse(arg)); break;
                    case "date": ((DatePickerDialog)dialog).Set(DateTime.Parse(arg)); break;
                    case "ok":
                        if (dialog is DatePickerDialog picker)
                            picker.Set(picker.Date);
                        else
                        {
                            dialog.Dismiss();
                            ((AlertDialog)dialog).Buttons.FirstOrDefault().Value?.Invoke(dialog, new DialogClickEventArgs(-1));
                        }
                        break;
                    case "fire": Fire(); break;
                    case "pause": Pause(); break;
                    case "resume": Resume(); break;
                    case "quit": Quit(); break;
                    case "alarms": break;
                    default: throw new ArgumentException("unknown command: " + command);
                }
            });
            return words.FirstOrDefault() == "alarms" ? AlarmList() : words.FirstOrDefault() == "menu" && arg == null ? MenuList() : Screen();
        }

        /// <summary>A view on the open dialog, else on the current page.</summary>
        View View(string name)
        {
            var id = Resources.Id("Id", name);
            var root = Dialogs.LastOrDefault()?.ContentView ?? Pager.Children[Pager.CurrentItem];
            return root.FindViewById(id) ?? throw new ArgumentException("no view " + name + " on the screen");
        }

        static IEnumerable<T> Find<T>(View view) where T : View
        {
            var found = view is T t ? new[] { t } : new T[0];
            return view is ViewGroup g ? found.Concat(g.Children.SelectMany(Find<T>)) : found;
        }

        void Fire()
        {
            var alarm = AlarmManager.Alarms.OrderBy(a => a.Key).First();
            AlarmManager.Alarms.Remove(alarm);
            var receiver = (BroadcastReceiver)Activator.CreateInstance(alarm.Value.Intent.Component);
            receiver.OnReceive(Application.Context, alarm.Value.Intent);
        }

        IEnumerable<Fragment> Fragments => (Activity as FragmentActivity)?.SupportFragmentManager.Fragments ?? Enumerable.Empty<Fragment>();

        void Pause()
        {
            foreach (var f in Fragments)
                f.OnPause();
            Activity.OnPause();
        }

        void Resume()
        {
            Activity.OnResume();
            foreach (var f in Fragments)
                f.OnResume();
        }

        public void Quit()
        {
            ui.Run(() =>
            {
                Pause();
                foreach (var f in Fragments)
                    f.OnStop();
                Activity.OnStop();
                foreach (var f in Fragments)
                    f.OnDestroy();
                Activity.OnDestroy();
            });
        }

        public string AlarmList()
        {
            var text = new StringBuilder("alarms: " + AlarmManager.Alarms.Count + "\n");
            foreach (var a in AlarmManager.Alarms.OrderBy(a => a.Key))
                text.Append("  " + DateTimeOffset.FromUnixTimeMilliseconds(a.Key).LocalDateTime.ToString("yyyy-MM-dd HH:mm") + " " + a.Value.Intent.GetStringExtra("title") + ": " + a.Value.Intent.GetStringExtra("message") + "\n");
            return text.ToString();
        }

        string MenuList() => "menu:\n" + string.Concat(menu.Select((m, i) => "  " + i + " " + m + "\n"));

        /// <summary>The current page's views with ids and texts, list rows, the open dialog, and toasts since the last print.</summary>
        public string Screen()
        {
            var text = new StringBuilder("== page " + Pager.CurrentItem + " ==\n");
            Print(Pager.Children[Pager.CurrentItem], text);
            foreach (var d in Dialogs)
            {
                text.Append("== dialog: " + d.Title + " ==\n");
                var alert = d as AlertDialog;
                if (alert?.Message != null)
                    text.Append(alert.Message + "\n");
                for (var i = 0; i < (alert?.Items?.Length ?? 0); i++)
                    text.Append("  " + i + " " + alert.Items[i] + "\n");
                if (d is DatePickerDialog picker)
                    text.Append("date: " + picker.Date.ToString("yyyy-MM-dd") + "\n");
                if (d.ContentView != null)
                    Print(d.ContentView, text);
                foreach (var b in alert?.Buttons ?? new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>())
                    text.Append("[" + b.Key + "]\n");
            }
            foreach (var t in Toasts)
                text.Append("toast: " + t + "\n");
            Toasts.Clear();
            return text.ToString();
        }

        static void Print(View view, StringBuilder text)
        {
            if (view.Visibility != ViewStates.Visible)
                return;
            if (view.Id != 0)
                text.Append(Resources.Name("Id", view.Id) + ": " + (view as TextView)?.Text + "\n");
            if (view is ListView list && list.Adapter != null)
                for (var i = 0; i < list.Adapter.Count; i++)
                    text.Append("  " + i + " " + string.Join(" | ", Find<TextView>(list.Adapter.GetView(i, null, list)).Select(t => t.Text)) + "\n");
            foreach (var child in (view as ViewGroup)?.Children ?? new List<View>())
                Print(child, text);
        }

        class Menu : IMenu
        {
            readonly List<IMenuItem> items;
            public Menu(List<IMenuItem> items) { this.items = items; }

            /// <summary>
            /// groupId and order are ignored, so items stay in the order of the Add calls, whereas
            /// Android sorts menu items by their order value.
            /// </summary>
            public IMenuItem Add(int groupId, int itemId, int order, string title)
            {
                var item = new MenuItem(itemId, title);
                items.Add(item);
                return item;
            }
        }

        class MenuItem : IMenuItem
        {
            readonly string title;
            public MenuItem(int itemId, string title) { ItemId = itemId; this.title = title; }
            public int ItemId { get; }
            public override string ToString() => title;
        }
    }
}
