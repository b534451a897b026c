// Stand-in for the Alipay SDK binding, a billing service: it answers unpaid (6001, the user left the payment),
// 4000 (failed) for an empty order, 6002 (network error) when the phone is offline, and 9000 (paid) only when a test
// has set Paid.
using Android;
using Android.App;

namespace Com.Alipay.Sdk.App
{
    public class PayTask
    {
        public static bool Paid;

        public PayTask(Activity activity) { }

        public string Pay(string orderInfo)
        {
            string status = string.IsNullOrEmpty(orderInfo) ? "4000" : !Phone.Online ? "6002" : Paid ? "9000" : "6001";
            return "resultStatus={" + status + "};memo={};result={}";
        }
    }
}
