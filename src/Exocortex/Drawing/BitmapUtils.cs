/*
 * Copies a bitmap's pixels into a uint array in row order, one 32-bit ARGB value per pixel, by
 * locking the bitmap read-only as 32bpp ARGB and reading the locked memory directly.
 */
using System.Drawing;
using System.Drawing.Imaging;


namespace Exocortex.Drawing
{
	#region CLASS BitmapUtils
	//--------------------------------------------------
	// Class BitmapUtils
	//--------------------------------------------------
	public class BitmapUtils
	{
		public static unsafe uint[] ConvertBitmapToRGBAArray(Bitmap bitmapSrc)
		{
			int width = bitmapSrc.Width;
			int height = bitmapSrc.Height;
			int pixelCount = width * height;
			uint[] pixels = new uint[pixelCount];
			BitmapData bitmapData = bitmapSrc.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			uint* source = (uint*)bitmapData.Scan0.ToPointer();
			// Reads pixelCount values straight from the locked memory; each 32bpp row is width * 4
			// bytes.
			for (int i = 0; i < pixelCount; i++)
				pixels[i] = source[i];
			bitmapSrc.UnlockBits(bitmapData);
			return pixels;
		}
	}
	#endregion //class BitmapUtils

}//end namespace
