/*
 * Stand-in for the parts of Tao.Platform.Windows that NSOpenGLContext calls. The real library
 * binds to user32.dll, gdi32.dll and opengl32.dll, which do not exist on Linux, and Debian's build
 * lacks the enums Gdi.PixelFormatDescriptorFlags and Gdi.PixelType. This device layer makes no
 * OpenGL context: it hands out non-zero handles and reports success, so NSOpenGLContext's setup,
 * current-context and flush code runs through.
 */
using System;
using System.Runtime.InteropServices;

namespace Tao.Platform.Windows
{
	public static class User {
		/// <summary>
		/// The device context of a window is the window's own handle.
		/// </summary>
		public static IntPtr GetDC(IntPtr windowHandle) {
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
			return true;
		}
	}

	public static class Wgl {
		private static long _lastContext = 0;

		/// <summary>
		/// Hands out a new non-zero number for each rendering context.
		/// </summary>
		public static IntPtr wglCreateContext(IntPtr deviceContext) {
			_lastContext++;
			return new IntPtr(_lastContext);
		}

		public static bool wglMakeCurrent(IntPtr deviceContext, IntPtr renderingContext) {
			return true;
		}

		public static bool wglDeleteContext(IntPtr renderingContext) {
			return true;
		}
	}
}
