/*
 * Starts a payment by handing the order string to AliPayActivity as an intent extra on the
 * activity held in MainActivity.PA. The Dependency attribute registers Ali as the IAli
 * implementation for Xamarin.Forms. If starting the activity throws, the error is shown in a long
 * toast instead.
 */
using System;
using Android.App;
using Android.Content;
using com.zenrerio.app.Droid;
using com.zenrerio.app.Helper;
using com.zenrerio.app.Interface;
using Xamarin.Forms;


using Android.Provider;

using Android.Content.PM;
using AndroidX.Core.Content;
using Android.Net;
using Android.OS;

using com.zenrerio.app.Data;
using Android.Widget;
using Java.Net;

[assembly: Dependency(typeof(com.zenrerio.app.Droid.Interface.Ali))]


namespace com.zenrerio.app.Droid.Interface
{
    public class Ali : IAli
    {


        public void AliPay(string orderInfo)
        {
            Intent intent = new Intent(MainActivity.PA, typeof(com.zenrerio.app.Droid.AliPayActivity));
            // AliPayActivity reads this value back under the same "orderInfo" key, so the two keys
            // must match.
            intent.PutExtra("orderInfo", orderInfo);
            try
            {
                MainActivity.PA.StartActivity(intent);
            }
            catch (Exception ex)
            {
                Toast.MakeText(MainActivity.PA, "支付异常:" + ex.Message, ToastLength.Long).Show();
            }
        }



    }
}
