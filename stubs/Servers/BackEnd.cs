// Stands in for the game's PHP back-end: HTTP on 127.0.0.1 answering the paths of ServerSetting under /Cangkulan/index.php.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace StandInServers
{
    /// <summary>
    /// Requests are form POSTs; answers are JSON objects, with "error" (a RequestErrorCode) and
    /// "message" when the request failed.
    /// </summary>
    public partial class BackEnd
    {
        private const string Root = "/Cangkulan/index.php";
        private const int ServerError = 4, RegistrationError = 5, AuthError = 6;

        public int Version = 1;

        private readonly Store _store;
        private readonly Catalogue _catalogue;
        private readonly Dictionary<string, Func<NameValueCollection, object>> _paths;
        private HttpListener _listener, _devListener;

        private class Failure : Exception
        {
            public readonly int Code;
            public Failure(int code, string message) : base(message) { Code = code; }
        }

        public BackEnd(Store store)
        {
            _store = store;
            _catalogue = JsonSerializer.Deserialize<Catalogue>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalogue.json")), Catalogue.Json);
            _paths = Paths();
        }

        public string Start()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + Root + "/");
            _listener.Start();
            HttpListener listener = _listener;
            Task.Run(() => Listen(listener));
            // LoginManager.SetServer(ip) names the back-end "http://<ip>:81/Cangkulan/index.php": answer there too, if port 81 is free.
            _devListener = new HttpListener();
            _devListener.Prefixes.Add("http://127.0.0.1:81" + Root + "/");
            try
            {
                _devListener.Start();
                HttpListener dev = _devListener;
                Task.Run(() => Listen(dev));
            }
            catch (HttpListenerException e)
            {
                Console.Error.WriteLine("back-end stand-in: not on port 81: " + e.Message);
                _devListener = null;
            }
            return "http://127.0.0.1:" + port + Root;
        }

        public void Stop()
        {
            if (_listener != null) _listener.Close();
            if (_devListener != null) _devListener.Close();
            _listener = _devListener = null;
        }

        private async Task Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException) { return; }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.Substring(Root.Length).TrimEnd('/');
            Func<NameValueCollection, object> handler;
            HttpListenerResponse response = context.Response;
            if (!_paths.TryGetValue(path, out handler))
            {
                response.StatusCode = 404;
                response.Close();
                return;
            }

            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            object answer;
            try
            {
                lock (_store.Lock)
                {
                    answer = handler(HttpUtility.ParseQueryString(body));
                    _store.Save();
                }
            }
            catch (Failure f)
            {
                answer = new { error = f.Code, message = f.Message };
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("back-end stand-in: " + path + ": " + e.Message);
                response.StatusCode = 500;
                response.Close();
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer, Catalogue.Json));
            response.ContentType = "application/json";
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private User Session(NameValueCollection form)
        {
            User user = _store.FindBySession(form["session_id"]);
            if (user == null) throw new Failure(AuthError, "invalid session");
            return user;
        }

        private void CheckDevice(NameValueCollection form)
        {
            if (string.IsNullOrEmpty(form["reg_code"]) || !_store.Devices.ContainsValue(form["reg_code"]))
                throw new Failure(RegistrationError, "device not registered");
        }

        private static int Int(NameValueCollection form, string name)
        {
            int value;
            if (!int.TryParse(form[name], out value)) throw new Failure(ServerError, "bad " + name);
            return value;
        }

        private static string NewKey()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// The shop, coin packs, daily rewards and the reward system's list, from catalogue.json.
        /// </summary>
        public class Catalogue
        {
            public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };
            public int StartGems;
            public int WatchAdGems;
            public int[] DailyRewards;
            public CoinPack[] CoinPacks;
            public Item[] Items;
            public string PointLabel;
            public Reward[] Rewards;
            public Ads[] Ads;
        }

        public class CoinPack { public string SkuId; public string Name; public int CoinAmount; public float Price; }
        public class Item { public int Id; public string[] Tags; public Pack[] Packs; }
        public class Pack { public int Id; public string Name; public string Desc; public int Price; public int Amount; }
        public class Reward { public int Id; public string Type; public int Point; public string Title; public int AdsId; }
        public class Ads { public int Id; public string Video; public string Interstitial; }
    }
}
