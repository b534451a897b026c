/*
 * Per-order values of a WeChat Pay request: prepay id, nonce and timestamp.
 */
namespace com.zenrerio.app
{
    public class WxPayReqItem
    {
        public string prepay_id { get; set; }
        public string nonceStr { get; set; }
        public string timeStamp { get; set; }
    }
}
