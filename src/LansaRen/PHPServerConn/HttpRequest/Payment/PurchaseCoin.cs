/*
 * Coin purchase callback with the SKU id and its token.
 */
namespace LansaRen.PHPServerConn.HttpRequest.Payment
{
    public delegate void OnPurchaseCoinRequestHandler(string skuId, string token);
}
