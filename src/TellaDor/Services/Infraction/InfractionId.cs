namespace TellaDor.Services.Infraction
{
    /// <summary>The infractions a training scores (their list comes with the exercises, not with this program).</summary>
    public enum InfractionId
    {
    }
}
