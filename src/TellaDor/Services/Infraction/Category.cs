namespace TellaDor.Services.Infraction
{
    /// <summary>The kinds of points an infraction takes (their list comes with the exercises, not with this program).</summary>
    public enum Category
    {
    }
}
