/// <summary>
/// kinds of step; StepManager.StepType holds the int
/// </summary>
public enum StepType1
{
    Normal = 0,
    NormalRed,
    UpDown,
    Swing,
    SpikeweedNor
}
