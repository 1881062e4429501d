// Stand-in of the Android device: starts the app's MainLauncher activity (or hands it a link),
// prints the current screen in text and carries out one user action a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Device
{
    public class Device
    {
        readonly Assembly _app;
        int _toastsSeen, _viewedSeen;

        public Device(Assembly app) { _app = app; }

        /// <summary>A fresh start of the app, optionally through a link.</summary>
        public string Start(string link = null)
        {
            Host.Reset();
            _toastsSeen = _viewedSeen = 0;
            Host.Launch(_app, link);
            Host.WaitIdle();
            return Screen();
        }

        /// <summary>Carries out one command and returns the screen after it.</summary>
        public string Do(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3);
            string Arg(int i) => words.Length > i ? words[i] : "";
            int Num(int i) => int.Parse(Arg(i));
            switch (words[0])
            {
                case "tap": Host.Run(() => Find<View>(Arg(1)).PerformClick()); break;
                case "type":
                    Host.Run(() =>
                    {
                        var box = Find<TextView>(Arg(1));
                        box.RequestFocus();
                        box.Text = Arg(2);
                    });
                    break;
                case "pick":
                    Host.Run(() =>
                    {
                        var view = Find<View>(Arg(1));
                        if (view is Spinner spinner) spinner.SetSelection(Num(2));
                        else ((ListView)view).PerformItemClick(Num(2));
                    });
                    break;
                case "hold": Host.Run(() => Find<ListView>(Arg(1)).PerformItemLongClick(Num(2))); break;
                case "child":
                    var numbers = Arg(2).Split(' ');
                    Host.Run(() => Find<ExpandableListView>(Arg(1)).PerformChildClick(int.Parse(numbers[0]), int.Parse(numbers[1])));
                    break;
                case "ok": Host.Run(() => (Host.CurrentDialog as AlertDialog)?.Press(AlertDialog.ButtonPositive)); break;
                case "cancel": Host.Run(() => (Host.CurrentDialog as AlertDialog)?.Press(AlertDialog.ButtonNegative)); break;
                case "back": Host.Back(); break;
                case "start":
                    var type = _app.GetTypes().Single(t => t.Name == Arg(1) && typeof(Activity).IsAssignableFrom(t));
                    Host.Run(() => Application.Context.StartActivity(new Intent(Application.Context, type)));
                    break;
                case "screen": break;
                default: throw new ArgumentException("unknown command: " + words[0]);
            }
            Host.WaitIdle();
            return Screen();
        }

        /// <summary>A view of the current screen by its id name; it must be shown.</summary>
        public static T Find<T>(string idName) where T : View
        {
            var view = Host.Current?.FindViewById<View>(Host.ResourceId("Id", idName));
            if (view == null || !view.IsShown) throw new ArgumentException("no view " + idName + " on the screen");
            return (T)view;
        }

        /// <summary>Title, shown views with their id names and texts, list rows, the dialog, new toasts.</summary>
        public string Screen() => Host.Run(() =>
        {
            var text = new StringBuilder();
            var activity = Host.Current;
            text.AppendLine(activity == null ? "== (no activity) ==" : "== " + activity.Title + " (" + activity.GetType().Name + ") ==");
            if (activity?.ContentView != null) Describe(activity.ContentView, text, "");
            foreach (var intent in Host.Viewed.Skip(_viewedSeen)) text.AppendLine("-- viewer: " + intent.Data + " (" + intent.Type + ")");
            _viewedSeen = Host.Viewed.Count;
            if (Host.CurrentDialog is AlertDialog dialog)
            {
                var buttons = string.Concat(dialog.Buttons.OrderBy(b => b.Key).Select(b => " [" + b.Value.Text + "]"));
                var progress = dialog is ProgressDialog p && !p.Indeterminate ? " " + p.Progress + "%" : "";
                text.AppendLine("-- dialog: " + dialog.TitleText + ": " + dialog.MessageText + progress + buttons);
            }
            lock (Host.Toasts)
            {
                foreach (var toast in Host.Toasts.Skip(_toastsSeen)) text.AppendLine("-- toast: " + toast);
                _toastsSeen = Host.Toasts.Count;
            }
            foreach (var crash in Host.Crashes) text.AppendLine("-- crash: " + crash.GetType().Name + ": " + crash.Message);
            return text.ToString();
        });

        static void Describe(View view, StringBuilder text, string indent)
        {
            if (!view.IsShown) return;
            var name = view.Id == 0 ? "" : "[" + (Host.ResourceName("Id", view.Id) ?? view.Id.ToString()) + "] ";
            switch (view)
            {
                case ExpandableListView expandable:
                    text.AppendLine(indent + name + "expandable list:");
                    var groups = expandable.ExpandableListAdapter;
                    for (int g = 0; g < (groups?.GroupCount ?? 0); g++)
                    {
                        text.AppendLine(indent + "  " + g + ": " + Texts(groups.GetGroupView(g, true, null, expandable)));
                        for (int c = 0; c < groups.GetChildrenCount(g); c++)
                            text.AppendLine(indent + "    " + g + "." + c + ": " + Texts(groups.GetChildView(g, c, false, null, expandable)));
                    }
                    return;
                case ListView list:
                    text.AppendLine(indent + name + "list:");
                    for (int i = 0; i < (list.Adapter?.Count ?? 0); i++)
                        text.AppendLine(indent + "  " + i + ": " + (list.CheckedItemPosition == i ? "(x) " : "") + Texts(list.Adapter.GetView(i, null, list)));
                    return;
                case Spinner spinner:
                    var items = Enumerable.Range(0, spinner.Adapter?.Count ?? 0)
                        .Select(i => (spinner.SelectedItemPosition == i ? "(x) " : "") + Texts(spinner.Adapter.GetDropDownView(i, null, spinner)));
                    text.AppendLine(indent + name + "spinner: " + string.Join(" | ", items) + (spinner.Enabled ? "" : " (disabled)"));
                    return;
                case WebView web:
                    text.AppendLine(indent + name + "web: " + web.Url);
                    return;
                case ToggleButton toggle:
                    text.AppendLine(indent + name + (toggle.Checked ? "[x] " : "[ ] ") + toggle.Text);
                    return;
                case EditText edit:
                    text.AppendLine(indent + name + "edit: \"" + (edit.IsPassword ? new string('*', edit.Text.Length) : edit.Text) + "\" (" + edit.Hint + ")" + (edit.Enabled ? "" : " (disabled)"));
                    return;
                case Button button:
                    text.AppendLine(indent + name + "<" + button.Text + ">" + (button.Enabled ? "" : " (disabled)"));
                    return;
                case TextView label:
                    if (label.Text != "" || name != "") text.AppendLine(indent + name + label.Text);
                    return;
                case ViewGroup group:
                    foreach (var child in group.Children) Describe(child, text, indent);
                    return;
            }
        }

        static string Texts(View row)
        {
            var texts = new List<string>();
            void Walk(View v)
            {
                if (!v.IsShown) return;
                if (v is TextView t && t.Text != "") texts.Add(t.Text);
                if (v is ViewGroup g) foreach (var c in g.Children) Walk(c);
            }
            Walk(row);
            return string.Join(" | ", texts);
        }

        public static int Main(string[] args)
        {
            var app = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SpecDroid.dll"));
            var device = new Device(app);
            Console.WriteLine(device.Start(args.FirstOrDefault()));
            Console.WriteLine("commands: tap ID | type ID TEXT | pick ID N | hold ID N | child ID G C | ok | cancel | back | screen | start ACTIVITY | quit");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim() == "") continue;
                try { Console.WriteLine(device.Do(line)); }
                catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
            }
            return 0;
        }
    }
}
