/// <summary>
/// Holds the Lights enum: none plus green, yellow and red.
/// </summary>
public static class LoadweightSystemHandler
{
    public enum Lights
    {
        none,
        green,
        yellow,
        red
    }
}
