/*
 * Downloads and installs an app update on a worker thread, reporting progress, results and
 * failures through the caller's AsyncMsg. start stores the update and callback and launches
 * checkIsAndroidO. On Android 8.0 and later, a missing unknown-sources permission sends the user
 * to settings; MainActivity relays the answer through InstallPermissionResult, which either
 * cancels or calls start again. run then checks storage permissions the same way, using
 * MainActivity.am to route the answer back to am_权限. Once every check passes, it streams the
 * package into AppUpdateFileName and opens the system installer. updateInfo, both AsyncMsg fields
 * and the static MainActivity.PA and MainActivity.am are shared by every step.
 */
using Android.OS;
using Android.Content;
using Android.Provider;
using System.IO;
using System;

using Android.Content.PM;
using AndroidX.Core.Content;
using Android.Net;

using com.zenrerio.app.Droid;

using com.zenrerio.app.Data;
using Android.Widget;
using Java.Net;
using System.Threading;
using static com.zenrerio.app.Helper.AsyncMsg;
using com.zenrerio.app.Helper;

using Java.IO;
using Xamarin.Forms;
using com.zenrerio.app.Droid.Interface;

using com.zenrerio.app.Interface;

[assembly: Dependency(typeof(installApkClass))]

namespace com.zenrerio.app.Droid.Interface
{
    /// <summary>
    /// The instance is created by reflection through the Dependency attribute, so Preserve keeps
    /// the linker from stripping its members.
    /// </summary>
    [Android.Runtime.Preserve(AllMembers = true)]
    class installApkClass : IinstallApkClass
    {
        /// <summary>
        /// The caller's callback: failures arrive through OnCancel with a message, and progress
        /// fractions arrive through OnCompletion.
        /// </summary>
        AsyncMsg am_下载;
        AsyncMsg am_权限;
        public void start(AsyncMsg am, UpdateInfo update)
        {

            updateInfo = update;

            this.am_下载 = am;

            // A fresh instance is made on every start call, so handlers that run attaches belong
            // to the current attempt.
            am_权限 = new AsyncMsg();
            // The download and its blocking reads run on this worker thread; the settings screen
            // and the installer are also started from here.
            new Thread(checkIsAndroidO).Start();





            // Removing the handler before adding it keeps a single subscription, even though start
            // runs again after each permission grant.
            MainActivity.InstallPermissionResult -= new MainActivity.RequestEventHandler(MainActivity_InstallPermissionResult);
            MainActivity.InstallPermissionResult += new MainActivity.RequestEventHandler(MainActivity_InstallPermissionResult);
        }




        /// <summary>
        /// Empty Data means the unknown-sources screen returned Ok; any other text is a failure
        /// message. Failures go to the caller, and success restarts the whole check sequence.
        /// </summary>
        public void MainActivity_InstallPermissionResult(string Data)
        {
            if (Data != "")
            {
                am_下载.OnCancel(null, Data);
                return;
            }




            start(this.am_下载, updateInfo);



        }
        public void checkIsAndroidO()
        {
            // From Android 8.0 (O), installing a package requires this app's own unknown-sources
            // permission; older versions go straight to run.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var isPermited = MainActivity.PA.PackageManager.CanRequestPackageInstalls();
                if (isPermited)
                {
                    run();
                    return;


                }
                else
                {
                    // The package: URI opens this app's settings entry.
                    // MainActivity.OnActivityResult matches the answer by request code 10086.
                    var uri = Android.Net.Uri.Parse("package:" + MainActivity.PA.PackageName);
                    Intent intent = new Intent(Android.Provider.Settings.ActionManageUnknownAppSources, uri);
                    //开启允许安装未知来源应用的界面,10086  
                    MainActivity.PA.StartActivityForResult(intent, 10086);
                }
            }
            else
            {
                run();
            }
        }

        /// <summary>
        /// Each storage permission is checked in turn. If one is missing, it is requested and run
        /// returns; the grant later fires Am_权限_Completion, which calls start again, so every check
        /// repeats from the top.
        /// </summary>
        private void run()
        {
            // MainActivity.OnRequestPermissionsResult reports to whatever AsyncMsg is in
            // MainActivity.am, so this assignment must come before RequestPermissions.
            MainActivity.am = am_权限;

            if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(MainActivity.PA, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted)
            {
                //拿到权限，实现业务功能 
            }
            else
            {
                MainActivity.PA.RequestPermissions(new string[] { Android.Manifest.Permission.WriteExternalStorage }, 2);
                am_权限.Completion += new AsyncMsgEventHandler(Am_权限_Completion);
                am_权限.Cancel += new AsyncMsgEventHandler(Am_权限_Cancel);


                return;
            }

            if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(MainActivity.PA, Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted)
            {
                //拿到权限，实现业务功能 
            }
            else
            {
                MainActivity.PA.RequestPermissions(new string[] { Android.Manifest.Permission.ReadExternalStorage }, 2);
                am_权限.Completion += new AsyncMsgEventHandler(Am_权限_Completion);
                am_权限.Cancel += new AsyncMsgEventHandler(Am_权限_Cancel);


                return;

            }


            // fileCount totals the bytes read, and fileLength holds the server's declared
            // Content-Length, which is the divisor for progress.
            int fileCount = 0;

            int fileLength = 0;

            string filePath = updateInfo.AppUpdateFilePath;




            URL url = new URL(updateInfo.DownloadAddress);

            HttpURLConnection conn = null;

            try
            {

                conn = (HttpURLConnection)url.OpenConnection();
            }
            catch (Exception ex)
            {
                am_下载.OnCancel(null, "实例化网络连接对象失败：" + ex.Message);
                return;

            }





            try
            {
                conn.Connect();
            }
            catch (Exception ex)
            {
                am_下载.OnCancel(null, "网络连接开启失败：" + ex.Message);
                return;
            }


            System.IO.Stream stream = null;

            try
            {
                stream = conn.InputStream;

            }
            catch
            {
                am_下载.OnCancel(null, "下载安装包失败，文件不存在");
                return;

            }
            // ContentLength is -1 when the server sends no length, so this check rejects that case
            // as well as an empty body.
            fileLength = conn.ContentLength;

            if (fileLength <= 0)
            {
                am_下载.OnCancel(null, "下载安装包失败，安装包文件大小异常!");
                return;

            }


            // A newly created directory has no old package in it; otherwise a leftover
            // AppUpdateFileName is deleted before writing.
            if (!System.IO.Directory.Exists(filePath))
            {

                try
                {
                    System.IO.Directory.CreateDirectory(filePath);

                }
                catch (Exception ex)
                {

                    am_下载.OnCancel(null, "创建下载临时目录失败：" + ex.Message);
                    return;
                }

            }
            else
            {
                if (System.IO.File.Exists(updateInfo.AppUpdateFileName))
                {

                    try
                    {
                        System.IO.File.Delete(updateInfo.AppUpdateFileName);

                    }
                    catch (Exception ex)
                    {

                        am_下载.OnCancel(null, "删除下载临时文件失败：" + ex.Message);
                        return;
                    }
                }

            }

            using (var fileOutputStream = new System.IO.FileStream(updateInfo.AppUpdateFileName, System.IO.FileMode.Create))
            {
                int byteCount;
                byte[] buffer = new byte[512];
                // max counts reads down, so progress is reported once per 100 reads. For example,
                // with a length of 1,024,000 and 100 full 512-byte reads, fileCount is 51,200 and
                // pass is 0.05.
                int max = 100;
                while (true)
                {
                    byteCount = 0;

                    try
                    {
                        byteCount = stream.Read(buffer, 0, buffer.Length);

                    }
                    catch (Exception ex)
                    {

                        am_下载.OnCancel(null, "下载安装包失败：" + ex.Message);
                        return;
                    }
                    fileCount += byteCount;
                    // Read returns 0 or less at the end of the stream; 1 is then reported as the
                    // final progress value before installation is attempted.
                    if (byteCount <= 0)
                    {
                        am_下载.OnCompletion(1);
                        fileOutputStream.Close();
                        break;
                    }
                    else
                    {
                        fileOutputStream.Write(buffer, 0, byteCount);
                        max--;
                        if (max <= 0)
                        {

                            float pass = Convert.ToSingle(fileCount) / Convert.ToSingle(fileLength);
                            am_下载.OnCompletion(pass);
                            max = 100;
                        }

                    }
                }

            }

            // installApk returns false if MainActivity.PA is null or if starting the installer
            // throws.
            if (!installApk(updateInfo.AppUpdateFileName))
            {
                am_下载.OnCancel(null, "打开安装文件失败!");
            }

        }

        /// <summary>
        /// A denial message from MainActivity is passed unchanged to the download caller.
        /// </summary>
        void Am_权限_Cancel(object tag, string e)
        {
            am_下载.OnCancel(tag, e);
        }

        /// <summary>
        /// A grant restarts from start, which creates a new am_权限 and checks every permission
        /// again.
        /// </summary>
        void Am_权限_Completion(object tag, string e)
        {
            start(this.am_下载, updateInfo);
        }

        UpdateInfo updateInfo;

        [Android.Runtime.Preserve]
        bool installApk(string filePath)
        {
            Android.App.Activity activity = MainActivity.PA;
            if (activity == null) return false;
            Intent intent = new Intent(Intent.ActionView);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N) //判读版本是否在7.0以上
            {
                try
                {

                    Java.IO.File file = new Java.IO.File(filePath);

                    Android.Net.Uri apkUri = FileProvider.GetUriForFile(activity, "com.zenrerio.app.fileprovider", file);
                    //添加这一句表示对目标应用临时授权该Uri所代表的文件
                    Intent install = new Intent(Intent.ActionView);

                    install.SetFlags(ActivityFlags.NewTask);
                    install.SetFlags(ActivityFlags.GrantReadUriPermission);
                    install.SetDataAndType(apkUri, "application/vnd.android.package-archive");
                    activity.StartActivity(install);
                }
                catch (Exception)
                {
                    return false;
                }

                return true;
            }
            else
            {
                try
                {
                    intent.SetDataAndType(Android.Net.Uri.Parse("file://" + filePath),
                                            "application/vnd.android.package-archive");
                    intent.SetFlags(ActivityFlags.NewTask);
                    activity.StartActivity(intent);
                }
                catch (Exception)
                {

                    return false;
                }
                return true;
            }
        }


    }
}
