// Stand-in of the game's REST server: the routes, the rules and the in-memory state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Server : IDisposable
    {
        const int DailyChestSeconds = 24 * 3600, RandomChestSeconds = 4 * 3600, UsernamePrice = 2;

        class Account
        {
            public int id;
            public string email, password, facebookId, adId, username;
            public bool guest;
            public Avatar avatar = new Avatar();
        }

        class Avatar
        {
            public int id, chapterId, energyDaily, energyPremium;
            public string name;
            public readonly Dictionary<int, int> scene = new Dictionary<int, int>();
            public readonly HashSet<int> completed = new HashSet<int>();
            public DateTime dailyAt = DateTime.MinValue, chestAt = DateTime.MinValue;
        }

        readonly HttpListener listener = new HttpListener();
        readonly string dataDir, update;
        readonly object gate = new object();
        readonly List<Account> accounts = new List<Account>();
        readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
        readonly HashSet<string> transactions = new HashSet<string>();
        int nextId = 1;
        Thread thread;

        /// <summary>Every request seen, as "METHOD path?query", for who wants to check what reached the server.</summary>
        public readonly List<string> Requests = new List<string>();
        /// <summary>Every request body seen, by "METHOD path".</summary>
        public readonly List<(string route, string body)> Bodies = new List<(string, string)>();
        public string BaseUrl { get; }
        /// <summary>Offsets the server's clock (seconds), so a timer can be run out.</summary>
        public double ClockOffset { get; set; }
        DateTime Now { get { return DateTime.UtcNow.AddSeconds(ClockOffset); } }

        public Server(int port, string dataDir, string update = null)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/";
            this.dataDir = dataDir;
            this.update = update;
            listener.Prefixes.Add(BaseUrl);
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true };
            thread.Start();
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.Trim('/');
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            int status = 200;
            byte[] answer;
            string type = "application/json";
            try
            {
                if (path.StartsWith("art/"))
                {
                    lock (gate) Requests.Add(request.HttpMethod + " " + path);
                    string file = Path.Combine(dataDir, "art", Path.GetFileName(path));
                    if (File.Exists(file)) { answer = File.ReadAllBytes(file); type = file.EndsWith(".wav") ? "audio/wav" : "image/png"; }
                    else { status = 404; answer = Encoding.UTF8.GetBytes("not found"); }
                }
                else
                {
                    JObject json;
                    lock (gate)
                    {
                        Requests.Add(request.HttpMethod + " " + path + request.Url.Query);
                        Bodies.Add((request.HttpMethod + " " + path, body));
                        json = Route(request.HttpMethod, path.Split('/'), request, body);
                    }
                    if (json == null) { status = 404; json = Error("Unknown route " + request.HttpMethod + " " + path); }
                    answer = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
                }
            }
            catch (Exception e)
            {
                status = 500;
                answer = Encoding.UTF8.GetBytes(Error(e.Message).ToString());
            }
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = type;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }

        // ------------------------------------------------------------------ routes
        JObject Route(string method, string[] p, HttpListenerRequest request, string body)
        {
            string lang = Language(request.QueryString["lang"]);
            string route = method + " " + string.Join("/", p.Select(s => int.TryParse(s, out _) ? "#" : s));
            JObject input = string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body);

            switch (route)
            {
                case "GET config": return Config(lang);
                case "GET localization": return (JObject)Data("localization/" + lang + ".json");
                case "POST auth/guest": return LoginGuest(request.QueryString["adid"]);
                case "PUT auth/account": return LoginEmail(input);
                case "POST auth/account": return SignUpEmail(input, Caller(request));
                case "PUT auth/facebook": return LoginFacebook(input, null);
                case "POST auth/facebook/register": return LoginFacebook(input, Caller(request));
                case "POST auth/recover": return Recover(input);
                case "GET support/faq": return Payload(Data("faq.json"));
                case "POST support/contact":
                case "POST support/report": return SupportMessage(Caller(request));
                case "GET games": return Payload(Data("games.json"));
                case "GET bank": return Payload(Data("bank.json"));
            }

            Account account = Caller(request);
            if (account == null)
                return new JObject { ["status"] = "error", ["errors"] = new JArray("Your session is not valid any more."), ["failback"] = new JObject { ["logout"] = true } };

            switch (route)
            {
                case "DELETE auth": sessions.Remove(Token(request)); return Success(account, null);
                case "DELETE avatar/cache": return Success(account, null);
                case "DELETE account":
                case "DELETE account/all":
                    accounts.Remove(account);
                    foreach (string t in sessions.Where(s => s.Value == account).Select(s => s.Key).ToList()) sessions.Remove(t);
                    return new JObject { ["status"] = "success", ["errors"] = new JArray() };
                case "GET avatars/#/username": return Success(account, new JObject { ["username"] = account.avatar.name, ["price"] = UsernamePrice.ToString() });
                case "PUT avatars/#/username": return ChangeName(account, (string)input["username"] ?? request.QueryString["username"]);
                case "GET chapters": return Chapters(account);
                case "PUT chapters/#/start": return StartChapter(account, int.Parse(p[1]), false);
                case "PUT chapters/#/restart": return StartChapter(account, int.Parse(p[1]), true);
                case "PUT chapters/current/answer/#": return Answer(account, int.Parse(p[3]));
                case "GET chapters/current/assets": return Success(account, Story(account.avatar.chapterId)["assets"]);
                case "POST chapters/#/vote/#": return Success(account, new JObject { ["chapter"] = int.Parse(p[1]), ["score"] = int.Parse(p[3]) });
                case "GET sms/#": return Success(account, new JObject { ["items"] = SmsHistory(account, int.Parse(p[1])) });
                case "POST bank/purchase": return Purchase(account, input);
                case "GET rewards/daily": return Success(account, new JObject { ["timer"] = SecondsLeft(account.avatar.dailyAt) });
                case "GET rewards/daily/open": return OpenDaily(account);
                case "GET rewards/chest": return Success(account, new JObject { ["timer"] = SecondsLeft(account.avatar.chestAt) });
                case "GET rewards/chest/open": return OpenChest(account);
                case "GET pictures": return Pictures(account);
                case "GET promote": return Payload(Data("promote.json"));
            }
            return null;
        }

        // ------------------------------------------------------------------ data
        JToken Data(string name)
        {
            string text = File.ReadAllText(Path.Combine(dataDir, name)).Replace("{base}", BaseUrl);
            return JToken.Parse(text);
        }

        string Language(string requested)
        {
            var items = ((JArray)Data("config.json")["payload"]["game"]["ux"]["languages"]["items"]).Select(t => (string)t).ToList();
            return items.Contains(requested) ? requested : items[0];
        }

        JObject Config(string lang)
        {
            JObject config = (JObject)Data("config.json");
            config["payload"]["language"] = lang;
            if (update == "optional" || update == "force")
            {
                config["payload"]["game"]["updateRequired"] = "2.0.0";
                config["payload"]["game"]["updateForce"] = update == "force" ? "true" : "false";
            }
            return config;
        }

        JObject Story(int chapterId) { return (JObject)Data("story/" + chapterId + ".json"); }

        static JObject Error(params string[] errors) { return new JObject { ["status"] = "error", ["errors"] = new JArray(errors) }; }
        static JObject Payload(JToken payload) { return new JObject { ["status"] = "success", ["errors"] = new JArray(), ["payload"] = payload }; }

        static JObject AvatarJson(Account a)
        {
            return new JObject
            {
                ["id"] = a.avatar.id, ["name"] = a.avatar.name, ["chapter_id"] = a.avatar.chapterId,
                ["energy_daily"] = a.avatar.energyDaily, ["energy_premium"] = a.avatar.energyPremium
            };
        }

        static JObject Success(Account a, JToken payload)
        {
            JObject o = Payload(payload ?? new JObject());
            o["session"] = new JObject { ["expired"] = false, ["avatar"] = AvatarJson(a) };
            return o;
        }

        static string Token(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            return header != null && header.StartsWith("Bearer ") ? header.Substring(7) : null;
        }

        Account Caller(HttpListenerRequest request)
        {
            string token = Token(request);
            return token != null && sessions.TryGetValue(token, out Account a) ? a : null;
        }

        int SecondsLeft(DateTime at) { return Math.Max(0, (int)Math.Ceiling((at - Now).TotalSeconds)); }

        // ------------------------------------------------------------------ accounts
        Account NewAccount(bool guest)
        {
            int id = nextId++;
            var a = new Account { id = id, guest = guest, username = "Player" + id };
            a.avatar.id = id;
            a.avatar.name = a.username;
            a.avatar.energyDaily = (int)Data("config.json")["payload"]["game"]["ux"]["player"]["energy"]["start"];
            a.avatar.chapterId = (int)Data("chapters.json")["groups"][0]["chapters"][0]["id"];
            accounts.Add(a);
            return a;
        }

        JObject SignIn(Account a, string message)
        {
            string token = Guid.NewGuid().ToString("N");
            sessions[token] = a;
            JObject o = Success(a, new JObject
            {
                ["message"] = message, ["token"] = token,
                // A guest has no user yet: only its avatar.
                ["user"] = a.guest ? null : new JObject { ["id"] = a.id, ["guest"] = false, ["email"] = a.email, ["username"] = a.username, ["state"] = 1, ["ad_id"] = a.adId }
            });
            return o;
        }

        JObject LoginGuest(string adId)
        {
            if (string.IsNullOrEmpty(adId)) return Error("The device is not identified.");
            Account a = accounts.FirstOrDefault(x => x.guest && x.adId == adId) ?? NewAccount(true);
            a.adId = adId;
            return SignIn(a, "Welcome");
        }

        JObject LoginEmail(JObject input)
        {
            string email = ((string)input["email"] ?? "").Trim().ToLowerInvariant();
            Account a = accounts.FirstOrDefault(x => x.email == email);
            if (a == null || a.password != (string)input["password"]) return Error("Wrong e-mail or password.");
            return SignIn(a, "Welcome back");
        }

        JObject SignUpEmail(JObject input, Account caller)
        {
            string email = ((string)input["email"] ?? "").Trim().ToLowerInvariant();
            if (accounts.Any(x => x.email == email)) return Error("This e-mail is already taken.");
            // A guest who signs up keeps its avatar and progress.
            Account a = caller != null && caller.guest ? caller : NewAccount(false);
            a.guest = false;
            a.email = email;
            a.password = (string)input["password"];
            if (!string.IsNullOrEmpty((string)input["username"])) a.username = a.avatar.name = (string)input["username"];
            return SignIn(a, "Account created");
        }

        JObject LoginFacebook(JObject input, Account caller)
        {
            string fbId = (string)input["facebook_id"];
            if (string.IsNullOrEmpty(fbId) || string.IsNullOrEmpty((string)input["accessToken"])) return Error("Facebook sign-in failed.");
            Account a = accounts.FirstOrDefault(x => x.facebookId == fbId);
            if (a == null)
            {
                a = caller != null && caller.guest ? caller : NewAccount(false);
                a.guest = false;
                a.facebookId = fbId;
                a.email = (string)input["email"];
                a.username = a.avatar.name = (string)input["username"] ?? a.username;
            }
            return SignIn(a, "Welcome");
        }

        JObject Recover(JObject input)
        {
            string email = ((string)input["email"] ?? "").Trim().ToLowerInvariant();
            if (!accounts.Any(x => x.email == email)) return Error("No account uses this e-mail.");
            return Payload(new JObject { ["message"] = "We sent a new password to " + email + "." });
        }

        JObject ChangeName(Account a, string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return Error("The name can't be empty.");
            if (a.avatar.energyPremium < UsernamePrice) return Error("Changing your name costs " + UsernamePrice + " premium energy.");
            a.avatar.energyPremium -= UsernamePrice;
            a.username = a.avatar.name = name.Trim();
            return Success(a, new JObject { ["username"] = a.username, ["price"] = UsernamePrice.ToString() });
        }

        JObject SupportMessage(Account caller)
        {
            var answer = new JObject { ["message"] = "Thank you, we received your message." };
            return caller != null ? Success(caller, answer) : Payload(answer);
        }

        // ------------------------------------------------------------------ chapters and story
        IEnumerable<JObject> AllChapters()
        {
            return Data("chapters.json")["groups"].SelectMany(g => g["chapters"]).Cast<JObject>();
        }

        bool IsLocked(Account a, int chapterId)
        {
            List<JObject> all = AllChapters().ToList();
            int i = all.FindIndex(c => (int)c["id"] == chapterId);
            return i > 0 && (bool?)all[i]["lockedUntilPrevious"] == true && !a.avatar.completed.Contains((int)all[i - 1]["id"]);
        }

        JObject ChapterJson(Account a, JObject c)
        {
            int id = (int)c["id"];
            bool completed = a.avatar.completed.Contains(id);
            a.avatar.scene.TryGetValue(id, out int scene);
            return new JObject
            {
                ["id"] = id, ["slug"] = c["slug"], ["title"] = c["title"], ["completed"] = completed,
                ["can_restart"] = completed || scene > 0, ["can_continue"] = !completed && scene > 0,
                ["locked"] = new JObject { ["parent"] = IsLocked(a, id) }
            };
        }

        JObject Chapters(Account a)
        {
            var groups = new JArray();
            foreach (JToken g in Data("chapters.json")["groups"])
                groups.Add(new JObject { ["groupName"] = g["groupName"], ["items"] = new JArray(g["chapters"].Select(c => ChapterJson(a, (JObject)c))) });
            JObject current = AllChapters().FirstOrDefault(c => (int)c["id"] == a.avatar.chapterId) ?? AllChapters().First();
            return Success(a, new JObject { ["chapter"] = ChapterJson(a, current), ["items"] = groups, ["promote"] = Data("promote.json") });
        }

        JObject SceneJson(Account a, int chapterId, JObject extraEvents = null)
        {
            JArray scenes = (JArray)Story(chapterId)["scenes"];
            a.avatar.scene.TryGetValue(chapterId, out int index);
            JObject scene = (JObject)scenes[Math.Min(index, scenes.Count - 1)];
            scene.Remove("next");
            if (extraEvents != null) scene["events"] = extraEvents;
            return Success(a, scene);
        }

        JObject StartChapter(Account a, int chapterId, bool restart)
        {
            if (!AllChapters().Any(c => (int)c["id"] == chapterId)) return Error("Unknown chapter " + chapterId + ".");
            if (IsLocked(a, chapterId)) return Error("This chapter is locked.");
            a.avatar.chapterId = chapterId;
            if (restart || a.avatar.completed.Contains(chapterId))
            {
                a.avatar.scene[chapterId] = 0;
                a.avatar.completed.Remove(chapterId);
            }
            if (a.avatar.energyDaily + a.avatar.energyPremium <= 0)
                return SceneJson(a, chapterId, new JObject { ["bank"] = "consumable" });
            return SceneJson(a, chapterId);
        }

        JObject Answer(Account a, int answer)
        {
            int chapterId = a.avatar.chapterId;
            if (a.avatar.energyDaily + a.avatar.energyPremium <= 0)
                return SceneJson(a, chapterId, new JObject { ["bank"] = "consumable" });
            if (a.avatar.energyDaily > 0) a.avatar.energyDaily--; else a.avatar.energyPremium--;

            JArray scenes = (JArray)Story(chapterId)["scenes"];
            a.avatar.scene.TryGetValue(chapterId, out int index);
            JArray next = scenes[index]["next"] as JArray;
            int target = next != null && answer >= 1 && answer <= next.Count ? (int)next[answer - 1] : index + 1;
            if (target < scenes.Count)
            {
                a.avatar.scene[chapterId] = target;
                return SceneJson(a, chapterId);
            }

            a.avatar.completed.Add(chapterId);
            a.avatar.scene[chapterId] = 0;
            List<int> ids = AllChapters().Select(c => (int)c["id"]).ToList();
            int i = ids.IndexOf(chapterId);
            JToken nextChapter = i + 1 < ids.Count ? (JToken)ids[i + 1] : JValue.CreateNull();
            if (i + 1 < ids.Count) a.avatar.chapterId = ids[i + 1];
            return Success(a, new JObject
            {
                ["events"] = new JObject { ["chapter"] = new JObject { ["state"] = "completed", ["next"] = nextChapter } },
                ["plan"] = new JObject { ["elements"] = new JArray(), ["events"] = new JArray(), ["functions"] = new JArray(), ["filters"] = new JArray(), ["modes"] = new JArray() }
            });
        }

        /// <summary>The phone's history with an NPC: the earlier messages, then those of this chapter's SMS scenes up to the current one.</summary>
        JArray SmsHistory(Account a, int npcId)
        {
            var items = new JArray(((JArray)Data("sms.json")[npcId.ToString()] ?? new JArray()).ToList());
            JArray scenes = (JArray)Story(a.avatar.chapterId)["scenes"];
            a.avatar.scene.TryGetValue(a.avatar.chapterId, out int current);
            foreach (JToken scene in scenes.Take(current + 1))
            {
                JToken plan = scene["plan"];
                if (!plan["modes"].Any(m => (string)m == "sms") || (int)plan["npc_id"] != npcId) continue;
                foreach (JToken e in plan["elements"].Where(e => (bool)e["speaker"] && e["texts"]["a1"] != null && e["texts"]["a2"] == null))
                    items.Add(new JObject
                    {
                        ["type"] = e["type"], ["name"] = e["name_alias"], ["gender"] = e["gender"],
                        ["texts"] = new JArray(new JObject { ["text"] = e["texts"]["a1"]["text"] })
                    });
            }
            return items;
        }

        JObject Pictures(Account a)
        {
            var items = new JArray();
            foreach (JObject p in Data("pictures.json")["items"])
            {
                p["unlocked"] = a.avatar.completed.Contains((int)p["chapter"]);
                p.Remove("chapter");
                items.Add(p);
            }
            return Success(a, new JObject { ["items"] = items });
        }

        // ------------------------------------------------------------------ bank and rewards
        JObject Purchase(Account a, JObject input)
        {
            string productId = (string)input["productId"], transaction = (string)input["transactionId"];
            JToken bank = Data("bank.json");
            JToken item = bank["items"].FirstOrDefault(i => (string)i["id"] == productId);
            if (item == null) return Error("Unknown product " + productId + ".");
            if (string.IsNullOrEmpty(transaction) || string.IsNullOrEmpty((string)input["purchaseToken"])) return Error("The purchase has no receipt.");
            bool duplicate = !transactions.Add(transaction);
            int reward = (int)item["reward"] + (int)item["bonus"];
            if (!duplicate) a.avatar.energyPremium += reward;
            return Success(a, new JObject
            {
                ["message"] = duplicate ? "Already credited" : "Purchase credited",
                ["duplicate"] = duplicate,
                ["purchase"] = new JObject { ["id"] = transaction, ["name"] = item["title"], ["sku"] = productId, ["price"] = item["price"], ["currency"] = bank["currency"], ["reward"] = reward, ["quantity"] = 1 }
            });
        }

        JObject OpenDaily(Account a)
        {
            int left = SecondsLeft(a.avatar.dailyAt);
            if (left > 0) return Error("The daily chest opens in " + left + " seconds.");
            a.avatar.energyDaily += (int)Data("config.json")["payload"]["game"]["ux"]["player"]["energy"]["daily"];
            a.avatar.dailyAt = Now.AddSeconds(DailyChestSeconds);
            return Success(a, new JObject { ["opened"] = "daily", ["items"] = new JArray() });
        }

        JObject OpenChest(Account a)
        {
            int left = SecondsLeft(a.avatar.chestAt);
            if (left > 0) return Error("The chest opens in " + left + " seconds.");
            int premium = 1 + a.id % 3, daily = 2;
            a.avatar.energyPremium += premium;
            a.avatar.energyDaily += daily;
            a.avatar.chestAt = Now.AddSeconds(RandomChestSeconds);
            return Success(a, new JObject
            {
                ["opened"] = "random",
                ["items"] = new JArray(
                    new JObject { ["type"] = "energy", ["energyType"] = "premium", ["value"] = premium, ["asset"] = BaseUrl + "art/reward_energy.png" },
                    new JObject { ["type"] = "energy", ["energyType"] = "daily", ["value"] = daily, ["asset"] = BaseUrl + "art/reward_energy.png" })
            });
        }
    }
}
