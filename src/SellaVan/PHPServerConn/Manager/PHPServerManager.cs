/*
 * Keeps a single InitRewardSystemRequest and guards it so that only one init is in flight, and
 * none is sent once init has succeeded. OnInitComplete clears the in-flight flag, records the
 * outcome, and then raises either OnInitSuccess or OnInitFailed.
 */
using System;
using LansaRen.PHPServerConn.Base;
using SellaVan.Core.Util;
using SellaVan.PHPServerConn.HttpRequest.RewardSystem.Reward;
using SellaVan.PHPServerConn.Lang;

namespace SellaVan.PHPServerConn.Manager
{
    /// <summary>
    /// Joins the logged-in player to the reward system once; ReInit joins again.
    /// </summary>
    public class PHPServerManager : SingletonX<PHPServerManager>
    {
        public enum ErrorCode
        {
            Connection,
            Server,
        }

        public delegate void InitFailedHandler(ErrorCode errorCode, int serverErrorCode);

        public event Action OnInitSuccess;
        public event InitFailedHandler OnInitFailed;

        private InitRewardSystemRequest _initRequest;
        private bool _isInitializing;

        public bool IsInitialized { get; private set; }

        protected PHPServerManager()
        {
        }

        public void Init()
        {
            // A call made while a reply is pending is dropped; that pending reply's events answer
            // both callers.
            if (IsInitialized || _isInitializing)
            {
                return;
            }
            // The request is created once and reused, so its callback is wired only on the first
            // call.
            if (_initRequest == null)
            {
                _initRequest = new InitRewardSystemRequest();
                _initRequest.OnInitComplete = OnInitComplete;
            }
            _isInitializing = true;
            _initRequest.SendRequest();
        }

        public void ReInit()
        {
            // Clearing the flag forces a resend, but while a request is still pending Init returns
            // without sending.
            IsInitialized = false;
            Init();
        }

        private void OnInitComplete(ActionResult result)
        {
            _isInitializing = false;
            IsInitialized = result.IsSuccess;
            if (result.IsSuccess)
            {
                if (OnInitSuccess != null) OnInitSuccess();
            }
            else if (OnInitFailed != null)
            {
                // Connection and JSON parse errors are reported as Connection; any other code is
                // reported as Server, with the raw code passed along.
                bool connection = result.ErrorCode == RequestErrorCode.CONNECTION_ERROR || result.ErrorCode == RequestErrorCode.JSON_PARSE_ERROR;
                OnInitFailed(connection ? ErrorCode.Connection : ErrorCode.Server, result.ErrorCode);
            }
        }
    }
}
