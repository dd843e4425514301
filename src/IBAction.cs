/*
 * Derives a class from NSObject and adds no members of its own.
 */
namespace NextStep
{
    public class IBAction : NSObject
    {
    }
}
