/// <summary>
/// Effect pool indexes (NewObjectPoolManager.GetEffectByIndex); 10 is the explosion the tank and
/// its split parts show.
/// </summary>
public enum EEffectType
{
    BombExpload = 10
}
