/// <summary>
/// Names the action states a combat unit can be in, such as attacking or casting.
/// </summary>
public enum ActionState
{
    Idle,
    Attack,
    Defence,
    Skill,
    Delay,
    Die,
    Sturend,
    Casting,
}
