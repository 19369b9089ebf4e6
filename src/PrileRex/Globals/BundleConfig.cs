/*
 * Declares an empty public class with no members or behavior.
 */
namespace PrileRex.Globals
{
    public class BundleConfig
    {
    }
}
