/*
 * Stand-in for GLExtras.GLMonitor, an outside library that watched OpenGL calls and is not
 * available here. NSOpenGLContext calls its Gl methods with Tao.OpenGl.Gl's signatures, so each
 * one forwards straight to Tao.OpenGl.Gl.
 */
namespace GLExtras
{
	public static class GLMonitor {
		public static class Gl {
			public static int glGetError() {
				return Tao.OpenGl.Gl.glGetError();
			}

			public static void glShadeModel(int mode) {
				Tao.OpenGl.Gl.glShadeModel(mode);
			}

			public static void glHint(int target, int mode) {
				Tao.OpenGl.Gl.glHint(target, mode);
			}

			public static void glDisable(int cap) {
				Tao.OpenGl.Gl.glDisable(cap);
			}

			public static void glFlush() {
				Tao.OpenGl.Gl.glFlush();
			}
		}
	}
}
