// Stand-in of Mono.Android's Android.App namespace: activities, the application context and
// dialogs, with the state the app reads back; the host side lives in Host.cs.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
    }

    public class Application : Context
    {
        /// <summary>The application context of the running app.</summary>
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        View _content;
        internal bool Resumed, Destroyed;

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public bool IsFinishing { get; internal set; }
        public int ThemeResId { get; private set; }
        public Window Window => new Window(this);
        public IWindowManager WindowManager { get; } = new DeviceWindowManager();
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public View ContentView => _content;
        public View CurrentFocus { get; internal set; }
        public override Context ApplicationContext => Application.Context;

        /// <summary>
        /// These lifecycle methods do nothing here, so an override that skips the base call goes
        /// unnoticed; Android throws SuperNotCalledException in that case.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => keyCode == Keycode.Back;
        public virtual void OnBackPressed() => Finish();

        internal void PerformCreate() => OnCreate(null);
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();

        public void SetContentView(int layoutResId) => _content = LayoutInflater.Inflate(layoutResId, null);
        public void SetTheme(int resId) => ThemeResId = resId;

        public T FindViewById<T>(int id) where T : View => _content?.FindViewById<T>(id);
        public View FindViewById(int id) => FindViewById<View>(id);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public void Finish()
        {
            IsFinishing = true;
            Host.Post(() => Host.Finish(this));
        }

        /// <summary>Runs at once on the UI thread, else posts to it.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Host.IsUiThread) action();
            else Host.Post(action);
        }

    }

    public class Window
    {
        readonly Activity _activity;
        internal Window(Activity activity) { _activity = activity; }
        public void SetTitle(string title) => _activity.Title = title;
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class Dialog : Java.Lang.Object
    {
        internal Activity Owner;
        public string TitleText { get; private set; }
        public string MessageText { get; protected set; }
        public bool Cancelable { get; private set; } = true;
        public bool IsShowing { get; private set; }

        public Dialog(Context context) { Owner = context as Activity; }

        public void SetTitle(string title) => TitleText = title;
        public void SetCancelable(bool flag) => Cancelable = flag;

        public void Show()
        {
            IsShowing = true;
            lock (Host.Dialogs) if (!Host.Dialogs.Contains(this)) Host.Dialogs.Add(this);
        }

        public void Dismiss()
        {
            IsShowing = false;
            lock (Host.Dialogs) Host.Dialogs.Remove(this);
        }

        /// <summary>
        /// Hide dismisses here, dropping the dialog from Host.Dialogs. In Android, hide only makes
        /// the window invisible and leaves the dialog undismissed, ready to show again.
        /// </summary>
        public void Hide() => Dismiss();
    }

    public class AlertDialog : Dialog
    {
        public readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons =
            new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        public const int ButtonPositive = -1, ButtonNegative = -2;

        public AlertDialog(Context context) : base(context) { }

        public void SetMessage(string message) => MessageText = message;

        /// <summary>Presses a button as the user would: its handler runs, then the dialog closes.</summary>
        public void Press(int which)
        {
            if (!Buttons.TryGetValue(which, out var button)) return;
            // Dismiss runs before the handler, so the handler sees IsShowing false. Android calls
            // the click listener first and dismisses the dialog afterwards.
            Dismiss();
            button.Handler?.Invoke(this, new DialogClickEventArgs(which));
        }

        public class Builder
        {
            readonly AlertDialog _dialog;
            public Builder(Context context) { _dialog = new AlertDialog(context); }
            public Builder SetTitle(string title) { _dialog.SetTitle(title); return this; }
            public Builder SetMessage(string message) { _dialog.SetMessage(message); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.Buttons[ButtonPositive] = (text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.Buttons[ButtonNegative] = (text, handler); return this; }
            public AlertDialog Show() { _dialog.Show(); return _dialog; }
        }
    }

    public enum ProgressDialogStyle { Spinner, Horizontal }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public bool Indeterminate { get; set; }
        public int Max { get; set; } = 100;
        public int Progress { get; set; }
        public ProgressDialogStyle Style { get; private set; }
        public void SetProgressStyle(ProgressDialogStyle style) => Style = style;
    }
}
