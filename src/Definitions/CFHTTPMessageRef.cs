/*
 * Defines a class with no members; its instances serve only as distinct object references.
 */
namespace NextStep.Definitions
{
    public class CFHTTPMessageRef
    {
    }
}
