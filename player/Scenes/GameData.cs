// The game's data assets, loaded once from src/Resources (Data/<Kind>/NN.json and the rest) and handed to the managers
// the scenes build, with the links between assets that the Unity asset files would hold, and blank sprites for the art.
// sdhn.txt is Hash(editor) over a DataEditor filled by Fill(editor), written without a newline: regenerate it whenever the data changes.
using System.Collections.Generic;
using System.Reflection;
using AlsaVo;
using Player.Host;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The static constructor runs Load once, before the first use of any member, so every scene
    /// that reads these lists shares the same assets. If loading throws there, the type fails to
    /// initialize.
    /// </summary>
    public static class GameData
    {
        /// <summary>The update notes file: MenuManager's list.</summary>
        [System.Serializable]
        private class UpdateNotesFile
        {
            /// <summary>
            /// JsonUtility matches fields by name, so this field must carry the file's key. A
            /// wrapper class is needed because JsonUtility cannot read a bare top-level array.
            /// </summary>
            public List<UpdateData> updateDatas = new List<UpdateData>();
        }

        public static List<DataTankAsItem> Tanks { get; private set; }
        public static List<DataWeaponItem> MainGuns { get; private set; }
        public static List<DataWeaponItem> SubGuns { get; private set; }
        public static List<DataWeaponItem> Drones { get; private set; }
        /// <summary>Each tank's built-in gun (its hidden slot), by tank index.</summary>
        public static List<DataWeaponItem> HiddenWeapons { get; private set; }

        /// <summary>Dia packs, no-ads and coin double: the store products (itemKey is the product id).</summary>
        public static List<DataItem> CashItems { get; private set; }
        public static List<DataItem> Ads { get; private set; }
        public static List<DataItem> CoinInShop { get; private set; }
        public static List<DataItem> CoinInLottery { get; private set; }
        /// <summary>The rank rewards, by rank index (rank 0 has none).</summary>
        public static List<DataItem> CoinForRank { get; private set; }
        public static List<DataItem> Roulette { get; private set; }
        public static List<DataPromotionTicket> PromotionTickets { get; private set; }
        public static List<DataRankBattleTicket> RankBattleTickets { get; private set; }
        /// <summary>The shop's goods tab: ad dias, dia packs, coin packs, promotion and rank tickets.</summary>
        public static List<DataItem> Treasures { get; private set; }

        public static List<DataIngameItem> IngameItems { get; private set; }
        public static List<DataTrophy> Trophies { get; private set; }
        public static List<RankData> RankDatas { get; private set; }
        public static RankDataGroup RankDataGroup { get; private set; }
        public static List<PlanetData> Planets { get; private set; }
        public static DataStage StageData { get; private set; }
        public static DataStage RankBattleStageData { get; private set; }
        public static DemoConfig DemoConfig { get; private set; }
        public static List<UpdateData> UpdateNotes { get; private set; }

        /// <summary>
        /// Any later reload goes through Load explicitly. This constructor only covers the first
        /// access.
        /// </summary>
        static GameData()
        {
            Load();
        }

        /// <summary>Loads everything again (after Resources.Clear or a new Resources.Root).</summary>
        public static void Load()
        {
            // Each list holds every asset under Data/<kind>, in the order Resources.LoadAll gives
            // them. Link pairs several of these lists by index, so that order decides which hidden
            // weapon and which rank reward belong together.
            Tanks = All<DataTankAsItem>("Tanks");
            MainGuns = All<DataWeaponItem>("MainGuns");
            SubGuns = All<DataWeaponItem>("SubGuns");
            Drones = All<DataWeaponItem>("Drones");
            HiddenWeapons = All<DataWeaponItem>("HiddenWeapons");
            CashItems = All<DataItem>("Cash");
            Ads = All<DataItem>("Ads");
            CoinInShop = All<DataItem>("CoinInShop");
            CoinInLottery = All<DataItem>("CoinInLottery");
            CoinForRank = All<DataItem>("CoinForRank");
            Roulette = All<DataItem>("Roulette");
            PromotionTickets = All<DataPromotionTicket>("PromotionTickets");
            RankBattleTickets = All<DataRankBattleTicket>("RankBattleTickets");
            IngameItems = All<DataIngameItem>("IngameItems");
            Trophies = All<DataTrophy>("Trophies");
            RankDatas = All<RankData>("Ranks");
            Planets = All<PlanetData>("Planets");
            StageData = Resources.Load<DataStage>("Data/StageData");
            RankBattleStageData = Resources.Load<DataStage>("Data/RankBattleStageData");
            DemoConfig = Resources.Load<DemoConfig>("Data/DemoConfig");
            UpdateNotes = JsonUtility.FromJson<UpdateNotesFile>(Resources.Load<TextAsset>("Data/UpdateNotes").text).updateDatas;

            // Treasures starts as a copy of Ads, so adding to it leaves Ads unchanged. It then
            // takes only the Dia-typed cash items, followed by coin packs, promotion tickets and
            // rank tickets. For example, 2 ads, 3 cash items of which 2 are Dia, 4 coin packs and
            // 1 ticket of each kind give 10 entries, with the dia packs at indexes 2 and 3.
            Treasures = new List<DataItem>(Ads);
            Treasures.AddRange(CashItems.FindAll(item => item.itemType == ItemType.Dia));
            Treasures.AddRange(CoinInShop);
            Treasures.AddRange(PromotionTickets);
            Treasures.AddRange(RankBattleTickets);

            // Link runs last because it reads Treasures and every list loaded above.
            Link();
        }

        /// <summary>The references between assets, and blank art.</summary>
        private static void Link()
        {
            // Tank i is given HiddenWeapons[i], so HiddenWeapons needs at least as many entries as
            // Tanks or the index throws.
            for (int i = 0; i < Tanks.Count; i++)
            {
                Tanks[i].hiddenItems = new[] { HiddenWeapons[i] };
                Tanks[i].tireSprite = Blank("tire" + i);
            }
            for (int i = 0; i < RankDatas.Count; i++)
            {
                // Rank i takes CoinForRank[i] as its reward, so CoinForRank must be at least as
                // long as RankDatas.
                RankDatas[i].rewardItem = CoinForRank[i];
                RankDatas[i].Sprite = Blank("rank" + i);
            }
            // Each Load makes a fresh group holding its own copy of the rank list.
            RankDataGroup = ScriptableObject.CreateInstance<RankDataGroup>();
            RankDataGroup.name = "RankDataGroup";
            RankDataGroup.rankDatas = new List<RankData>(RankDatas);

            // Some items appear twice in this list: the dia cash items sit in both CashItems and
            // Treasures, and Ads sits inside Treasures. Those items simply get the same blank
            // sprite assigned again, since the name comes from the item's own key.
            var items = new List<DataItem>();
            items.AddRange(Tanks);
            items.AddRange(MainGuns);
            items.AddRange(SubGuns);
            items.AddRange(Drones);
            items.AddRange(HiddenWeapons);
            items.AddRange(CashItems);
            items.AddRange(Treasures);
            items.AddRange(CoinInLottery);
            items.AddRange(CoinForRank);
            items.AddRange(Roulette);
            foreach (DataItem item in items)
            {
                item.itemSprites = new[] { Blank(item.itemNameKey) };
                if (item is DataWeaponItem weapon)
                {
                    // Each ability sprite is named after its weapon's key plus the ability index,
                    // for example key_0 and key_1.
                    foreach (Ability ability in weapon.abilities)
                    {
                        ability.sprites = new[] { Blank(item.itemNameKey + "_" + ability.index) };
                    }
                }
            }
            // These kinds are named by their index rather than by a key.
            foreach (DataIngameItem item in IngameItems)
            {
                item.itemSprite = Blank("ingameItem" + item.index);
            }
            foreach (DataTrophy trophy in Trophies)
            {
                trophy.trophySprite = Blank("trophy" + trophy.index);
                trophy.medalSprite = Blank("medal" + trophy.index);
            }
            foreach (PlanetData planet in Planets)
            {
                planet.PlanetSprite = Blank("planet" + planet.Index);
                planet.bossSprite = Blank("planetBoss" + planet.Index);
            }
        }

        /// <summary>
        /// The editor gets new arrays, but the items inside are the same objects GameData holds.
        /// The two stage assets are passed by reference. Hash reads what this method fills, so the
        /// hash in sdhn.txt depends on it.
        /// </summary>
        public static void Fill(DataEditor editor)
        {
            editor.dataTankAsItems = Tanks.ToArray();
            editor.dataDrones = Drones.ToArray();
            editor.dataMainWeapons = MainGuns.ToArray();
            editor.dataSubWeapons = SubGuns.ToArray();
            editor.dataHiddenSlot = HiddenWeapons.ToArray();
            editor.dataAds = Ads.ToArray();
            editor.dataCash = CashItems.ToArray();
            editor.dataCoinInLottery = CoinInLottery.ToArray();
            editor.dataCoinForRank = CoinForRank.ToArray();
            editor.dataCoinInShop = CoinInShop.ToArray();
            editor.dataCoinInRoulette = Roulette.ToArray();
            editor.dataPromotionTickets = PromotionTickets.ToArray();
            editor.rankBattleTickets = RankBattleTickets.ToArray();
            editor.dataStage = StageData;
            editor.rankBattleStage = RankBattleStageData;
            editor.dataIngameItems = IngameItems.ToArray();
            editor.dataTrophies = Trophies.ToArray();
        }

        /// <summary>
        /// Each list is a fresh copy, so the manager can add or remove entries without touching
        /// GameData's lists. The entries themselves stay shared.
        /// </summary>
        public static void Fill(PlayerDataSaveManager m)
        {
            m.dataTrophies = new List<DataTrophy>(Trophies);
            m.tankAsItems = new List<DataTankAsItem>(Tanks);
            m.mainGunItems = new List<DataWeaponItem>(MainGuns);
            m.subGunItems = new List<DataWeaponItem>(SubGuns);
            m.droneItems = new List<DataWeaponItem>(Drones);
            m.rankDatas = new List<RankData>(RankDatas);
            m.RouletteItems = new List<DataItem>(Roulette);
            m.treasureItems = new List<DataItem>(Treasures);
            m.dataPromotionTickets = new List<DataPromotionTicket>(PromotionTickets);
            m.stageData = StageData;
            m.rankBattleData = RankBattleStageData;
        }

        public static void Fill(IAPManager iap)
        {
            // Private fields are set by name through Inspector.Set. The array is stored as it is
            // when the field's type accepts it; otherwise it is converted element by element.
            iap.Set("cashItems", CashItems.ToArray());
        }

        public static void Fill(PlanetManager planets)
        {
            planets.Set("planetDatas", new List<PlanetData>(Planets));
        }

        public static void Fill(RankGroupManager ranks)
        {
            ranks.rankDataGroup = RankDataGroup;
        }

        public static void Fill(MenuManager menu)
        {
            menu.Set("updateDatas", new List<UpdateData>(UpdateNotes));
        }

        public static void Fill(AlsaVoDemo demo)
        {
            demo.config = DemoConfig;
        }

        /// <summary>The editor's own static-data hash (DataEditor.CreateHash), what sdhn.txt holds for honest data.</summary>
        public static string Hash(DataEditor editor)
        {
            // Reflection reaches the editor's non-public instance CreateHash. If no method of that
            // name and binding exists, GetMethod yields null and the Invoke call then throws. Call
            // Fill(editor) first so the hash covers loaded data.
            MethodInfo create = typeof(DataEditor).GetMethod("CreateHash", BindingFlags.Instance | BindingFlags.NonPublic);
            return (string)create.Invoke(editor, null);
        }

        private static List<T> All<T>(string kind) where T : Object
        {
            // Kinds are looked up as folders under Data/, such as Data/Tanks.
            return new List<T>(Resources.LoadAll<T>("Data/" + kind));
        }

        private static Sprite Blank(string name)
        {
            // Every placeholder sprite comes from the blank/ folder under the name it is given.
            return Resources.Load<Sprite>("blank/" + name);
        }
    }
}
