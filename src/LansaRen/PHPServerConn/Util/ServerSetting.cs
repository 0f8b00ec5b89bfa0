/*
 * Central store of connection settings for the PHP backend client. It holds the base URL and flags
 * for app and auth data encryption. It also holds secret and key material, hash method names, and
 * the relative path of each API endpoint, grouped by area: auth, shop, payment, user, rewards,
 * events and push notifications. Values are held in the imported Obscured wrapper types instead of
 * plain bool, int and string. The class derives from SingletonX<ServerSetting>, and its
 * constructor is protected.
 */
using UnityEngine;
using LansaRen.Core.Util;
using CodeStage.AntiCheat.ObscuredTypes;

namespace LansaRen.PHPServerConn.Util
{
	public class ServerSetting : SingletonX<ServerSetting>
	{
		/// <summary>
		/// Default flags: app data encryption is off and auth data encryption is on; as public
		/// fields, other code can change them.
		/// </summary>
		public ObscuredBool encryptAppData = false;
		public ObscuredBool encryptAuthData = true;
		/// <summary>
		/// Full base address; each path field below begins with '/' and carries no host.
		/// </summary>
		public ObscuredString serverUrl = "https://203.0.113.10:81/Cangkulan/index.php";
		/// <summary>
		/// The secret and key members are getter-only properties that return fixed literals, so
		/// unlike the fields they cannot be reassigned.
		/// </summary>
		public ObscuredString appSecret{
			get{ return "YOUR_APP_SECRET";}
		}
		public ObscuredString regSecret{
			get{ return "YOUR_REG_SECRET";}
		}
		public ObscuredInt serverVersion = 1;
		public ObscuredString appEncryptKey{
			get{ return "YOUR_APP_ENCRYPT_KEY";}
		}
		public ObscuredString appEncryptIv{
			get{ return "YOUR_APP_ENCRYPT_IV";}
		}
		public ObscuredString authEncryptIv{
			get{ return "YOUR_AUTH_ENCRYPT_IV";}
		}
		/// <summary>
		/// Hash algorithms are named as plain text, one each for app, registration and auth use.
		/// </summary>
		public ObscuredString appHashMethod = "md5";
		public ObscuredString regHashMethod = "md5";
		public ObscuredString authHashMethod = "md5";
		public ObscuredString versionPath = "/api/device_version";
		public ObscuredString registerDevicePath = "/api/device_auth/register_device";
		public ObscuredString registerUserPath = "/api/device_auth_reg/register_user";
		public ObscuredString loginPath = "/api/device_auth_reg/login";
		public ObscuredString loginGuestPath = "/api/device_auth_reg/guest_login";
		public ObscuredString forgotPassPath = "/api/device_auth_reg/forgot_password";
		public ObscuredString resetPassPath = "/api/device_auth_reg/change_password";
		public ObscuredString emailActivationPath = "/api/device_auth_reg/resend_activation_mail";
		public ObscuredString sessionCheckPath = "/api/device_auth_reg/check_session";
		public ObscuredString bindGuestEmailPath = "/api/device_auth_reg/bind_email_guest";
		public ObscuredString bindGuestFacebookPath = "/api/device_auth_reg/bind_facebook_guest";

		public ObscuredString shopItemListPath = "/api/device_shop/index";
		public ObscuredString shopItemPkgListPath = "/api/device_shop/item_pkg_list";
		public ObscuredString shopPurchaseItemPkgPath = "/api/device_shop/purchase_item_pkg";

		public ObscuredString paymentGetCoinPackPath = "/api/device_payment/get_coin_pack";
		public ObscuredString paymentCreateTransactionPath = "/api/device_payment/purchase";
		public ObscuredString paymentValidatePath = "/api/device_payment/validate";
		public ObscuredString paymentFinishPath = "/api/device_payment/finish";

		public ObscuredString profilePath = "/api/device_user/profile";
		public ObscuredString logoutPath = "/api/device_user/logout";
		public ObscuredString getCoin = "/api/device_user/get_coin";
		public ObscuredString getOwnedItemList = "/api/device_user/get_item_list";
		public ObscuredString useItem = "/api/device_user/use_item";
		public ObscuredString useItemBatch = "/api/device_user/use_item_batch";
		public ObscuredString dailyLoginPath = "/api/device_user/daily_login";
		public ObscuredString watchAdPath = "/api/device_user/watch_ad";
		public ObscuredString viewInterstitial = "/api/device_user/view_insterstitial";
		public ObscuredString fbUserName = "/api/device_user/get_fb_names";

		public ObscuredString getRewards = "/api/device_reward/get_rewards";

		public ObscuredString submitScorePath = "/api/device_event/submit_score";
		public ObscuredString eventRulePath = "/api/device_event/view_rule";
		public ObscuredString periodListPath = "/api/device_event/period_list";
		public ObscuredString leaderboardPath = "/api/device_event/leaderboard";
		public ObscuredString leaderboardFBPath = "/api/device_event/leaderboard_fb";
		public ObscuredString winnerPath = "/api/device_event/winner";

		public ObscuredString pushNotifReg = "/api/device_notif/reg_push";
		public ObscuredString pushNotifUnreg = "/api/device_notif/unreg_push";
		public ObscuredString pushNotifStatus = "/api/device_notif/status_push";

		/// <summary>
		/// shopGetShopItemPackList and shopPurchaseItemPack hold the same paths as
		/// shopItemPkgListPath and shopPurchaseItemPkgPath; shopGetShopItemList lacks the /index
		/// suffix of shopItemListPath.
		/// </summary>
		public ObscuredString shopGetShopItemList = "/api/device_shop";
		public ObscuredString shopGetShopItemPackList = "/api/device_shop/item_pkg_list";
		public ObscuredString shopPurchaseItemPack = "/api/device_shop/purchase_item_pkg";

		/// <summary>
		/// Protected, so code outside this class and its subclasses cannot construct it with new.
		/// </summary>
		protected ServerSetting ()
		{
		}
	}
}
