// Stands in for the game's PHP back-end: what each path does with the Store.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json;
using OnePF;

namespace StandInServers
{
    public partial class BackEnd
    {
        private Dictionary<string, Func<NameValueCollection, object>> Paths()
        {
            return new Dictionary<string, Func<NameValueCollection, object>>
            {
                { "/api/device_version", f => new { version = Version } },
                { "/api/device_auth/register_device", RegisterDevice },
                { "/api/device_auth_reg/login", Login },
                { "/api/device_auth_reg/guest_login", GuestLogin },
                { "/api/device_user/daily_login", DailyLogin },
                { "/api/device_notif/reg_push", f => { _store.PushTokens[Session(f).Id] = f["token"]; return new { }; } },
                { "/api/device_payment/get_coin_pack", f => new { list = _catalogue.CoinPacks } },
                { "/api/device_shop/index", ShopItems },
                { "/api/device_shop/item_pkg_list", f => new { list = ItemById(Int(f, "item_id")).Packs.Select(p => new { p.Id, p.Name, p.Desc, p.Price }) } },
                { "/api/device_shop/purchase_item_pkg", PurchaseItemPack },
                { "/api/device_payment/purchase", PurchaseCoin },
                { "/api/device_payment/validate", f => new { current_coin = CheckPayment(f, false) } },
                { "/api/device_payment/finish", f => new { current_coin = CheckPayment(f, true) } },
                { "/api/device_event/period_list", f => new { list = new[] { new { id = Period() } } } },
                { "/api/device_event/leaderboard", f => new { list = Leaderboard(f, u => true) } },
                { "/api/device_event/leaderboard_fb", LeaderboardFacebook },
                { "/api/device_user/get_fb_names", FacebookNames },
                { "/api/device_user/watch_ad", f => { User u = Session(f); u.Gems += _catalogue.WatchAdGems; return new { current_gem = u.Gems }; } },
                { "/api/device_reward/get_rewards", GetRewards },
                { "/api/reward_system/init", f => new { user_id = Session(f).Id } },
                { "/api/reward_system/reward_list", RewardList },
                { "/api/reward_system/claim", ClaimReward },
                { "/api/reward_system/ads_video", f => new { adsvideo = AdsById(Int(f, "ads_id")).Video } },
                { "/api/reward_system/ads_interstitial", f => new { adsinterstitial = AdsById(Int(f, "ads_id")).Interstitial } },
            };
        }

        private object RegisterDevice(NameValueCollection f)
        {
            string device = f["device_id"];
            if (string.IsNullOrEmpty(device)) throw new Failure(RegistrationError, "no device id");
            string code;
            if (!_store.Devices.TryGetValue(device, out code)) _store.Devices[device] = code = NewKey();
            return new { reg_code = code };
        }

        private User NewUser(string name)
        {
            User user = _store.AddUser(name);
            user.Gems = _catalogue.StartGems;
            return user;
        }

        private object Signed(User user)
        {
            user.SessionId = NewKey();
            return new { session_id = user.SessionId, session_key = user.GuestKey, expires = DateTime.UtcNow.AddDays(1) };
        }

        /// <summary>
        /// Token "fb-&lt;id&gt;" names the Facebook account; the first login makes its user.
        /// </summary>
        private object Login(NameValueCollection f)
        {
            CheckDevice(f);
            string token = f["fb_token"];
            if (token == null || !token.StartsWith("fb-") || token.Length == 3) throw new Failure(AuthError, "invalid Facebook token");
            string fbId = token.Substring(3);
            User user = _store.Users.Find(u => u.FacebookId == fbId);
            if (user == null)
            {
                user = NewUser(string.IsNullOrEmpty(f["name"]) ? "Player" : f["name"]);
                user.FacebookId = fbId;
            }
            // Asks Facebook (its stand-in) for the token's friends, for the friends' board.
            if (fbId == SPFacebook.StandInId)
                _store.FacebookFriends[fbId] = SPFacebook.StandInFriends.Select(x => x.id).ToArray();
            return Signed(user);
        }

        /// <summary>
        /// A known guest key resumes that guest; any other makes a new guest.
        /// </summary>
        private object GuestLogin(NameValueCollection f)
        {
            CheckDevice(f);
            string key = f["session_key"];
            User user = string.IsNullOrEmpty(key) ? null : _store.Users.Find(u => u.GuestKey == key);
            if (user == null)
            {
                user = NewUser("Guest");
                user.GuestKey = NewKey();
            }
            return Signed(user);
        }

        /// <summary>
        /// The streak grows on consecutive days (up to the last reward) and restarts after a gap; the
        /// day's gems are credited on its first login.
        /// </summary>
        private object DailyLogin(NameValueCollection f)
        {
            User user = Session(f);
            DateTime today = DateTime.Now.Date;
            Store.DailyLogin login;
            if (!_store.DailyLogins.TryGetValue(user.Id, out login) || login.Day != today)
            {
                int streak = login != null && login.Day == today.AddDays(-1) ? Math.Min(login.Streak + 1, _catalogue.DailyRewards.Length - 1) : 0;
                _store.DailyLogins[user.Id] = login = new Store.DailyLogin { Day = today, Streak = streak };
                user.Gems += _catalogue.DailyRewards[streak];
            }
            return new { day_count = login.Streak };
        }

        private Item ItemById(int id)
        {
            Item item = _catalogue.Items.FirstOrDefault(i => i.Id == id);
            if (item == null) throw new Failure(ServerError, "unknown item");
            return item;
        }

        private object ShopItems(NameValueCollection f)
        {
            User user = Session(f);
            string[] tags = f.GetValues("tags[]") ?? new string[0];
            Dictionary<int, int> owned = _store.ItemsOf(user.Id);
            return new
            {
                items = _catalogue.Items.Where(i => i.Tags.Intersect(tags).Any())
                    .Select(i => new { i.Id, amount_owned = owned.ContainsKey(i.Id) ? owned[i.Id] : 0 })
            };
        }

        private object PurchaseItemPack(NameValueCollection f)
        {
            User user = Session(f);
            int packId = Int(f, "item_pkg_id");
            Item item = _catalogue.Items.FirstOrDefault(i => i.Packs.Any(p => p.Id == packId));
            if (item == null) throw new Failure(ServerError, "unknown item pack");
            Pack pack = item.Packs.First(p => p.Id == packId);
            if (user.Gems < pack.Price) throw new Failure(ServerError, "not enough gems");
            user.Gems -= pack.Price;
            Dictionary<int, int> owned = _store.ItemsOf(user.Id);
            owned[item.Id] = (owned.ContainsKey(item.Id) ? owned[item.Id] : 0) + pack.Amount;
            return new { user_coin = user.Gems };
        }

        private object PurchaseCoin(NameValueCollection f)
        {
            User user = Session(f);
            string sku = f["sku_id"];
            if (!_catalogue.CoinPacks.Any(c => c.SkuId == sku)) throw new Failure(ServerError, "unknown sku");
            string token = NewKey();
            _store.Payments[token] = new Store.Payment { UserId = user.Id, Sku = sku };
            return new { sku_id = sku, token = token };
        }

        /// <summary>
        /// The store receipt must carry a payment this user opened, for its sku, with a purchase
        /// token the billing stand-in recorded as paid. Finish credits the pack once.
        /// </summary>
        private int CheckPayment(NameValueCollection f, bool finish)
        {
            User user = Session(f);
            string sku, token, payload;
            try
            {
                using (JsonDocument receipt = JsonDocument.Parse(f["purchase_data"] ?? ""))
                {
                    JsonElement root = receipt.RootElement;
                    sku = root.GetProperty("productId").GetString();
                    token = root.GetProperty("purchaseToken").GetString();
                    payload = root.GetProperty("developerPayload").GetString();
                }
            }
            catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException)
            {
                throw new Failure(ServerError, "bad receipt");
            }
            Store.Payment payment;
            if (payload == null || !_store.Payments.TryGetValue(payload, out payment) || payment.UserId != user.Id || payment.Sku != sku)
                throw new Failure(ServerError, "unknown payment");
            if (!BillingStandIn.IsPaid(token) || (payment.PurchaseToken != null && payment.PurchaseToken != token)
                || _store.Payments.Values.Any(p => p != payment && p.PurchaseToken == token))
                throw new Failure(ServerError, "payment not valid");
            payment.PurchaseToken = token;
            if (finish && !payment.Credited)
            {
                payment.Credited = true;
                user.Gems += _catalogue.CoinPacks.First(c => c.SkuId == sku).CoinAmount;
            }
            return user.Gems;
        }

        private static int Period()
        {
            return DateTime.Now.Year * 100 + DateTime.Now.Month;
        }

        /// <summary>
        /// The current period's board: most wins first, then level, then gems.
        /// </summary>
        private object Leaderboard(NameValueCollection f, Func<User, bool> filter)
        {
            Session(f);
            if (Int(f, "period_id") != Period()) throw new Failure(ServerError, "unknown period");
            return _store.Users.Where(filter).OrderByDescending(u => u.Win).ThenByDescending(u => u.Level).ThenByDescending(u => u.Gems)
                .Select((u, i) => new { rank = i + 1, user_name = u.Name, u.Win, u.Level, gem = u.Gems, fb_id = u.FacebookId ?? "" }).ToList();
        }

        private object LeaderboardFacebook(NameValueCollection f)
        {
            string me = f["fb_id"];
            string[] friends;
            if (string.IsNullOrEmpty(me) || !_store.FacebookFriends.TryGetValue(me, out friends)) friends = new string[0];
            return new { list = Leaderboard(f, u => u.FacebookId != null && (u.FacebookId == me || friends.Contains(u.FacebookId))) };
        }

        private object FacebookNames(NameValueCollection f)
        {
            Session(f);
            string[] ids = f.GetValues("fb_ids[]") ?? new string[0];
            return new { fb_name_list = ids.Select(id => { User u = _store.Users.Find(x => x.FacebookId == id); return u == null ? "" : u.Name; }) };
        }

        /// <summary>
        /// Sends and credits the gems of the claims made since the last call.
        /// </summary>
        private object GetRewards(NameValueCollection f)
        {
            User user = Session(f);
            List<int> pending;
            int[] list = _store.PendingRewards.TryGetValue(user.Id, out pending) ? pending.ToArray() : new int[0];
            _store.PendingRewards.Remove(user.Id);
            user.Gems += list.Sum();
            return new { reward_list = list };
        }

        private bool ClaimedToday(User user, int rewardId)
        {
            Dictionary<int, DateTime> claims;
            return _store.RewardClaims.TryGetValue(user.Id, out claims) && claims.ContainsKey(rewardId) && claims[rewardId] == DateTime.Now.Date;
        }

        private object RewardList(NameValueCollection f)
        {
            User user = Session(f);
            bool availableOnly = f["available_only"] == "1";
            return new
            {
                point_label = _catalogue.PointLabel,
                rewards = _catalogue.Rewards.Where(r => !availableOnly || !ClaimedToday(user, r.Id)).Skip(Int(f, "offset")).Take(Int(f, "limit")).ToList()
            };
        }

        /// <summary>
        /// Status 1 (the ad was watched) claims the reward once a day; its gems wait for get_rewards.
        /// </summary>
        private object ClaimReward(NameValueCollection f)
        {
            User user = Session(f);
            int id = Int(f, "reward_id");
            Reward reward = _catalogue.Rewards.FirstOrDefault(r => r.Id == id);
            if (reward == null) throw new Failure(ServerError, "unknown reward");
            if (f["status"] != "1") return new { vaild = false, status = "ad not watched" };
            if (ClaimedToday(user, id)) return new { vaild = false, status = "already claimed today" };
            Dictionary<int, DateTime> claims;
            if (!_store.RewardClaims.TryGetValue(user.Id, out claims)) _store.RewardClaims[user.Id] = claims = new Dictionary<int, DateTime>();
            claims[id] = DateTime.Now.Date;
            List<int> pending;
            if (!_store.PendingRewards.TryGetValue(user.Id, out pending)) _store.PendingRewards[user.Id] = pending = new List<int>();
            pending.Add(reward.Point);
            return new { vaild = true, status = "claimed" };
        }

        private Ads AdsById(int id)
        {
            Ads ads = _catalogue.Ads.FirstOrDefault(a => a.Id == id);
            if (ads == null) throw new Failure(ServerError, "unknown ads");
            return ads;
        }
    }
}
