// Stand-in of the Android host (the system side of Mono.Android): one UI thread with its looper,
// the activity back stack, intent resolution, dialogs and toasts, and the app's packaged resources
// (layouts, strings, assets, manifest) read from the folder of the app's assembly.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Views;

namespace Android.App
{
    public static class Host
    {
        static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        static readonly Thread UiThread;
        static readonly UiContext Context = new UiContext();
        static int _outstanding, _running;

        public static Assembly App { get; private set; }
        public static string AppDir => Path.GetDirectoryName(new Uri(App.CodeBase).LocalPath);
        public static readonly List<Activity> Stack = new List<Activity>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        public static readonly List<string> Toasts = new List<string>();
        /// <summary>Intents handed to the device's own viewer (a content URI with a MIME type).</summary>
        public static readonly List<Intent> Viewed = new List<Intent>();
        /// <summary>Exceptions that reached the looper: on a device they would crash the app.</summary>
        public static readonly List<Exception> Crashes = new List<Exception>();
        /// <summary>The device's network state.</summary>
        public static bool Online = true;

        static Host()
        {
            UiThread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(Context);
                foreach (var action in Queue.GetConsumingEnumerable())
                {
                    Interlocked.Increment(ref _running);
                    try { action(); }
                    catch (Exception e) { lock (Crashes) Crashes.Add(e); Console.WriteLine("FATAL EXCEPTION: " + e); }
                    finally { Interlocked.Decrement(ref _running); }
                }
            }) { IsBackground = true, Name = "main" };
            UiThread.Start();
        }

        public static bool IsUiThread => Thread.CurrentThread == UiThread;

        public static void Post(Action action) => Queue.Add(action);

        /// <summary>Runs the action on the UI thread and waits for it; its exception is thrown here.</summary>
        public static void Run(Action action)
        {
            if (IsUiThread) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) throw new TargetInvocationException(error);
        }

        public static T Run<T>(Func<T> func)
        {
            var result = default(T);
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>
        /// Waits until the looper, the app's asynchronous operations and its progress dialogs have
        /// been quiet for a moment; false when that did not happen within the timeout.
        /// </summary>
        public static bool WaitIdle(int timeoutMs = 30000, int quietMs = 250)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < deadline)
            {
                bool busy = Queue.Count > 0 || _running > 0 || _outstanding > 0;
                lock (Dialogs) busy |= Dialogs.Any(d => d is ProgressDialog);
                if (busy) quietSince = DateTime.UtcNow;
                else if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMs) return true;
                Thread.Sleep(20);
            }
            return false;
        }

        /// <summary>Loads the app and starts its MainLauncher activity, or resolves a link to the activity that takes it.</summary>
        public static void Launch(Assembly app, string link = null)
        {
            Load(app);
            Intent intent;
            if (link != null)
                intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(link));
            else
                intent = new Intent(Application.Context, ActivityTypes().First(t => Attr(t)?.MainLauncher == true));
            Post(() => Application.Context.StartActivity(intent));
        }

        public static void Load(Assembly app)
        {
            App = app;
            _strings = null; _manifest = null; _resources = null;
        }

        /// <summary>Ends every activity and forgets what the screen showed: a fresh start of the app's process.</summary>
        public static void Reset()
        {
            Run(() =>
            {
                foreach (var a in Stack.ToList()) Destroy(a);
                Stack.Clear();
                lock (Dialogs) Dialogs.Clear();
                lock (Toasts) Toasts.Clear();
                Viewed.Clear();
            });
            lock (Crashes) Crashes.Clear();
            Online = true;
        }

        public static Activity Current => Stack.LastOrDefault(a => !a.IsFinishing);

        public static Dialog CurrentDialog
        {
            get { lock (Dialogs) return Dialogs.LastOrDefault(); }
        }

        /// <summary>The Back key: OnKeyDown, then OnBackPressed.</summary>
        public static void Back()
        {
            Run(() =>
            {
                var dialog = CurrentDialog;
                if (dialog != null)
                {
                    if (dialog.Cancelable) dialog.Dismiss();
                    return;
                }
                var current = Current;
                if (current == null) return;
                current.OnKeyDown(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back));
                current.OnBackPressed();
            });
        }

        static IEnumerable<Type> ActivityTypes() =>
            App.GetTypes().Where(t => typeof(Activity).IsAssignableFrom(t) && Attr(t) != null);

        static ActivityAttribute Attr(Type t) => t.GetCustomAttribute<ActivityAttribute>();

        /// <summary>Called on the UI thread with the type that Context.StartActivity resolved; null is the device's viewer.</summary>
        internal static void StartActivity(Intent intent, Type type)
        {
            if (type == null)
            {
                Viewed.Add(intent);
                Console.WriteLine("Viewer: " + intent.Data + " (" + intent.Type + ")");
                return;
            }
            var previous = Current;
            if ((intent.Flags & ActivityFlags.ClearTop) != 0)
            {
                int index = Stack.FindIndex(a => a.GetType() == type && !a.IsFinishing);
                if (index >= 0)
                    foreach (var a in Stack.Skip(index).ToList()) Destroy(a);
            }
            if (previous != null && !previous.IsFinishing && previous.Resumed)
            {
                previous.Resumed = false;
                previous.PerformPause();
            }
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.Title = Attr(type).Label;
            Stack.Add(activity);
            activity.PerformCreate();
            if (activity.IsFinishing) return;
            activity.Resumed = true;
            activity.PerformResume();
            if (previous != null && !previous.IsFinishing)
            {
                previous.PerformStop();
                if (Attr(previous.GetType()).NoHistory || (previous.Intent.Flags & ActivityFlags.NoHistory) != 0)
                    Destroy(previous);
            }
        }

        /// <summary>
        /// Matches an implicit intent against the app's intent filters. A content URI with a MIME
        /// type goes to the device's own viewer (null); anything else is not found.
        /// </summary>
        internal static Type Resolve(Intent intent)
        {
            foreach (var type in ActivityTypes())
                foreach (var filter in type.GetCustomAttributes<IntentFilterAttribute>())
                    if (filter.Actions.Contains(intent.Action)
                        && (filter.DataScheme == null || filter.DataScheme == intent.Data?.Scheme))
                        return type;
            if (intent.Action == Intent.ActionView && intent.Data?.Scheme == "content" && intent.Type != null)
                return null;
            throw new ActivityNotFoundException("No Activity found to handle " + intent);
        }

        internal static void Finish(Activity activity)
        {
            if (activity.Destroyed) return;
            bool wasTop = Stack.LastOrDefault() == activity;
            Destroy(activity);
            var below = Current;
            if (wasTop && below != null && !below.Resumed)
            {
                below.Resumed = true;
                below.PerformResume();
            }
        }

        static void Destroy(Activity activity)
        {
            if (activity.Destroyed) return;
            activity.IsFinishing = true;
            activity.Destroyed = true;
            if (activity.Resumed) { activity.Resumed = false; activity.PerformPause(); }
            activity.PerformStop();
            activity.PerformDestroy();
            Stack.Remove(activity);
            lock (Dialogs) Dialogs.RemoveAll(d => d.Owner == activity);
        }

        internal static void Toast(string text)
        {
            lock (Toasts) Toasts.Add(text);
            Console.WriteLine("Toast: " + text);
        }

        #region Packaged resources

        static Dictionary<string, Dictionary<string, int>> _resources;
        static Dictionary<string, string> _strings;
        static XElement _manifest;

        static Dictionary<string, int> Resources(string kind)
        {
            if (_resources == null)
            {
                var attr = App.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>();
                var designer = App.GetType(attr.FullName);
                _resources = designer.GetNestedTypes().ToDictionary(t => t.Name, t => t
                    .GetFields(BindingFlags.Public | BindingFlags.Static)
                    .Where(f => f.FieldType == typeof(int))
                    .ToDictionary(f => f.Name, f => (int)f.GetValue(null)));
            }
            return _resources.TryGetValue(kind, out var map) ? map : new Dictionary<string, int>();
        }

        /// <summary>The name of an id, layout or string of the app's Resource class; null where it has none.</summary>
        public static string ResourceName(string kind, int value) =>
            App == null ? null : Resources(kind).FirstOrDefault(p => p.Value == value).Key;

        public static int ResourceId(string kind, string name) =>
            Resources(kind).TryGetValue(name.Replace('.', '_'), out var id) ? id : 0;

        internal static XElement Layout(int id)
        {
            var name = ResourceName("Layout", id) ?? throw new InvalidOperationException("Resource ID #0x" + id.ToString("x") + " is not a layout");
            return XDocument.Load(Path.Combine(AppDir, "Resources", "layout", name + ".xml")).Root;
        }

        public static string GetString(int id)
        {
            if (_strings == null)
                _strings = XDocument.Load(Path.Combine(AppDir, "Resources", "values", "strings.xml")).Root
                    .Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
            return _strings[ResourceName("String", id)];
        }

        internal static XElement Manifest => _manifest ??= XDocument.Load(Path.Combine(AppDir, "AndroidManifest.xml")).Root;

        internal static XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        internal static string AssetPath(string name) => Path.Combine(AppDir, "Assets", name);

        #endregion

        /// <summary>
        /// The UI thread's context: posts to the looper and counts the asynchronous operations
        /// (WebClient calls, async void handlers) that are still running.
        /// </summary>
        sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Queue.Add(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref _outstanding);
            public override void OperationCompleted() => Interlocked.Decrement(ref _outstanding);
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
