/*
 * Hosts the activities that connect the shared Xamarin.Forms app to platform services.
 * AliPayActivity is a translucent activity with no title. It runs the payment call on a worker
 * thread, turns the result into a toast and an AliInfo.am_支付结果 callback, then closes. MainActivity
 * starts the Forms app and publishes itself in the static PA. It relays runtime permission results
 * to the static am and unknown-sources settings results to InstallPermissionResult. am must be set
 * before a permission request, because the result goes to whatever am holds.
 */
using System;
using System.Linq;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Plugin.CurrentActivity;
using AndroidX.Core.Content;

using static Android.OS.Build;
using com.zenrerio.app.Helper;
using Com.Alipay.Sdk.App;




namespace com.zenrerio.app.Droid
{
    [Activity(Theme = "@android:style/Theme.Translucent", LaunchMode = LaunchMode.SingleTop, Label = "AliPayActivity")]
    class AliPayActivity : Activity
    {



        protected override void OnCreate(Bundle savedInstanceState)
        {


            base.OnCreate(savedInstanceState);

            base.RequestWindowFeature(WindowFeatures.NoTitle);


            string orderInfo = this.Intent.GetStringExtra("orderInfo");


            // The payment call runs on a separate thread, and orderInfo is passed as that thread's
            // start argument.
            System.Threading.Thread t = new System.Threading.Thread(Pay);

            t.Start(orderInfo);




        }

        /// <summary>
        /// The result string is checked for "6001", then "9000", then "4000"; the first match wins,
        /// and any other result is reported as a failure. The toast and callback are posted to the
        /// main thread because this method runs on the worker thread.
        /// </summary>
        void Pay(object orderObj)
        {
            string orderInfo = orderObj.ToString();

            PayTask task = new PayTask(this);



            string str = task.Pay(orderInfo);

            if (str.Contains("6001"))
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
              {
                  Toast.MakeText(Xamarin.Forms.Forms.Context, "取消支付", ToastLength.Short).Show();
                  AliInfo.am_支付结果.OnCancel("", "取消支付");

              });


            }
            else if (str.Contains("9000"))
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    Toast.MakeText(Xamarin.Forms.Forms.Context, "支付成功", ToastLength.Short).Show();
                    AliInfo.am_支付结果.OnCompletion("", "支付成功");

                });

            }
            else if (str.Contains("4000"))
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
             {
                 Toast.MakeText(Xamarin.Forms.Forms.Context, "支付失败", ToastLength.Short).Show();
                 AliInfo.am_支付结果.OnCancel("", "取消支付");

             });

            }
            else
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    Toast.MakeText(Xamarin.Forms.Forms.Context, "支付失败", ToastLength.Short).Show();
                    AliInfo.am_支付结果.OnCancel("", "支付失败");

                });

            }



            // Finish does not wait for the posted UI work, so the translucent activity can close
            // before the toast appears.
            Finish();
        }


    }

    [Activity(Label = "全品荐", Icon = "@drawable/icon", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, Theme = "@style/MainTheme")]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Set in OnCreate and used by the helper classes to start activities and check
        /// permissions; null until the first OnCreate.
        /// </summary>
        public static MainActivity PA;
        /// <summary>
        /// Receives the next permission result; a newer request replaces the earlier one.
        /// </summary>
        public static AsyncMsg am;


        public delegate void RequestEventHandler(string Message);



        /// <summary>
        /// Raised from OnActivityResult for request code 10086, with empty text on success or a
        /// message on failure. installApkClass subscribes to it.
        /// </summary>
        public static event RequestEventHandler InstallPermissionResult;
        public static void OnInstallPermissionResult(string Message)
        {
            if (InstallPermissionResult != null)
            {
                InstallPermissionResult(Message);
            }


        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            PA = this;

            Rg.Plugins.Popup.Popup.Init(this);

            CrossCurrentActivity.Current.Init(this, savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            LoadApplication(new App());
        }

        /// <summary>
        /// The system and library handlers are notified first. After that, only the first entries
        /// of permissions and grantResults are read, which fits the single-permission arrays that
        /// RequestPermission and installApkClass send. The surrounding catch absorbs an empty array
        /// or an unset am.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);



            try
            {
                //检查是否拿到指定权限 
                if (grantResults[0] == Permission.Denied)
                {
                    if (permissions[0].Contains("android.permission.WRITE_EXTERNAL_STORAGE"))
                    {
                        am.OnCancel(null, "当前设备存储权限已被禁止无法升级，请到应用权限管理手动开启权限");
                    }
                    else
                    {
                        am.OnCancel(null, "当前权限已被禁止，请到应用权限管理手动开启权限");
                    }

                }
                else
                {
                    //拿到权限，实现业务功能 
                    am.OnCompletion(null, "");

                }
            }
            catch
            {
            }

        }


        /// <summary>
        /// Maps a short name to a manifest permission; any other name leaves the string empty. If
        /// the permission is already granted, am completes at once; otherwise the system dialog
        /// opens with request code 2, and the answer arrives in OnRequestPermissionsResult.
        /// </summary>
        public static void RequestPermission(string PermissionName, AsyncMsg am_request)
        {
            am = am_request;

            string PermissionString = "";
            switch (PermissionName)
            {
                case "ReadPhoneState":
                    PermissionString = Manifest.Permission.ReadPhoneState;
                    break;
                case "Camera":
                    PermissionString = Manifest.Permission.Camera;
                    break;
                case "RequestInstallPackages":
                    PermissionString = Manifest.Permission.RequestInstallPackages;
                    break;
                case "WriteExternalStorage":
                    PermissionString = Android.Manifest.Permission.WriteExternalStorage;
                    break;
                default:
                    break;
            }

            bool permissionGranted = PermissionChecker.CheckSelfPermission(PA, PermissionString) == PermissionChecker.PermissionGranted;

            if (permissionGranted)
            {
                am.OnCompletion();
                return;

            }

            PA.RequestPermissions(new string[] { PermissionString }, 2);

        }

        /// <summary>
        /// 10086 is the request code installApkClass uses for the unknown-sources settings screen;
        /// other codes are ignored here. Ok sends empty text, and any other result sends a message.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok && requestCode == 10086)
            {
                OnInstallPermissionResult("");

            }
            else if (requestCode == 10086)
            {
                OnInstallPermissionResult("当前设备未允许安装未知来源应用无法升级，请到应用权限管理手动开启权限");
            }
        }


    }
}
