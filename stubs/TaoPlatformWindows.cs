/*
 * Stand-in for the parts of Tao.Platform.Windows that NSOpenGLContext calls. The real library
 * binds to user32.dll, gdi32.dll and opengl32.dll, which do not exist on Linux, and Debian's build
 * lacks the enums Gdi.PixelFormatDescriptorFlags and Gdi.PixelType. This device layer makes real
 * OpenGL contexts through GLX (Debian's Tao.Platform.X11), so the GL calls of Tao.OpenGl give
 * results:
 * - the device context of a window is the window's own handle, which under Mono's X11 driver is
 *   an X window; its context is double buffered and SwapBuffers swaps it;
 * - any other device context is taken to be one of Graphics.GetHdc on a bitmap, as
 *   NSOpenGLContext.setOffScreen makes; its context draws into an X pixmap of the bitmap's size,
 *   whose pixels go into the bitmap when the context is deleted (before the caller's ReleaseHdc,
 *   which is when GDI+ on Windows hands the bitmap a device context's drawing).
 * Pixel formats are not looked at: every request gets pixel format 1.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Tao.OpenGl;
using Tao.Platform.X11;

namespace Tao.Platform.Windows
{
	public static class User {
		internal static Hashtable windows = new Hashtable();

		/// <summary>
		/// The device context of a window is the window's own handle.
		/// </summary>
		public static IntPtr GetDC(IntPtr windowHandle) {
			windows[windowHandle] = true;
			return windowHandle;
		}
	}

	public static class Gdi {
		public const int PFD_MAIN_PLANE = 0;

		[Flags]
		public enum PixelFormatDescriptorFlags {
			PFD_DOUBLEBUFFER = 0x1,
			PFD_DRAW_TO_WINDOW = 0x4,
			PFD_DRAW_TO_BITMAP = 0x8,
			PFD_SUPPORT_GDI = 0x10,
			PFD_SUPPORT_OPENGL = 0x20,
			PFD_SWAP_EXCHANGE = 0x200
		}

		public enum PixelType {
			PFD_TYPE_RGBA = 0
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct PIXELFORMATDESCRIPTOR {
			public short nSize;
			public short nVersion;
			public int dwFlags;
			public byte iPixelType;
			public byte cColorBits;
			public byte cRedBits;
			public byte cRedShift;
			public byte cGreenBits;
			public byte cGreenShift;
			public byte cBlueBits;
			public byte cBlueShift;
			public byte cAlphaBits;
			public byte cAlphaShift;
			public byte cAccumBits;
			public byte cAccumRedBits;
			public byte cAccumGreenBits;
			public byte cAccumBlueBits;
			public byte cAccumAlphaBits;
			public byte cDepthBits;
			public byte cStencilBits;
			public byte cAuxBuffers;
			public byte iLayerType;
			public byte bReserved;
			public int dwLayerMask;
			public int dwVisibleMask;
			public int dwDamageMask;
		}

		/// <summary>
		/// Every request gets pixel format 1.
		/// </summary>
		public static int ChoosePixelFormat(IntPtr deviceContext, ref PIXELFORMATDESCRIPTOR pixelFormatDescriptor) {
			return 1;
		}

		public static bool SetPixelFormat(IntPtr deviceContext, int pixelFormat, ref PIXELFORMATDESCRIPTOR pixelFormatDescriptor) {
			return true;
		}

		public static bool SwapBuffers(IntPtr deviceContext) {
			if (User.windows.ContainsKey(deviceContext))
				Glx.glXSwapBuffers(Wgl.display, deviceContext);
			return true;
		}
	}

	public static class Wgl {
		/// <summary>
		/// What a rendering context of a bitmap draws into.
		/// </summary>
		private class BitmapDrawable {
			public IntPtr deviceContext, pixmap, glxPixmap;
			public int width, height;
		}

		[DllImport("libX11.so.6")]
		private static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11.so.6")]
		private static extern int XDefaultScreen(IntPtr display);
		[DllImport("libX11.so.6")]
		private static extern IntPtr XRootWindow(IntPtr display, int screen);
		[DllImport("libX11.so.6")]
		private static extern int XDefaultDepth(IntPtr display, int screen);
		[DllImport("libX11.so.6")]
		private static extern IntPtr XCreatePixmap(IntPtr display, IntPtr drawable, int width, int height, int depth);
		[DllImport("libX11.so.6")]
		private static extern int XFreePixmap(IntPtr display, IntPtr pixmap);

		private static IntPtr _display;
		private static Hashtable _bitmapDrawables = new Hashtable();

		internal static IntPtr display {
			get {
				if (_display == IntPtr.Zero)
					_display = XOpenDisplay(IntPtr.Zero);
				return _display;
			}
		}

		/// <summary>
		/// Makes a GLX context: double buffered for a window, single buffered on a new pixmap of the
		/// bitmap's size for a bitmap.
		/// </summary>
		public static IntPtr wglCreateContext(IntPtr deviceContext) {
			int screen = XDefaultScreen(display);
			bool window = User.windows.ContainsKey(deviceContext);
			int[] attributes = window
				? new int[] { Glx.GLX_RGBA, Glx.GLX_DOUBLEBUFFER, Glx.GLX_RED_SIZE, 8, Glx.GLX_GREEN_SIZE, 8, Glx.GLX_BLUE_SIZE, 8, Glx.GLX_DEPTH_SIZE, 16, 0 }
				: new int[] { Glx.GLX_RGBA, Glx.GLX_RED_SIZE, 8, Glx.GLX_GREEN_SIZE, 8, Glx.GLX_BLUE_SIZE, 8, Glx.GLX_DEPTH_SIZE, 16, 0 };
			IntPtr visual = Glx.glXChooseVisual(display, screen, attributes);
			if (visual == IntPtr.Zero)
				return IntPtr.Zero;
			IntPtr context = Glx.glXCreateContext(display, visual, IntPtr.Zero, true);
			if (context != IntPtr.Zero && !window) {
				BitmapDrawable drawable = new BitmapDrawable();
				using (Graphics bitmapGraphics = Graphics.FromHdc(deviceContext)) {
					drawable.width = (int)bitmapGraphics.VisibleClipBounds.Width;
					drawable.height = (int)bitmapGraphics.VisibleClipBounds.Height;
				}
				drawable.deviceContext = deviceContext;
				drawable.pixmap = XCreatePixmap(display, XRootWindow(display, screen), drawable.width, drawable.height, XDefaultDepth(display, screen));
				drawable.glxPixmap = Glx.glXCreateGLXPixmap(display, visual, drawable.pixmap);
				_bitmapDrawables[context] = drawable;
			}
			return context;
		}

		public static bool wglMakeCurrent(IntPtr deviceContext, IntPtr renderingContext) {
			BitmapDrawable drawable = (BitmapDrawable)_bitmapDrawables[renderingContext];
			return Glx.glXMakeCurrent(display, drawable != null ? drawable.glxPixmap : deviceContext, renderingContext);
		}

		/// <summary>
		/// Deletes the context; a bitmap's context first copies its pixels into the bitmap.
		/// </summary>
		public static bool wglDeleteContext(IntPtr renderingContext) {
			BitmapDrawable drawable = (BitmapDrawable)_bitmapDrawables[renderingContext];
			if (drawable != null) {
				Glx.glXMakeCurrent(display, drawable.glxPixmap, renderingContext);
				Gl.glFinish();
				using (Bitmap pixels = new Bitmap(drawable.width, drawable.height, PixelFormat.Format32bppArgb)) {
					BitmapData data = pixels.LockBits(new Rectangle(0, 0, drawable.width, drawable.height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
					Gl.glReadPixels(0, 0, drawable.width, drawable.height, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, data.Scan0);
					pixels.UnlockBits(data);
					pixels.RotateFlip(RotateFlipType.RotateNoneFlipY);
					using (Graphics bitmapGraphics = Graphics.FromHdc(drawable.deviceContext))
						bitmapGraphics.DrawImageUnscaled(pixels, 0, 0);
				}
			}
			if (Glx.glXGetCurrentContext() == renderingContext)
				Glx.glXMakeCurrent(display, IntPtr.Zero, IntPtr.Zero);
			Glx.glXDestroyContext(display, renderingContext);
			if (drawable != null) {
				Glx.glXDestroyGLXPixmap(display, drawable.glxPixmap);
				XFreePixmap(display, drawable.pixmap);
				_bitmapDrawables.Remove(renderingContext);
			}
			return true;
		}
	}
}
