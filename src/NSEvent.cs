/*
 * Wraps a Windows Forms event argument together with an event type and the view or window that
 * received it, and answers event queries from them. Mouse positions are flipped so y grows upward
 * from the bottom of the view or window. Key queries read whichever key argument type was stored.
 * Modifier flags combine a per-type bit with the application's current key state, and queries on
 * an argument of the wrong kind return zero, an empty string or a default point.
 */
namespace NextStep {
	using System;
	using NextStep.Definitions;
	using System.Windows.Forms;

	public class NSEvent : NSObject {
		#region data members

		private NSEventType _type;
		private NSWindow _window = null;
		private System.EventArgs _windowsEventArgs = null;
        private NSView _view = null;
		private int _clickCount = 0;
		#endregion


		public System.EventArgs winEvent {
			get { return _windowsEventArgs; }
			set { _windowsEventArgs = value; }
		}

		public NSEvent() {
		}

        /// <summary>
        /// Returns the wheel delta from a MouseEventArgs; any other argument gives 0.
        /// </summary>
        public float deltaY() {
			if(_windowsEventArgs is System.Windows.Forms.MouseEventArgs) {
				return ((System.Windows.Forms.MouseEventArgs)_windowsEventArgs).Delta;
			}
			return 0;
		}

		/// <summary>
		/// Tests the bit whose position equals the type's numeric value, the same bit
		/// NSEventMaskFromType builds; for a type value of 3 the mask must contain 8.
		/// </summary>
		public bool isAnEventOfType(int eventMask) {
			int ourMask = 1 << (int)_type;
			if((eventMask & ourMask) != 0)
				return true;

			return false;
		}

		/// <summary>
		/// A view receiver also supplies the window through view.window(); any other responder kind
		/// leaves both fields null.
		/// </summary>
		public NSEvent(NSEventType type, System.EventArgs e, NSResponder responder) {
			_type = type;
			_windowsEventArgs = e;
			if(responder is NSView) {
				_view = (NSView)responder;
				_window = _view.window();
			} else if(responder is NSWindow) {
				_window = (NSWindow)responder;
			}
		}

        /// <summary>
        /// The y coordinate is flipped against the receiver's frame height: with a height of 200
        /// and a mouse Y of 50, the point gets y 150. For a view, the flipped point is then
        /// converted to window coordinates through convertPoint_toView with a null target.
        /// </summary>
        public NSPoint locationInWindow() {
			if(_windowsEventArgs is System.Windows.Forms.MouseEventArgs) {
                System.Windows.Forms.MouseEventArgs mouseEvent = (System.Windows.Forms.MouseEventArgs)_windowsEventArgs;

				float height = 0;

                if(_view != null) {
                    NSPoint p;

                    NSRect frame = _view.frame();
				    NSSize size = frame.size;
				    height = size.height;
				    p = new NSPoint(mouseEvent.X, height - mouseEvent.Y);

                    p = _view.convertPoint_toView(p, null);
				    return p;
                } else if(_window != null) {
					NSRect frame = _window.frame();
					NSSize size = frame.size;
					height = size.height;
					return new NSPoint(mouseEvent.X, height - mouseEvent.Y);
				}
			}

			// A non-mouse argument, or an event with neither a view nor a window, gives a default
			// point.
			return new NSPoint();

		}

        public NSPoint nativeLocationInWindow() {
			return locationInWindow();
		}


		/// <summary>
		/// For a KeyEventArgs the key value is cast straight to a character, so the result follows
		/// the key rather than a typed character.
		/// </summary>
		public NSString charactersIgnoringModifiers() {
			if(this._windowsEventArgs is System.Windows.Forms.KeyPressEventArgs) {
				System.Windows.Forms.KeyPressEventArgs arg = (System.Windows.Forms.KeyPressEventArgs)_windowsEventArgs;

				return arg.KeyChar.ToString();
			} else if(this._windowsEventArgs is System.Windows.Forms.KeyEventArgs) {
				System.Windows.Forms.KeyEventArgs arg = (System.Windows.Forms.KeyEventArgs)_windowsEventArgs;

				return ((char)arg.KeyValue).ToString();
			}

			return "";
		}

		/// <summary>
		/// The result depends on the stored argument type: a key press gives the character code and
		/// a key up or down gives the Keys value, so the same key can give different numbers.
		/// </summary>
		public int keyCode() {
			if(this._windowsEventArgs is System.Windows.Forms.KeyPressEventArgs) {
				System.Windows.Forms.KeyPressEventArgs arg = (System.Windows.Forms.KeyPressEventArgs)_windowsEventArgs;

				return arg.KeyChar;
			} else if(this._windowsEventArgs is System.Windows.Forms.KeyEventArgs) {
				System.Windows.Forms.KeyEventArgs arg = (System.Windows.Forms.KeyEventArgs)_windowsEventArgs;

                return (int)arg.KeyCode;
			}

			return 0;
		}

		public static uint NSEventMaskFromType(NSEventType type) {
			return (uint)(0x1 << (int)type);
		}

        /// <summary>
        /// Each listed type sets its own bit. The application's key state then adds modifier masks,
        /// with a held right mouse button mapped to the control mask and Ctrl mapped to the command
        /// mask.
        /// </summary>
        public int modifierFlags() {
			int flags = 0;

			if(_type == NSEventType.NSLeftMouseDown) flags |= 0x0002;
			if(_type == NSEventType.NSLeftMouseUp) flags |= 0x0004;
			if(_type == NSEventType.NSRightMouseDown) flags |= 0x0008;
			if(_type == NSEventType.NSRightMouseUp) flags |= 0x0010;
			if(_type == NSEventType.NSMouseMoved) flags |= 0x0020;
			if(_type == NSEventType.NSLeftMouseDragged) flags |= 0x0040;
			if(_type == NSEventType.NSRightMouseDragged) flags |= 0x0080;
			if(_type == NSEventType.NSMouseEntered) flags |= 0x0100;
			if(_type == NSEventType.NSMouseExited) flags |= 0x0200;
			if(_type == NSEventType.NSKeyDown) flags |= 0x0400;
			if(_type == NSEventType.NSKeyUp) flags |= 0x0800;
			if(_type == NSEventType.NSFlagsChanged) flags |= 0x1000;
			if(_type == NSEventType.NSAppKitDefined) flags |= 0x2000;
			if(_type == NSEventType.NSSystemDefined) flags |= 0x4000;
			if(_type == NSEventType.NSApplicationDefined) flags |= 0x8000;
			if(_type == NSEventType.NSPeriodic) flags |= 0x10000;
			if(_type == NSEventType.NSCursorUpdate) flags |= 0x20000;
			if(_type == NSEventType.NSScrollWheel) flags |= 0x400000;
			if(_type == NSEventType.NSTabletPoint) flags |= 0x0800000;
			if(_type == NSEventType.NSTabletProximity) flags |= 0x1000000;
			if(_type == NSEventType.NSOtherMouseDown) flags |= 0x2000000;
			if(_type == NSEventType.NSOtherMouseDragged) flags |= 0x8000000;

			// Set the modifier values from the application
			if(NSApplication.NSApp.currentKeyState.rightMouseIsDown) flags |= Constants_NS.NSControlKeyMask;
			if(NSApplication.NSApp.currentKeyState.ctrlIsDown) flags |= Constants_NS.NSCommandKeyMask;
			if(NSApplication.NSApp.currentKeyState.altIsDown) flags |= Constants_NS.NSAlternateKeyMask;
			if(NSApplication.NSApp.currentKeyState.shiftIsDown) flags |= Constants_NS.NSShiftKeyMask;
			if(NSApplication.NSApp.currentKeyState.NumericPadKeyIsDown) flags |= Constants_NS.NSNumericPadKeyMask;

			return flags;
		}

		/// <summary>
		/// Returns true whenever modifierFlags is nonzero, which includes the type bit, so listed
		/// event types give true even with no key held.
		/// </summary>
		public bool modifierFlags_bool() {
			return modifierFlags() != 0;
		}

		public int clickCount() { return _clickCount; }

		/// <summary>
		/// Only code in this assembly can set the click count; without it the count stays 0.
		/// </summary>
		internal void setClickCount(int value) { _clickCount = value; }

		public NSEventType type() { return _type; }

		/// <summary>
		/// Reads the cursor's screen position and flips its y against the primary screen's size.
		/// </summary>
		public static NSPoint mouseLocation() {
            NSPoint p = (NSPoint)System.Windows.Forms.Cursor.Position;
			p.y = NSGraphicsContext.FlipY(p.y, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size);
			return p;
		}

		#region NSObject
		public override NSString description() {
			return new NSString(String.Format("<NSEvent {0}: click count: {1}>", _windowsEventArgs.ToString(), _clickCount));
        }
        #endregion
    }
}
