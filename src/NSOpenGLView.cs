/*
 * Gives an NSView an OpenGL rendering context that is created lazily on its winControl the first
 * time openGLContext is called. initWithFrame only stores the pixel format and sizes the control.
 * The context is built from the control and its bounds alone, so the stored format is just
 * returned by pixelFormat. The file also holds two plain data holders for table rows and outline
 * items.
 */
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Collections;

namespace NextStep
{
    /// <summary>
    /// A view that renders OpenGL into its control.
    /// </summary>
    public class NSOpenGLView : NSView
    {
        protected bool _attached;
        protected NSOpenGLPixelFormat _pixel_format = null;

        private NSOpenGLContext _glcontext;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="control"></param>
        /// <param name="parentWindow"></param>
        public NSOpenGLView(Control control, NSWindow parentWindow)
            : base(control, parentWindow)

        {
        }

        /// <summary>
        /// Blank Constuctor
        /// </summary>
        public NSOpenGLView()
        {
        }

        /// <summary>
        /// Trace: DepthSize→32 and ColorSize→32 are numeric pairs, while DoubleBuffer, Window and
        /// OffScreen each become true flags. The as cast is needed because initWithAttributes
        /// returns NSObject.
        /// </summary>
        public static NSOpenGLPixelFormat  defaultPixelFormat( )
		{
			NextStep.Definitions.NSOpenGLPixelFormatAttribute[] fmt = new NextStep.Definitions.NSOpenGLPixelFormatAttribute[7] {NextStep.Definitions.NSOpenGLPixelFormatAttribute.NSOpenGLPFADepthSize,(NextStep.Definitions.NSOpenGLPixelFormatAttribute)32, NextStep.Definitions.NSOpenGLPixelFormatAttribute.NSOpenGLPFAColorSize,(NextStep.Definitions.NSOpenGLPixelFormatAttribute)32 , NextStep.Definitions.NSOpenGLPixelFormatAttribute.NSOpenGLPFADoubleBuffer, NextStep.Definitions.NSOpenGLPixelFormatAttribute.NSOpenGLPFAWindow , NextStep.Definitions.NSOpenGLPixelFormatAttribute.NSOpenGLPFAOffScreen};
			return new NSOpenGLPixelFormat().initWithAttributes(fmt) as NSOpenGLPixelFormat;
		}
		/// <summary>
		/// Goes through openGLContext, so a context is created just to be released if none existed
		/// yet.
		/// </summary>
		public void clearGLContext()
		{
			this.openGLContext().release();
		}

		/// <summary>
		/// Only the size is applied, truncated by the int cast (640.7 becomes 640); the frame
		/// origin is not used here.
		/// </summary>
		public virtual NSObject initWithFrame(NextStep.Definitions.NSRect frameRect,NSOpenGLPixelFormat pixelFormat)
		{
			_pixel_format = pixelFormat;
            winControl.Width = (int)frameRect.size.width;
            winControl.Height = (int)frameRect.size.height;
			return this;
		}
		/// <summary>
		/// The context rect is taken from the control's bounds at the first call; later resizes do
		/// not rebuild the context.
		/// </summary>
		public NSOpenGLContext openGLContext()
		{
			if (_glcontext == null)
			{
				NextStep.Definitions.NSRect contextRect = new NextStep.Definitions.NSRect(winControl.Bounds);
				setOpenGLContext(new NSOpenGLContext(winControl, contextRect ));
			}
			return _glcontext;
		}
		public NSOpenGLPixelFormat pixelFormat()
		{
			return _pixel_format;
		}



		public virtual void prepareOpenGL()
		{
		}
		public void reshape()
		{
		}
		/// <summary>
		/// Links the context back to this view so that its view() returns this view. context must
		/// not be null.
		/// </summary>
		public void setOpenGLContext(NSOpenGLContext context)
		{
			_glcontext = context;
			_glcontext.setView(this);
		}

		public void setPixelFormat(NSOpenGLPixelFormat pixelFormat)
		{
			_pixel_format = pixelFormat;
		}
		/// <summary>
		/// Forwards to the context, creating one first if needed.
		/// </summary>
		public virtual void update()
		{
			openGLContext().update();
		}

	}

    /// <summary>
    /// Holds one table row's data row, its cells and its index.
    /// </summary>
    public class TableViewItem
    {
        public System.Data.DataRow row;
        public System.Collections.ArrayList cells;
        public int rowIndex;
        public bool canSelectItem = true;
    }

    /// <summary>
    /// Adds outline data: the item, its expand state, indent level and child rows.
    /// </summary>
    public class OutlineViewItem : TableViewItem
    {
        public NSObject item;
        public bool isExpandable;
        public bool isExpanded;
        public int indentLevel;
        public System.Collections.ArrayList rows = new ArrayList();
        public NSObject itemValue;
        public OutlineViewItem(NSObject item)
        {
            this.item = item;
        }
    }
}
