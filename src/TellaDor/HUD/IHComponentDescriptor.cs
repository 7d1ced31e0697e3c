namespace TellaDor.HUD
{
    /// <summary>The widgets and settings of a HUD component, beside it on its GameObject.</summary>
    public interface IHComponentDescriptor
    {
    }
}
