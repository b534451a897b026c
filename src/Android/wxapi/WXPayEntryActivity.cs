/*
 * Runs WeChat Pay on Android. The static wxpay builds a PayReq from a WxPayReqItem and sends it,
 * and a send that fails is reported through WxInfo.am_支付结果.OnCancel. WeChat then starts this
 * activity with the result; OnCreate passes the intent to HandleIntent, which calls back OnResp.
 * OnResp shows a toast, reports the result to am_支付结果, and closes the activity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using com.zenrerio.app;
using com.zenrerio.app.Droid;
using Com.Tencent.MM.Sdk.Modelbase;
using Com.Tencent.MM.Sdk.Modelpay;
using Com.Tencent.MM.Sdk.Openapi;

using Xamarin.Forms;

namespace wxapi.Droid
{
	[Activity(Label = "WXPayEntryActivity", Name = "com.zenrerio.app.wxapi.WXPayEntryActivity", Theme = "@android:style/Theme.Translucent", LaunchMode = LaunchMode.SingleTask, Exported = true)]
	public class WXPayEntryActivity : Activity, IWXAPIEventHandler
	{
		/// <summary>
		/// Shared by wxpay and OnCreate: every launch replaces it, and wxpay creates one on
		/// MainActivity.PA only when it is still null.
		/// </summary>
		static IWXAPI wxApi;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			wxApi = WXAPIFactory.CreateWXAPI(this, WxInfo.AppId);
			wxApi.HandleIntent(Intent, this);
		}
		// 微信发送的请求将回调到onReq方法
		public void OnReq(BaseReq req)
		{

		}

		// 第三方应用发送到微信的请求处理后的响应结果，会回调到该方法
		public void OnResp(BaseResp resp)
		{
			switch (resp.MyErrCode)
			{
				case BaseResp.ErrCode.ErrOk:// 成功
					Device.BeginInvokeOnMainThread(() => {
						Toast.MakeText(BaseContext, "支付成功", ToastLength.Short).Show();
					});
					WxInfo.am_支付结果.OnCompletion(null, "充值");
					this.Finish();
					break;
				case BaseResp.ErrCode.ErrAuthDeny:    // 权限错误
				case BaseResp.ErrCode.ErrCommon:      // 一般错误
				case BaseResp.ErrCode.ErrSentFailed:  // 发送失败
				// Any code other than ErrOk and ErrUserCancel falls into this failure branch.
				default:
					Device.BeginInvokeOnMainThread(() => {
						Toast.MakeText(BaseContext, "支付失败", ToastLength.Short).Show();
					});
					WxInfo.am_支付结果.OnCancel(null, "支付失败");
					this.Finish();
					break;
				case BaseResp.ErrCode.ErrUserCancel:  // 用户取消
					Device.BeginInvokeOnMainThread(() => {
						Toast.MakeText(BaseContext, "取消支付", ToastLength.Short).Show();
					});
					WxInfo.am_支付结果.OnCancel(null, "取消支付");
					this.Finish();
					break;
			}
		}
		public static void wxpay(WxPayReqItem req)
		{
			if (wxApi == null)
			{
				wxApi = WXAPIFactory.CreateWXAPI(MainActivity.PA,WxInfo.AppId);
			}
			wxApi.RegisterApp(WxInfo.AppId);
			PayReq request = new PayReq();
			request.AppId = WxInfo.AppId;
			request.PartnerId = WxInfo.PartnerId;
			request.PrepayId = req.prepay_id;
			request.PackageValue = "Sign=WXPay";
			request.NonceStr = req.nonceStr;
			request.TimeStamp = req.timeStamp;
			request.Sign = "md5";
			bool result = wxApi.SendReq(request);
			// A false result is reported here as a failure, because no response reaches OnResp.
			if (!result)
			{
				WxInfo.am_支付结果.OnCancel(null, "支付失败");
			}

		}
	}
}
