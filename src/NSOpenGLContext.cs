using System;
using Tao.Platform.Windows;

namespace NextStep
{
    /// <summary>
    /// Where OpenGl commands end up
    /// </summary>
    public class NSOpenGLContext : NSObject
    {
        private NextStep.Definitions.NSRect _rect;
        private IntPtr _hDC;
        private IntPtr _hRC;
        System.Drawing.Graphics _myGraphics;
        private NSView _view;
        private bool _bOpenGLInited = false;
        private bool _doubleBuffered = false;

        private static NSOpenGLContext _currentContext;
        private int _currentVirtualScreen;

        /// <summary>
        /// Constructor.  Usually takes one of the following two. 
        /// </summary>
        /// <param name="winControl">The winform to render into</param>
        /// <param name="rect">The rectangular RESIZE area where drawing will occur (0,0) is south west correspond to OpenGL (0,0)</param>
        public NSOpenGLContext(System.Windows.Forms.Control winControl, NextStep.Definitions.NSRect rect)
        {
            Initialize(Tao.Platform.Windows.User.GetDC(winControl.Handle), rect, false);
        }

        /// <summary>
        /// Constructor -- usually uses graphics to pass in what a control returns from CreateGraphics()
        /// And size should be control.Size.  Sets up OpenGL.
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="rect"></param>
        public NSOpenGLContext(System.Drawing.Graphics graphics, NextStep.Definitions.NSRect rect)
        {
            Initialize(graphics.GetHdc(), rect, false);
        }

        /// <summary>
        /// Contructor -- used by Offscreen graphcs to draw
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="rect"></param>
        public NSOpenGLContext(IntPtr handle, NextStep.Definitions.NSRect rect)
        {
            Initialize(Tao.Platform.Windows.User.GetDC(handle), rect, false);
        }

        /// <summary>
        /// Big routine to set up OpenGL context
        /// </summary>
        /// <param name="hDC"></param>
        /// <param name="rect"></param>
        /// <param name="offscreen"></param>
        private void Initialize(IntPtr hDC, NextStep.Definitions.NSRect rect, bool offscreen)
        {
            _rect = rect;

            _hDC = hDC;

            initOpenGL(offscreen);

        }
        public override void dealloc()
        {
            clearDrawable();
            base.dealloc();
        }

        /// <summary>
        /// Releases the rendering context and the device context of an offscreen bitmap.
        /// </summary>
        public void clearDrawable()
        {
            if (IntPtr.Zero != _hRC)
                Wgl.wglDeleteContext(_hRC);
            if (_myGraphics != null && _hDC != IntPtr.Zero)
            {
                _myGraphics.ReleaseHdc(_hDC);
                _hDC = IntPtr.Zero;
                _myGraphics = null;
            }
            setView(null);
            _bOpenGLInited = false;
        }

        /// <summary>
        /// This method fires off opengl dynamic linkage methods
        /// </summary>
        /// <param name="hDC"></param>
        /// <param name="hRC"></param>
        /// <param name="offscreen"></param>
        private void createRenderingContext(ref IntPtr hDC, ref IntPtr hRC, bool offscreen)
        {
            Tao.OpenGl.Gl.glGetError();

            hRC = IntPtr.Zero;
            Gdi.PIXELFORMATDESCRIPTOR pfd = new Gdi.PIXELFORMATDESCRIPTOR();

            pfd.nSize = (short)System.Runtime.InteropServices.Marshal.SizeOf(pfd);
            pfd.nVersion = 1;
            if (!offscreen)
            {
                pfd.dwFlags = (int)(Gdi.PixelFormatDescriptorFlags.PFD_DRAW_TO_WINDOW |
                                         Gdi.PixelFormatDescriptorFlags.PFD_SUPPORT_OPENGL |
                                         Gdi.PixelFormatDescriptorFlags.PFD_DOUBLEBUFFER |
                                         Gdi.PixelFormatDescriptorFlags.PFD_SWAP_EXCHANGE);

                pfd.iPixelType = (byte)Gdi.PixelType.PFD_TYPE_RGBA;

                _doubleBuffered = true;
                pfd.cColorBits = 24;
                pfd.cRedBits = 8;
                pfd.cRedShift = 0;
                pfd.cGreenBits = 8;
                pfd.cGreenShift = 0;
                pfd.cBlueBits = 8;
                pfd.cBlueShift = 0;
                pfd.cAlphaBits = 8;
            }
            else
            {

                // needed for offscreen drawing into bitmap
                pfd.dwFlags = (int)(Gdi.PixelFormatDescriptorFlags.PFD_DRAW_TO_BITMAP |
                                        Gdi.PixelFormatDescriptorFlags.PFD_SUPPORT_GDI |
                                        Gdi.PixelFormatDescriptorFlags.PFD_SUPPORT_OPENGL);
                pfd.iPixelType = (byte)Gdi.PixelType.PFD_TYPE_RGBA;
                pfd.cColorBits = 32;
                pfd.cRedBits = 0;
                pfd.cRedShift = 0;
                pfd.cGreenBits = 0;
                pfd.cGreenShift = 0;
                pfd.cBlueBits = 0;
                pfd.cBlueShift = 0;
                pfd.cAlphaBits = 0;
            }

            pfd.cAlphaShift = 0;
            pfd.cAccumBits = 0;
            pfd.cAccumRedBits = 0;
            pfd.cAccumGreenBits = 0;
            pfd.cAccumBlueBits = 0;
            pfd.cAccumAlphaBits = 0;
            pfd.cDepthBits = 24;
            pfd.cStencilBits = 0;
            pfd.cAuxBuffers = 0;
            pfd.iLayerType = (byte)Gdi.PFD_MAIN_PLANE;
            pfd.bReserved = 0;
            pfd.dwLayerMask = 0;
            pfd.dwVisibleMask = 0;
            pfd.dwDamageMask = 0;

            int iPixelFormat = Gdi.ChoosePixelFormat(hDC, ref pfd);

            if (iPixelFormat == 0)
            {

                return;
            }

            bool bResult = Gdi.SetPixelFormat(hDC, iPixelFormat, ref pfd);

            if (!bResult)
            {

                return;
            }


            hRC = Wgl.wglCreateContext(hDC);

            if (IntPtr.Zero == hRC)
            {

                return;
            }

            bool bWOK = Wgl.wglMakeCurrent(hDC, hRC);
            if (!bWOK)
            {
                Wgl.wglDeleteContext(hRC);
                hRC = IntPtr.Zero;
            }
            else
            {
                Tao.OpenGl.GlExtensionLoader.LoadAllExtensions();
                Tao.OpenGl.Gl.glShadeModel(Tao.OpenGl.Gl.GL_FLAT);

                Tao.OpenGl.Gl.glHint(Tao.OpenGl.Gl.GL_PERSPECTIVE_CORRECTION_HINT, Tao.OpenGl.Gl.GL_FASTEST);
                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_DITHER);
            }
        }
        public NextStep.Definitions.NSRect getRect()
        {
            return _rect;
        }

        /// <summary>
        /// Clears the current OpenGL instance. 
        /// </summary>
        public static void clearCurrentContext()
        {
            _currentContext = null;
        }

        /// <summary>
        /// Gets the current OpenGL Instance
        /// </summary>
        /// <returns>returns the current OpenGL Instance</returns>
        public static NSOpenGLContext currentContext()
        {
            return _currentContext;
        }

        /// <summary>
        /// Gets the config object.  Currently only used in Quartz under Mac OS X not to be confused with the Cocoa implementation
        /// allowing callers to work on shared resources in a multithreaded environment.
        /// </summary>
        /// <returns></returns>
        public object CGLContextObj()
        {
            NextStep.Definitions.CGLContextObj obj = new NextStep.Definitions.CGLContextObj();
            obj.stak = this;
            return obj;
        }

        public int currentVirtualScreen()
        {
            return _currentVirtualScreen;
        }

        public void setCurrentVirtualScreen(int virtualScreen)
        {
            _currentVirtualScreen = virtualScreen;
        }

        public void flushBuffer()
        {
            Tao.OpenGl.Gl.glFlush();
            if (_doubleBuffered)
                Gdi.SwapBuffers(_hDC);

        }

        public void makeCurrentContext()
        {
            Wgl.wglMakeCurrent(_hDC, _hRC);
            _currentContext = this;

        }

        public void setView(NSView view)
        {
            _view = view;
        }

        public void update()
        {
        }

        public NSView view()
        {
            return _view;
        }

        protected virtual void initOpenGL(bool offscreen)
        {
            if (_bOpenGLInited) return;
            this.createRenderingContext(ref _hDC, ref _hRC, offscreen);

            if (IntPtr.Zero == _hRC) return;
            
            _bOpenGLInited = true;
        }
        public void setOffScreen(object baseaddr, long width, long height, long rowbytes)
        {
        }
        public void setOffScreen(System.Drawing.Bitmap offscreen)
        {
            clearDrawable();
   
            _myGraphics = System.Drawing.Graphics.FromImage(offscreen);
            _hDC = _myGraphics.GetHdc();
            Initialize(_hDC, Methods_NS.NSMakeRect(0, 0, offscreen.Width, offscreen.Height), true);
        }
    }
}
