/// <summary>
/// LastBoss4's magic bolt, fired in a fan around the tank: a straight shot like ZombieBullet, on
/// its own prefab and enemy-attack pool (index 6).
/// </summary>
public class ZombieMagicBolt : ZombieBullet
{
}
