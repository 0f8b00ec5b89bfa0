/*
 * Request callbacks: one for success with no data, one for failure with an int code.
 */
namespace LansaRen.PHPServerConn.Base
{
    public delegate void OnCompleteHandler();
    public delegate void OnErrorHandler(int errorCode);
}
