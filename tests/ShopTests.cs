/*
 * Drives the running game through host commands and reads private fields by reflection to check
 * the shop, gem purchases, reward claims, leaderboards, ads and video. Each test first starts the
 * game with StartAsGuest or Start, because every helper here reads Game or the engine's scene.
 * Each check compares the server store's numbers with the client's own copy. ServerGems and Gem
 * are the pair used most. Every read or write of the store is made under Game.Store.Lock.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LansaRen.Cangkulan.Controller;
using LansaRen.Cangkulan.Controller.HttpRequest;
using LansaRen.Cangkulan.Controller.Menu;
using LansaRen.Cangkulan.Controller.Multiplayer;
using LansaRen.Cangkulan.Model;
using LansaRen.Cangkulan.View.Multiplayer;
using OnePF;
using StandInServers;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>Shop, gem purchase, free-gem rewards, leaderboard, ads and video (issue 10).</summary>
	public class ShopTests : TestGame
	{
		/// <summary>
		/// Reads a field of any visibility by name, including a private field declared in a base
		/// class of the owner's runtime type.
		/// </summary>
		static T Field<T>(object owner, string name)
		{
			// Starts at the runtime type and steps to the base type each pass until some level
			// declares the field.
			for (System.Type t = owner.GetType(); ; t = t.BaseType)
			{
				// DeclaredOnly limits each lookup to the fields one level declares, which is how a
				// base class's private field is reached at its own level.
				FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (field != null)
					return (T)field.GetValue(owner);
			}
		}

		/// <summary>
		/// The store's first user. After StartAsGuest this is the guest, since nothing adds a user
		/// before the login.
		/// </summary>
		User Me { get { return Game.Store.Users[0]; } }

		/// <summary>
		/// The server-side gem count, read under the same lock every other store access in these
		/// tests takes.
		/// </summary>
		int ServerGems { get { lock (Game.Store.Lock) return Me.Gems; } }

		/// <summary>
		/// The client's own gem count. Tests compare it with ServerGems to show that the client
		/// took the server's value.
		/// </summary>
		int Gem { get { return MyData.Instance.Gem; } }

		/// <summary>
		/// True while the loading notification's private canvas is shown. Waits end only once it is
		/// hidden, so no request is still running.
		/// </summary>
		bool Loading { get { return Field<Canvas>(LoadingNotificationManager.Instance, "_canvas").gameObject.activeSelf; } }

		ShopManager Shop { get { return Engine.Find<ShopManager>(); } }

		void OpenShop(int tab)
		{
			Do("call MenuController.OpenShopWindow " + tab);
			// Waits until the shop has built its item rows and loading has finished, so the later
			// taps find rows to press.
			Assert.True(RunUntil(() => Field<bool>(Shop, "_isInitializedItem") && !Loading));
		}

		/// <summary>Taps the button of row i on a shop tab (0 tables, 1 sleeves).</summary>
		void TapItem(int tab, int i)
		{
			// Opens the tab first so that the chosen tab's rows are the ones shown.
			Do("call ShopWindowViewer.OpenTab " + tab);
			Field<ShopItemViewManager>(Shop, tab == 0 ? "_backgroundViewManager" : "_sleeveViewManager").ItemList[i].ItemButton.onClick.Invoke();
		}

		void TapGemPack(int i)
		{
			// The payment rows in list order. Row 0 is the free gem entry, so index 1 is the small
			// pack and index 2 the medium pack.
			var rows = Field<List<GameObject>>(Engine.Find<PaymentItemViewManager>(), "_itemViews");
			rows[i].GetComponent<ShopItemViewer>().ItemButton.onClick.Invoke();
		}

		[Fact]
		public void ShopListsGemPacksTablesAndSleevesWithPricesAndWhatIsOwned()
		{
			StartAsGuest();
			// Marks item 3 as owned on the server before the shop loads. The Red Sleeve row below
			// then shows no price.
			lock (Game.Store.Lock) Game.Store.ItemsOf(Me.Id)[3] = 1;
			OpenShop(2);

			Assert.Equal("2", Print("ShopWindowViewer.OpenedTab"));
			var packs = Field<List<GameObject>>(Engine.Find<PaymentItemViewManager>(), "_itemViews").Select(g => g.GetComponent<ShopItemViewer>().ItemName.text);
			Assert.Equal(new[] { "Free Gem", "Small Gem Pack", "Medium Gem Pack", "Large Gem Pack" }, packs);
			var tables = Field<ShopItemViewManager>(Shop, "_backgroundViewManager").ItemList;
			Assert.Equal(new[] { "Default Background", "Green Table", "Wood Table" }, tables.Select(v => v.ItemName.text));
			Assert.True(tables[1].ItemPrice.gameObject.activeSelf);
			Assert.False(tables[0].ItemPrice.gameObject.activeSelf);   // owned, in use
			var sleeves = Field<ShopItemViewManager>(Shop, "_sleeveViewManager").ItemList;
			Assert.Equal(new[] { "Default Sleeve", "Red Sleeve", "Gold Sleeve" }, sleeves.Select(v => v.ItemName.text));
			Assert.False(sleeves[1].ItemPrice.gameObject.activeSelf);   // owned: a use button instead of the price
			Assert.True(sleeves[2].ItemPrice.gameObject.activeSelf);

			Field<BackEnd.Catalogue>(Game.BackEnd, "_catalogue").Items[1].Packs = null;   // the server fails on Wood Table's pack
			Do("call InAppPurchaseManager.QueryInventory");   // the shop's lists are rebuilt: the rest still load
			// Waits on the row count rather than a fixed time, because the rebuild needs requests
			// and frames to finish.
			Assert.True(RunUntil(() => Field<ShopItemViewManager>(Shop, "_backgroundViewManager").ItemList.Count == 2 && !Loading));
			Assert.Equal(new[] { "Default Background", "Green Table" }, Field<ShopItemViewManager>(Shop, "_backgroundViewManager").ItemList.Select(v => v.ItemName.text));
			// Only the table list loses a row; the sleeve list still has its three.
			Assert.Equal(3, Field<ShopItemViewManager>(Shop, "_sleeveViewManager").ItemList.Count);
		}

		[Fact]
		public void BoughtTableIsOwnedPaidForAndKeptWhenEquippedAtTheNextStart()
		{
			StartAsGuest();
			int gems = ServerGems;
			OpenShop(0);
			TapItem(0, 1);   // Green Table, 500
			// Waits for the client count to drop by the price, e.g. 2000 gems become 1500. The
			// server count and the owned flag must then agree.
			Assert.True(RunUntil(() => Gem == gems - 500));
			Assert.Equal(gems - 500, ServerGems);
			lock (Game.Store.Lock) Assert.Equal(1, Game.Store.ItemsOf(Me.Id)[1]);

			TapItem(0, 1);   // now the use button
			// The use button selects at once on the client. The server's TableBackgroundID follows
			// on later frames.
			Assert.Equal("1", Print("MyData.SelectedTable"));
			Assert.True(RunUntil(() => { lock (Game.Store.Lock) return Me.TableBackgroundID == 1; }));
			Do("run 1");
			Assert.Equal(gems - 500, Gem);   // the profile update after the equip carries the server's gems
			Game.Stop();
			// Start reuses the same DataDir, so this start reaches a connected MainMenu without
			// LoginAsGuest being called.
			Start();   // the next start's profile keeps the table
			Do("run 3");
			Do("call LoginManager.CloseFirstLoadinPanel");
			Assert.True(RunUntil(() => Application.loadedLevelName == "MainMenu" && LoginManager.Instance.IsConnected));
			Do("run 1");
			Assert.Equal("1", Print("MyData.SelectedTable"));
			OpenShop(0);
			TapItem(0, 1);   // cancel use: the default table again
			Assert.Equal("-1", Print("MyData.SelectedTable"));
			// -1 stands for the default table both on the client and in the store.
			Assert.True(RunUntil(() => { lock (Game.Store.Lock) return Me.TableBackgroundID == -1; }));
		}

		[Fact]
		public void ItemDearerThanTheGemsIsRefusedWithoutAskingTheServer()
		{
			StartAsGuest();
			lock (Game.Store.Lock) Me.Gems = 100000;   // the server would accept; the client's own count decides
			OpenShop(1);
			// One gem short of the 1200 price. The client's count is set after the shop opens, so
			// the check uses it and not the server's.
			MyData.Instance.Gem = 1199;
			TapItem(1, 2);   // Gold Sleeve, 1200
			Do("run 1");
			Assert.Equal("Gem tidak cukup", Field<Text>(WarningNotificationManager.Instance, "_warningMessage").text);
			lock (Game.Store.Lock) Assert.False(Game.Store.ItemsOf(Me.Id).ContainsKey(4));
			// The unchanged server count and the missing item 4 show that no buy request reached
			// the server.
			Assert.Equal(100000, ServerGems);
		}

		[Fact]
		public void UnpaidGemPurchaseFailsAndAddsNoGems()
		{
			StartAsGuest();
			int gems = ServerGems;
			OpenShop(2);
			TapGemPack(1);
			Assert.True(RunUntil(() => !Field<bool>(InAppPurchaseManager.Instance, "_isBuyingItem")));
			Do("run 1");
			Assert.Equal("error code : -1005 User canceled.", Field<Text>(WarningNotificationManager.Instance, "_warningMessage").text);
			Assert.Equal(gems, ServerGems);
			Assert.Equal(gems, Gem);
			// No payment the server holds is credited.
			lock (Game.Store.Lock) Assert.All(Game.Store.Payments.Values, p => Assert.False(p.Credited));
		}

		[Fact]
		public void PaidGemPurchaseIsValidatedAndFinishedOnce()
		{
			StartAsGuest();
			int gems = ServerGems;
			OpenShop(2);
			BillingStandIn.RecordPaidPurchase("gem_small");
			TapGemPack(1);
			// The small pack adds 1000, e.g. 2000 becomes 3000. The wait also ends only after
			// loading has closed.
			Assert.True(RunUntil(() => Gem == gems + 1000 && !Loading));
			Do("run 2");
			Assert.Equal(gems + 1000, ServerGems);
			Assert.Equal(gems + 1000, Gem);
			// An empty signature in PlayerPrefs shows that the purchase was finished and nothing
			// is left to retry.
			Assert.Equal("", PlayerPrefs.GetString("gem_smallUnfinishSignature"));
			Assert.Equal(3, Field<ShopItemViewManager>(Shop, "_backgroundViewManager").ItemList.Count);   // the reload after it adds no rows
		}

		[Fact]
		public void PaymentWhoseFinishFailedIsFinishedAtTheNextInventoryQuery()
		{
			StartAsGuest();
			int gems = ServerGems;
			string session = Me.SessionId;
			OpenShop(2);
			BillingStandIn.RecordPaidPurchase("gem_medium");
			TapGemPack(2);
			// Validated by the server; the consume and the finish come on later frames.
			Assert.True(RunUntil(() => { lock (Game.Store.Lock) return Game.Store.Payments.Values.Any(p => p.PurchaseToken != null); }));
			lock (Game.Store.Lock) Me.SessionId = "expired";
			Assert.True(RunUntil(() => !Field<bool>(InAppPurchaseManager.Instance, "_isBuyingItem")));
			// The kept signature is what the next inventory query uses to finish the payment.
			Assert.NotEqual("", PlayerPrefs.GetString("gem_mediumUnfinishSignature"));
			Assert.Equal(gems, ServerGems);

			lock (Game.Store.Lock) Me.SessionId = session;
			Do("call InAppPurchaseManager.QueryInventory");
			// Restoring the session lets the query finish the stored purchase. The medium pack
			// adds 5500, and the signature is then cleared.
			Assert.True(RunUntil(() => Gem == gems + 5500 && !Loading));
			Assert.Equal(gems + 5500, ServerGems);
			Assert.Equal("", PlayerPrefs.GetString("gem_mediumUnfinishSignature"));
		}

		[Fact]
		public void ClaimedRewardGemsArriveThroughGetRewards()
		{
			StartAsGuest();
			int gems = ServerGems;
			Do("call MenuController.OpenRewardWindow");
			Assert.True(RunUntil(() => !Loading));
			// Each reward is listed as id, kind, text and gems.
			Assert.Equal("1 [Video] Watch a video (100), 2 [Interstitial] View an ad (50)", Print("RewardSystemManager.Rewards"));
			var view = Engine.Find<RewardListViewManager>();
			TapText("Watch a video");   // the row: StartToClaim
			Assert.True(RunUntil(() => Field<SellaVan.PHPServerConn.Data.RewardData>(view, "_detailReward") != null));
			TapText("Watch a video");   // the detail, listed before the rows: ClaimReward, the video plays
			// Allows 15 s, because the gems arrive only through the watcher's next get-rewards
			// poll.
			Assert.True(RunUntil(() => Gem == gems + 100, 15));   // the watcher's next get-rewards
			Assert.Equal(gems + 100, ServerGems);
			Do("call MenuController.AcceptRewardClaim");
			Do("call MenuController.CloseRewardWindow");
			Do("call MenuController.OpenRewardWindow");
			Assert.True(RunUntil(() => !Loading));
			Assert.Equal("2 [Interstitial] View an ad (50)", Print("RewardSystemManager.Rewards"));   // claimed for today
			Do("call MenuController.CloseRewardWindow");   // stops the watcher's polling
			Do("run 1");
		}

		[Fact]
		public void FacebookLoginSeesTheGlobalBoardAndItsFriendsBoard()
		{
			SPFacebook.StandInFriends = new List<FacebookUserInfo> { new FacebookUserInfo(new Hashtable { { "id", "200" }, { "name", "Friend" } }) };
			Start();
			lock (Game.Store.Lock)
			{
				// Users are added right after Start, so the later Facebook login becomes the third
				// user.
				Game.Store.AddUser("Friend").FacebookId = "200";
				Game.Store.AddUser("Stranger").FacebookId = "300";
				Game.Store.Users[0].Win = 5;   // Friend
			}
			Do("run 3");
			Do("call LoginManager.CloseFirstLoadinPanel");
			Do("call LoginManager.FacebookLogin");
			Do("run 3");
			Do("call LoginManager.SetNameDone Budi");
			Do("call LoginManager.SetNameConfirmationDone");
			Assert.True(RunUntil(() => Application.loadedLevelName == "MainMenu"));
			Do("run 1");
			Do("call MenuController.OpenLeaderboardWindow");
			// Waits for the friends tab (index 1) to have its list, which is filled after the
			// global one.
			Assert.True(RunUntil(() => !Loading && Engine.Find<LeaderboardManager>() != null
				&& Field<LeaderboardTab[]>(Engine.Find<LeaderboardManager>(), "_leaderboardTab")[1].ListItem != null));
			var tabs = Field<LeaderboardTab[]>(Engine.Find<LeaderboardManager>(), "_leaderboardTab");
			Assert.Equal(new[] { "Friend", "Budi", "Stranger" }, tabs[0].ListItem.Select(i => i.Name));   // wins, then level, then gems
			// The friends board holds only the player and the friend with id 200. The user with id
			// 300 is left out.
			Assert.Equal(new[] { "Friend", "Budi" }, tabs[1].ListItem.Select(i => i.Name));
			// Ranks on the friends board count from 1 within that board.
			Assert.Equal(new[] { 1, 2 }, tabs[1].ListItem.Select(i => i.Rank));
		}

		[Fact]
		public void WatchedAdsAddTheServersGemsAndTheVideoCanBeSkippedAfterItsTime()
		{
			StartAsGuest();
			int gems = ServerGems;
			Do("call UnityAdsManager.ShowAd");
			// Each ad adds 50 on the server: the unity ad brings gems+50, the interstitial
			// gems+100.
			Assert.True(RunUntil(() => ServerGems == gems + 50 && !Loading));
			Do("call InterstitialManager.ShowAd");
			Assert.True(RunUntil(() => ServerGems == gems + 100 && !Loading));

			Do("call VideoController.PlayVideo");
			VideoController video = Engine.Find<VideoController>();
			// Waits up to 2 s for the player to exist and report PLAYING.
			Assert.True(RunUntil(() => video.MediaPlayer != null && video.MediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, 2));
			Do("run 4");
			// After 4 s of playing the skip button still refuses taps.
			Assert.StartsWith("not interactable", Game.Execute("tap SkipButton"));
			Assert.True(RunUntil(() => video.SkipButton.interactable, 2));
			Assert.Equal("Tap here to skip", video.TimeToSkipText.text);
			bool skipped = false;
			video.OnVideoSkipped += () => skipped = true;
			// Console output is captured around the skip, and the original writer is always
			// restored in finally.
			System.IO.TextWriter console = System.Console.Out;
			var log = new System.IO.StringWriter();
			System.Console.SetOut(log);   // the skip handling's frames must log no exception
			try
			{
				Do("tap SkipButton");
				Assert.True(RunUntil(() => skipped, 1));
				Assert.True(RunUntil(() => video.MediaPlayerParent == null, 1));
			}
			finally { System.Console.SetOut(console); }
			// Any exception logged while the skip was handled fails the test.
			Assert.DoesNotContain("Exception", log.ToString());
		}
	}
}
