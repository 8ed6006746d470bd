// In-process stand-in for the game's backend: the state it keeps (saved as JSON under GameServer.DataPath).
using System.Collections.Generic;

namespace GameBackend
{
    /// <summary>Everything the stand-in server remembers. Tests may read it through GameServer.Data.</summary>
    public sealed class ServerData
    {
        public int NextDuoUserId = 1;
        public int NextLocalUserId = 1;
        public int NextMailId = 1;
        public List<DuoUser> DuoUsers = new List<DuoUser>();
        public List<LocalUser> LocalUsers = new List<LocalUser>();
        public List<MailRecord> Mails = new List<MailRecord>();
        public List<int> BlockedDuoUserIds = new List<int>();
        public List<PurchaseRecord> Purchases = new List<PurchaseRecord>();
    }

    /// <summary>An account made by join (the AlsaVo SDK's user: duo_user_id and duo_token).</summary>
    public sealed class DuoUser
    {
        public int DuoUserId;
        public string Token;
        public string DeviceId;
        public string DeviceModel;
        public string DeviceType;
        public string OperatingSystem;
        public string Nickname;
        public string Language;
        public bool IsTester;
        public List<string> BlockCodes = new List<string>();
        public string CreatedAt;
    }

    /// <summary>A player save made by new (local_user_id), with what the game posted for it.</summary>
    public sealed class LocalUser
    {
        public int LocalUserId;
        /// <summary>Written into the save at new; a save posted with another non-empty token is refused.</summary>
        public string Token;
        /// <summary>The PlayerSaveData JSON as last posted.</summary>
        public string SaveData;
        public string Nickname;
        /// <summary>The dia balance the client sent with its last rename.</summary>
        public int Dia;
        public string GooglePlayGameUid;
        public string GameCenterUid;
        /// <summary>Dia granted by a test (AddRewardDia), handed over as reward_dia at the next load.</summary>
        public int PendingRewardDia;
        public StageTotals Stage = new StageTotals();
        public List<RouletteRecord> Roulettes = new List<RouletteRecord>();
        public string CreatedAt;
        public string UpdatedAt;
    }

    /// <summary>Sums of the stageClear posts; best score and stage keep the largest.</summary>
    public sealed class StageTotals
    {
        public double RewardCoin;
        public int RewardDia;
        public double BestScore;
        public int BestStage;
        public int ZombieKillCount;
        public int PlayCount;
        public int Posts;
    }

    public sealed class RouletteRecord
    {
        /// <summary>roulette, adsRoulette, newRoulette or newAdsRoulette.</summary>
        public string Kind;
        public int RewardDia;
        public long NextRouletteTime;
        public long NextRouletteAdsTime;
        public string Time;
    }

    public sealed class MailRecord
    {
        public int MailId;
        public int DuoUserId;
        public string Title;
        public string Message;
        public int Count;
        /// <summary>UTC, ISO 8601 with "Z".</summary>
        public string CreateTime;
        public bool Received;
    }

    public sealed class PurchaseRecord
    {
        public int LocalUserId;
        public string SocialType;
        public string SocialId;
        public string Receipt;
        public string PriceCurrencyCode;
        public string PriceAmount;
        public string Time;
    }
}
