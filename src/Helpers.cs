namespace Quarinix.Common
{
    /// <summary>
    /// Common helper functions.
    /// </summary>
    public class Helpers
    {
    }
}
