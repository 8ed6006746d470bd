// In-process stand-in for the game's backend: the AlsaVo user API, the save host, the S3 static data and the asset-bundle host, registered with WebServers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace GameBackend
{
    /// <summary>
    /// The host calls Start once (after setting DataPath if it wants); tests call ResetState for a
    /// clean server and use the switches below. State lives in memory and is written to
    /// DataPath/server.json after every change; Start reads it back, so a second run of the
    /// program finds the players the first one registered.
    /// </summary>
    public static partial class GameServer
    {
        /// <summary>The AlsaVo user API (https://game-server.example/game/user/...).</summary>
        public const string GameHost = "game-server.example";
        /// <summary>The host of ConstValue.SaveUrl (https://madtank.example/game/user/save).</summary>
        public const string SaveHost = "madtank.example";
        /// <summary>Request.GetS3: https://s3.ap-northeast-2.amazonaws.com/example-bucket/staticData/...</summary>
        public const string StaticDataHost = "s3.ap-northeast-2.amazonaws.com";
        /// <summary>AssetBundleManager.serverPath: http://bundles.example/verTest/Bundle/name</summary>
        public const string BundleHost = "bundles.example";

        public static readonly string[] Hosts = { GameHost, SaveHost, StaticDataHost, BundleHost };

        /// <summary>The salt the client appends before hashing its form (Request.Const.salt).</summary>
        private const string RequestSalt = "YOUR_REQUEST_SALT";

        /// <summary>Language entries the client looks up for a notice the server sends (tag, id).</summary>
        private const string NoticeTag = "ConstValue";
        private const string NoticeId = "reloadPlease";
        private const string ChangeNameTag = "changeName";

        private const string StateFileName = "server.json";

        private static readonly object gate = new object();
        private static string dataPath;
        private static ServerData data = new ServerData();

        /// <summary>Files served for Request.GetS3: StaticDataRoot/&lt;project&gt;/&lt;name&gt;/&lt;version&gt;.json.</summary>
        public static string StaticDataRoot = Path.Combine(AppContext.BaseDirectory, "ServerData", "staticData");

        /// <summary>One folder per bundle name; each is zipped when asked for (entries named by path inside the folder).</summary>
        public static string BundleRoot = Path.Combine(AppContext.BaseDirectory, "ServerData", "bundles");

        // ---- test switches (ResetState restores these defaults) ----

        /// <summary>check: server_state (non-empty makes the client show it and reload).</summary>
        public static string ServerState = string.Empty;
        /// <summary>check: urgent_notice.</summary>
        public static string UrgentNotice = string.Empty;
        /// <summary>save, stageClear and the roulettes answer is_force_reload (and store nothing).</summary>
        public static bool ForceReload;
        /// <summary>load: update_state (1 = updated notice, 2 = the Update scene).</summary>
        public static int UpdateState;
        /// <summary>load: the save's message (the client shows it).</summary>
        public static string LoadMessage = string.Empty;
        /// <summary>Refuse a form whose hmac does not match (isError).</summary>
        public static bool CheckHmac = true;

        /// <summary>
        /// The folder of the state file; by default "server" beside Application.persistentDataPath.
        /// </summary>
        public static string DataPath
        {
            get
            {
                if (!string.IsNullOrEmpty(dataPath))
                {
                    return dataPath;
                }
                string persistent = Application.persistentDataPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string parent = Path.GetDirectoryName(persistent);
                return Path.Combine(string.IsNullOrEmpty(parent) ? persistent : parent, "server");
            }
            set
            {
                dataPath = value;
            }
        }

        public static string StateFile { get { return Path.Combine(DataPath, StateFileName); } }

        /// <summary>The live state (read it; change it only through the methods here).</summary>
        public static ServerData Data { get { return data; } }

        /// <summary>Loads the state file (if any) and registers the server for every host the client uses.</summary>
        public static void Start()
        {
            lock (gate)
            {
                data = LoadState();
            }
            foreach (string host in Hosts)
            {
                WebServers.Register(host, Handle);
            }
        }

        public static void Stop()
        {
            foreach (string host in Hosts)
            {
                WebServers.Unregister(host);
            }
        }

        /// <summary>Forgets every user, save, mail and purchase (and deletes the state file); switches go back to their defaults.</summary>
        public static void ResetState()
        {
            lock (gate)
            {
                data = new ServerData();
                ServerState = string.Empty;
                UrgentNotice = string.Empty;
                ForceReload = false;
                UpdateState = 0;
                LoadMessage = string.Empty;
                CheckHmac = true;
                try
                {
                    if (File.Exists(StateFile))
                    {
                        File.Delete(StateFile);
                    }
                }
                catch (IOException e)
                {
                    Debug.LogWarning("GameServer: could not delete " + StateFile + ": " + e.Message);
                }
            }
        }

        /// <summary>A mail for a duo user (the id join gave); it is listed until received. Returns its mail_id.</summary>
        public static int AddMail(int duoUserId, string title, string message, int count, DateTime? createTime = null)
        {
            lock (gate)
            {
                MailRecord mail = new MailRecord
                {
                    MailId = data.NextMailId++,
                    DuoUserId = duoUserId,
                    Title = title ?? string.Empty,
                    Message = message ?? string.Empty,
                    Count = count,
                    CreateTime = (createTime ?? DateTime.UtcNow).ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"),
                };
                data.Mails.Add(mail);
                Persist();
                return mail.MailId;
            }
        }

        /// <summary>check and login answer is_blocked for this duo user.</summary>
        public static void SetBlocked(int duoUserId, bool blocked)
        {
            lock (gate)
            {
                data.BlockedDuoUserIds.Remove(duoUserId);
                if (blocked)
                {
                    data.BlockedDuoUserIds.Add(duoUserId);
                }
                Persist();
            }
        }

        /// <summary>Dia handed to the player as reward_dia at its next load (then cleared).</summary>
        public static void AddRewardDia(int localUserId, int dia)
        {
            lock (gate)
            {
                LocalUser user = FindLocal(localUserId);
                if (user == null)
                {
                    throw new ArgumentException("no player " + localUserId, nameof(localUserId));
                }
                user.PendingRewardDia += dia;
                Persist();
            }
        }

        public static LocalUser FindLocalUser(int localUserId)
        {
            lock (gate)
            {
                return FindLocal(localUserId);
            }
        }

        public static DuoUser FindDuoUser(int duoUserId)
        {
            lock (gate)
            {
                return FindDuo(duoUserId);
            }
        }

        // ---- routing ----

        private static WebResponseData Handle(WebRequestData request)
        {
            lock (gate)
            {
                string host = request.Host ?? string.Empty;
                if (host.Equals(StaticDataHost, StringComparison.OrdinalIgnoreCase))
                {
                    return ServeStaticData(request.Path);
                }
                if (host.Equals(BundleHost, StringComparison.OrdinalIgnoreCase))
                {
                    return ServeBundle(request.Path);
                }
                return HandleUserApi(request);
            }
        }

        private static WebResponseData ServeStaticData(string path)
        {
            const string marker = "/staticData/";
            int at = path.IndexOf(marker, StringComparison.Ordinal);
            if (at < 0)
            {
                return WebResponseData.NotFound();
            }
            string file = Inside(StaticDataRoot, path.Substring(at + marker.Length));
            if (file == null || !File.Exists(file))
            {
                return WebResponseData.NotFound();
            }
            return WebResponseData.FromBytes(File.ReadAllBytes(file));
        }

        private static WebResponseData ServeBundle(string path)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            string folder = name.Length == 0 ? null : Inside(BundleRoot, name);
            if (folder == null || !Directory.Exists(folder))
            {
                return WebResponseData.NotFound();
            }
            List<string> files = new List<string>(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            using (MemoryStream stream = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (string file in files)
                    {
                        if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        string entryName = Path.GetRelativePath(folder, file).Replace('\\', '/');
                        ZipArchiveEntry entry = zip.CreateEntry(entryName);
                        using (Stream output = entry.Open())
                        {
                            byte[] bytes = File.ReadAllBytes(file);
                            output.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                return WebResponseData.FromBytes(stream.ToArray());
            }
        }

        /// <summary>root + relative, or null when relative would leave root.</summary>
        private static string Inside(string root, string relative)
        {
            if (string.IsNullOrEmpty(root) || string.IsNullOrEmpty(relative) || Path.IsPathRooted(relative))
            {
                return null;
            }
            string fullRoot = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(fullRoot, relative));
            return full.StartsWith(fullRoot, StringComparison.Ordinal) ? full : null;
        }

        private static WebResponseData HandleUserApi(WebRequestData request)
        {
            const string prefix = "/game/user/";
            if (!request.Path.StartsWith(prefix, StringComparison.Ordinal))
            {
                return Json(Fail("unknown path " + request.Path), 404);
            }
            string endpoint = request.Path.Substring(prefix.Length).TrimEnd('/');
            if (CheckHmac && !HmacMatches(request.Form))
            {
                return Json(Fail("invalid hmac"));
            }
            JObject answer;
            switch (endpoint)
            {
                case "join": answer = Join(request); break;
                case "login": answer = Login(request); break;
                case "check": answer = Check(request); break;
                case "new": answer = New(request); break;
                case "load": answer = Load(request); break;
                case "save": answer = Save(request); break;
                case "overwrite": answer = Overwrite(request); break;
                case "stageClear": answer = StageClear(request); break;
                case "roulette":
                case "adsRoulette":
                case "newRoulette":
                case "newAdsRoulette": answer = Roulette(request, endpoint); break;
                case "setNickname": answer = SetNickname(request); break;
                case "setLanguage": answer = SetLanguage(request); break;
                case "getMailList": answer = GetMailList(request); break;
                case "receiveMail": answer = ReceiveMail(request); break;
                case "purchase": answer = Purchase(request); break;
                case "setBlock": answer = SetBlock(request); break;
                default: return Json(Fail("unknown endpoint " + endpoint), 404);
            }
            return Json(answer);
        }

        /// <summary>
        /// The client's rule: every field but hmac, key then value, in the order sent, then the salt;
        /// SHA-256 as lower-case hex.
        /// </summary>
        private static bool HmacMatches(Dictionary<string, string> form)
        {
            string sent;
            if (form == null || !form.TryGetValue("hmac", out sent))
            {
                return false;
            }
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> field in form)
            {
                if (field.Key != "hmac")
                {
                    text.Append(field.Key).Append(field.Value);
                }
            }
            text.Append(RequestSalt);
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text.ToString()));
                StringBuilder hex = new StringBuilder(64);
                foreach (byte b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }
                return string.Equals(hex.ToString(), sent, StringComparison.Ordinal);
            }
        }

        // ---- answers: JsonBase and its kinds ----

        private static JObject Ok(string message = "")
        {
            return new JObject
            {
                ["isError"] = false,
                ["message"] = message ?? string.Empty,
                ["languageTag"] = string.Empty,
                ["languageId"] = string.Empty,
            };
        }

        /// <summary>isError false with a language entry: the client shows that text (login, setNickname, setBlock).</summary>
        private static JObject Notice(string tag, string id)
        {
            JObject answer = Ok();
            answer["languageTag"] = tag;
            answer["languageId"] = id;
            return answer;
        }

        /// <summary>isError true: the client shows an error (and its request queue stops, as its code says).</summary>
        private static JObject Fail(string message)
        {
            JObject answer = Ok(message);
            answer["isError"] = true;
            return answer;
        }

        private static WebResponseData Json(JObject answer, long status = 200)
        {
            return WebResponseData.FromText(answer.ToString(Formatting.None), status);
        }

        /// <summary>User.JsonSaveResponse, carried as text in message.</summary>
        private static JObject SaveAnswer(int localUserId, bool forceReload, bool unmatchedToken)
        {
            JObject inner = new JObject
            {
                ["local_user_id"] = localUserId,
                ["is_force_reload"] = forceReload,
                ["is_unmatched_token"] = unmatchedToken,
            };
            return Ok(inner.ToString(Formatting.None));
        }

        // ---- helpers ----

        private static int IntField(WebRequestData request, string name, int fallback = 0)
        {
            int value;
            return int.TryParse(request.Field(name), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        private static long LongField(WebRequestData request, string name)
        {
            long value;
            return long.TryParse(request.Field(name), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0L;
        }

        private static double DoubleField(WebRequestData request, string name)
        {
            string text = request.Field(name);
            double value;
            if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)
                || double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out value))
            {
                return value;
            }
            return 0d;
        }

        private static string Now()
        {
            return DateTime.UtcNow.ToString("o");
        }

        private static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        private static DuoUser FindDuo(int id)
        {
            return data.DuoUsers.Find(u => u.DuoUserId == id);
        }

        private static LocalUser FindLocal(int id)
        {
            return data.LocalUsers.Find(u => u.LocalUserId == id);
        }

        private static LocalUser FindBySocial(string socialType, string socialId)
        {
            if (string.IsNullOrEmpty(socialId))
            {
                return null;
            }
            if (socialType == "game_center_uid")
            {
                return data.LocalUsers.Find(u => u.GameCenterUid == socialId);
            }
            return data.LocalUsers.Find(u => u.GooglePlayGameUid == socialId);
        }

        /// <summary>Ties a social account to one player only.</summary>
        private static void Link(LocalUser user, string socialType, string socialId)
        {
            if (user == null || string.IsNullOrEmpty(socialId))
            {
                return;
            }
            bool gameCenter = socialType == "game_center_uid";
            foreach (LocalUser other in data.LocalUsers)
            {
                if (gameCenter && other.GameCenterUid == socialId)
                {
                    other.GameCenterUid = null;
                }
                if (!gameCenter && other.GooglePlayGameUid == socialId)
                {
                    other.GooglePlayGameUid = null;
                }
            }
            if (gameCenter)
            {
                user.GameCenterUid = socialId;
            }
            else
            {
                user.GooglePlayGameUid = socialId;
            }
        }

        private static JObject ParseObject(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                {
                    return JToken.ReadFrom(reader) as JObject;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static bool IsBlocked(int duoUserId)
        {
            return data.BlockedDuoUserIds.Contains(duoUserId);
        }

        /// <summary>
        /// For the SDK calls that carry duo_user_id and duo_token: an id of 0 or less (never joined)
        /// passes with no user; a known id needs its token; an unknown id fails.
        /// </summary>
        private static bool Authorize(WebRequestData request, out DuoUser user)
        {
            int id = IntField(request, "duo_user_id", -1);
            user = null;
            if (id <= 0)
            {
                return true;
            }
            user = FindDuo(id);
            return user != null && string.Equals(user.Token, request.Field("duo_token") ?? string.Empty, StringComparison.Ordinal);
        }

        /// <summary>A name is invalid when it is empty, only spaces, or holds control characters.</summary>
        private static bool IsInvalidName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return true;
            }
            foreach (char c in name)
            {
                if (char.IsControl(c))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool SameName(string a, string b)
        {
            return a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        // ---- persistence ----

        private static ServerData LoadState()
        {
            string file = StateFile;
            if (!File.Exists(file))
            {
                return new ServerData();
            }
            try
            {
                return JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(file)) ?? new ServerData();
            }
            catch (Exception e)
            {
                Debug.LogWarning("GameServer: could not read " + file + ", starting empty: " + e.Message);
                return new ServerData();
            }
        }

        private static void Persist()
        {
            try
            {
                Directory.CreateDirectory(DataPath);
                string file = StateFile;
                string temp = file + ".tmp";
                File.WriteAllText(temp, JsonConvert.SerializeObject(data, Formatting.Indented));
                File.Move(temp, file, true);
            }
            catch (Exception e)
            {
                Debug.LogWarning("GameServer: could not write " + StateFile + ": " + e.Message);
            }
        }
    }
}
