// Stand-in for Android.Views and Android.Widget of Mono.Android: a plain view tree, the layout
// inflater over the app's .axml files, lists, adapters and toasts; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Gone = 8 }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        /// <summary>
        /// Every view starts clickable in this stub, whereas an Android View starts not clickable
        /// unless its class or layout makes it so.
        /// </summary>
        public bool Clickable { get; set; } = true;
        public bool Activated { get; set; }
        public float Alpha { get; set; } = 1;
        public event EventHandler Click;

        public bool PerformClick()
        {
            if (Click == null)
                return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public void Invalidate() { }
        public void RefreshDrawableState() { }

        /// <summary>Depth-first: this view, then each child in order.</summary>
        public virtual View FindViewById(int id) => Id == id ? this : null;
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }
        public List<View> Children { get; } = new List<View>();
        /// <summary>
        /// No parent check here: Android throws IllegalStateException when a view that already has
        /// a parent is added, while this stub adds it again.
        /// </summary>
        public void AddView(View child) => Children.Add(child);

        public override View FindViewById(int id)
        {
            return base.FindViewById(id) ?? Children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
        }
    }

    /// <summary>
    /// Builds views from the app's layouts: element name -> view type, android:id -> Resource.Id,
    /// android:text "@string/x" -> strings.xml, android:onClick -> the context's method of that name.
    /// </summary>
    public class LayoutInflater
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        public LayoutInflater(Context context) { this.context = context; }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(Android.Host.Resources.Layout(resource));
            // Returns the inflated view even when it is attached to root, whereas Android's
            // Inflate returns root in that case.
            if (root != null && attachToRoot)
                root.AddView(view);
            return view;
        }

        View Build(XElement element)
        {
            var name = element.Name.LocalName.Split('.').Last();
            // An element with no matching stub view type makes First throw
            // InvalidOperationException, where Android throws InflateException.
            var type = typeof(View).Assembly.GetTypes().First(t => t.Name == name && typeof(View).IsAssignableFrom(t));
            var view = (View)Activator.CreateInstance(type, context);
            var id = (string)element.Attribute(android + "id");
            if (id != null)
                view.Id = Android.Host.Resources.Id("Id", id.Substring(id.IndexOf('/') + 1));
            var text = (string)element.Attribute(android + "text");
            if (text != null && view is Android.Widget.TextView textView)
                textView.Text = text.StartsWith("@string/") ? context.GetString(Android.Host.Resources.Id("String", text.Substring(8))) : text;
            if ((string)element.Attribute(android + "visibility") == "gone")
                view.Visibility = ViewStates.Gone;
            var onClick = (string)element.Attribute(android + "onClick");
            if (onClick != null)
            {
                var method = context.GetType().GetMethod(onClick, new[] { typeof(View) });
                view.Click += (s, e) => method.Invoke(context, new object[] { view });
            }
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Build(child));
            return view;
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public interface IMenu
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);
    }

    public interface IMenuItemOnMenuItemClickListener
    {
        bool OnMenuItemClick(IMenuItem item);
    }

    public class MenuItemOnMenuItemClickEventArgs : EventArgs
    {
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public enum BufferType { Normal, Spannable, Editable }

        public TextView(Context context) : base(context) { }
        public string Text { get; set; } = "";
        public void SetText(string text, BufferType type) { Text = text; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        /// <summary>Nothing to redraw: the device reads the rows from the adapter each time.</summary>
        public void NotifyDataSetChanged() { }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }
        public BaseAdapter Adapter { get; set; }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public void InvalidateViews() { }

        public void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context) { }
    }

    public enum ToastLength { Short, Long }

    /// <summary>A shown toast is added to the device's screen until it is next printed.</summary>
    public class Toast : Java.Lang.Object
    {
        string text;
        /// <summary>
        /// The duration is ignored.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        public void Show() => Android.Host.Device.Current.Toasts.Add(text);
    }
}
