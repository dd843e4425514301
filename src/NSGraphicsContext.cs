using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep
{
/// <summary>
/// Represents an object encapculating a Windows or PostScript graphics drawing area, and the drawing attributes.
/// </summary>
public class NSGraphicsContext : NSObject
{
	/// <summary>
	/// Fills the bounds with gray, limited to the given clip rect.
	/// </summary>
	/// <param name="boundsRect">The size of the border.</param>
	/// <param name="clipRect">The region to render to.</param>
	public void drawGrayBezel(NSRect boundsRect, NSRect clipRect)
	{
		Brush brush = new SolidBrush(Color.Gray);
		RectangleF winDrawBounds = (RectangleF)FlipY_Rect((RectangleF)boundsRect, drawAreaSize);
		RectangleF winClip = (RectangleF)FlipY_Rect((RectangleF)clipRect, drawAreaSize);

		currentWinContext.ResetClip();
		currentWinContext.SetClip(winClip);
		currentWinContext.FillRectangle(brush, winDrawBounds);
	}

	/// <summary>
	/// Draws a groove: the bounds are filled with gray and outlined with a thick light gray border.
	/// </summary>
	/// <param name="boundsRect">The border size.</param>
	/// <param name="clipRect">The region to render the result to.</param>
	public void drawGroove(NSRect boundsRect, NSRect clipRect)
	{
		Pen destPen = new System.Drawing.Pen(Color.Gray, 1);
		Brush greyBrush = new System.Drawing.SolidBrush(Color.Gray);
		RectangleF winDrawBounds = (RectangleF)FlipY_Rect((RectangleF)boundsRect, drawAreaSize);
		RectangleF winClip = (RectangleF)FlipY_Rect((RectangleF)clipRect, drawAreaSize);
		Rectangle windef = new Rectangle((int)winDrawBounds.X, (int)winDrawBounds.Y, (int)winDrawBounds.Width, (int)winDrawBounds.Height);

		currentWinContext.ResetClip();
		currentWinContext.SetClip(winClip);
		currentWinContext.FillRectangle(greyBrush, winDrawBounds);

		destPen = new System.Drawing.Pen(Color.LightGray, 3);
		currentWinContext.DrawRectangle(destPen, windef);
	}

    /// <summary>
    /// Gets the font and colour from the text attributes, falling back to defaults when they are missing.
    /// </summary>
    /// <param name="attr">The attributes used to help extract the font.</param>
    /// <param name="font">The font returned.</param>
    /// <param name="colour">The colour returned. Note: is not a win colour.</param>
	private void GetTextAttributes(NSDictionary attr, out NSFont font, out NSColor colour)
	{
		//Get the attributes Specifed in the attr AttributedString for the font and colour attributes
		if(attr != null)
		{
			font = (NSFont)attr.objectForKey(Constants_NS.NSFontAttributeName);
			colour = (NSColor)attr.objectForKey(Constants_NS.NSForegroundColorAttributeName);
		}
		else
		{
			font = null;
			colour = null;
		}

		if(font == null)
		{
			font = NSFont.boldSystemFontOfSize(8);
		}

		if(colour == null)
		{
			colour = (NSColor)_currentColour;
		}
	}

    /// <summary>
    /// Draws the selected portion of an image to the given destination point.
    /// </summary>
    /// <param name="image">The source image for drawing.</param>
    /// <param name="aPoint">The point the image is drawn to, in bottom-left based coordinates.</param>
    /// <param name="fromRect">Rectangle describing the region of the image to be drawn. This IS relative
    /// only to this image, not the view.</param>
    /// <param name="op">Not used.</param>
	public void drawImage(NSImage image, NSPoint aPoint, NSRect fromRect, NSCompositingOperation op)
	{
		NSRect toRect = NSGraphicsContext.FlipY_Rect(new Rectangle((int)aPoint.x, (int)aPoint.y, (int)fromRect.size.width, (int)fromRect.size.height), drawAreaSize);

		currentWinContext.DrawImage(image.winBitmap, (Rectangle)toRect, fromRect.origin.x, FlipY_RectOrigin(fromRect.origin.y, fromRect.size.height, (SizeF)image.size()), fromRect.size.width, fromRect.size.height, GraphicsUnit.Pixel);
	}

    public SizeF drawAreaSize
    {
        get
        {
            return currentWinBitmap != null ? currentWinBitmap.Size : new SizeF(0, 0);
        }
    }
    
    /// <summary>
    /// Draws an image to the destination of a given rectangle. This doesn't Invalidate the target control.
    /// </summary>
    public void drawImage(NSImageRep image, NSRect toRect, NSRect fromRect, NSCompositingOperation op) 
    {
    	Rectangle toRectFlipped = (Rectangle)FlipY_Rect((RectangleF)toRect, drawAreaSize);
    	
        currentWinContext.DrawImage(image.winBitmap, toRectFlipped, fromRect.origin.x, FlipY_RectOrigin(fromRect.origin.y, fromRect.size.height, (SizeF)image.size()), fromRect.size.width, fromRect.size.height, GraphicsUnit.Pixel);
    }
    /// <summary>
    /// Clears the surface of the current drawing, filling it with the specified colour.
    /// </summary>
    public void clear(NSColor colour)
    {
        currentWinContext.Clear(colour); //colour is colour type implicitly
    }

    public void clear(Color colour)
    {
        currentWinContext.Clear(colour);
    }

    /// <summary>
    /// Draws an image to the directed point, rather than to a selected rectangle of the image though.
    /// This doesn't Invalidate the target control.
    /// </summary>
    public void drawImage(NSImage image, NSPoint aPoint, NSCompositingOperation op) 
    {
        Rectangle toRect = (Rectangle)NSGraphicsContext.FlipY_Rect(new Rectangle((int)aPoint.x, (int)aPoint.y, (int)image.size().width, (int)image.size().height), drawAreaSize);
        
        currentWinContext.DrawImage(image.winBitmap, toRect, 0, FlipY_RectOrigin(0, image.size().height, (SizeF)image.size()), image.size().width, image.size().height, GraphicsUnit.Pixel);
    }
    
    /// <summary>
    /// Draws the text directly to the currently active winforms graphics, with default attributes.
    /// </summary>
    /// <param name="text">The text to draw.</param>
    /// <param name="aPoint">The absolutely point for the desired text position.</param>
	public void drawTextAtPoint(string text, NSPoint aPoint) 
	{
		drawTextAtPoint(text, aPoint, null);
	}
    
    /// <summary>
    /// Draws the text directly to the currently active winforms graphics, with attributes that can affect
    /// the colour and size of the NSFont.
    /// </summary>
    /// <param name="text">The text to draw.</param>
    /// <param name="aPoint">The absolut point for the desired text position.</param>
    /// <param name="withAttributes">Attributes that can affect the colour and size occupied by the text.</param>
    public void drawTextAtPoint(string text, NSPoint aPoint, NSDictionary withAttributes)
    {
        NSFont curFont; NSColor curColour;
		GetTextAttributes(withAttributes, out curFont, out curColour);

		float drawStringY = FlipY(aPoint.y, drawAreaSize);		
		float drawStringWidth = WidthOfString(curFont, text) + 20; //+ 20 is workaround only: because measurestring method
		//final string width will be less than it actually should be.
		float drawStringHeight = HeightOfString(curFont, text);
		drawStringY -= drawStringHeight;
		RectangleF drawStringRect = new RectangleF(aPoint.x, drawStringY, drawStringWidth, drawStringHeight);
		SolidBrush drawStringBrush = new SolidBrush(curColour);
		
		currentWinContext.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit; 
		currentWinContext.DrawString(text, curFont, drawStringBrush, drawStringRect);
    }

    /// <summary>
    /// Obtains the windows forms height of the given string.
    /// </summary>
    /// <param name="font">The font which must be used to determine the height.</param>
    /// <param name="text">The text in question.</param>
    /// <returns>The windows graphicscontext measured height in pixels.</returns>
    public float HeightOfString(Font font, string text)
    {
        return currentWinContext.MeasureString(text, font).Height;    
    }

    /// <summary>
    /// Obtains the windows forms text width in pixels.
    /// </summary>
    /// <param name="font">The font which must be used to determine the width.</param>
    /// <param name="text">The text in question.</param>
    /// <returns>The windows graphicscontext measured width in pixels.</returns>
    public float WidthOfString(Font font, string text)
    {
        return currentWinContext.MeasureString(text, font).Width;
    }
    
    /// <summary>
    /// Measures the string width and height in regards to the string's text length and attributes.
    /// </summary>
    /// <param name="text">THe text being measured.</param>
    /// <param name="attr">The atributes affecting the size, such as font.</param>
    /// <returns>The size of the string width and height in pixels.</returns>
    public NSSize SizeOfStringWithAttributes(NSString text, NSDictionary attr) 
    {
        NSFont font; NSColor colour;
		SizeF szStringSize = SizeF.Empty;

		GetTextAttributes(attr, out font, out colour);
		
		if(currentWinContext != null)
		{
			szStringSize = currentWinContext.MeasureString((string)text, font);
		}
		
		return new NSSize(szStringSize);
    }

    /// <summary>
    /// The colour used by the drawing routines. It is changed by SetColour.
    /// </summary>
    private Color _currentColour = Color.Black;

    /// <summary>
    /// Default constructor creates the default graphics context
    /// </summary>
    /// <param name="viewOfContext">The view that this object is meant to render too.</param>
    public NSGraphicsContext(NSView viewOfContext)
    {
        _viewOfCurrentContext = viewOfContext;
        Initialize();
    }

    public NSGraphicsContext()
    {
        Initialize();	
    }

public void Initialize()
{
	if(_defaultBitmapWhenNonExists == null)
	{
		_defaultBitmapWhenNonExists = new Bitmap(10, 10);
		_defaultContextWhenNonExists = Graphics.FromImage(_defaultBitmapWhenNonExists);
	}
}

    public void DrawRect(float x, float y, float width, float height)
    {
        Pen winPen = new Pen(_currentColour, 1);
        RectangleF winRectF = new RectangleF(x, y, width, height);
        RectangleF winDrawRect = (RectangleF)FlipY_Rect(winRectF, drawAreaSize);
        Rectangle windef = new Rectangle((int)winDrawRect.X, (int)winDrawRect.Y, (int)winDrawRect.Width, (int)winDrawRect.Height);

        currentWinContext.DrawRectangle(winPen, windef);
    }

    public void RectFill(float x, float y, float width, float height)
    {
        Color transparentColour = Color.Transparent;
        RectangleF rectRelativeToSelf = new RectangleF(x, y, width, height);
        RectangleF winDrawRect = (RectangleF)FlipY_Rect(rectRelativeToSelf, drawAreaSize);
        
        if(currentWinColour != transparentColour)
        {
	        Brush winBrush = new SolidBrush(_currentColour);
	        currentWinContext.FillRectangle(winBrush, winDrawRect);
        }
        else
        {
        	//We want the clip area specified by the rect cleared to transparent.
        	Region clipReg = currentWinContext.Clip;
        	currentWinContext.IntersectClip(winDrawRect);
        	
        	currentWinContext.Clear(transparentColour);
        	currentWinContext.Clip = clipReg;
        }

    }

    /// <summary>
    /// GDI+'s Y values are Y-axis downwards, so changes the y value of the returned Y value to match the GDI+ style.
    /// We require this because our code uses bottom left hand based coordinate system, not top left based.
    /// </summary>
    public static float FlipY(float y, SizeF containerViewFrameSize)
    {
        return (containerViewFrameSize.Height - y);
    }

    public static NSRect FlipY_Rect(RectangleF rect, SizeF containerViewFrameSize)
    {
        return new RectangleF(rect.X, containerViewFrameSize.Height - rect.Y - rect.Height, rect.Width, rect.Height);
    }

    /// <summary>
    /// Using the differences between the old and new rects, the new rects is moved up and down since its size changes.
    /// </summary>
    public static NSRect Y_ChangeRectSizeAndShiftSoBottomLeftIsStatic(RectangleF oldRect, RectangleF newRect)
    {
        newRect.Y += (oldRect.Height - newRect.Height);

        return (NSRect)newRect;
    }

    /// <summary>
    /// Returns the top based Y origin of a rect of the given height whose bottom left based Y origin is given.
    /// </summary>
    public static float FlipY_RectOrigin(float rectOriginY, float heightOfRectToFlip, SizeF containerViewFrameSize)
    {
        return (containerViewFrameSize.Height - rectOriginY) - heightOfRectToFlip;
    }

    /// <summary>
    /// Sets the colour used when drawing objects in the current graphics context.
    /// </summary>
    public void SetColour(Color colour)
    {
        _currentColour = colour;
    }

    /// <summary>
    /// Gets the current win colour, as set by SetColour.
    /// </summary>
    public Color currentWinColour
    {
        get { return _currentColour; }
    }

    /// <summary>
    /// The context that drawing currently goes to.
    /// </summary>
    private static NSGraphicsContext _currentContext;

    private static Stack _backedUpContexts = new Stack();
    private GraphicsState _savedWinState;
    private Graphics _temporyContextFocus;
    private Bitmap _temporaryBitmap;
    private NSView _viewOfCurrentContext;
    private Matrix _currentMatrix;

    public Matrix currentWinTransform
    {
        get
        {
            return currentWinContext.Transform;
        }
        set
        {
            currentWinContext.Transform = value;
        }
    }
    public NSView view
    {
        get
        {
            return _viewOfCurrentContext;
        }
    }
    
    /// <summary>
    /// Pushes a copy of the current context, with the clip and transform of its graphics, so that nested saves
    /// are restored in turn.
    /// </summary>
    public void saveGraphicsState()
    {
        saveGraphicsState_();
    }

    /// <summary>
    /// Pushes a copy of the current context, with the clip and transform of its graphics, so that nested saves
    /// are restored in turn.
    /// </summary>
    public static void saveGraphicsState_()
    {
        NSGraphicsContext backup = (NSGraphicsContext)_currentContext.MemberwiseClone();
        backup._savedWinState = _currentContext.currentWinContext.Save();
        _backedUpContexts.Push(backup);
    }
    
    /// <summary>
    /// Causes all graphics primitives to draw to the given graphics and bitmap until UnlockFocus is called.
    /// </summary>
    public void LockFocusOnATemporaryContext(Graphics context, Bitmap temporaryBitmap)
    {
        _temporyContextFocus = context;
        _temporaryBitmap = temporaryBitmap;
    }
    
    public virtual Bitmap currentWinBitmap
    {
    	get
    	{
	        if(_temporaryBitmap == null)
	        {
	        	if(_viewOfCurrentContext == null) //temporary: only while form is being initialized
		        	return _defaultBitmapWhenNonExists;
	            return _viewOfCurrentContext.winBitmap;
	        }
	        return _temporaryBitmap;
    	}
    }
    
    /// <summary>
    /// Usually used only after a lockFocusOnTemporaryContext has been called. 
    /// </summary>
    public void UnlockFocus() 
    {
        _temporyContextFocus = null;
        _temporaryBitmap = null;
    }
    /// <summary>
    /// Restores the last saved graphics state, with the clip and transform of its graphics.
    /// </summary>
    public static void restoreGraphicsState_()
    {
        if(_backedUpContexts.Count > 0)
        {
            _currentContext = (NSGraphicsContext)_backedUpContexts.Pop();
            _currentContext.currentWinContext.Restore(_currentContext._savedWinState);
        }
    }

    /// <summary>
    /// Restores the last saved graphics state, with the clip and transform of its graphics.
    /// </summary>
    public void restoreGraphicsState()
    {
       restoreGraphicsState_();
    }

    /// <summary>
    /// Used to retrieve a context initialized by calling setCurrentContext. 
    /// You can use this method to create context-specific drawing behavior in your own drawing methods. 
    /// For example, you might send lower-resolution information to one device and higher resolution 
    /// information to another device.
    /// </summary>
    public static NSGraphicsContext currentContext() 
    {
    	if(_currentContext == null)
    	{
    		_currentContext = new NSGraphicsContext((NSView)null);
    	}
    	return _currentContext;
    } 

    public static void setCurrentContext(NSView view) 
    {
    	setCurrentContext(new NSGraphicsContext(view));
    } 

    public static void setCurrentContext(NSGraphicsContext context) 
    {
    	_currentContext = context;
    } 
    /// <summary>
    /// Gets the graphics drawn to: the temporary focus if one is locked, otherwise the view's graphics,
    /// which is then marked as needing a flush to screen.
    /// </summary>
    public virtual Graphics currentWinContext
    {
    	get
    	{
	    	if(_temporyContextFocus == null)
	    	{
	        	if(_viewOfCurrentContext != null)
	        	{
	        		_viewOfCurrentContext.requiresFlushToScreen = true;
					return _viewOfCurrentContext.winGraphicsContext;
	        	}
	        	return _defaultContextWhenNonExists;
	    	}
	    	
	    	return _temporyContextFocus;
        }
        
    }

    /// <summary>
    /// This image is used to redraw areas which become invalidated. It is relative to the entire view.
    /// </summary>
    private Bitmap _cachedImage;
    private Rectangle _cachedImageRect;

    
    /// <summary>
    /// Copies the image in the rect to a cache, so that an in-situt undoing of changes can be made at any time.
    /// </summary>
    public void cacheImageInRect(NSRect aRect)
    {
		_cachedImage = new Bitmap((int)aRect.size.width, (int)aRect.size.height, this.currentWinContext);
		Graphics intermediaryGraphics = Graphics.FromImage(_cachedImage);

		Rectangle cachedImageBounds = new Rectangle(0, 0, _cachedImage.Size.Width, _cachedImage.Size.Height);
		intermediaryGraphics.DrawImage(this.currentWinBitmap, cachedImageBounds, aRect.origin.x, aRect.origin.y, 
									aRect.size.width, aRect.size.height, GraphicsUnit.Pixel);
									
		_cachedImageRect = (Rectangle)aRect;
    }

    /// <summary>
    /// Restores the current image to that of the cached image. In-situ undoing.
    /// </summary>
    public void restoreCachedImage()
    {
        if(_cachedImage != null)
			_viewOfCurrentContext.frontContext.DrawImage(_cachedImage, _cachedImageRect, 0, 
														 0, _cachedImageRect.Width, 
														 _cachedImageRect.Height, GraphicsUnit.Pixel);
	}

	/// <summary>
	/// Frees up memory wasted by the image cache.
	/// </summary>
	public void discardCachedImage()
	{
		if(_cachedImage != null) 
		{
			_cachedImage.Dispose();
			_cachedImage = null;
		}	
	}

    public void FillPath(GraphicsPath path) 
    {
        GraphicsPath winPath = FlipY_GraphicsPath(path, drawAreaSize);
        Brush winBrush = new SolidBrush(currentWinColour);
    	
        currentWinContext.FillPath(winBrush, winPath);
    }

    /// <summary>
    /// Intersects the drawable area with the limited rect.
    /// </summary>
    /// <param name="rect">The limiting rect being intersected.</param>
    public void clipRect(RectangleF rect)
    {
    	Region clipReg = currentWinContext.Clip;
        clipReg.Intersect((Rectangle)NSGraphicsContext.FlipY_Rect(rect, drawAreaSize));
        currentWinContext.Clip = clipReg;
    }
    
    /// <summary>
    /// Sets the new limited area to draw within.
    /// </summary>
    public void setClip(GraphicsPath path) 
    {
    	currentWinContext.Clip = new Region(FlipY_GraphicsPath(path, drawAreaSize));
    }

    public void setClip(RectangleF rect) 
    {
    	currentWinContext.Clip = new Region((Rectangle)FlipY_Rect(rect, drawAreaSize));
    }

    public Region currentWinClip 
    {
    	get { return currentWinContext.Clip; }
    	set { currentWinContext.Clip = value; }
    }

    public void addClip(GraphicsPath path) 
    {
    	Region newReg = currentWinContext.Clip;
    	newReg.Intersect(FlipY_GraphicsPath(path, drawAreaSize));
        currentWinContext.Clip = newReg;
    }

    /// <summary>
    /// Draws a path with the last set colour to the window context.
    /// </summary>
    /// <param name="path">The path to be drawn.</param>
    /// <param name="width">The width/thickness of the path to be drawn.</param>
    public void DrawPath(GraphicsPath path, float width) 
    {
        Pen winPen = new Pen(_currentColour, width);
        GraphicsPath winPath = FlipY_GraphicsPath(path, drawAreaSize);

			if(this.currentWinContext != null)
        currentWinContext.DrawPath(winPen, winPath);
    }

    /// <summary>
    /// All of our code is done in MCocoa coordinate system, so we need to flip the y's of each point, to get back.
    /// </summary>
    private GraphicsPath FlipY_GraphicsPath(GraphicsPath path, SizeF forView)
    {
        try
        {
            if (path.PointCount > 0)
            {
                PointF[] points = path.PathPoints;
                byte[] pointTypes = path.PathTypes;

                for (int i = 0; i < points.Length; i++)
                {
                    points[i].Y = FlipY(points[i].Y, forView);
                }
                return new GraphicsPath(points, pointTypes);
            }
            return path;
        }
        catch (Exception) { return path; }
    }

    /// <summary>
    /// Copies the off screen buffer to the front screen.
    /// </summary>
    public void flushWindow()
    {
        if (_cachedImage != null)
            _cachedImage.Dispose();
        _cachedImage = null;

        if (_viewOfCurrentContext != null)
            _viewOfCurrentContext.FlushBackbufferToView();
    }

    public void InvalidateControl(System.Windows.Forms.Control control)
    {
        if (!NSApplication.NSApp.isInPaintEvent)
        {
            control.Invalidate();
        }
    }

    public void InvalidateControl(System.Windows.Forms.Control control, Rectangle rect)
    {
        if (!NSApplication.NSApp.isInPaintEvent)
        {
            control.Invalidate(rect);
        }
    }

    public void flushWindowIfNeeded()
    {
        if (_cachedImage != null)
            _cachedImage.Dispose();
        _cachedImage = null;

        _viewOfCurrentContext.FlushBackbufferToView();
    }
    
    /// <summary>
    /// This is the default context, used when a context does not exist!
    /// </summary>
    private static Graphics _defaultContextWhenNonExists;
    private static Bitmap _defaultBitmapWhenNonExists;
}
}
