// Stands in for the game servers' database: data of both server stand-ins, kept in one file; lock (Lock) around every access.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace StandInServers
{
    public partial class Store
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };

        [JsonIgnore] public readonly object Lock = new object();
        [JsonIgnore] public string Path;   // the file it is kept in
        public List<User> Users = new List<User>();
        public Dictionary<string, string> Devices = new Dictionary<string, string>();          // device id -> reg code
        public Dictionary<int, Dictionary<int, int>> OwnedItems = new Dictionary<int, Dictionary<int, int>>(); // user -> item -> amount
        public Dictionary<string, Payment> Payments = new Dictionary<string, Payment>();       // payment token -> payment
        public Dictionary<int, DailyLogin> DailyLogins = new Dictionary<int, DailyLogin>();
        public Dictionary<int, string> PushTokens = new Dictionary<int, string>();
        public Dictionary<int, List<int>> PendingRewards = new Dictionary<int, List<int>>();  // user -> gem grants not yet sent
        public Dictionary<int, Dictionary<int, DateTime>> RewardClaims = new Dictionary<int, Dictionary<int, DateTime>>(); // user -> reward -> day
        public Dictionary<string, string[]> FacebookFriends = new Dictionary<string, string[]>(); // Facebook id -> friends' ids (learnt at login)

        public class Payment { public int UserId; public string Sku; public string PurchaseToken; public bool Credited; }
        public class DailyLogin { public DateTime Day; public int Streak; }

        /// <summary>The store kept in this file (a new one if there is none yet).</summary>
        public static Store Load(string path)
        {
            Store store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), Json) : new Store();
            store.Path = path;
            return store;
        }

        /// <summary>Writes the store to its file; called under Lock after each change.</summary>
        public void Save()
        {
            if (Path != null) File.WriteAllText(Path, JsonSerializer.Serialize(this, Json));
        }

        public User FindBySession(string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId)) return null;
            return Users.Find(u => u.SessionId == sessionId);
        }

        public User AddUser(string name)
        {
            User user = new User { Id = Users.Count + 1, Name = name, Level = 1 };
            Users.Add(user);
            return user;
        }

        public Dictionary<int, int> ItemsOf(int userId)
        {
            Dictionary<int, int> items;
            if (!OwnedItems.TryGetValue(userId, out items)) OwnedItems[userId] = items = new Dictionary<int, int>();
            return items;
        }
    }
}
