/*
 * Records where a money transaction came from: nowhere in particular, or a payment.
 */
namespace AlreNor.Services.MetaGame.Money
{
    public enum TransactionSource
    {
        NONE,
        PAYMENT
    }
}
