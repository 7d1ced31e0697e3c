namespace TellaDor.HUD
{
    /// <summary>A HUD screen, which starts and shows its components.</summary>
    public interface IHScreen
    {
    }
}
