/*
 * Checks the OpenGL view and context wrappers. A view subclass clears to red inside drawRect,
 * recording whether its own context was current and reading back one pixel. The test then confirms
 * that the frame reached the screen, that no context stays current afterwards, and what the
 * default pixel format reports. A second test renders into an off-screen bitmap through a context
 * made on a shown form's handle.
 */
using System.Drawing;
using System.Windows.Forms;
using Tao.OpenGl;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class OpenGLTests
	{
		/// <summary>
		/// Its fields are filled while drawRect runs, so the test can inspect them after the draw
		/// call returns.
		/// </summary>
		class RedGLView : NSOpenGLView
		{
			public bool current;
			public byte[] pixel = new byte[4];

			public override void drawRect(NSRect rect)
			{
				current = NSOpenGLContext.currentContext() == openGLContext();
				Gl.glClearColor(1, 0, 0, 1);
				Gl.glClear(Gl.GL_COLOR_BUFFER_BIT);
				// Reads pixel (5, 5) before the flush, so the clear colour 1, 0, 0, 1 comes back
				// as the bytes 255, 0, 0, 255.
				Gl.glReadPixels(5, 5, 1, 1, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, pixel);
				openGLContext().flushBuffer();
			}
		}

		[Fact]
		public void OpenGLViewDrawsWithItsContextCurrentAndSwapsToTheScreen()
		{
			NSOpenGLPixelFormat format = NSOpenGLView.defaultPixelFormat();
			RedGLView view = new RedGLView();
			TestHost.NewWindow().setContentView(view);
			view.initWithFrame(new NSRect(0, 0, 60, 40), format);
			Assert.Same(format, view.pixelFormat());
			// Processes pending window messages before the draw is forced.
			Application.DoEvents();
			view.CallDrawRect_private(null, null);

			Assert.True(view.current);
			Assert.Equal(new byte[] { 255, 0, 0, 255 }, view.pixel);
			// Expects no context to stay current once the draw has returned.
			Assert.Null(NSOpenGLContext.currentContext());
			Assert.Same(view, view.openGLContext().view());
			Bitmap screen = new Bitmap(60, 40);
			using (Graphics g = Graphics.FromImage(screen))
				g.CopyFromScreen(view.winControl.PointToScreen(Point.Empty), Point.Empty, screen.Size);
			Assert.Equal(Color.Red.ToArgb(), screen.GetPixel(30, 20).ToArgb());
			view.window().close();

			long value = 0;
			format.getValues(ref value, NSOpenGLPixelFormatAttribute.NSOpenGLPFADepthSize, 0);
			Assert.Equal(32, value);
			format.getValues(ref value, NSOpenGLPixelFormatAttribute.NSOpenGLPFADoubleBuffer, 0);
			Assert.Equal(1, value);
			format.getValues(ref value, NSOpenGLPixelFormatAttribute.NSOpenGLPFAStencilSize, 0);
			Assert.Equal(0, value);
		}

		[Fact]
		public void OffScreenContextRendersIntoABitmap()
		{
			Form form = new Form();
			form.Show();
			NSOpenGLContext context = new NSOpenGLContext(form.Handle, new NSRect(0, 0, 40, 30));
			Bitmap bitmap = new Bitmap(40, 30);
			context.setOffScreen(bitmap);
			context.makeCurrentContext();
			Assert.Same(context, NSOpenGLContext.currentContext());
			Gl.glClearColor(0, 1, 0, 1);
			Gl.glClear(Gl.GL_COLOR_BUFFER_BIT);
			Gl.glColor3f(0, 0, 1);
			// In normalized coordinates this rectangle covers the lower-left quarter, which is
			// bitmap pixel (5, 25) because bitmap rows run top-down. Pixel (30, 5), in the upper
			// right, keeps the lime clear colour.
			Gl.glRectf(-1, -1, 0, 0);
			context.flushBuffer();
			context.clearDrawable();
			NSOpenGLContext.clearCurrentContext();
			form.Close();

			Assert.Null(NSOpenGLContext.currentContext());
			Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(30, 5).ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(5, 25).ToArgb());
		}
	}
}
