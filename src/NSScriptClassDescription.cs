/*
 * Declares a script class description type that adds nothing to NSClassDescription.
 */
namespace NextStep
{
    public class NSScriptClassDescription : NSClassDescription
	{
	}
}
