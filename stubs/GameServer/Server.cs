// Stand-in for the game's server: answers HttpManage's requests on 127.0.0.1; billing never pays.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public class Server
    {
        private HttpListener listener;
        private long lastAccount;

        // The address it listens on, e.g. "http://127.0.0.1:8989/"; null when stopped.
        public string Url { get; private set; }

        public void Start(int port)
        {
            if (listener != null)
            {
                throw new InvalidOperationException("already started");
            }
            string url = "http://127.0.0.1:" + port + "/";
            HttpListener l = new HttpListener();
            l.Prefixes.Add(url);
            l.Start();
            listener = l;
            Url = url;
            Task.Run(() => Loop(l));
        }

        public void Stop()
        {
            HttpListener l = listener;
            listener = null;
            Url = null;
            if (l != null)
            {
                l.Close();
            }
        }

        private async Task Loop(HttpListener l)
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await l.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            // GET /gm_server/dataserver <json>: the JSON follows the first space.
            string target = Uri.UnescapeDataString(ctx.Request.RawUrl ?? string.Empty);
            Dictionary<string, object> reply = Answer(target.Substring(target.IndexOf(' ') + 1));
            byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply));
            try
            {
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
                // The client went away or the server stopped.
            }
        }

        // Answers one request given as its JSON text.
        private Dictionary<string, object> Answer(string json)
        {
            string method;
            string param;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    JsonElement root = doc.RootElement;
                    if (root.ValueKind != JsonValueKind.Object
                        || !root.TryGetProperty("method", out JsonElement m) || m.ValueKind != JsonValueKind.String
                        || !root.TryGetProperty("params", out JsonElement p) || p.ValueKind != JsonValueKind.String)
                    {
                        return Error("request needs a string method and a string params");
                    }
                    method = m.GetString();
                    param = p.GetString();
                }
            }
            catch (JsonException)
            {
                return Error("request is not JSON");
            }

            // params are '$'-separated, the id being answered for last: channel$id$chargeId
            string[] parts = param.Split('$');
            switch (method)
            {
                case "CreateAccount":
                    return Result(Interlocked.Increment(ref lastAccount).ToString());
                case "Login":
                    return Result(new Dictionary<string, object>
                    {
                        { "month_card", "" },
                        { "can_daily_charge", false }
                    });
                case "ChargeRequest":
                case "ChargeVerify":
                    return Result(new Dictionary<string, object>
                    {
                        { "paid", false },
                        { "charge_id", parts[parts.Length - 1] }
                    });
                case "getCardReward":
                    return Result(new Dictionary<string, object>
                    {
                        { "claimed", false },
                        { "card_id", parts[parts.Length - 1] }
                    });
                case "ChargeGetReward":
                    return Result(new Dictionary<string, object>
                    {
                        { "acknowledged", true }
                    });
                default:
                    return Error("unknown method");
            }
        }

        private static Dictionary<string, object> Result(object result)
        {
            return new Dictionary<string, object> { { "result", result } };
        }

        private static Dictionary<string, object> Error(string message)
        {
            return new Dictionary<string, object> { { "error", message } };
        }
    }
}
