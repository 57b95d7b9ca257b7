/// <summary>
/// Action ids of player input, as cast to int and handed to Rewired's Player.
/// </summary>
public enum InputAction
{
    Up1,
    Down1,
    Left1,
    Right1,
    Confirm1,
    Pause1
}
