// Stand-in for Mono.Android (Xamarin.Android's binding of the Android SDK) and for the device that runs it:
// no Android device is to be had here. Activities are created and started in this process, the user's answers
// to dialogs come from Phone's settings, and each activity started and each toast shown is printed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android
{
    // The device: settings that a run or test may change, and what it was asked to show.
    public static class Phone
    {
        public static readonly HashSet<string> Granted = new HashSet<string>();
        public static bool UserAllows = true;
        public static bool InstallsAllowed;
        public static bool Online = true;
        public static readonly List<Intent> Opened = new List<Intent>();
        public static readonly List<string> Toasts = new List<string>();

        // The launcher: starts the activity that the app marks MainLauncher.
        public static void Launch(Assembly app)
        {
            Start(new Intent(null, ActivityOf(app, a => a.MainLauncher)));
        }

        // The app's activity class whose [Activity] matches, as the system resolves a component.
        internal static System.Type ActivityOf(Assembly app, Func<ActivityAttribute, bool> match)
        {
            return app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>() is ActivityAttribute a && match(a));
        }

        /// <summary>
        /// The new activity's OnCreate runs on the caller's thread before this returns, unlike
        /// Android, where StartActivity returns first and onCreate runs later on the main thread.
        /// </summary>
        internal static void Start(Intent intent)
        {
            // An intent without a component is only printed and recorded in Opened; Android would
            // open a matching app's activity, or throw ActivityNotFoundException if none matches.
            if (intent.Component == null)
            {
                Console.WriteLine($"open: {intent.Action} {intent.Data} {intent.Type}");
                lock (Opened) Opened.Add(intent);
                return;
            }
            Console.WriteLine("activity: " + intent.Component.Name);
            ((Activity)Activator.CreateInstance(intent.Component)).Create(intent);
        }

        // The user answers a dialog later, on another thread.
        internal static void Later(Action<bool> answer)
        {
            new Thread(() => { Thread.Sleep(100); answer(UserAllows); }).Start();
        }

        internal static XElement ManifestOf(Context context)
        {
            return XElement.Load(context.GetType().Assembly.GetManifestResourceStream("AndroidManifest.xml"));
        }
    }

    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
            public const string RequestInstallPackages = "android.permission.REQUEST_INSTALL_PACKAGES";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public class Activity : Context
    {
        public Intent Intent { get; private set; }
        public Context BaseContext => this;

        internal void Create(Intent intent)
        {
            Intent = intent;
            OnCreate(null);
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        /// <summary>
        /// Always returns true and changes nothing; on Android the call returns whether the feature
        /// is supported, and the feature alters the window.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        /// <summary>
        /// Only prints; Android's Finish actually closes the activity.
        /// </summary>
        public void Finish() => Console.WriteLine("finish: " + GetType().Name);

        // The permission dialog: what the user allows is granted (the storage group together), then reported.
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // The answer, and OnRequestPermissionsResult, arrive on a background thread about 100
            // ms later, unlike Android, which calls back on the main thread.
            Phone.Later(allow =>
            {
                if (allow)
                {
                    lock (Phone.Granted)
                    {
                        Phone.Granted.UnionWith(permissions);
                        if (permissions.Contains(Manifest.Permission.WriteExternalStorage))
                            Phone.Granted.Add(Manifest.Permission.ReadExternalStorage);
                    }
                }
                OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => allow ? Permission.Granted : Permission.Denied).ToArray());
            });
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        // The only screen asked for a result: Settings.ActionManageUnknownAppSources.
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Console.WriteLine("activity: " + intent.Action);
            // The intent's target is ignored, and OnActivityResult runs on a background thread
            // rather than on Android's main thread.
            Phone.Later(allow =>
            {
                Phone.InstallsAllowed |= allow;
                OnActivityResult(requestCode, allow ? Result.Ok : Result.Canceled, null);
            });
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
    }
}

namespace Android.Content
{
    public abstract class Context
    {
        public string PackageName => (string)Phone.ManifestOf(this).Attribute("package");
        public PackageManager PackageManager { get; } = new PackageManager();

        public void StartActivity(Intent intent) => Phone.Start(intent);
    }

    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 0x1, NewTask = 0x10000000 }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent(Context packageContext, System.Type type) { Component = type; }
        public Intent(string action, Android.Net.Uri uri = null) { Action = action; Data = uri; }

        public System.Type Component { get; }
        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value : null;

        /// <summary>
        /// Returns the intent unchanged and ignores the flags, unlike Android's SetFlags, which
        /// stores them.
        /// </summary>
        public Intent SetFlags(ActivityFlags flags) => this;

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    public enum LaunchMode { SingleTop = 1, SingleTask = 2 }
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public class PackageManager
    {
        public bool CanRequestPackageInstalls() => Phone.InstallsAllowed;
    }
}

namespace Android.OS
{
    public class Bundle { }

    public enum BuildVersionCodes { N = 24, O = 26 }

    public static class Build
    {
        public static class VERSION
        {
            // The device's API level.
            public static BuildVersionCodes SdkInt { get; set; } = (BuildVersionCodes)34;
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short, Long }

    public class Toast
    {
        readonly string text;

        Toast(string text) { this.text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show()
        {
            Console.WriteLine("toast: " + text);
            lock (Phone.Toasts) Phone.Toasts.Add(text);
        }
    }
}

namespace Android.Views
{
    public enum WindowFeatures { NoTitle = 1 }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionManageUnknownAppSources = "android.settings.MANAGE_UNKNOWN_APP_SOURCES";
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string uri;

        Uri(string uri) { this.uri = uri; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => uri;
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string pathname) { Path = pathname; }

        public string Path { get; }
    }
}

namespace Java.Net
{
    public class URL
    {
        readonly System.Uri uri;

        public URL(string spec) { uri = new System.Uri(spec); }

        public HttpURLConnection OpenConnection() => new HttpURLConnection(uri);
    }

    // A real HTTP GET through HttpClient.
    public class HttpURLConnection
    {
        static readonly HttpClient client = new HttpClient();
        readonly System.Uri uri;
        HttpResponseMessage response;

        internal HttpURLConnection(System.Uri uri) { this.uri = uri; }

        public void Connect()
        {
            response = client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult();
        }

        public System.IO.Stream InputStream => (int)response.StatusCode >= 400
            ? throw new System.IO.FileNotFoundException(uri.ToString())
            : response.Content.ReadAsStream();

        /// <summary>
        /// A length above int.MaxValue wraps in this cast, whereas Java's getContentLength gives -1
        /// in that case.
        /// </summary>
        public int ContentLength => (int)(response.Content.Headers.ContentLength ?? -1);
    }
}
