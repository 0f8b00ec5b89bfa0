/*
 * Payment validation callback with the player's coin count.
 */
using LansaRen.PHPServerConn.Base;
using LansaRen.PHPServerConn.HttpRequest.Payment;

namespace LansaRen.PHPServerConn.HttpRequest.Payment
{
    public delegate void OnValidatePaymentRequestHandler(int currentCoin);
}
