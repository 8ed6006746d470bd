// The planet scene's settings and services: the settings panel, mail, nickname and notices.
using AlsaVo;
using Player.Host;
using UnityEngine;

namespace Player
{
    public sealed partial class Planet
    {
        partial void BuildSettings()
        {
            Kit.Share(Kit.Add<SettingManager>("SettingManager", MainCanvas));
        }
    }
}
