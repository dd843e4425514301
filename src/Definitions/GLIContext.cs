/*
 * Field types of CGLContextObj (rend, disp, priv); the library keeps no data in them.
 */
namespace NextStep.Definitions
{
    public class GLIContext { }
    public class GLIFunctionDispatch { }
    public class CGLPrivateObj { }
}
