/// <summary>
/// The screen edge an UnmoveableArea marks.
/// </summary>
public enum AreaDir
{
    Top,
    Bot,
    Left,
    Right
}
