/*
 * Platform service that starts an Alipay payment for an order string.
 */
namespace com.zenrerio.app.Interface
{
    public interface IAli
    {
        void AliPay(string orderInfo);
    }
}
