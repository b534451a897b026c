// Stand-ins for the plugins that MainActivity starts: Xamarin.Essentials, Plugin.CurrentActivity,
// Plugin.Permissions and Rg.Plugins.Popup. Only CrossCurrentActivity keeps anything: the current activity.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle) { }

        /// <summary>
        /// Empty here, whereas the real Essentials method completes that library's pending
        /// permission requests.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Activity Activity { get; private set; }

        public void Init(Activity activity, Bundle bundle) { Activity = activity; }
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(Context context) { }
    }
}
