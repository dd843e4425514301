using System.Drawing;

namespace NextStep
{
	/// <summary>
	/// A graphics context that draws onto the bitmap of an image.
	/// </summary>
	public class NSImageGraphicsContext : NSGraphicsContext
	{
	    private Bitmap _imageBitmap;
	    private Graphics _imageContext;

		public NSImageGraphicsContext(NSImage image)
		{
			_imageBitmap = image.winBitmap;
			_imageContext = Graphics.FromImage(_imageBitmap);

		}
		
		/// <summary>
		/// Gets the graphics drawing onto the image's bitmap.
		/// </summary>
		public override System.Drawing.Graphics currentWinContext
		{
			get	{ return _imageContext; }
		}
		
		/// <summary>
        /// Gets the image's bitmap that is drawn onto.
		/// </summary>
		public override System.Drawing.Bitmap currentWinBitmap
		{
			get { return _imageBitmap; }
		}
	}
}
