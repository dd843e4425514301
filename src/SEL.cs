/*
 * Names a method and invokes it by reflection on any object, in the manner of a selector. A name
 * is a colon-separated signature: lookups turn "a:b:c:" into the method name a_b_c, or fall back
 * to methods called a with the same parameter count, searching the object's type and then its
 * interfaces. CallMethod resolves the target once per receiver type, name and argument types and
 * stores it in a table shared by all selectors. It then trims surplus arguments and invokes the
 * method. Equality and hashing go by the name string alone.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;
using NextStep.Definitions;

namespace NextStep
{
	public class SEL
	{
		string _methodName;
		System.Reflection.MethodBase _methodReference;
		static int debugCount;

		/// <summary>
		/// The string is kept as the signature exactly as given; no method is resolved until the
		/// first call.
		/// </summary>
		public SEL( string methodNameAndSignature )
		{
			_methodName = methodNameAndSignature;
		}
		// Use this when the method is off of the window controller - it is your main public interface
		// so you generally don't want to make it protected.
		public SEL(System.Delegate method)
		{
			_methodReference = method.Method;
			_methodName = ConvertMethodInfoIntoSignature(method.Method);
		}
		// Use this when the method is off of another object that should be protected.

		public SEL(MethodBase methodInfo)
		{
			_methodReference = methodInfo;
			_methodName = ConvertMethodInfoIntoSignature(methodInfo);
		}

		public string methodName
		{
			get
			{
				// Null only if a null string reached the constructor or the setter.
				if (_methodName == null)
					throw new Exception("The SEL's method name is not avaible because this object was created using a MethodInfo instead.");
				return _methodName;
			}
			set
			{
				_methodName = value; 
			}
		}

		string ConvertMethodInfoIntoSignature(MethodBase methodInfo)
		{
			// Builds the name plus ":param" for each parameter, so Foo(int x, int y) gives
			// "Foo:x:y". That maps to Foo_x, so Foo itself is found through the first-segment
			// fallback.
			StringBuilder sb = new StringBuilder(methodInfo.Name);
			foreach(ParameterInfo paramInfo in methodInfo.GetParameters())
			{
				sb.Append(":").Append(paramInfo.Name);
			}
			return sb.ToString(); 
		}

		string ConvertSignatureIntoFullMethodName(string methodSignature)
		{
			// The parameter count is the number of colons, and every segment before the last
			// counted one is joined with underscores. For example,
			// "tableView:objectValueForTableColumn:row:" has 3 colons and becomes
			// tableView_objectValueForTableColumn_row. Without a trailing colon the last segment
			// is dropped, so "a:b" becomes "a".
			int paramCount = GetParamCountOfMethodSignature(methodSignature);
			string methodName = GetParamNameAtIndex(methodSignature, 0);
			if (paramCount > 1)
			{
				for(int i = 1; i < paramCount; i++)
				{
					methodName = methodName + "_" + GetParamNameAtIndex(methodSignature, i);
				}
			}
			return methodName;
		}

		string GetParamNameAtIndex(string methodSignature, int index)
		{
			return methodSignature.Split(':')[index];
		}

		int GetParamCountOfMethodSignature(string methodSignature)
		{
			return methodSignature.Split(':').Length - 1;
		}

		public bool respondsToSelector(NSObject objectOnWhichToCall)
		{
			string name;
			if (_methodName != null)
				name = _methodName;
			else
				name = _methodReference.Name;
			// Matches on name and parameter count only, not argument types, so a true result does
			// not promise that a call with given arguments will bind.
			MethodInfo method = GetMethodFromInterface(false, objectOnWhichToCall.GetType(), name);
			if (method == null)
				return false;
			return true;
		}

		MethodInfo FindMethod(Type type, string methodSignature, bool searchParamsAsWell, params object[] values)
		{
			// Passing fewer values than there are colons is an error; extra values are allowed and
			// are later trimmed by CallMethod.
			if (searchParamsAsWell && GetParamCountOfMethodSignature(methodSignature) > values.Length)
			
				throw new Exception("The number of params past in does not match the number of params specified on the method signature.");

			string methodName = ConvertSignatureIntoFullMethodName(methodSignature);
			MethodInfo returnVal = null;

			bool verbose = false;
	
			foreach (MethodInfo m in type.GetMethods())
			{
			
				if (verbose)
					Console.WriteLine(m.Name);
			
				// An exact underscored-name match with the right parameter count ends the search
				// at once.
				if (m.Name == methodName && m.GetParameters().Length == GetParamCountOfMethodSignature(methodSignature))
					return (m);

				string firstArgName = GetParamNameAtIndex(methodSignature, 0);
			
				// Otherwise a method named after the first segment becomes a candidate. The first
				// one seen is kept unless argument checking finds one whose parameter types accept
				// every value; the last such full match wins.
				if (m.Name == firstArgName  && m.GetParameters().Length == GetParamCountOfMethodSignature(methodSignature))
				{
				
					if (returnVal == null)
						returnVal = m;
				
					if (searchParamsAsWell)
					{
						bool blnFoundMatch = true;
						if (m.GetParameters().Length == values.Length)
						{
							int i = 0;
							foreach (ParameterInfo p in m.GetParameters())
							{
								if (!p.ParameterType.IsInstanceOfType(values[i]))
								{
									if (values[i] != null)
									{
										blnFoundMatch = false;
										break;
									}
								}
								// A null value fits only a parameter whose type is a class, so
								// null for an int or an interface parameter rejects the candidate.
								if (values[i] == null)
								{	
									if (!p.ParameterType.IsClass)
									{
										blnFoundMatch = false;
										break;
									}
								}
								i++;
							}
						}
						else
							blnFoundMatch = false;
						if (blnFoundMatch)
							returnVal = m;
					}
				}
			}
			return (returnVal);
		}

		MethodInfo GetMethodFromInterface(bool matchParams, Type type, string methodName, params object[] values)
		{
			// The type's own public methods are tried before any interface it implements; the
			// first interface with a hit wins.
			MethodInfo methodInfo = FindMethod(type, methodName, matchParams, values);
			if (methodInfo == null)
			{
				foreach (Type i in type.GetInterfaces())
				{
					methodInfo = FindMethod(i, methodName, matchParams, values);
					if (methodInfo != null)
						break;
				}
			}
			return methodInfo;
		}

		object CallMethod(object objOnWhichToCallMethod, params object[] values)
		{
			CachedMethodPointer cachedPointer = null;
			try
			{
				
				// A null array, as from performSelectorWithParams(obj, null), becomes a single
				// null argument.
				if (values == null)
					values = new object[]{null};

				// A stored reference is reused directly only when the receiver's exact runtime
				// type declares it. Inherited methods, other receiver types and string-built
				// selectors go through the keyed cache.
				if (_methodReference == null || (_methodReference != null && _methodReference.DeclaringType != (objOnWhichToCallMethod.GetType())))
				{
					// the full type name and the argument types, so each class and overload has its own entry
					string cacheKey = objOnWhichToCallMethod.GetType().FullName + _methodName;
					foreach (object param in values)
						cacheKey += " " + (param != null ? param.GetType().FullName : "null");
					cachedPointer = (CachedMethodPointer)_cachedMethodPointers[cacheKey];
					if (cachedPointer == null)
					{
						// The resolved method is written back to this selector, so a selector used
						// on several receiver types is re-pointed on each lookup.
						this._methodReference = GetMethodFromInterface(true, objOnWhichToCallMethod.GetType(), this._methodName, values);

						if (this._methodReference == null)
						{

							string typesPassedIn = "";
							foreach(object param in values)
								if (param != null)
									typesPassedIn = typesPassedIn + param.GetType().Name + " ";
								else
									typesPassedIn = typesPassedIn + "null ";
							throw new Exception("A method with name '" + methodName + "' on the object '" + objOnWhichToCallMethod.GetType().ToString() +"' does not exist (or is not 'public' that can accept the following param types: " + typesPassedIn);
						}
						cachedPointer = new CachedMethodPointer();
						cachedPointer.methodBase = this._methodReference;
						cachedPointer.paramCount = this._methodReference.GetParameters().Length;
						if (_methodReference is MethodInfo && ((MethodInfo)_methodReference).ReturnType != typeof(void))
							cachedPointer.hasReturnType = true;
						_cachedMethodPointers.Add(cacheKey, cachedPointer);
					}
					else
						_methodReference = cachedPointer.methodBase;
				}
				else
				{
					// This branch keys the shared table by the MethodBase object itself rather
					// than by a string.
					cachedPointer = (CachedMethodPointer)_cachedMethodPointers[_methodReference];
					if (cachedPointer == null)
					{
						cachedPointer = new CachedMethodPointer();
						cachedPointer.methodBase = this._methodReference;
						cachedPointer.paramCount = this._methodReference.GetParameters().Length;
						if (_methodReference is MethodInfo && ((MethodInfo)_methodReference).ReturnType != typeof(void))
							cachedPointer.hasReturnType = true;
						_cachedMethodPointers.Add(_methodReference, cachedPointer);
					}
				}

				// Surplus arguments are cut off: performSelector(obj, sender) on a parameterless
				// method invokes it with an empty array.
				if (values.Length > cachedPointer.paramCount)
				{
					object[] oldParamReferenceToManualParams = values;
					values = new object[cachedPointer.paramCount];
					for (int i = 0; i < cachedPointer.paramCount; i++)
						values[i] = oldParamReferenceToManualParams[i];
				}
			}
			catch(Exception err)
			{
				throw err;
			}

			try
			{
				// Void methods yield null; others return the invoked result, boxed for value
				// types.
				if (cachedPointer.hasReturnType)
					return _methodReference.Invoke(objOnWhichToCallMethod, values);
				else
					_methodReference.Invoke(objOnWhichToCallMethod, values);
				return null;
			}
			catch(Exception err)
			{
				Console.WriteLine(err.Message);
				// an NSException raised by the method goes on as itself, for the run loop's handler
				if (err.InnerException is NSException) throw err.InnerException;
				throw new Exception("error in CallMethod()", err);
			}
		}

		class CachedMethodPointer
		{
			public MethodBase methodBase;
			public bool hasReturnType;
			public int paramCount;
		}
		/// <summary>
		/// Static, so a resolution made by any SEL is seen by all of them; keys are either strings
		/// or MethodBase objects.
		/// </summary>
		static Hashtable _cachedMethodPointers = new Hashtable ();

		public object performSelector(object objectOnWhichToCall, object withObject)
		{
			return CallMethod(objectOnWhichToCall, new object[]{withObject});
		}
		public object performSelectorWithParams( object objectOnWhichToCall, params object[] args )
		{
			return CallMethod(objectOnWhichToCall, args);
		}
		public object performSelector(object objectOnWhichToCall)
		{
			return CallMethod(objectOnWhichToCall, new object[]{});
		}
		public object performSelector(object objectOnWhichToCall, object withObject1, object withObject2)
		{
			return CallMethod(objectOnWhichToCall, new object[]{withObject1, withObject2});
		}

		/// <summary>
		/// Compares the stored name with obj.ToString(), so a SEL also equals a plain string
		/// holding the same name.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj != null)
				return (this._methodName == obj.ToString ());
			else
				return false;
		}

		/// <summary>
		/// A null left side equals only a null right side; a non-null left side with a null right
		/// side gives false through Equals.
		/// </summary>
		public static bool operator ==(SEL x, SEL y)
		{
			if (!ReferenceEquals (x, null))
				return x.Equals(y);
			else if (ReferenceEquals (x, null) && ReferenceEquals (y, null))
				return true;
			else
				return false;
		}

		public static bool operator !=(SEL x, SEL y)
		{
			if (!ReferenceEquals (x, null))
				return !x.Equals(y);
			else if (ReferenceEquals (x, null) && ReferenceEquals (y, null))
				return false;
			else
				return true;
		}

		public override int GetHashCode ()
		{
			return _methodName.GetHashCode();
		}

		public override string ToString() { return _methodName; }

		public NSComparisonResult caseInsensitiveCompare(NSString str1, NSString str2)
		{
			// The case-insensitive String.Compare result is cast straight to the enum, whose named
			// members are -1, 0 and 1.
			return (NSComparisonResult)String.Compare(str1, str2, true);
		}

	}
}
