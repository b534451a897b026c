/*
 * Holds the shared AsyncMsg through which Alipay payment outcomes are reported.
 */
using com.zenrerio.app.Helper;

namespace com.zenrerio.app
{
    public static class AliInfo
    {
        public static AsyncMsg am_支付结果;
    }
}
