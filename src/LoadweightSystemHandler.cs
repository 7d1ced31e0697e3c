/// <summary>The load-weight system: which of its lights is on.</summary>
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
