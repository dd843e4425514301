/*
 * Declares an NSObject subclass with only an empty constructor.
 */
namespace NextStep
{
	public class NSOpenGLPixelBuffer : NSObject
	{
		public NSOpenGLPixelBuffer()
		{
		}
	}
}
