/*
 * Merchant WeChat ids used for payment requests, and the AsyncMsg that receives payment outcomes.
 */
using com.zenrerio.app.Helper;

namespace com.zenrerio.app
{
    public static class WxInfo
    {
        // 商户的微信开放平台 AppId 与商户号：上线前填写
        public static string AppId = "";
        public static string PartnerId = "";

        public static AsyncMsg am_支付结果;
    }
}
