/*
 * An enum with no named values; its default is still zero.
 */
namespace TellaDor.Services.Infraction
{
    public enum Category
    {
    }
}
