/*
 * Registers WeChat as the IWeChat service for Xamarin.Forms and forwards a payment request to the
 * static wxpay method of WXPayEntryActivity. Exceptions thrown during that call become a long
 * toast.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using com.zenrerio.app.Helper;
using Xamarin.Forms;

using Plugin.CurrentActivity;
using Android.App;


using wxapi.Droid;
using com.zenrerio.app.Interface;

[assembly: Dependency(typeof(com.zenrerio.app.Droid.Interface.WeChat))]


namespace com.zenrerio.app.Droid.Interface
{
    class WeChat : IWeChat
    {
        /// <summary>
        /// Expression-bodied, so this reads the activity CrossCurrentActivity reports as current
        /// each time it is used.
        /// </summary>
        Android.Content.Context CurrentContext => CrossCurrentActivity.Current.Activity;


        public void WXPay(WxPayReqItem wxreq)
        {
            try
            {
                wxapi.Droid.WXPayEntryActivity.wxpay(wxreq);

            }
            catch (Exception ex)
            {
                Toast.MakeText(CurrentContext, "支付异常:" + ex.Message, ToastLength.Long).Show();
            }
        }






    }
}
