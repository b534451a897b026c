// Stand-in for AndroidX.Core (ContextCompat, PermissionChecker, FileProvider), answered by the device stand-in.
using System;
using System.Linq;
using System.Xml.Linq;
using Android;
using Android.Content;
using Android.Content.PM;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            lock (Phone.Granted) return Phone.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }

    public static class PermissionChecker
    {
        public const int PermissionGranted = 0;

        public static int CheckSelfPermission(Context context, string permission) => (int)ContextCompat.CheckSelfPermission(context, permission);
    }

    public class FileProvider
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        // A content:// URI of a provider that the app's AndroidManifest.xml declares.
        public static global::Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (!Phone.ManifestOf(context).Descendants("provider").Any(p => ((string)p.Attribute(android + "authorities")).Split(';').Contains(authority)))
                throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            // Here the URI is just the authority plus the file name; the real FileProvider inserts
            // the configured path name and the relative path.
            return global::Android.Net.Uri.Parse("content://" + authority + "/" + System.IO.Path.GetFileName(file.Path));
        }
    }
}
