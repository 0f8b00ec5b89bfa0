using UnityEngine;
using UnityEngine.Cloud.Analytics;
using System.Collections.Generic;
using GameAnalyticsSDK;

namespace LansaRen.Cangkulan.Controller
{
    /// <summary>
    /// Sends game events to Unity Analytics, GameAnalytics and Facebook app events.
    /// </summary>    
    public static class CangkulanAnalytics
    {
        /// <summary>
        /// Placeholder-looking id is passed unchanged to the SDK on every Init call; it is never
        /// validated here.
        /// </summary>
        private const string _projectId = "YOUR_UNITY_PROJECT_ID";
        /// <summary>
        /// Only set by Init, so the first event sent before Init starts the SDK lazily.
        /// </summary>
        private static bool _isInitialized = false;

        public static void Init()
        {
            Debug.Log("init analytics");
            UnityAnalytics.StartSDK(_projectId);
            _isInitialized = true;
        }

        /// <summary>
        /// Every Unity Analytics event also goes to Facebook app events under the same name and
        /// data, but only once the Facebook wrapper reports it is initialized; earlier events reach
        /// Unity Analytics only.
        /// </summary>
        private static void CustomEvent(string customEventName, 
            Dictionary<string, object> eventData)
        {
            // Lazy start so callers need not order Init before the first event.
            if (!_isInitialized)
            {
                Debug.LogWarning("call custom event without initializing analytics, calling init() automatically");
                Init();
            }

            // A failed result is only logged; the Facebook and GameAnalytics sends still run
            // afterwards.
            var result = UnityAnalytics.CustomEvent(customEventName, eventData);
            
            // log an error if something goes wrong
            if (result != AnalyticsResult.Ok)
            {
                Debug.LogError("Analytics Error : " + result);
            }

            //log facebook events
            if (SPFacebook.Instance.IsInited)
            {
                // The second argument is the value-to-sum, left null so no numeric value is
                // attached to the event.
                FB.AppEvents.LogEvent(customEventName, null, eventData);
            }
        }

        /// <summary>
        /// If user already get income WIN then send the analytics
        /// </summary>
        public static void SendGameResultWinAnalytics()
        {
            Debug.Log("SendGameResultWin");

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            eventData.Add("StatusWin", true);
            // Win and lose share one event name and differ only by the StatusWin flag.
            CustomEvent("ResultSinglePlayer", eventData);


            //GameAnalytic
            GameAnalytics.NewDesignEvent("Game:Result:Win");
        }

        /// <summary>
        /// If user already get income LOSE then send the analytics
        /// </summary>
        public static void SendGameResultLoseAnalytics()
        {
            Debug.Log("SendGameResultLose");

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            eventData.Add("StatusWin", false);
            CustomEvent("ResultSinglePlayer", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Game:Result:Lose");
        }


        /// <summary>
        /// When player is buying gem then send the analytics
        /// </summary>
        /// <param name="skuId"></param>
        public static void SendBuyGemAnalytics(string skuId)
        {
            Debug.Log("SendBuyGemsAnalytics");

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            // The sku id is also appended to the GameAnalytics event path, so each sku becomes its
            // own design event.
            eventData.Add("skuId", skuId);
            CustomEvent("BuyGem", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Buy:Gem:" + skuId);
        }

        /// <summary>
        /// when the game just first time be opened then send the analytics
        /// </summary>
        public static void SendFirstTimeOpenAnalytics()
        {
            Debug.Log("SendFirstTimeOpenAnalytics");

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            // Sent with an empty dictionary; the event name alone carries the meaning.
            CustomEvent("FirstTimeOpen", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Menu:Main:FirstTimePlay");
        }

        /// <summary>
        /// When player logged in using facebook then send the analytics
        /// </summary>
        public static void SendLoginAsFacebookUserAnalytics()
        {
            Debug.Log("SendLoginAsFacebookUserAnalytics");

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            eventData.Add("loginType", "Facebook");
            // All three login methods share the Login event and differ only by loginType.
            CustomEvent("Login", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Menu:Login:Facebook");
        }

        /// <summary>
        /// when player as guest login then send the analytics
        /// </summary>
        public static void SendLoginAsGuestAnalytics()
        {
            Debug.Log("SendLoginAsGuestAnalytics");

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            eventData.Add("loginType", "Guest");
            CustomEvent("Login", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Menu:Login:Guest");
        }

        /// <summary>
        /// when player as guest connect with facebook then send the analytics
        /// </summary>
        public static void SendLoginGuestToFacebookAnalytics()
        {
            Debug.Log("SendLoginGuestToFacebookAnalytics");

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            eventData.Add("loginType", "GuestToFacebook");
            CustomEvent("Login", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Menu:Login:GuestToFacebook");
        }

        /// <summary>
        /// when player purchase item then send the analytics
        /// </summary>
        /// <param name="itemId"></param>
        public static void SendBuyItemAnalytics(string itemId)
        {
            // Item id becomes part of the design event path, so ids with colons would add extra
            // path levels.
            Debug.Log("SendBuyItemAnalytics " + itemId);

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            eventData.Add("itemId", itemId);
            CustomEvent("BuyItem", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Buy:Item:" + itemId);
        }

        /// <summary>
        /// when player use item then send the analytics
        /// </summary>
        /// <param name="itemId"></param>
        public static void SendUseItemAnalytics(string itemId)
        {
            Debug.Log("SendUseItemAnalytics " + itemId);

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            eventData.Add("itemId", itemId);
            CustomEvent("UseItem", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Game:UseItem:" + itemId);
        }

        /// <summary>
        /// during game happened then send the analytics
        /// </summary>
        /// <param name="playerAmount"></param>
        /// <param name="minBet"></param>
        /// <param name="booster"></param>
        public static void SendMultiPlayerGameAnalytics(int playerAmount, int minBet, string booster)
        {
            // Three separate GameAnalytics design events are sent, one per field, so each can be
            // counted on its own.
            Debug.Log("SendMultiPlayerGameAnalytics");


            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            eventData.Add("playerAmount", playerAmount);
            eventData.Add("minBet", minBet);
            eventData.Add("boosterUsed", booster);
            CustomEvent("MultiPlayerGame", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("MultiPlayer:PlayerAmount:" + playerAmount.ToString());
            GameAnalytics.NewDesignEvent("MultiPlayer:MinBet:" + minBet.ToString());
            GameAnalytics.NewDesignEvent("MultiPlayer:Booster:" + booster);
        }


        /// <summary>
        /// During multiplayer game player can click restart button and send restart game analytics
        /// </summary>
        public static void SendRestartGameAnalytics()
        {
            Debug.Log("SendRestartGameAnalytics");

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            CustomEvent("RestartMultiPlayerGame", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Game:Action:Restart");
        }

        /// <summary>
        /// During multiplayer game player can click exit game and send the analytics
        /// </summary>
        public static void SendExitGameAnalytics()
        {
            Debug.Log("SendExitGameAnalytics");

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            CustomEvent("ExitMultiPlayerGame", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Game:Action:Exit");
        }

        /// <summary>
        /// When user choose game mode and started to play then send the analytics
        /// </summary>
        /// <param name="type"></param>
        public static void SendPlayGameAnalytics(string type)
        {
            Debug.Log("SendPlayGameAnalytics " + type);

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            // The same type string is the key value here and the last segment of the design event
            // path.
            eventData.Add("Type", type);
            CustomEvent("PlayGame", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Menu:Main:" + type);
        }

        /// <summary>
        /// WHen user join lobby then send the analytics
        /// </summary>
        public static void SendJoinLobbyAnalytics()
        {
            Debug.Log("SendJoinLobbyAnalytics");

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            CustomEvent("JoinLobby", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Menu:Main:JoinLobby");
        }

        /// <summary>
        /// When player Created a room then send the analytics
        /// </summary>
        public static void SendCreateRoomAnalytics()
        {
            Debug.Log("SendCreateRoomAnalytics");

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            CustomEvent("CreateRoom", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Menu:Main:CreateRoom");
        }

        /// <summary>
        /// When player leave a room then send the analytics
        /// </summary>
        public static void SendLeaveRoomAnalytics()
        {
            Debug.Log("SendLeaveRoomAnalytics");

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            CustomEvent("LeaveRoom", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Menu:Main:LeaveRoom");
        }

        /// <summary>
        /// When player buy a booster then send the analytics
        /// </summary>
        /// <param name="booster"></param>
        public static void SendBuyBoosterAnalytics(string booster)
        {
            Debug.Log("SendBuyBoosterAnalytics");

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            eventData.Add("BoosterBought", booster);
            CustomEvent("BuyBooster", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Buy:Booster:" + booster);
        }

        /// <summary>
        /// When player choose a seats then send the analytics
        /// </summary>
        /// <param name="seatIndex"></param>
        public static void SendSetSeatAnalytics(int seatIndex)
        {
            Debug.Log("SendSetSeatAnalytics");

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            // The GameAnalytics path appends the index with no separator, for example seat 2 gives
            // "Game:Action:SeatIndex2".
            eventData.Add("SeatIndex", seatIndex);
            CustomEvent("SetSeat", eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Game:Action:SeatIndex" + seatIndex.ToString());
        }

        /// <summary>
        /// When player open special screen then send the analytics
        /// </summary>
        /// <param name="screenName"></param>
        public static void SendCurrentScreenAnalytics(string screenName)
        {

            Debug.Log("SendCurrentScreenAnalytics " + screenName);

            //UnityAnalytic
            var eventData = new Dictionary<string, object>();
            // The screen name itself is the Unity Analytics event name, so each screen is a
            // distinct event.
            CustomEvent(screenName, eventData);

            //GameAnalytic
            GameAnalytics.NewDesignEvent("Menu:Screen:" + screenName);
        }
    }
}
