/*
 * Holds an integer version and an untyped info object, both in private fields.
 */
namespace NextStep.Definitions
{
    public class CFStreamClientContext
    {
        private int version;
        private object info;
    }
}
