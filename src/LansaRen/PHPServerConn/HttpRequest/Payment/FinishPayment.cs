/*
 * Payment finish callback with the player's coin count.
 */
using LansaRen.PHPServerConn.Base;

namespace LansaRen.PHPServerConn.HttpRequest.Payment
{
    public delegate void OnFinishPaymentRequestHandler(int currentCoin);
}
