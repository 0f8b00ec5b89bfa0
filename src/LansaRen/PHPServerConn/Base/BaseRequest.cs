using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using LansaRen.PHPServerConn.Lang;
using LansaRen.PHPServerConn.Util;

namespace LansaRen.PHPServerConn.Base
{
    /// <summary>
    /// Sends a form POST to ServerSetting.serverUrl + path and reads the JSON answer. The answer
    /// carries "error" (a RequestErrorCode or a server code) when the request failed. The callback
    /// comes back on the caller's SynchronizationContext (the engine loop).
    /// </summary>
    public abstract class BaseRequest
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        protected static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
            Converters = { new JsonStringEnumConverter(JsonNamingPolicy.SnakeCaseLower) },
        };

        /// <summary>
        /// Set by a successful login; sent with every later request.
        /// </summary>
        public static string SessionId;

        public OnErrorHandler OnRequestErrorEvent;

        protected static ServerSetting Setting { get { return ServerSetting.Instance; } }

        /// <summary>
        /// fields are name, value pairs. read turns the answer into the callback's value.
        /// </summary>
        protected async void Post<T>(string path, Func<JsonElement, T> read, Action<T> done, Action<int> fail, params string[] fields)
        {
            List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
            if (SessionId != null) form.Add(new KeyValuePair<string, string>("session_id", SessionId));
            if (RegisterBaseRequest.RegCode != null) form.Add(new KeyValuePair<string, string>("reg_code", RegisterBaseRequest.RegCode));
            for (int i = 0; i + 1 < fields.Length; i += 2)
            {
                form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1] ?? string.Empty));
            }

            int error = RequestErrorCode.NONE;
            T value = default(T);
            try
            {
                string url = Setting.serverUrl;
                using (HttpResponseMessage response = await _client.PostAsync(url + path, new FormUrlEncodedContent(form)))
                {
                    string text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        error = RequestErrorCode.SERVER_ERROR;
                    }
                    else
                    {
                        try
                        {
                            using (JsonDocument doc = JsonDocument.Parse(text))
                            {
                                JsonElement code;
                                if (doc.RootElement.TryGetProperty("error", out code) && code.GetInt32() != RequestErrorCode.NONE)
                                    error = code.GetInt32();
                                else
                                    value = read(doc.RootElement);
                            }
                        }
                        catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is KeyNotFoundException || e is FormatException)
                        {
                            error = RequestErrorCode.JSON_PARSE_ERROR;
                        }
                    }
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is UriFormatException || e is InvalidOperationException)
            {
                error = RequestErrorCode.CONNECTION_ERROR;
            }

            if (error != RequestErrorCode.NONE)
            {
                if (fail != null) fail(error);
            }
            else if (done != null)
            {
                done(value);
            }
        }

        /// <summary>
        /// Old style: the value goes to done, a failure to OnRequestErrorEvent.
        /// </summary>
        protected void Post<T>(string path, Func<JsonElement, T> read, Action<T> done, params string[] fields)
        {
            Post(path, read, done, ReportError, fields);
        }

        /// <summary>
        /// New style: the whole answer fills a T, a failure gives a T with IsSuccess false and the
        /// error code.
        /// </summary>
        protected void PostResult<T>(string path, Action<T> done, params string[] fields) where T : ActionResult, new()
        {
            Post(path, Result<T>, done,
                code => { if (done != null) done(new T { ErrorCode = code }); }, fields);
        }

        protected static T Result<T>(JsonElement root) where T : ActionResult
        {
            T t = root.Deserialize<T>(Json);
            t.IsSuccess = true;
            return t;
        }

        protected static T Read<T>(JsonElement root, string name)
        {
            return root.GetProperty(name).Deserialize<T>(Json);
        }

        private void ReportError(int errorCode)
        {
            if (OnRequestErrorEvent != null) OnRequestErrorEvent(errorCode);
        }
    }

    /// <summary>
    /// Base of the results that report success and an error code themselves.
    /// </summary>
    public class ActionResult
    {
        public bool IsSuccess;
        public int ErrorCode;
    }

    /// <summary>
    /// Holds the registration code the device got from the server.
    /// </summary>
    public abstract class RegisterBaseRequest : BaseRequest
    {
        public static string RegCode;
    }
}
