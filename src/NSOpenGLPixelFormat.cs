/*
 * Records OpenGL pixel format attributes in a Hashtable keyed by attribute. initWithAttributes
 * reads a flat array in which each numeric attribute is followed by its value and every other
 * attribute is a flag stored as true. getValues and numberOfVirtualScreens read those entries
 * back, giving 0 for an attribute never set.
 */
using System;
using System.Collections;

namespace NextStep
{
    /// <summary>
    /// An opaque object that encapsulates color buffer configuration and properties of 
    /// available resource (such as availability of texture memory and number of renderers).  
    /// Can immediately be passed into NSOpenGLContext's constructor.  This is the same as a
    /// pixel format in windows
    /// </summary>
	public class NSOpenGLPixelFormat : NSObject
	{
		/// <summary>
		/// Returns this same object rather than a separate native handle.
		/// </summary>
		public object CGLPixelFormatObj()
		{
			return this;
		}
		/// <summary>
		/// A flag attribute yields 1 or 0, a missing one 0, and a numeric one its stored int as
		/// long. forVirtualScreen is not read.
		/// </summary>
		public void getValues(ref long vals,NextStep.Definitions.NSOpenGLPixelFormatAttribute forAttribute,int forVirtualScreen)
		{
			object attribute = _attributes[forAttribute];
			if (attribute is bool)
			{
				bool enabled = Boolean.Parse(attribute.ToString());
				vals =  enabled ? 1:0;
			}
			else if (attribute == null)
				vals = 0;
			else
				vals = long.Parse(attribute.ToString());

		}
		/// <summary>
		/// Lists the attributes that take a number in the next array slot.
		/// </summary>
		protected bool IsIntegerConstant(NextStep.Definitions.NSOpenGLPixelFormatAttribute attr)
		{
			switch (attr)
			{
				case NextStep.Definitions.NSOpenGLPixelFormatAttribute.NSOpenGLPFAAuxBuffers:
				case NextStep.Definitions.NSOpenGLPixelFormatAttribute.NSOpenGLPFAColorSize:
				case NextStep.Definitions.NSOpenGLPixelFormatAttribute.NSOpenGLPFAAlphaSize:
				case NextStep.Definitions.NSOpenGLPixelFormatAttribute.NSOpenGLPFADepthSize:
				case NextStep.Definitions.NSOpenGLPixelFormatAttribute.NSOpenGLPFAStencilSize:
				case NextStep.Definitions.NSOpenGLPixelFormatAttribute.NSOpenGLPFAAccumSize:
				case NextStep.Definitions.NSOpenGLPixelFormatAttribute.NSOpenGLPFARendererID:
				case NextStep.Definitions.NSOpenGLPixelFormatAttribute.NSOpenGLPFAScreenMask:
				case NextStep.Definitions.NSOpenGLPixelFormatAttribute.NSOpenGLPFAVirtualScreenCount:
					return true;
				default:
					return false;
			}
		}

		
		private Hashtable _attributes = new Hashtable();


		/// <summary>
		/// Example: {DepthSize, 32, DoubleBuffer} stores DepthSize→32 and DoubleBuffer→true. The
		/// ++i skips the 32 so it is not read as an attribute. Callers must follow each numeric
		/// attribute with its value, or the index runs past the array end. A repeated attribute
		/// overwrites the earlier entry.
		/// </summary>
		public NSObject initWithAttributes(NextStep.Definitions.NSOpenGLPixelFormatAttribute[] attribs)
		{
			for (int i = 0; i < attribs.Length; i++)
			{
				if (IsIntegerConstant(attribs[i]))
					_attributes[attribs[i]] = (int)attribs[++i];
				else
					_attributes[attribs[i]] = true;
			}
			return this;
		}

		/// <summary>
		/// Returns 0 when NSOpenGLPFAVirtualScreenCount was never set.
		/// </summary>
		public int numberOfVirtualScreens()
		{
			object attribute = _attributes[NextStep.Definitions.NSOpenGLPixelFormatAttribute.NSOpenGLPFAVirtualScreenCount];
			if (attribute == null)
				return 0;
			else
				return int.Parse(attribute.ToString());
		}
	}
}
