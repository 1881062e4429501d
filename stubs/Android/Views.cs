// Stand-in of Mono.Android's Android.Views namespaces: the view tree with the state and events the
// app uses, the layout inflater reading the app's layout XML, the window manager of the one device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum Keycode { Back = 4 }

    public enum KeyEventActions { Down = 0, Up = 1 }

    public class KeyEvent
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    [Flags]
    public enum GravityFlags { Center = 0x11, CenterVertical = 0x10, Bottom = 0x50 }

    public class Display
    {
        /// <summary>
        /// Always Rotation0 here, whereas Android reports the screen's current rotation.
        /// </summary>
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
        /// <summary>
        /// Always copies the same fixed metrics, whereas Android fills in the real display's size
        /// and density.
        /// </summary>
        public void GetMetrics(DisplayMetrics outMetrics) => outMetrics.CopyFrom(DisplayMetrics.Device());
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal class DeviceWindowManager : IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyle) : this(context) { }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewGroup Parent { get; internal set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Color BackgroundColor { get; private set; }
        public int[] Padding { get; private set; } = new int[4];
        public Android.OS.IBinder WindowToken { get; } = new Android.OS.Binder();

        public event EventHandler Click;
        /// <summary>The stand-in device has no touch screen, so no touch is ever raised.</summary>
        public event EventHandler<TouchEventArgs> Touch { add { } remove { } }
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public T FindViewById<T>(int id) where T : View => (T)Find(id);
        public View FindViewById(int id) => Find(id);

        internal virtual View Find(int id) => Id == id ? this : null;

        /// <summary>Shown on screen: this view and every parent visible.</summary>
        public bool IsShown => Visibility == ViewStates.Visible && (Parent == null || Parent.IsShown);

        public void SetBackgroundColor(Color color) => BackgroundColor = color;
        public void SetPadding(int left, int top, int right, int bottom) => Padding = new[] { left, top, right, bottom };
        /// <summary>
        /// Does nothing here, whereas Android updates the view's drawables to match its current
        /// state.
        /// </summary>
        public void RefreshDrawableState() { }

        public virtual bool PerformClick()
        {
            if (!Enabled) return false;
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public bool RequestFocus()
        {
            // Returns true without checking whether the view is focusable, visible or enabled,
            // whereas Android's RequestFocus returns false for a view that cannot take focus.
            if (!(Context is Activity activity) || activity.CurrentFocus == this) return true;
            activity.CurrentFocus?.ClearFocus();
            activity.CurrentFocus = this;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public void ClearFocus()
        {
            if (!(Context is Activity activity) || activity.CurrentFocus != this) return;
            activity.CurrentFocus = null;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

        public interface IOnFocusChangeListener
        {
            void OnFocusChange(View v, bool hasFocus);
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public IReadOnlyList<View> Children => _children;

        public void AddView(View child)
        {
            child.Parent = this;
            _children.Add(child);
        }

        internal override View Find(int id) => base.Find(id) ?? _children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; }
            public int Height { get; }
        }
    }

    public class LayoutInflater
    {
        readonly Context _context;
        LayoutInflater(Context context) { _context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>
        /// Builds the views of a layout: the framework's own simple layouts, or the app's
        /// Resources/layout XML, whose custom views are named by full class name.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view;
            // Any framework layout id gives a lone TextView with the Text1 id, whereas Android
            // inflates the framework's own layout; simple_list_item_checked, for one, has a
            // CheckedTextView as its root.
            if (resource < 0x7f000000)
                view = new TextView(_context) { Id = Android.Resource.Id.Text1 };
            else
                view = Build(Host.Layout(resource));
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        View Build(XElement element)
        {
            var ns = Host.AndroidNs;
            string name = element.Name.LocalName;
            var type = name.Contains('.')
                ? Host.App.GetType(name, true)
                : typeof(View).Assembly.GetTypes().First(t => t.Name == name && typeof(View).IsAssignableFrom(t));
            var view = (View)Activator.CreateInstance(type, _context, (IAttributeSet)new AttributeSet(element));
            var id = (string)element.Attribute(ns + "id");
            if (id != null) view.Id = Host.ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            switch ((string)element.Attribute(ns + "visibility"))
            {
                case "invisible": view.Visibility = ViewStates.Invisible; break;
                case "gone": view.Visibility = ViewStates.Gone; break;
            }
            if (view is TextView text)
            {
                text.Text = Resolve((string)element.Attribute(ns + "text"));
                text.Hint = Resolve((string)element.Attribute(ns + "hint"));
                text.IsPassword = ((string)element.Attribute(ns + "inputType"))?.Contains("Password") == true;
            }
            if (view is ViewGroup group)
                foreach (var child in element.Elements())
                    group.AddView(Build(child));
            return view;
        }

        static string Resolve(string value) =>
            value != null && value.StartsWith("@string/") ? Host.GetString(Host.ResourceId("String", value.Substring(8))) : value ?? "";

        class AttributeSet : Java.Lang.Object, IAttributeSet
        {
            public AttributeSet(XElement element) { Element = element; }
            public XElement Element { get; }
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>The stand-in device has no soft keyboard to hide.</summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}
