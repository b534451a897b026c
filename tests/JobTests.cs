using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Android;
using Android.OS;
using Com.Alipay.Sdk.App;
using Com.Tencent.MM.Sdk.Openapi;
using com.zenrerio.app.Data;
using com.zenrerio.app.Droid;
using com.zenrerio.app.Helper;
using com.zenrerio.app.Interface;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace com.zenrerio.app.Tests
{
    // The app launched as Android launches it, each job called as the shared code calls it.
    public class JobTests
    {
        readonly AsyncMsg am = new AsyncMsg();
        readonly List<(string kind, object tag, string text)> said = new List<(string, object, string)>();

        /// <summary>
        /// Each test gets a fresh instance, but Phone's settings and the payment flags are static,
        /// so every one a test may change is reset before the launch.
        /// </summary>
        public JobTests()
        {
            Phone.Granted.Clear();
            Phone.UserAllows = true;
            Phone.InstallsAllowed = false;
            Phone.Online = true;
            Phone.Opened.Clear();
            // 34 is the stub's default API level; UpdateOnOldDeviceOpensFileUri lowers it.
            Build.VERSION.SdkInt = (BuildVersionCodes)34;
            PayTask.Paid = WXAPIFactory.Paid = false;
            am.Completion += (tag, e) => { lock (said) said.Add(("Completion", tag, e)); };
            am.Cancel += (tag, e) => { lock (said) said.Add(("Cancel", tag, e)); };
            // Both are cleared first so that LaunchStartsMainActivityAndLoadsApp proves the launch
            // set them again; Launch runs OnCreate synchronously, so they are set by the time the
            // constructor ends.
            MainActivity.PA = null;
            Application.Current = null;
            Phone.Launch(typeof(App).Assembly);
        }

        /// <summary>
        /// Checks under the said lock, because answers are added from other threads, and fails the
        /// test if done stays false for 10 seconds.
        /// </summary>
        void Until(Func<bool> done) => Assert.True(SpinWait.SpinUntil(() => { lock (said) return done(); }, 10000));

        /// <summary>
        /// Waits for the first answer, then 200 ms more to catch late ones from the same call, and
        /// returns all of them as "kind text" joined by "; ", clearing the log; a null text gives
        /// "Completion " with a trailing space.
        /// </summary>
        string Said()
        {
            Until(() => said.Count > 0);
            Thread.Sleep(200);
            lock (said)
            {
                string all = string.Join("; ", said.Select(s => s.kind + " " + s.text));
                said.Clear();
                return all;
            }
        }

        // Serves one GET of body on 127.0.0.1, as the update server would.
        static UpdateInfo Serve(byte[] body, int status = 200, bool chunked = false)
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var http = new HttpListener();
            http.Prefixes.Add($"http://127.0.0.1:{port}/");
            http.Start();
            new Thread(() =>
            {
                var response = http.GetContext().Response;
                response.StatusCode = status;
                response.SendChunked = chunked;
                if (!chunked)
                    response.ContentLength64 = body.Length;
                response.OutputStream.Write(body);
                response.Close();
                http.Stop();
            }) { IsBackground = true }.Start();
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            return new UpdateInfo { DownloadAddress = $"http://127.0.0.1:{port}/app.apk", AppUpdateFilePath = folder, AppUpdateFileName = Path.Combine(folder, "update.apk") };
        }

        [Fact]
        public void LaunchStartsMainActivityAndLoadsApp()
        {
            Assert.NotNull(MainActivity.PA);
            Assert.Same(MainActivity.PA, Forms.Context);
            Assert.Same(MainActivity.PA, CrossCurrentActivity.Current.Activity);
            Assert.IsType<App>(Application.Current);
        }

        [Fact]
        public void UpdateAsksForItsRightsDownloadsOnceAndOpensInstaller()
        {
            // The fixed seed makes the bytes the same on every run, and the size is large enough
            // that progress below 1 is expected before the final 1.
            var apk = new byte[120000];
            new Random(1).NextBytes(apk);
            var update = Serve(apk);
            var installer = DependencyService.Get<IinstallApkClass>();
            // The refused first call must not download anything: the second call reuses the same
            // update, and Serve answers only one request.
            Phone.UserAllows = false;
            installer.start(am, update);
            Assert.Equal("Cancel 当前设备未允许安装未知来源应用无法升级，请到应用权限管理手动开启权限", Said());
            Phone.UserAllows = true;
            installer.start(am, update);
            // After the installer intent appears, waits 500 ms more so that any late progress
            // answers are also in said.
            Until(() => Phone.Opened.Count > 0);
            Thread.Sleep(500);

            Assert.True(Phone.InstallsAllowed);
            Assert.Contains(Manifest.Permission.WriteExternalStorage, Phone.Granted);
            Assert.Equal(apk, File.ReadAllBytes(update.AppUpdateFileName));
            // Each Completion's tag is read as a progress fraction; exactly one tag is 1, and it
            // comes last.
            var progress = said.Select(s => Convert.ToSingle(s.tag)).ToList();
            Assert.All(said, s => Assert.Equal("Completion", s.kind));
            Assert.Contains(progress, p => p < 1);
            Assert.Equal(1, progress.Last());
            Assert.Single(progress, p => p == 1);
            var intent = Phone.Opened.Single();
            // GetUriForFile in the stub throws unless the app's manifest declares this authority.
            Assert.Equal("content://com.zenrerio.app.fileprovider/update.apk", intent.Data.ToString());
            Assert.Equal("application/vnd.android.package-archive", intent.Type);
        }

        [Fact]
        public void UpdateOnOldDeviceOpensFileUri()
        {
            Build.VERSION.SdkInt = (BuildVersionCodes)23;
            var update = Serve(new byte[1000]);
            DependencyService.Get<IinstallApkClass>().start(am, update);
            Until(() => Phone.Opened.Count > 0);

            Assert.Equal("file://" + update.AppUpdateFileName, Phone.Opened.Single().Data.ToString());
        }

        [Fact]
        public void UpdateFailuresComeBackThroughCancel()
        {
            var installer = DependencyService.Get<IinstallApkClass>();
            Phone.InstallsAllowed = true;
            // Both storage rights are granted up front, so the next two calls go straight to the
            // download.
            Phone.Granted.UnionWith(new[] { Manifest.Permission.WriteExternalStorage, Manifest.Permission.ReadExternalStorage });
            installer.start(am, Serve(new byte[0], 404));
            Assert.Equal("Cancel 下载安装包失败，文件不存在", Said());
            // A chunked reply has no Content-Length, so ContentLength reads -1 and the size check
            // fails.
            installer.start(am, Serve(new byte[1000], chunked: true));
            Assert.Equal("Cancel 下载安装包失败，安装包文件大小异常!", Said());

            // With no rights and the user refusing, the storage request fails before any download.
            Phone.Granted.Clear();
            Phone.UserAllows = false;
            installer.start(am, Serve(new byte[1000]));
            Assert.Equal("Cancel 当前设备存储权限已被禁止无法升级，请到应用权限管理手动开启权限", Said());
        }

        [Fact]
        public void RequestPermissionCompletesWhenGrantedAndCancelsWhenDenied()
        {
            // Camera is already granted, and said is read without Said, so the Completion must be
            // raised before RequestPermission returns.
            Phone.Granted.Add(Manifest.Permission.Camera);
            MainActivity.RequestPermission("Camera", am);
            Assert.Equal("Completion", said.Single().kind);
            said.Clear();
            MainActivity.RequestPermission("ReadPhoneState", am);
            Assert.Equal("Completion ", Said());

            Phone.UserAllows = false;
            MainActivity.RequestPermission("WriteExternalStorage", am);
            Assert.Equal("Cancel 当前设备存储权限已被禁止无法升级，请到应用权限管理手动开启权限", Said());
            MainActivity.RequestPermission("RequestInstallPackages", am);
            Assert.Equal("Cancel 当前权限已被禁止，请到应用权限管理手动开启权限", Said());
        }

        [Fact]
        public void AliPayReportsEachResult()
        {
            AliInfo.am_支付结果 = am;
            var ali = DependencyService.Get<IAli>();
            // The stub's statuses in turn: online and unpaid gives 6001, an empty order gives 4000
            // plus a toast, offline gives 6002, and Paid gives 9000.
            ali.AliPay("app_id=2021000000000000&biz_content={}");
            Assert.Equal("Cancel 取消支付", Said());
            ali.AliPay("");
            Assert.Equal("Cancel 取消支付", Said());
            Assert.Equal("支付失败", Phone.Toasts.Last());
            Phone.Online = false;
            ali.AliPay("app_id=2021000000000000&biz_content={}");
            Assert.Equal("Cancel 支付失败", Said());
            Phone.Online = true;
            PayTask.Paid = true;
            ali.AliPay("app_id=2021000000000000&biz_content={}");
            Assert.Equal("Completion 支付成功", Said());
        }

        [Fact]
        public void WeChatPayReportsEachResult()
        {
            // The stub's SendReq refuses a PayReq with any empty field, so the merchant ids are
            // filled in here.
            WxInfo.AppId = "wx0000000000000000";
            WxInfo.PartnerId = "1230000109";
            WxInfo.am_支付结果 = am;
            var item = new WxPayReqItem { prepay_id = "wx20261210000000", nonceStr = "5K8264ILTKCH16CQ", timeStamp = "1796947200" };
            var wechat = DependencyService.Get<IWeChat>();
            wechat.WXPay(item);
            Assert.Equal("Cancel 取消支付", Said());
            Phone.Online = false;
            wechat.WXPay(item);
            Assert.Equal("Cancel 支付失败", Said());
            Phone.Online = true;
            // An empty prepay_id makes the request incomplete, and that is expected to come back
            // as a failure.
            item.prepay_id = "";
            wechat.WXPay(item);
            Assert.Equal("Cancel 支付失败", Said());
            item.prepay_id = "wx20261210000000";
            WXAPIFactory.Paid = true;
            wechat.WXPay(item);
            Assert.Equal("Completion 充值", Said());
        }
    }
}
