// In-process stand-in for the game's backend: the /game/user/ endpoints, answered in the shapes AlsaVo.User and the game read.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;

namespace GameBackend
{
    public static partial class GameServer
    {
        /// <summary>User.JsonAuth at the top level.</summary>
        private static JObject AuthAnswer(DuoUser user)
        {
            JObject answer = Ok();
            answer["duo_user_id"] = user.DuoUserId;
            answer["duo_token"] = user.Token;
            answer["nickname"] = user.Nickname;
            answer["is_tester"] = user.IsTester;
            answer["is_blocked"] = IsBlocked(user.DuoUserId);
            return answer;
        }

        /// <summary>join: a device gets an account (the same one again for a known device_id).</summary>
        private static JObject Join(WebRequestData request)
        {
            string deviceId = request.Field("device_id");
            DuoUser user = string.IsNullOrEmpty(deviceId) ? null : data.DuoUsers.Find(u => u.DeviceId == deviceId);
            if (user == null)
            {
                user = new DuoUser
                {
                    DuoUserId = data.NextDuoUserId++,
                    Token = NewToken(),
                    DeviceId = deviceId,
                    Language = request.Field("language"),
                    CreatedAt = Now(),
                };
                data.DuoUsers.Add(user);
            }
            user.DeviceModel = request.Field("device_model");
            user.DeviceType = request.Field("device_type");
            user.OperatingSystem = request.Field("operating_system");
            Persist();
            return AuthAnswer(user);
        }

        /// <summary>login: JsonAuth; an unknown id or wrong token answers a language notice (the client shows it and fails).</summary>
        private static JObject Login(WebRequestData request)
        {
            DuoUser user;
            if (IntField(request, "duo_user_id", -1) <= 0 || !Authorize(request, out user))
            {
                return Notice(NoticeTag, NoticeId);
            }
            return AuthAnswer(user);
        }

        /// <summary>check: User.JsonCheck at the top level.</summary>
        private static JObject Check(WebRequestData request)
        {
            int id = IntField(request, "duo_user_id", -1);
            JObject answer = Ok();
            answer["urgent_notice"] = UrgentNotice ?? string.Empty;
            answer["server_state"] = ServerState ?? string.Empty;
            answer["new_mail_count"] = data.Mails.FindAll(m => m.DuoUserId == id && !m.Received).Count;
            answer["is_blocked"] = IsBlocked(id);
            return answer;
        }

        /// <summary>new: registers the posted save; message is the new local_user_id.</summary>
        private static JObject New(WebRequestData request)
        {
            JObject save = ParseObject(request.Field("data"));
            if (save == null)
            {
                return Fail("invalid data");
            }
            LocalUser user = new LocalUser
            {
                LocalUserId = data.NextLocalUserId++,
                Token = NewToken(),
                CreatedAt = Now(),
            };
            user.UpdatedAt = user.CreatedAt;
            save["local_user_id"] = user.LocalUserId;
            save["token"] = user.Token;
            user.SaveData = save.ToString(Formatting.None);
            string nickname = save.Value<string>("nickName");
            user.Nickname = string.IsNullOrEmpty(nickname) ? null : nickname;
            data.LocalUsers.Add(user);
            string socialId = request.Field("social_id");
            if (FindBySocial(request.Field("social_type"), socialId) == null)
            {
                Link(user, request.Field("social_type"), socialId);
            }
            Persist();
            return Ok(user.LocalUserId.ToString());
        }

        /// <summary>
        /// load: message is the PlayerSaveData JSON of the player the social id (else the local id)
        /// names, with local_user_id, token, update_state, message and reward_dia set; with no such
        /// player, {"local_user_id":-1,...}.
        /// </summary>
        private static JObject Load(WebRequestData request)
        {
            string socialType = request.Field("social_type");
            string socialId = request.Field("social_id");
            int localId = IntField(request, "local_user_id", -1);
            LocalUser user;
            if (!string.IsNullOrEmpty(socialId))
            {
                user = FindBySocial(socialType, socialId);
                if (user == null)
                {
                    user = FindLocal(localId);
                    if (user != null)
                    {
                        Link(user, socialType, socialId);
                        Persist();
                    }
                }
            }
            else
            {
                user = FindLocal(localId);
            }

            if (user == null)
            {
                JObject none = new JObject
                {
                    ["local_user_id"] = -1,
                    ["update_state"] = UpdateState,
                    ["message"] = LoadMessage ?? string.Empty,
                };
                return Ok(none.ToString(Formatting.None));
            }

            JObject save = ParseObject(user.SaveData) ?? new JObject();
            save["local_user_id"] = user.LocalUserId;
            save["token"] = user.Token;
            save["update_state"] = UpdateState;
            save["message"] = LoadMessage ?? string.Empty;
            if (user.PendingRewardDia > 0)
            {
                save["reward_dia"] = (save.Value<int?>("reward_dia") ?? 0) + user.PendingRewardDia;
                // The server adds the reward to the save's dias, once; the client only shows it.
                save["dia"] = (save.Value<int?>("dia") ?? 0) + user.PendingRewardDia;
                user.PendingRewardDia = 0;
                Persist();
            }
            return Ok(save.ToString(Formatting.None));
        }

        /// <summary>
        /// save (ConstValue.SaveUrl): keeps the posted PlayerSaveData. An unknown player, or a save
        /// carrying a token other than the one new gave, answers is_unmatched_token.
        /// </summary>
        private static JObject Save(WebRequestData request)
        {
            int id = IntField(request, "local_user_id", -1);
            LocalUser user = FindLocal(id);
            if (user == null)
            {
                return SaveAnswer(id, false, true);
            }
            string posted = request.Field("data");
            JObject save = ParseObject(posted);
            if (save == null)
            {
                return Fail("invalid data");
            }
            string token = save.Value<string>("token");
            if (!string.IsNullOrEmpty(token) && token != user.Token)
            {
                return SaveAnswer(id, false, true);
            }
            if (ForceReload)
            {
                return SaveAnswer(id, true, false);
            }
            user.SaveData = posted;
            user.UpdatedAt = Now();
            Persist();
            return SaveAnswer(id, false, false);
        }

        /// <summary>overwrite: the social account moves to to_local_user_id (the data the player keeps); message is that id.</summary>
        private static JObject Overwrite(WebRequestData request)
        {
            int to = IntField(request, "to_local_user_id", -1);
            LocalUser user = FindLocal(to);
            if (user != null)
            {
                Link(user, request.Field("social_type"), request.Field("social_id"));
                user.UpdatedAt = Now();
                Persist();
            }
            return Ok(to.ToString());
        }

        /// <summary>stageClear: adds the posted results to the player's totals; JsonSaveResponse.</summary>
        private static JObject StageClear(WebRequestData request)
        {
            int id = IntField(request, "local_user_id", -1);
            if (ForceReload)
            {
                return SaveAnswer(id, true, false);
            }
            LocalUser user = FindLocal(id);
            if (user != null)
            {
                StageTotals stage = user.Stage;
                stage.RewardCoin += DoubleField(request, "rewardCoin");
                stage.RewardDia += IntField(request, "rewardDia");
                stage.BestScore = Math.Max(stage.BestScore, DoubleField(request, "bestScore"));
                stage.BestStage = Math.Max(stage.BestStage, IntField(request, "bestStage"));
                stage.ZombieKillCount += IntField(request, "zombieKillCount");
                stage.PlayCount += IntField(request, "playCount");
                stage.Posts++;
                Persist();
            }
            return SaveAnswer(id, false, false);
        }

        /// <summary>roulette, adsRoulette, newRoulette, newAdsRoulette: kept per player; JsonSaveResponse.</summary>
        private static JObject Roulette(WebRequestData request, string kind)
        {
            int id = IntField(request, "local_user_id", -1);
            if (ForceReload)
            {
                return SaveAnswer(id, true, false);
            }
            LocalUser user = FindLocal(id);
            if (user != null)
            {
                user.Roulettes.Add(new RouletteRecord
                {
                    Kind = kind,
                    RewardDia = IntField(request, "rewardDia"),
                    NextRouletteTime = LongField(request, "nextRouletteTime"),
                    NextRouletteAdsTime = LongField(request, "nextRouletteAdsTime"),
                    Time = Now(),
                });
                Persist();
            }
            return SaveAnswer(id, false, false);
        }

        /// <summary>
        /// setNickname. With local_user_id (the game's rename): message "" when set, "USED" when
        /// another player has it, "INVALID" for an empty name. With duo_user_id (the SDK's):
        /// an empty languageTag when set, else the changeName notice.
        /// </summary>
        private static JObject SetNickname(WebRequestData request)
        {
            string name = request.Field("nickname");
            if (request.Field("local_user_id") != null)
            {
                LocalUser player = FindLocal(IntField(request, "local_user_id", -1));
                if (player == null)
                {
                    return Ok("UNKNOWN_USER");
                }
                if (IsInvalidName(name))
                {
                    return Ok("INVALID");
                }
                if (data.LocalUsers.Exists(u => u != player && SameName(u.Nickname, name)))
                {
                    return Ok("USED");
                }
                player.Nickname = name;
                player.Dia = IntField(request, "dia", player.Dia);
                JObject save = ParseObject(player.SaveData);
                if (save != null)
                {
                    save["nickName"] = name;
                    player.SaveData = save.ToString(Formatting.None);
                }
                player.UpdatedAt = Now();
                Persist();
                return Ok();
            }

            DuoUser user;
            if (!Authorize(request, out user))
            {
                return Notice(NoticeTag, NoticeId);
            }
            if (IsInvalidName(name))
            {
                return Notice(ChangeNameTag, "invalidName");
            }
            if (data.DuoUsers.Exists(u => u != user && SameName(u.Nickname, name)))
            {
                return Notice(ChangeNameTag, "usedName");
            }
            if (user != null)
            {
                user.Nickname = name;
                Persist();
            }
            return Ok();
        }

        private static JObject SetLanguage(WebRequestData request)
        {
            DuoUser user;
            if (!Authorize(request, out user))
            {
                return Fail("unmatched token");
            }
            if (user != null)
            {
                user.Language = request.Field("replace_language");
                Persist();
            }
            return Ok();
        }

        /// <summary>getMailList: Mail.JsonMails, the mails not yet received, oldest first.</summary>
        private static JObject GetMailList(WebRequestData request)
        {
            DuoUser user;
            if (!Authorize(request, out user))
            {
                return Fail("unmatched token");
            }
            int id = IntField(request, "duo_user_id", -1);
            JArray list = new JArray();
            foreach (MailRecord mail in data.Mails)
            {
                if (mail.DuoUserId != id || mail.Received)
                {
                    continue;
                }
                list.Add(new JObject
                {
                    ["mail_id"] = mail.MailId,
                    ["json"] = new JObject
                    {
                        ["title"] = mail.Title,
                        ["message"] = mail.Message,
                        ["count"] = mail.Count,
                    },
                    ["create_time"] = mail.CreateTime,
                });
            }
            JObject answer = Ok();
            answer["list"] = list;
            return answer;
        }

        /// <summary>receiveMail: marks the mail received (again is fine); a mail of someone else fails.</summary>
        private static JObject ReceiveMail(WebRequestData request)
        {
            DuoUser user;
            if (!Authorize(request, out user))
            {
                return Fail("unmatched token");
            }
            int id = IntField(request, "duo_user_id", -1);
            int mailId = IntField(request, "mail_id", -1);
            MailRecord mail = data.Mails.Find(m => m.MailId == mailId && m.DuoUserId == id);
            if (mail == null)
            {
                return Fail("no such mail");
            }
            if (!mail.Received)
            {
                mail.Received = true;
                Persist();
            }
            return Ok();
        }

        /// <summary>purchase: the receipt is kept with the player and social ids sent.</summary>
        private static JObject Purchase(WebRequestData request)
        {
            data.Purchases.Add(new PurchaseRecord
            {
                LocalUserId = IntField(request, "local_user_id", -1),
                SocialType = request.Field("social_type"),
                SocialId = request.Field("social_id"),
                Receipt = request.Field("receipt"),
                PriceCurrencyCode = request.Field("price_currency_code"),
                PriceAmount = request.Field("price_amount"),
                Time = Now(),
            });
            Persist();
            return Ok();
        }

        /// <summary>setBlock: the account is blocked with the code sent; the answer carries the notice the client shows.</summary>
        private static JObject SetBlock(WebRequestData request)
        {
            DuoUser user;
            if (!Authorize(request, out user))
            {
                return Fail("unmatched token");
            }
            if (user != null)
            {
                user.BlockCodes.Add(request.Field("block_code") ?? string.Empty);
                if (!IsBlocked(user.DuoUserId))
                {
                    data.BlockedDuoUserIds.Add(user.DuoUserId);
                }
                Persist();
            }
            return Notice(NoticeTag, NoticeId);
        }
    }
}
