// Stand-in of Mono.Android's Android.Widget and Android.Webkit namespaces: the widgets, adapters
// and toasts the app uses, keeping their state and raising their events as the user acts.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Text { get; set; } = "";
        public string Hint { get; set; } = "";
        public bool IsPassword { get; internal set; }
        public Color TextColor { get; private set; }
        public float TextSize { get; private set; }
        public int Height { get; private set; }
        public GravityFlags Gravity { get; set; }
        public TypefaceStyle TypefaceStyle { get; private set; }
        public ColorStateList BackgroundTintList { get; set; }

        public void SetText(string text, BufferType type) => Text = text ?? "";
        public void SetTextColor(Color color) => TextColor = color;
        /// <summary>
        /// Keeps the number and ignores the unit, whereas Android converts the size by the unit
        /// before applying it.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        public void SetHeight(int pixels) => Height = pixels;
        /// <summary>
        /// Keeps only the style and ignores the typeface, whereas Android applies both to the text.
        /// </summary>
        public void SetTypeface(Typeface typeface, TypefaceStyle style) => TypefaceStyle = style;

        public enum BufferType { Normal }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ToggleButton : Button
    {
        public ToggleButton(Context context) : base(context) { }
        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool Checked { get; set; }

        /// <summary>A click toggles the state before the listeners hear of it.</summary>
        public override bool PerformClick()
        {
            if (Enabled) Checked = !Checked;
            return base.PerformClick();
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public float Weight { get; }
        }
    }

    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context) { }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int width, int height, float weight) : base(width, height, weight) { }
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(int position) { Position = position; }
            public int Position { get; }
            public bool Handled { get; set; } = true;
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }

    public enum ChoiceMode { None = 0, Single = 1 }

    public class ListView : AdapterView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public BaseAdapter Adapter { get; set; }
        public ChoiceMode ChoiceMode { get; set; }
        public int CheckedItemPosition { get; private set; } = -1;
        public bool FastScrollEnabled { get; set; }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        /// <summary>Ignored while the list has no choice mode, as on Android.</summary>
        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.Single) CheckedItemPosition = value ? position : -1;
        }

        public bool PerformItemClick(int position)
        {
            SetItemChecked(position, true);
            ItemClick?.Invoke(this, new ItemClickEventArgs(position));
            return ItemClick != null;
        }

        public bool PerformItemLongClick(int position)
        {
            var args = new ItemLongClickEventArgs(position);
            ItemLongClick?.Invoke(this, args);
            return ItemLongClick != null && args.Handled;
        }
    }

    public class Spinner : AdapterView
    {
        BaseAdapter _adapter;

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int SelectedItemPosition { get; private set; } = -1;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        /// <summary>A new adapter selects its first item, which listeners hear of after the change.</summary>
        public BaseAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                SelectedItemPosition = -1;
                if (value != null && value.Count > 0) Host.Post(() => { if (_adapter == value && SelectedItemPosition < 0) SetSelection(0); });
            }
        }

        public void SetSelection(int position)
        {
            if (position == SelectedItemPosition) return;
            SelectedItemPosition = position;
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));
        }
    }

    public class ExpandableListView : ListView
    {
        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public BaseExpandableListAdapter ExpandableListAdapter { get; private set; }
        public event EventHandler<ChildClickEventArgs> ChildClick;

        /// <summary>
        /// Only stores the adapter here: ListView.Adapter is not set and no rows are built, so
        /// nothing is shown.
        /// </summary>
        public void SetAdapter(BaseExpandableListAdapter adapter) => ExpandableListAdapter = adapter;

        public bool PerformChildClick(int groupPosition, int childPosition)
        {
            ChildClick?.Invoke(this, new ChildClickEventArgs(groupPosition, childPosition));
            return ChildClick != null;
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(int groupPosition, int childPosition) { GroupPosition = groupPosition; ChildPosition = childPosition; }
            public int GroupPosition { get; }
            public int ChildPosition { get; }
            public bool Handled { get; set; } = true;
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public abstract class ArrayAdapter : BaseAdapter { }

    /// <summary>Shows each item's text in the framework's simple row layouts.</summary>
    public class ArrayAdapter<T> : ArrayAdapter
    {
        readonly Context _context;
        readonly int _resource;
        readonly IList<T> _items;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            _context = context;
            _resource = textViewResourceId;
            _items = objects;
        }

        public override int Count => _items.Count;
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(_context).Inflate(_resource, parent, false);
            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = _items[position]?.ToString();
            return view;
        }
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object
    {
        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract int GetChildrenCount(int groupPosition);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string _text;
        Toast(string text) { _text = text; }

        /// <summary>
        /// Context and duration are ignored here, whereas Android shows the toast on screen for a
        /// short or long time; Show only records the text in Host.Toasts.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(Host.GetString(resId));

        public void Show() => Host.Toast(_text);
    }
}

namespace Android.Webkit
{
    /// <summary>Keeps the page it was asked to load; the stand-in device has no renderer.</summary>
    public class WebView : View
    {
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public WebViewClient Client { get; private set; }

        public void SetWebViewClient(WebViewClient client) => Client = client;
        /// <summary>
        /// Only stores the URL: no page is fetched, so the WebViewClient set above never gets any
        /// callback, whereas Android's WebView loads the page and reports its progress to the
        /// client.
        /// </summary>
        public void LoadUrl(string url) => Url = url;
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool SupportZoom { get; private set; }
        public void SetSupportZoom(bool support) => SupportZoom = support;
    }

    public class WebViewClient : Java.Lang.Object { }
}
