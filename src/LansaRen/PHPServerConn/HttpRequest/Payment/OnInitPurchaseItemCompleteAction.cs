/*
 * A callback type that takes no arguments and returns nothing.
 */
namespace LansaRen.PHPServerConn.HttpRequest.Payment
{
    public delegate void OnInitPurchaseItemCompleteAction();
}
