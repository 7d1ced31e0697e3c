/// <summary>
/// Five named integer action ids, consecutive from 154 to 158.
/// </summary>
public static class RewiredActions
{
    public const int SetCargo0 = 154;
    public const int SetCargo25 = 155;
    public const int SetCargo50 = 156;
    public const int SetCargo75 = 157;
    public const int SetCargo100 = 158;
}
