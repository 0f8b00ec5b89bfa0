/*
 * Item pack purchase callback with the player's coin count.
 */
using LansaRen.PHPServerConn.Base;
using LansaRen.PHPServerConn.HttpRequest.Payment;

namespace LansaRen.PHPServerConn.HttpRequest.Shop
{
    public delegate void OnPurchaseItemPackRequestHandler(int userCoin);
}
