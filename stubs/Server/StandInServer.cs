// Stands in for the game server, the sign-in servers (device, e-mail and Facebook login, users, permissions), the helpdesk and the voucher feed.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MidaVel.Server
{
    /// <summary>
    /// One HTTP server on 127.0.0.1 for all the game's hosts; a request's Host header picks the server.
    /// State is in memory and public, for the host and the tests to read and set. Given a data folder, the server
    /// also keeps it there (one JSON file, written after each request that may change it, read at start), as a real
    /// server keeps its users and players.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        // The game's host names (IdentityBackend, BackendAdapter, ZenDeskPopup, ReviewTextPopup).
        public const string GameHost = "wordsoup-gs.example";
        public const string DeviceAuthHost = "device-auth.example";
        public const string EmailAuthHost = "email-auth.example";
        public const string FacebookAuthHost = "facebook-auth.example";
        public const string UsersHost = "users.example";
        public const string PermissionsHost = "permissions.example";
        public const string HelpdeskHost = "helpdesk.example";
        // Routes the game's code leaves open (PVSettings.VoucherDataURL, the URL given to PromoCodeBackend.PutJSON).
        public const string VoucherHost = "vouchers.example";
        public const string VoucherFeedPath = "/vouchers.json";            // GET on VoucherHost
        public const string VoucherImagePath = "/images/";                 // GET on VoucherHost, then "<id>.png"
        public const string PromoCodePath = "/app/promocode";              // PUT on GameHost
        public const string VoucherFeedUrl = "https://" + VoucherHost + VoucherFeedPath;
        public const string PromoCodeUrl = "https://" + GameHost + PromoCodePath;
        public static string VoucherImageUrl(int voucherId) { return "https://" + VoucherHost + VoucherImagePath + voucherId + ".png"; }

        // game server
        public ConcurrentDictionary<string, string> Resources = new ConcurrentDictionary<string, string>();            // name -> JSON (GET /{name})
        public ConcurrentDictionary<string, string> Players = new ConcurrentDictionary<string, string>();              // user id -> player JSON
        public ConcurrentDictionary<string, List<string>> ReceivedEvents = new ConcurrentDictionary<string, List<string>>(); // user id -> GameEventWrapper JSON, in order
        public ConcurrentDictionary<string, List<string>> ReturnEvents = new ConcurrentDictionary<string, List<string>>();   // user id -> return events for the next sync
        public int? SyncStatus { get; set; }                                                                           // when set, /app/sync answers this code
        public ConcurrentDictionary<string, string> LastDeviceIds = new ConcurrentDictionary<string, string>();        // user id -> device id last seen (G1)
        public ConcurrentDictionary<string, ConcurrentDictionary<string, int>> LeaderboardScores =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, int>>();                                     // level id -> facebook id -> score
        public ConcurrentDictionary<string, string> PromoCodes = new ConcurrentDictionary<string, string>();           // valid code -> return event JSON queued for the user (or null)
        public ConcurrentQueue<PromoCodeRequest> PromoCodeRequests = new ConcurrentQueue<PromoCodeRequest>();
        // sign-in servers
        public ConcurrentDictionary<string, string> DeviceUsers = new ConcurrentDictionary<string, string>();          // device id -> user id
        public ConcurrentDictionary<string, Account> Accounts = new ConcurrentDictionary<string, Account>();           // user id -> account
        public ConcurrentDictionary<string, List<Consent>> Consents = new ConcurrentDictionary<string, List<Consent>>(); // user id -> consents
        public ConcurrentDictionary<string, string> RecoveryCodes =
            new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);                                // e-mail -> code "sent by e-mail"
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(1);
        // helpdesk and voucher feed
        public ConcurrentQueue<Ticket> Tickets = new ConcurrentQueue<Ticket>();
        public List<Voucher> Vouchers = new List<Voucher>                                                              // lock it to change it while running
        {
            new Voucher(1, 150, "Cinema ticket"),
            new Voucher(2, 500, "Gift card 100 kr"),
            new Voucher(3, 2500, "Weekend for two"),
        };

        /// <summary>
        /// Every path under VoucherImagePath is answered with this one embedded PNG, whatever
        /// voucher id it names.
        /// </summary>
        static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

        public sealed class TokenInfo { public string UserId; public string Type; public long Exp; }
        /// <summary>
        /// A bearer token counts only if its whole string is a key here and its Exp is still ahead;
        /// the server never decodes the payload inside it.
        /// </summary>
        ConcurrentDictionary<string, TokenInfo> issuedTokens = new ConcurrentDictionary<string, TokenInfo>();
        TcpListener listener;
        readonly string stateFile;          // null: memory only
        readonly string defaultPlayer;      // the new player a user's first synced events start from

        /// <param name="dataFolder">Where the server keeps its state; null keeps it in memory only.</param>
        public StandInServer(string resourcesFolder = null, string dataFolder = null)
        {
            if (resourcesFolder != null && Directory.Exists(resourcesFolder))
            {
                foreach (string file in Directory.GetFiles(resourcesFolder, "*.json"))
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    if (name != "player")
                        Resources[name] = File.ReadAllText(file);
                    else
                        defaultPlayer = File.ReadAllText(file);
                }
            }
            if (dataFolder == null)
                return;
            Directory.CreateDirectory(dataFolder);
            stateFile = Path.Combine(dataFolder, "server.json");
            // Only what State exposes comes back after a restart: ReceivedEvents,
            // LeaderboardScores, PromoCodes, PromoCodeRequests, RecoveryCodes, Vouchers and
            // SyncStatus start fresh, and Resources are read from the folder again. Replace makes
            // Json.NET build new collections and set them through State's setters instead of
            // adding to the ones already there.
            if (File.Exists(stateFile))
                JsonConvert.PopulateObject(File.ReadAllText(stateFile), new State(this),
                    new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
        }

        /// <summary>What the server keeps in its data folder.</summary>
        sealed class State
        {
            readonly StandInServer s;
            public State(StandInServer server) { s = server; }
            public ConcurrentDictionary<string, string> Players { get => s.Players; set => s.Players = value; }
            public ConcurrentDictionary<string, string> LastDeviceIds { get => s.LastDeviceIds; set => s.LastDeviceIds = value; }
            public ConcurrentDictionary<string, List<string>> ReturnEvents { get => s.ReturnEvents; set => s.ReturnEvents = value; }
            public ConcurrentDictionary<string, string> DeviceUsers { get => s.DeviceUsers; set => s.DeviceUsers = value; }
            public ConcurrentDictionary<string, Account> Accounts { get => s.Accounts; set => s.Accounts = value; }
            public ConcurrentDictionary<string, List<Consent>> Consents { get => s.Consents; set => s.Consents = value; }
            public ConcurrentDictionary<string, TokenInfo> Tokens { get => s.issuedTokens; set => s.issuedTokens = value; }
            public ConcurrentQueue<Ticket> Tickets { get => s.Tickets; set => s.Tickets = value; }
        }

        void Save()
        {
            if (stateFile == null)
                return;
            lock (stateFile)
                for (int tries = 0; ; tries++)
                    try { File.WriteAllText(stateFile, JsonConvert.SerializeObject(new State(this))); return; }
                    catch (InvalidOperationException) when (tries < 3) { }   // a list changed while written: write again
        }

        public string Start(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(AcceptLoop);
            return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Dispose()
        {
            listener?.Stop();
        }

        /// <summary>A token in the form the game's UserToken reads; the server accepts it until it expires.</summary>
        public string IssueToken(string userId, string type)
        {
            long exp = DateTimeOffset.UtcNow.Add(TokenLifetime).ToUnixTimeSeconds();
            string payload = JsonConvert.SerializeObject(new { user_id = userId, exp = exp, type = type });
            string token = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "."
                + Base64Url(Encoding.UTF8.GetBytes(payload)) + "." + Base64Url(RandomNumberGenerator.GetBytes(32));
            issuedTokens[token] = new TokenInfo { UserId = userId, Type = type, Exp = exp };
            return token;
        }

        static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }   // stopped
                _ = Task.Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = new BufferedStream(client.GetStream()))
            {
                try
                {
                    Request request = Request.Read(stream);
                    if (request != null)
                    {
                        Response response = Handle(request);
                        // Facebook login is a GET that can create an account, so its requests are
                        // saved as well.
                        if (request.Method != "GET" || request.Host == FacebookAuthHost)
                            Save();
                        response.Write(stream);
                    }
                }
                catch (IOException) { }   // the client went away
            }
        }

        Response Handle(Request r)
        {
            try
            {
                switch (r.Host)
                {
                    case GameHost: return GameServer(r);
                    case DeviceAuthHost: return DeviceAuth(r);
                    case EmailAuthHost: return EmailAuth(r);
                    case FacebookAuthHost: return FacebookAuth(r);
                    case UsersHost: return Users(r);
                    case PermissionsHost: return Permissions(r);
                    case HelpdeskHost: return Helpdesk(r);
                    case VoucherHost: return VoucherFeed(r);
                    default: return NotFound();
                }
            }
            catch (JsonException e)
            {
                return new Response(400, JsonConvert.SerializeObject(new { error = e.Message }));
            }
            catch (Exception e)
            {
                return new Response(500, JsonConvert.SerializeObject(new { error = e.Message }));
            }
        }

        // ---- game server (G1-G8, resources) ----

        Response GameServer(Request r)
        {
            string route = r.Method + " " + r.Path;
            if (route == "GET /app/player" && r.Query.ContainsKey("key"))      // G1
            {
                TokenInfo user = Bearer(r);
                if (user == null) return Unauthorized();
                string deviceId;
                return LastDeviceIds.TryGetValue(user.UserId, out deviceId)
                    ? Json(200, new JObject { ["deviceId"] = deviceId }) : NotFound();
            }
            if (route == "GET /app/player")                                    // G2, and the player resource
            {
                TokenInfo user = Bearer(r);
                if (user == null) return Unauthorized();
                string player;
                return Players.TryGetValue(user.UserId, out player) ? new Response(200, player) : NotFound();
            }
            if (route == "GET /app/player/exists")                             // G3
            {
                string id;
                r.Query.TryGetValue("id", out id);
                return Json(200, new JObject { ["exists"] = id != null && Players.ContainsKey(id) });
            }
            if (route == "POST /app/sync")                                     // G4, G5
                return Sync(r);
            if (route == "POST /app/leaderboard")                              // G7
                return Leaderboard(r);
            if (route == "PUT " + PromoCodePath)                               // G8
                return PromoCode(r);
            string name = r.Path.Trim('/');
            string resource;
            if (r.Method == "GET" && Resources.TryGetValue(name, out resource)) // G6
                return new Response(200, resource);
            return NotFound();
        }

        Response Sync(Request r)
        {
            // A set SyncStatus answers before the token or body is looked at, so those events are
            // neither recorded in ReceivedEvents nor run.
            if (SyncStatus.HasValue)
                return new Response(SyncStatus.Value, "sync answered " + SyncStatus.Value + " by the stand-in", "text/plain");
            TokenInfo user = Bearer(r);
            if (user == null) return Unauthorized();
            JArray events = string.IsNullOrWhiteSpace(r.Body) ? new JArray() : JArray.Parse(r.Body);
            List<string> received = ReceivedEvents.GetOrAdd(user.UserId, _ => new List<string>());
            lock (received)
                received.AddRange(events.Select(e => e.ToString(Formatting.None)));
            // The server's player is rebuilt only when the resources folder held player.json, and
            // a user's first sync starts from that template. The lock on Players lets one run at a
            // time read and replace a stored player, so two syncs do not both start from the same
            // old copy.
            if (defaultPlayer != null && events.Count > 0)
                lock (Players)
                    Players[user.UserId] = PlayerLogic.Run(Players.GetValueOrDefault(user.UserId) ?? defaultPlayer, Resources, events);

            // The game ignores the answer to its game-data sync (X-PV-GameData), so return events wait for the next one.
            if (r.Header("X-PV-GameData") != null)
                return new Response(200, "[]");
            List<string> returns;
            if (!ReturnEvents.TryGetValue(user.UserId, out returns))
                return new Response(200, "[]");
            lock (returns)
            {
                // Queued return events go out once: the list is emptied as it is answered.
                string answer = "[" + string.Join(",", returns) + "]";
                returns.Clear();
                return new Response(200, answer);
            }
        }

        Response Leaderboard(Request r)
        {
            JObject body = JObject.Parse(r.Body);
            string levelId = (string)body["levelId"];
            var wanted = body["facebookIds"] is JArray ids ? ids.Select(i => (string)i).ToList() : null;
            var scores = new JArray();
            ConcurrentDictionary<string, int> level;
            if (levelId != null && LeaderboardScores.TryGetValue(levelId, out level))
            {
                // Without a facebookIds array every score of the level is sent; scores go out as
                // strings, e.g. 1200 as "1200".
                foreach (var score in level.Where(s => wanted == null || wanted.Contains(s.Key)))
                    scores.Add(new JObject { ["score"] = score.Value.ToString(), ["facebookID"] = score.Key });
            }
            return Json(200, new JObject { ["levelId"] = levelId, ["scores"] = scores });
        }

        Response PromoCode(Request r)
        {
            JObject body = JObject.Parse(r.Body);
            TokenInfo user = Bearer(r);
            var request = new PromoCodeRequest
            {
                Code = (string)body["code"],
                ApplicationId = (int?)body["application_id"] ?? 0,
                UserId = user?.UserId,
                Json = r.Body,
            };
            string returnEvent;
            // An unknown code gives 404 even without a token, while a known one needs a valid
            // bearer token; each request is queued in PromoCodeRequests whatever status it got.
            if (request.Code == null || !PromoCodes.TryGetValue(request.Code, out returnEvent))
                request.Status = 404;
            else if (user == null)
                request.Status = 401;
            else
            {
                request.Status = 200;
                if (returnEvent != null)
                {
                    List<string> returns = ReturnEvents.GetOrAdd(user.UserId, _ => new List<string>());
                    lock (returns)
                        returns.Add(returnEvent);
                }
            }
            PromoCodeRequests.Enqueue(request);
            return Json(request.Status, new JObject { ["code"] = request.Code });
        }

        // ---- sign-in servers (I1-I13) ----

        Response DeviceAuth(Request r)
        {
            if (r.Method + " " + r.Path != "POST /login")                     // I1
                return NotFound();
            // A body without device_id gives 400, and a body that is not JSON gives 400 too,
            // through the JsonException catch in Handle.
            string deviceId = (string)JObject.Parse(r.Body)["device_id"];
            if (string.IsNullOrEmpty(deviceId))
                return new Response(400, "{\"error\":\"device_id missing\"}");
            // A device id keeps the user id it first got, a 32-hex-digit Guid, so a later login
            // from that device returns a new token for the same user.
            string userId = DeviceUsers.GetOrAdd(deviceId, _ => Guid.NewGuid().ToString("N"));
            LastDeviceIds[userId] = deviceId;
            return TokenResponse(userId, "device");
        }

        Response EmailAuth(Request r)
        {
            switch (r.Method + " " + r.Path)
            {
                case "POST /token/refresh":                                    // I2
                {
                    TokenInfo user = Bearer(r);
                    return user == null ? Unauthorized() : TokenResponse(user.UserId, user.Type);
                }
                case "POST /login":                                            // I3
                {
                    JObject body = JObject.Parse(r.Body);
                    Account account = AccountByEmail((string)body["email"]);
                    if (account == null || account.Password != (string)body["password"])
                        return new Response(401, "{\"error\":\"wrong e-mail or password\"}");
                    NoteDevice(r, account.UserId);
                    return TokenResponse(account.UserId, "email");
                }
                case "POST /register":                                         // I4
                {
                    JObject body = JObject.Parse(r.Body);
                    string email = (string)body["email"], password = (string)body["password"];
                    if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                        return new Response(400, "{\"error\":\"email and password needed\"}");
                    var account = new Account { UserId = Guid.NewGuid().ToString("N"), Email = email, Password = password };
                    lock (Accounts)
                    {
                        if (AccountByEmail(email) != null)
                            return new Response(409, "{\"error\":\"user exists\"}");
                        Accounts[account.UserId] = account;
                    }
                    NoteDevice(r, account.UserId);
                    return TokenResponse(account.UserId, "email");
                }
                case "PUT /password/recovery":                                 // I9
                {
                    Account account = AccountByEmail((string)JObject.Parse(r.Body)["email"]);
                    if (account == null)
                        return NotFound();
                    // Six digits with leading zeros, e.g. 4217 gives "004217"; asking again
                    // replaces the earlier code, and a successful confirm removes it.
                    string code = RecoveryCodes[account.Email] = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
                    Console.Error.WriteLine("[Mail to " + account.Email + "] Your code: " + code);   // the e-mail, on the host's log
                    return new Response(200, "{}");
                }
                case "PUT /password/recovery/confirm":                         // I10
                {
                    JObject body = JObject.Parse(r.Body);
                    Account account = AccountByEmail((string)body["email"]);
                    string code;
                    if (account == null || !RecoveryCodes.TryGetValue(account.Email, out code) || code != (string)body["pin"])
                        return new Response(400, "{\"error\":\"wrong code\"}");
                    RecoveryCodes.TryRemove(account.Email, out code);
                    NoteDevice(r, account.UserId);
                    return TokenResponse(account.UserId, "email");
                }
                default:
                    return NotFound();
            }
        }

        Response FacebookAuth(Request r)
        {
            string fbToken;
            if (r.Method + " " + r.Path != "GET /login")                      // I11
                return NotFound();
            if (!r.Query.TryGetValue("facebook_token", out fbToken) || fbToken == string.Empty)
                return new Response(400, "{\"error\":\"facebook_token missing\"}");
            Account account;
            lock (Accounts)
            {
                account = Accounts.Values.FirstOrDefault(a => a.FacebookId == fbToken);
                if (account == null)
                {
                    account = new Account { UserId = Guid.NewGuid().ToString("N"), FacebookId = fbToken };
                    Accounts[account.UserId] = account;
                }
            }
            NoteDevice(r, account.UserId);
            return TokenResponse(account.UserId, "facebook");
        }

        Response Users(Request r)
        {
            if (r.Method + " " + r.Path == "PUT /email")                      // I5: 200 = free, 409 = taken
            {
                string email = (string)JObject.Parse(r.Body)["email"];
                if (string.IsNullOrEmpty(email) || !email.Contains("@"))
                    return new Response(400, "{\"error\":\"not an e-mail\"}");
                return AccountByEmail(email) != null ? new Response(409, "{\"error\":\"user exists\"}") : new Response(200, "{}");
            }
            if (!r.Path.StartsWith("/users/"))
                return NotFound();
            string id = r.Path.Substring("/users/".Length).TrimEnd('/');
            Response denied = CheckUser(r, id);
            if (denied != null)
                return denied;
            Account account;
            if (!Accounts.TryGetValue(id, out account))
                return NotFound();
            if (r.Method == "PUT")                                             // I7 profile, I8 password
            {
                JObject body = JObject.Parse(r.Body);
                // Only fields present in the body change; a JSON null also keeps the old value, so
                // a field cannot be cleared here.
                account.Name = (string)body["name"] ?? account.Name;
                account.Birthday = (string)body["birthday"] ?? account.Birthday;
                account.Gender = (int?)body["gender"] ?? account.Gender;
                account.PhoneNumber = (string)body["phone_number"] ?? account.PhoneNumber;
                account.Country = (string)body["country"] ?? account.Country;
                account.Zip = (string)body["zip"] ?? account.Zip;
                account.Password = (string)body["password"] ?? account.Password;
            }
            else if (r.Method != "GET")                                        // I6 is the GET
                return NotFound();
            var profile = new JObject { ["id"] = account.UserId };
            if (account.Email != null) profile["email"] = account.Email;
            if (account.Name != null) profile["name"] = account.Name;
            if (account.Birthday != null) profile["birthday"] = account.Birthday;
            if (account.Gender != null) profile["gender"] = account.Gender;
            if (account.PhoneNumber != null) profile["phone_number"] = account.PhoneNumber;
            if (account.Country != null) profile["country"] = account.Country;
            if (account.Zip != null) profile["zip"] = account.Zip;
            return Json(200, profile);
        }

        Response Permissions(Request r)
        {
            string id;
            if (r.Path != "/consents/packages" || !r.Query.TryGetValue("user", out id))
                return NotFound();
            Response denied = CheckUser(r, id);
            if (denied != null)
                return denied;
            List<Consent> consents = Consents.GetOrAdd(id, _ => new List<Consent>());
            if (r.Method == "PUT")                                             // I13: one package's flags
            {
                Consent consent = JsonConvert.DeserializeObject<Consent>(r.Body);
                lock (consents)
                {
                    // One consent per legal package: a PUT replaces any stored one with the same
                    // legal_package_id.
                    consents.RemoveAll(c => c.legal_package_id == consent.legal_package_id);
                    consents.Add(consent);
                }
                return new Response(200, "{}");
            }
            if (r.Method != "GET")                                             // I12
                return NotFound();
            lock (consents)
                return new Response(200, JsonConvert.SerializeObject(consents));
        }

        // ---- helpdesk and voucher feed ----

        Response Helpdesk(Request r)
        {
            if (r.Method + " " + r.Path != "POST /api/v2/requests.json")
                return NotFound();
            JObject request = JObject.Parse(r.Body)["request"] as JObject;
            if (request == null)
                return new Response(422, "{\"error\":\"request missing\"}");
            string auth = r.Header("Authorization");
            var ticket = new Ticket
            {
                Json = r.Body,
                Authorization = auth != null && auth.StartsWith("Basic ")
                    ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6).Trim())) : null,
                Subject = (string)request["subject"],
                Body = (string)request["comment"]?["body"],
                Name = (string)request["requester"]?["name"],
                Email = (string)request["requester"]?["email"],
            };
            Tickets.Enqueue(ticket);
            // The id is the queue's count after this ticket, e.g. 3 when two tickets were already
            // queued, counting any loaded from the state file.
            return Json(201, new JObject { ["request"] = new JObject { ["id"] = Tickets.Count, ["subject"] = ticket.Subject, ["status"] = "new" } });
        }

        Response VoucherFeed(Request r)
        {
            if (r.Method != "GET")
                return NotFound();
            if (r.Path == VoucherFeedPath)
            {
                lock (Vouchers)
                    return new Response(200, JsonConvert.SerializeObject(Vouchers));
            }
            if (r.Path.StartsWith(VoucherImagePath))
                return new Response(200, Png, "image/png");
            return NotFound();
        }

        // ---- helpers ----

        /// <summary>The user of a valid bearer token issued here, else null.</summary>
        TokenInfo Bearer(Request r)
        {
            string auth = r.Header("Authorization");
            TokenInfo info;
            if (auth == null || !auth.StartsWith("Bearer ") || !issuedTokens.TryGetValue(auth.Substring(7).Trim(), out info))
                return null;
            // Exp is in Unix seconds; a token whose Exp equals the current second already counts
            // as expired.
            return info.Exp > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? info : null;
        }

        /// <summary>Null when the bearer token is the given user's, else the refusal.</summary>
        Response CheckUser(Request r, string userId)
        {
            TokenInfo user = Bearer(r);
            if (user == null) return Unauthorized();
            if (user.UserId != userId) return new Response(403, "{\"error\":\"not this user\"}");
            return null;
        }

        /// <summary>A login carrying the device token of a device makes that device the user's last seen one (G1).</summary>
        void NoteDevice(Request r, string userId)
        {
            TokenInfo current = Bearer(r);
            string deviceId;
            // Only a device token with a last-seen device carries it over; an e-mail or Facebook
            // token leaves LastDeviceIds as it is.
            if (current != null && current.Type == "device" && LastDeviceIds.TryGetValue(current.UserId, out deviceId))
                LastDeviceIds[userId] = deviceId;
        }

        Account AccountByEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
                return null;
            // E-mails match without regard to case, as the keys of RecoveryCodes do.
            return Accounts.Values.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        Response TokenResponse(string userId, string type)
        {
            return new Response(200, IssueToken(userId, type), "text/plain; charset=utf-8");
        }

        static Response Json(int status, JToken body) { return new Response(status, body.ToString(Formatting.None)); }
        static Response NotFound() { return new Response(404, "{\"error\":\"not found\"}"); }
        static Response Unauthorized() { return new Response(401, "{\"error\":\"no valid bearer token\"}"); }
    }
}
