/// <summary>
/// Names four tween effects: two bob directions and two shake strengths.
/// </summary>
public enum TweenEffects
{
    Bob_Down_Up,
    Bob_Up_Down,
    Shake_Small,
    Shake_Medium
}
