namespace AlsaVo
{
    /// <summary>
    /// GoodEffect's flight steps, in the order it goes through them.
    /// </summary>
    public enum TMoveState
    {
        ActiveImage,
        MoveRandom,
        MoveToTarget,
        MoveFinish
    }
}
