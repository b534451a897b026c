// Stand-in for the WeChat SDK binding, a billing service: a complete PayReq is answered as on a phone, by starting
// the app's <package>.wxapi.WXPayEntryActivity with the answer: ErrSentFailed when the phone is offline, else unpaid
// (ErrUserCancel) unless a test has set Paid.
using System.Linq;
using Android;
using Android.Content;
using Com.Tencent.MM.Sdk.Modelbase;
using Com.Tencent.MM.Sdk.Modelpay;

namespace Com.Tencent.MM.Sdk.Modelbase
{
    public abstract class BaseReq { }

    public class BaseResp
    {
        public int MyErrCode { get; set; }

        public static class ErrCode
        {
            public const int ErrOk = 0;
            public const int ErrCommon = -1;
            public const int ErrUserCancel = -2;
            public const int ErrSentFailed = -3;
            public const int ErrAuthDeny = -4;
        }
    }
}

namespace Com.Tencent.MM.Sdk.Modelpay
{
    public class PayReq : BaseReq
    {
        public string AppId { get; set; }
        public string PartnerId { get; set; }
        public string PrepayId { get; set; }
        public string PackageValue { get; set; }
        public string NonceStr { get; set; }
        public string TimeStamp { get; set; }
        public string Sign { get; set; }
    }
}

namespace Com.Tencent.MM.Sdk.Openapi
{
    public interface IWXAPIEventHandler
    {
        void OnReq(BaseReq req);
        void OnResp(BaseResp resp);
    }

    public interface IWXAPI
    {
        bool RegisterApp(string appId);
        bool SendReq(BaseReq req);
        bool HandleIntent(Intent intent, IWXAPIEventHandler handler);
    }

    public static class WXAPIFactory
    {
        public static bool Paid;

        public static IWXAPI CreateWXAPI(Context context, string appId) => new WXAPI(context);
    }

    class WXAPI : IWXAPI
    {
        const string Answer = "_wxapi_baseresp_errcode";
        readonly Context context;
        bool registered;

        public WXAPI(Context context) { this.context = context; }

        public bool RegisterApp(string appId) => registered = true;

        public bool SendReq(BaseReq req)
        {
            var pay = (PayReq)req;
            if (!registered || new[] { pay.AppId, pay.PartnerId, pay.PrepayId, pay.PackageValue, pay.NonceStr, pay.TimeStamp, pay.Sign }.Any(string.IsNullOrEmpty))
                return false;
            string name = context.PackageName + ".wxapi.WXPayEntryActivity";
            var entry = Phone.ActivityOf(context.GetType().Assembly, a => a.Name == name);
            // The answer is chosen here and the entry activity is started at once, on the caller's
            // thread; the real SDK hands the request to the WeChat app, which replies later.
            int answer = !Phone.Online ? BaseResp.ErrCode.ErrSentFailed : WXAPIFactory.Paid ? BaseResp.ErrCode.ErrOk : BaseResp.ErrCode.ErrUserCancel;
            context.StartActivity(new Intent(context, entry).PutExtra(Answer, answer.ToString()));
            return true;
        }

        public bool HandleIntent(Intent intent, IWXAPIEventHandler handler)
        {
            string answer = intent.GetStringExtra(Answer);
            if (answer == null)
                return false;
            // Only the error code is carried back; the real response also holds other fields, such
            // as the error string.
            handler.OnResp(new BaseResp { MyErrCode = int.Parse(answer) });
            return true;
        }
    }
}
