using System;

namespace NextStep
{
    /// <summary>
    /// Extends Value, an object that can contain scalar types not considered objects in the Foundation framework.  
    /// Value objects are typically used in collection objects such as arrays and sets to contain these values.  
    /// </summary>
	public class NSNumber : NSValue
	{
		// the value and its type live in NSValue's fields, which Equals, getValue and objCType read
		private object _number { get { return _wrappedObject; } set { _wrappedObject = value; } }
		Type thisType { get { return _valueType; } set { _valueType = value; } }
		public override NSString description()
		{
			return (NSString)_number.ToString();
		}

		public NSNumber(float value)
		{
			_number = (float)0;
			thisType = typeof(float);
			_number = value;
		}

		public NSNumber(uint value)
		{
			_number = (uint)0;
			thisType = typeof(uint);
			_number = value;
		}
		public NSNumber(bool value)
		{
			_number = (sbyte)0;
			thisType = typeof(sbyte);
			if (value) 
				_number = (sbyte)1;
			else
				_number = (sbyte)0;
		}

		public NSNumber(int value)
		{
			_number = 0;
			thisType = typeof(int);
			_number = value;
		}

        /// <summary>
        /// Gets the windows specific value as an object
        /// </summary>
		public object winNumber
		{
			get { return _number; }	
		}

        /// <summary>
        /// The value as type float
        /// </summary>
		public float floatValue()
		{
			return float.Parse(_number.ToString());
		}
        
        /// <summary>
        /// Creates and returns an NSNumber object containing a floating point Float the value of the number
        /// </summary>
        /// <param name="value">The floating point Float value from which to create a new NSNumber object</param>
        /// <returns></returns>
		public static NSNumber numberWithFloat(float value)
		{
			return new NSNumber(value);
		}
        /// <summary>
        /// Creates and returns an NSNumber object containing a signed integer Int the value of the number
        /// </summary>
        /// <param name="value">The signed integer Int value from which to create a new NSNumber object</param>
        /// <returns></returns>
		public static NSNumber numberWithInt(int value)
		{
			return new NSNumber(value);
		}
        /// <summary>
        /// Creates and returns an NSNumber object containing an unsigned integer UInt the value of the number
        /// </summary>
        /// <param name="value">The unsigned integer UInt value from which to create a new NSNumber object</param>
        /// <returns></returns>
		public static NSNumber numberWithUnsignedInt(uint value)
		{
			return new NSNumber(value);
		}

        /// <summary>
        /// Creates and returns an NSNumber object containing the the value of the number
        /// </summary>
        /// <param name="value">The Bool value from which to create a new NSNumber object</param>
        /// <returns></returns>
		public static NSNumber numberWithBool(bool value)
		{
			return new NSNumber(value);
		}

        /// <summary>
        /// returns the value of the object as type bool
        /// </summary>
        /// <returns>bool type</returns>
        public bool boolValue()
		{
			if (Convert.ToDouble(_number) == 0)
				return false;
			else
				return true;
		}

        /// <summary>
        /// returns the value of the object as type int
        /// </summary>
        /// <returns>int type</returns>
		public int intValue()
		{
			return Convert.ToInt32(_number);
		}

        /// <summary>
        /// returns the value of the object as type uint
        /// </summary>
        /// <returns>uint type</returns>
		public uint unsignedIntValue()
		{
			return Convert.ToUInt32(_number);
		}

		public static implicit operator float(NSNumber x)
		{
			if (x != null)
				return (float)Convert.ToDouble(x.winNumber);
			else
				return 0;
		}
	}
}
