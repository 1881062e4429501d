// Stand-in of Mono.Android's Android.Content namespaces: Context, Intent, the package manager
// (read from the app's manifest), resources and assets of the one stand-in device.
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";

        public virtual Context ApplicationContext => Application.Context;
        public AssetManager Assets { get; } = new AssetManager();
        public Resources Resources { get; } = new Resources();
        public PackageManager PackageManager { get; } = new PackageManager();
        public string PackageName => (string)Host.Manifest.Attribute("package");

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                default: return null;
            }
        }

        /// <summary>The target is resolved now (an implicit intent that nothing takes throws); the start runs on the UI thread.</summary>
        public void StartActivity(Intent intent)
        {
            var type = intent.Component ?? Host.Resolve(intent);
            Host.Post(() => Host.StartActivity(intent, type));
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NoHistory = 0x40000000,
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
        BroughtToFront = 0x400000,
        ReorderToFront = 0x20000,
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        public Intent(Context context, Type type) { Component = type; }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public Type Component { get; }
        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }

        /// <summary>
        /// All three keys always print, empty when unset; Android's Intent.toString leaves out the
        /// parts that are not set.
        /// </summary>
        public override string ToString() => "Intent { act=" + Action + " dat=" + Data + " typ=" + Type + " }";
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80 }

    public enum ScreenOrientation { Landscape = 0, Portrait = 1, ReverseLandscape = 8, ReversePortrait = 9 }

    public enum PackageInfoFlags { }

    public class PackageInfo
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager
    {
        /// <summary>
        /// Both arguments are ignored, and the app's own manifest is read for any name; Android
        /// throws NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            new PackageInfo { VersionName = (string)Host.Manifest.Attribute(Host.AndroidNs + "versionName") };
    }
}

namespace Android.Content.Res
{
    public class Configuration { }

    public class Resources
    {
        /// <summary>The stand-in device: a 1080x1920 portrait phone at xxhdpi.</summary>
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = Android.Util.DisplayMetrics.Device();
    }

    public class ColorStateList : Java.Lang.Object
    {
        public Android.Graphics.Color DefaultColor { get; private set; }
        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList { DefaultColor = color };
    }

    public class AssetManager
    {
        /// <summary>Opens a file that the app packaged under Assets/.</summary>
        public Stream Open(string fileName) => File.OpenRead(Host.AssetPath(fileName));
    }
}
