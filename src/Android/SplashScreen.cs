/*
 * Acts as the launcher activity: it shows the splash theme, immediately starts MainActivity and
 * finishes. NoHistory keeps it off the back stack, so pressing Back in MainActivity does not
 * return to it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using com.zenrerio.app.Droid;

namespace com.zenrerio.app
{
    [Activity(Label = "全品荐", Icon = "@drawable/icon", Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    class SplashScreen : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            DelayedNavigation();
        }

        void DelayedNavigation()
        {
            Intent intent = new Intent(this, typeof(MainActivity));
            StartActivity(intent);
            Finish();
        }
    }
}
