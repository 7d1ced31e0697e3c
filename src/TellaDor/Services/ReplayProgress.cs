/*
 * Delegate for replay progress callbacks, taking a single float named normalized.
 */
namespace TellaDor.Services
{
    public delegate void ReplayProgress(float normalized);
}
