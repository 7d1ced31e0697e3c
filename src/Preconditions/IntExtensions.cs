/*
 * Divisibility test by remainder; a zero divisor throws DivideByZeroException.
 */
namespace Preconditions
{
    public static class IntExtensions
    {
        public static bool IsMultipleOf(this int value, int divisor)
        {
            return value % divisor == 0;
        }
    }
}
