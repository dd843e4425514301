using System;
using System.Collections;
using System.Drawing;
using System.IO;
using NextStep.Definitions;

namespace NextStep
{
/// <summary>
/// Represents graphical images.
/// </summary>
public class NSImage : NSObject
{
    public NSImageRep bestRepresentationForDevice(NSDictionary deviceDescription) { 
		return null;
	}

	private NSString _name;
	private NSSize _initSize;
	private NSGraphicsContext _savedGraphicsContext;

public NSImage initWithSize(NSSize size)
{
	_initSize = size;
	return this;
}

	public void addRepresentation(NSImageRep imageRep)
	{
		_imageReps.addObject(imageRep);	
	}
	
	public void setScalesWhenResized(bool scalesWhenResized)
	{
		_scalesWhenResized = scalesWhenResized;
	}

	/// <summary>
	/// Encodes the bitmap of this image, saved as BMP, into a string.
	/// </summary>
	public override NSString description()
	{
		if(winBitmap != null)
		{
			MemoryStream memStream = new MemoryStream();
			
			winBitmap.Save(memStream, System.Drawing.Imaging.ImageFormat.Bmp);
			
			return NSArchiver.EncodeToString(memStream.ToArray());
		}

		return "";
	}
	
	  public NSImage copyWithZone(NSZone zone) 
	  {
		 if(_imageReps.count() > 0)
		 {
		 	//We must take the first bitmap in the image bitmaps array.
		 	NSImageRep imageRep = (NSImageRep)_imageReps.objectAtIndex(0);
		 	
			 if(imageRep.winBitmap != null)
			 {
				Bitmap winClone = (Bitmap)imageRep.winBitmap.Clone();
				NSBitmapImageRep nextstepClone = new NSBitmapImageRep(winClone);
				return new NSImage(nextstepClone);
			 }
		 }

		 return null;
	  }

	private NSMutableArray _imageReps = new NSMutableArray();
	
	private bool _scalesWhenResized = false;
	private bool _isFlipped = false;

	public NSImage(NSImageRep rep)
	{
		addRepresentation(rep);
	}

	/// <summary>
	/// Converts the image into a NSString by simply calling description on this object.
	/// </summary>
	/// <param name="image">The image to be converted to string.</param>
	/// <returns>A string potrayal of the bitmap, which can be restructrued into the image using the implicit
	/// constructor of this object.</returns>
	public static implicit operator NSString(NSImage image)
	{
		return image.description();
	}
	
	/// <summary>
	/// Takes the description of the image and prepares it so that the image can be loaded. Use it like this:
	/// NSImage myImage = (NSImage)NSPlist.read(...);
	/// </summary>
	/// <param name="imageData">The PLIST string pertaining to the bitmapData of the image.</param>
	public static implicit operator NSImage(NSString imageData)
	{
		try
		{
			
			byte[] bytes = NSUnarchiver.DecodeFromString(imageData);
			
			MemoryStream memStream = new MemoryStream(bytes);
			
			Bitmap bitmap = new Bitmap(memStream, false);
			
			NSBitmapImageRep imageRep = new NSBitmapImageRep(bitmap);
			
			return new NSImage(imageRep);
		}
		catch(Exception)
		{
			throw new Exception("Error attempting to convert a string to an image. Invalid image format for a bitmap");
		}
	}

	/// <summary>
	/// Gets a list of the image file types that can be loaded.
	/// </summary>
	/// <returns>A list of file extensions ("cur" and "bmp").</returns>
	public static NSArray imageFileTypes()
	{
		return NSArray.arrayWithObjects(new NSObject[] { (NSString)"cur", (NSString)"bmp" });
	}

    /// <summary>
    /// Unlike the image file types, this method returns a list of types such as "Bitmap" that can be used to create a new image.
    /// The names are not filenames, so are different to the imageFileTypes reutrned list.
    /// </summary>
    public static NSArray imagePasteboardTypes() 
    {
        return new NSArray((NSString)"Bitmap");
    }

    public NSObject initWithPasteboard(NSPasteboard pboard) 
    {
        AddRepresentation(pboard.GetImage());
        return this;
    }

    /// <summary>
    /// Flips the bitmap upside down when the flipped state changes.
    /// </summary>
	public void setFlipped(bool flip) 
	{
		if(winBitmap != null)
		{
			if(_isFlipped != flip)
			{
				//need to flip up side down, this works.
				winBitmap.RotateFlip(RotateFlipType.RotateNoneFlipY);
				_isFlipped = flip;
			}
		}
	}

	/// <summary>
	/// Sets the size used when the image is next locked for drawing, and drops the existing representations.
	/// </summary>
	public void setSize(NSSize size)
	{
		_initSize = size;
		_imageReps.removeAllObjects();
	}

    /// <summary>
    /// Prepares the image for drawing:
    /// 1) If the image has no representation yet, a new bitmap with the set size is added.
    /// 2) The current graphics context is saved.
    /// 3) A context drawing onto this image is made the current one.
    /// </summary>
    public void lockFocus() 
    {
        if(_imageReps.count() == 0)
        {
            Bitmap bitmap = new Bitmap((int)_initSize.width, (int)_initSize.height);
            AddRepresentation(bitmap);
        }

        _savedGraphicsContext = NSGraphicsContext.currentContext();
        NSGraphicsContext.setCurrentContext(new NSImageGraphicsContext(this));
    }

    /// <summary>
    /// Converts winBitmap to TIFF data type. It does this by saving the entire image to 
    /// file, then reading the file back into memory.
    /// </summary>
    public NSData TIFFRepresentation() 
    {
        if (winBitmap != null)
        {
            string tempFile = Path.GetTempFileName();
            winBitmap.Save(tempFile, System.Drawing.Imaging.ImageFormat.Tiff);

            FileStream fsr = new FileStream(tempFile, FileMode.Open);
            fsr.Position = 0; 
            BinaryReader br = new BinaryReader(fsr);
            Byte[] bytes = br.ReadBytes((Int32)fsr.Length); 
            br.Close();
            File.Delete(tempFile);

            return new NSData(bytes);
        }
        return null;
    }

    /// <summary>
    /// Switches current context back to the saved (main) context – the one saved in lockFocus().
    /// </summary>
    public void unlockFocus() 
    {
        NSGraphicsContext.setCurrentContext(_savedGraphicsContext);
    }

    public NSArray representations() 
    {
    	return _imageReps;
    }

    public void compositeToPoint(NSPoint aPoint, NSRect fromRect, NSCompositingOperation op) 
    {
        NSGraphicsContext.currentContext().drawImage(this, aPoint, fromRect, op);
    }

    public void compositeToPoint(NSPoint aPoint, NSCompositingOperation op) 
    {
        NSGraphicsContext.currentContext().drawImage(this, aPoint, op);
    }

	#region Win specific implementations

    /// <summary>
    /// Gets the size of the image. 
    /// </summary>
    /// <returns>The image cursor or bitmap size.</returns>
	public NSSize size() 
	{
		if(_imageReps.count() == 0)
			return Constants_NS.NSZeroSize;
			
		NSImageRep imageRep = (NSImageRep)_imageReps.objectAtIndex(0);
		
		if(imageRep.winImage is Bitmap)
			return new NSSize(imageRep.winBitmap.Size);
			
		return new NSSize(imageRep.winCursor.Size); 
	}

	/// <summary>
	/// Gets the windows bitmap for the specified image. If this image is a cursor, this will return null.
	/// </summary>
	/// <returns>WinForms accepted Bitmap.</returns>
	public System.Drawing.Bitmap winBitmap
	{
		get			
		{
			if(_imageReps.count() == 0)
				return null;
				
			NSImageRep imageRep = (NSImageRep)_imageReps.objectAtIndex(0);

			return imageRep.winBitmap;
		}
	}
	
    private void AddRepresentation(object image)//win version only
    {
        NSImageRep imageRep;
        
        if(image is System.Drawing.Image)
        	imageRep = new NSBitmapImageRep((System.Drawing.Bitmap)image);
        else
        	imageRep = new NSImageRep(image);
        
        _imageReps.addObject(imageRep);
    }
	
#endregion Win specific implementations
	
	/// <summary>
	/// Initializes an image from the ".bmp" or ".cur" file with the name of the given path.
	/// </summary>
	/// <param name="filename">The name of the file.</param>
	/// <returns>This initialized allocated image object.</returns>
	public NSObject initWithContentsOfFile(NSString filename) 
	{
		NSImage docImage = LoadImage((string)filename);
		_imageReps = docImage._imageReps.mutableCopy();
		_name = docImage._name;

		return this;
	}

    public NSImage() { }

    private static NSImage LoadImage(string imagePath)
    {
        string imageFileName = Path.GetFileNameWithoutExtension(imagePath);
        string appFolder = Path.GetDirectoryName(imagePath) + Path.DirectorySeparatorChar;

        NSImage returnedImage = (NSImage)_cachedImages[appFolder + imageFileName];

        if (returnedImage == null)
        {
            returnedImage = new NSImage();
            object winImage;
            string fullPath = appFolder + imageFileName + ".bmp";

            if (File.Exists(fullPath))
                winImage = new System.Drawing.Bitmap(fullPath);
            else
            {
                fullPath = appFolder + imageFileName + ".cur";
                if (File.Exists(fullPath))
                    winImage = TelnoNo.UI.CursorFactory.Create(fullPath);
                else
                    throw new Exception("Error trying to load an image from the app folder's resources folder: " + fullPath + "(.bmp  or .cur)");
            }

            returnedImage.setName(imageFileName);
            returnedImage.AddRepresentation(winImage);
            _cachedImages.Add(appFolder + imageFileName, returnedImage);
        }

        return returnedImage;
    }

    private static Hashtable _cachedImages = new Hashtable();

    /// <summary>
    /// Gets an image resource by its name from the application's Contents\Resources folder.
    /// Notice no extension is given; ".bmp" and ".cur" files are looked up.
    /// </summary>
    public static NSImage imageNamed(NSString name)
    {
        return LoadImage(Path.Combine(ExtraMethods.GetAppFolder(), "Contents", "Resources", (string)name));
    }

	/// <summary>
	/// Sets the name of this image instance.
	/// </summary>
	/// <param name="aString">The new name of the image.</param>
	public bool setName(NSString aString) 
	{		
		_name = aString;
		return true;
	}
}
}
