/*
 * The root of the NS* classes: holds the delegate slot, sends selectors by name through SEL,
 * and carries the delegate callbacks that NSApplication and NSWindowController call, each with
 * a default that a subclass overrides.
 */
using System;
using System.Reflection;
using NextStep.Definitions;

namespace NextStep
{
	public class NSObject
	{
		protected NSObject _delegate;
		public bool hasAwakeFromNibBeenCalled;
		public string debug_id;

		public NSObject()
		{
		}

		public virtual NSObject init() { return this; }
		public virtual void dealloc() { }
		public void release() { dealloc(); }

		public virtual void setDelegate(NSObject anObject) { _delegate = anObject; }
		public NSObject delegate_() { return _delegate; }

		/// <summary>
		/// Makes a new instance through the type's parameterless constructor and copies every
		/// field into it, so the copy shares the objects the original refers to.
		/// </summary>
		public virtual NSObject copy()
		{
			NSObject result = (NSObject)Activator.CreateInstance(GetType(), true);
			for (Type type = GetType(); type != typeof(object); type = type.BaseType)
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					field.SetValue(result, field.GetValue(this));
			return result;
		}

		public virtual NSString description() { return new NSString(ToString()); }
		public virtual bool isEqual(NSObject anObject) { return Equals(anObject); }
		public virtual bool isEqualTo(NSObject anObject) { return Equals(anObject); }
		public bool isKindOfClass(Type aClass) { return aClass.IsInstanceOfType(this); }

		public string _stringValue { get { return description().winString; } }

		#region Selectors
		public bool respondsToSelector(SEL aSelector) { return aSelector.respondsToSelector(this); }
		public object call(SEL aSelector, params object[] args) { return aSelector.performSelectorWithParams(this, args); }
		public object performSelector(SEL aSelector) { return aSelector.performSelector(this); }
		public object performSelector(SEL aSelector, object anObject) { return aSelector.performSelector(this, anObject); }

		public static NSString ns(string s) { return Methods_NS.ns(s); }
		public static SEL sel_registerName(string str) { return new SEL(str); }
		#endregion

		#region Validation and nib loading
		/// <summary>
		/// The first responder to a menu item's action decides whether it is enabled.
		/// </summary>
		public virtual bool validateMenuItem(NSMenuItem menuItem) { return true; }
		public virtual bool validateToolbarItem(NSToolbarItem theItem) { return false; }
		public virtual void awakeFromNib() { }
		public virtual bool managesDefaultEvent { get { return false; } }
		#endregion

		#region Delegate callbacks
		public virtual void applicationWillFinishLaunching(NSNotification aNotification) { }
		public virtual void applicationDidFinishLaunching(NSNotification aNotification) { }
		public virtual void applicationWillTerminate(NSNotification aNotification) { }
		public virtual NSApplicationTerminateReply applicationShouldTerminate(NSApplication sender) { return NSApplicationTerminateReply.NSTerminateNow; }
		public virtual bool applicationOpenUntitledFile(NSApplication sender) { return false; }
		public virtual bool application_openFile(NSApplication sender, NSString filename) { return false; }
		public virtual void windowDidResize(NSNotification aNotification) { }
		public virtual void windowWillClose(NSNotification aNotification) { }
		#endregion

		public static implicit operator NSObject(string x)
		{
			if (x != null) return new NSString(x);
			return null;
		}
		public static implicit operator bool(NSObject x) { return x != null; }
	}
}
