/*
 * Platform service that starts a WeChat Pay payment for a request item.
 */
namespace com.zenrerio.app.Interface
{
    public interface IWeChat
    {
        void WXPay(WxPayReqItem wxreq);
    }
}
