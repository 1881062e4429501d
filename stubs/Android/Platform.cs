// Stand-in of the smaller Mono.Android namespaces the app uses (Android.OS, Util, Graphics, Net,
// Runtime, Resource, Support.V4.Content, Java.Lang, Java.IO): one stand-in device's values, and
// Java.Lang.Object with Xamarin's string conversions.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public static implicit operator Object(string value) => value == null ? null : new JavaString(value);
        public static explicit operator string(Object value) => value?.ToString();

        public void Dispose() => Dispose(true);
        /// <summary>
        /// Does nothing in this stub, whereas Xamarin's Java.Lang.Object releases its handle to the
        /// Java peer when disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }

        sealed class JavaString : Object
        {
            readonly string _value;
            public JavaString(string value) { _value = value; }
            public override string ToString() => _value;
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
        /// <summary>
        /// Ignores the argument and only reports whether the file exists, whereas Java's
        /// File.setReadable changes the owner's read permission and returns whether that succeeded.
        /// </summary>
        public bool SetReadable(bool readable) => System.IO.File.Exists(AbsolutePath);
    }
}

namespace Android
{
    /// <summary>The framework's own resources (values as on Android).</summary>
    public sealed class Resource
    {
        public sealed class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItemChecked = 17367045;
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
        }

        public sealed class Id
        {
            public const int Text1 = 16908308;
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public interface IBinder { }

    public class Binder : Java.Lang.Object, IBinder { }

    /// <summary>The stand-in device's build.</summary>
    public static class Build
    {
        public static string Serial => "STANDIN0001";

        public static class VERSION
        {
            public static string Codename => "REL";
            public static string Sdk => "29";
        }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Pt = 3 }

    public interface IAttributeSet { }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int HeightPixels { get; set; }
        public int WidthPixels { get; set; }
        public float Density { get; set; }

        internal static DisplayMetrics Device() => new DisplayMetrics { HeightPixels = 1920, WidthPixels = 1080, Density = 3f };

        internal void CopyFrom(DisplayMetrics other)
        {
            HeightPixels = other.HeightPixels;
            WidthPixels = other.WidthPixels;
            Density = other.Density;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public byte R, G, B;

        /// <summary>
        /// This stub has no alpha channel, whereas Xamarin's Color carries A as well, and Rgb makes
        /// it opaque with A at 255.
        /// </summary>
        public static Color Rgb(int red, int green, int blue) => new Color { R = (byte)red, G = (byte)green, B = (byte)blue };

        public static Color Black => Rgb(0, 0, 0);
        public static Color White => Rgb(255, 255, 255);
        public static Color DarkRed => Rgb(139, 0, 0);
        public static Color Silver => Rgb(192, 192, 192);
        public static Color Lime => Rgb(0, 255, 0);

        public override string ToString() => $"#{R:X2}{G:X2}{B:X2}";
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1 }

    public class Typeface : Java.Lang.Object
    {
        public static Typeface Default { get; } = new Typeface();
    }
}

namespace Android.Net
{
    /// <summary>scheme://host/segments, as far as the app reads it.</summary>
    public class Uri : Java.Lang.Object
    {
        readonly string _text;
        Uri(string text) { _text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => _text.Contains(':') ? _text.Substring(0, _text.IndexOf(':')) : null;

        string[] Parts => _text.Contains("://") ? _text.Substring(_text.IndexOf("://") + 3).Split('/') : new string[0];

        public string Host => Parts.Length > 0 && Parts[0] != "" ? Parts[0] : null;

        public string LastPathSegment => Parts.Skip(1).LastOrDefault(p => p != "");

        public override string ToString() => _text;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// Always true here, whereas Android reports the network's real state; going offline shows
        /// only through ActiveNetworkInfo returning null.
        /// </summary>
        public bool IsAvailable => true;
        public bool IsConnectedOrConnecting => true;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>Null while the device is offline.</summary>
        public NetworkInfo ActiveNetworkInfo => Android.App.Host.Online ? new NetworkInfo() : null;
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        /// <summary>An application's ids are final already: nothing to update.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.Support.V4.Content
{
    public static class FileProvider
    {
        /// <summary>
        /// content://authority/name/relative-path for a file under one of the provider's
        /// files-path roots (the app's files folder); other files are refused as on Android.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            var provider = Host.Manifest.Descendants("provider").First(p => (string)p.Attribute(Host.AndroidNs + "authorities") == authority);
            var paths = (string)provider.Element("meta-data").Attribute(Host.AndroidNs + "resource");
            var files = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Reads only files-path roots, whereas the support library's FileProvider also accepts
            // cache-path, external-path and the other root kinds.
            foreach (var root in XDocument.Load(Path.Combine(Host.AppDir, "Resources", "xml", paths.Substring(5) + ".xml")).Root.Elements("files-path"))
            {
                var folder = Path.GetFullPath(Path.Combine(files, (string)root.Attribute("path") ?? "")).TrimEnd('/') + "/";
                if (file.AbsolutePath.StartsWith(folder))
                    return Android.Net.Uri.Parse("content://" + authority + "/" + (string)root.Attribute("name") + "/" + file.AbsolutePath.Substring(folder.Length));
            }
            throw new ArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
        }
    }
}
