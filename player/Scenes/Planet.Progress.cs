// The planet scene's progress: the results of a run, the planets, the rank rewards, the ranking
// and profiles, and the achievements.
using Player.Host;
using UnityEngine;

namespace Player
{
    public sealed partial class Planet
    {
        partial void BuildProgress()
        {
            Kit.Share(Kit.Add<GameOverUIManager>("GameOverUIManager", GameOverCanvas));
            Kit.Share(Kit.Add<ScoreCalculator>("ScoreCalculator", Managers));
            Kit.Share(Kit.Add<CoinCalculator>("CoinCalculator", Managers));
            Kit.Share(Kit.Add<GunDamageCalculator>("GunDamageCalculator", GameOverCanvas))
                .Set("gunDmgLists", new System.Collections.Generic.List<GunDamageList>()).Set("prefab", Prefabs.DamageShareRow);
            PlanetManager planets = Kit.Share(Kit.Add<PlanetManager>("PlanetManager", MainCanvas));
            GameData.Fill(planets);
            RankGroupManager ranks = Kit.Share(Kit.Add<RankGroupManager>("RankGroupManager", MainCanvas));
            GameData.Fill(ranks);
            Kit.Share(Kit.Add<AchievementManager>("AchievementManager", Managers));
        }
    }
}
