/*
 * Wraps an arbitrary object together with a Type that describes it. Its static factories and
 * initWithBytes fill those two fields, and the accessors hand the object back either uncast or
 * cast. NSNumber stores its number in the same fields, so Equals, GetHashCode and description
 * apply to it too.
 */
using System;

namespace NextStep
{
	public class NSValue : NSObject
	{
		protected object  _wrappedObject;
		protected Type _valueType;
		public NSValue()
		{
			_wrappedObject  = null;
			_valueType = null;
		}

		public NSValue(object objectToWrap, Type type)
		{
			_wrappedObject  = objectToWrap;
			_valueType = type;
		}

		/// <summary>
		/// The type comes from anObject.GetType(), so a null argument throws.
		/// </summary>
		public static NSValue valueWithNonretainedObject(object anObject)
		{
			return new NSValue(anObject, anObject.GetType());
		}

		public static NSValue value(object value, Type type)
		{
			return new NSValue(value, type);
		}

		public static NSValue valueWithPointer(object value)
		{
			return new _NSPointerValue(value);
		}

		/// <summary>
		/// The NSSize struct is boxed, and sizeValue unboxes it.
		/// </summary>
		public static NSValue valueWithSize(NextStep.Definitions.NSSize size)
		{
			return NSValue.value(size,size.GetType());
		}

		/// <summary>
		/// Gives null when the wrapped object is not an NSObject.
		/// </summary>
		public NSObject nonretainedObjectValue()
		{
			return _wrappedObject as NSObject;
		}
		public NSValue initWithBytes(object value_,Type type)
		{
			_wrappedObject = value_;
			_valueType = type;
			return this;
		}

		public object getValue()
		{
			return _wrappedObject;
		}

		public NextStep.Definitions.NSSize sizeValue()
		{
			// Throws InvalidCastException if the wrapped object is not an NSSize.
			return (NextStep.Definitions.NSSize)_wrappedObject;
		}

		public Type objCType()
		{
			return _valueType;
		}
		public void getValue(ref object buffer)
		{
			buffer = _wrappedObject;
		}

		/// <summary>
		/// Another NSValue is unwrapped first, so a value wrapping 5 equals both an NSValue
		/// wrapping 5 and a plain boxed 5. A null wrapped object throws here.
		/// </summary>
		public override bool Equals(object obj)
		{
            if (obj is NSValue)
                return _wrappedObject.Equals(((NSValue)obj)._wrappedObject);
            else
                return _wrappedObject.Equals(obj);
		}

		public override int GetHashCode()
		{
			// Matches Equals by hashing the wrapped object, and falls back to the base hash when
			// it is null.
			return (_wrappedObject != null) ? _wrappedObject.GetHashCode() : base.GetHashCode();
		}

		public override NSString description()
		{
			return (NSString)_wrappedObject.ToString();
		}


	}
}
