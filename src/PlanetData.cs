/*
 * Per-planet settings asset created from the Data/PlanetData menu, with defaults for scene, name
 * and last stage.
 */
using UnityEngine;
using System;

[System.Serializable]
[CreateAssetMenu(menuName = "Data/PlanetData")]
public class PlanetData : ScriptableObject {
    public int Index;
    public Sprite PlanetSprite;
    public Sprite bossSprite;
    public string SceneName = "NewPlay";
    public string PlanetName = "EARTH";
    public int LastStage = 20;
    public bool IsNeedToWaitUpdate = true;
}
