/*
 * Holds the shared definitions of the NextStep.Definitions namespace. These are delegate
 * signatures for sorting, actions, notifications, uncaught exceptions and run-loop callbacks, and
 * enumerations with explicit numeric values. There are also plain flag and value structs, plus the
 * interfaces that connect nib forms and table or outline data sources to the framework. None of
 * these types has behavior of its own. Their numbers matter wherever integers are cast to these
 * enums, and the interface method names must match what SEL derives from selector strings.
 */
using System;

namespace NextStep
{		
	namespace Definitions
	{
		/// <summary>
		/// Comparison callback over two objects, with an extra context argument passed alongside
		/// them.
		/// </summary>
		public delegate int SortFunctionEvent( NSObject obj1, NSObject obj2, object context );

		public delegate IBAction IBActionEvent(NSObject sender);


		#region " Enumerations "

		/// <summary>
		/// Each value is a distinct power of two, so events can be OR-ed together:
		/// HasBytesAvailable | CanAcceptBytes is 6, and None is the zero default.
		/// </summary>
		public enum CFStreamEventType
		{
			kCFStreamEventNone = 0,
			kCFStreamEventOpenCompleted = 1,
			kCFStreamEventHasBytesAvailable = 2,
			kCFStreamEventCanAcceptBytes = 4,
			kCFStreamEventErrorOccurred = 8,
			kCFStreamEventEndEncountered = 16
		}


		#region " From NSEvent "

		/// <summary>
		/// The nested structs' fields are private with no accessors, so code outside each struct
		/// cannot read or set them; only the outer struct is marked serializable.
		/// </summary>
		[System.Serializable]
		public struct data
		{
			public struct key
			{
				NSString keys;
				NSString unmodKeys;
				ushort keyCode;
				bool isARepeat;
			}
			public struct mouse
			{
				int eventNumber;
				int clickCount;
				Single pressure;
			}
			public struct scrollWheel
			{
				Single deltaX;
				Single deltaY;
				Single deltaZ;
			}
			public struct tracking
			{
				int eventNumber;
				int trackingNumber;
				object userData;
			}
			public struct misc
			{
				int subtype;
				int data1;
				int data2;
			}
		
		}


		#endregion

		/// <summary>
		/// Implicit values run 0, 1, 2, so a default value is NSTerminateCancel.
		/// </summary>
		public enum NSApplicationTerminateReply
		{
			NSTerminateCancel,
			NSTerminateNow,
			NSTerminateLater
		}

		public enum NSBackingStoreType
		{
			NSBackingStoreRetained = 0,
			NSBackingStoreNonretained = 1,
			NSBackingStoreBuffered = 2
		}

		public enum NSBezelStyle
		{
			NSRoundedBezelStyle = 1,
			NSRegularSquareBezelStyle = 2,
			NSThickSquareBezelStyle = 3,
			NSThickerSquareBezelStyle = 4,
			NSDisclosureBezelStyle = 5,
			NSShadowlessSquareBezelStyle = 6,
			NSCircularBezelStyle = 7,
			NSTexturedSquareBezelStyle = 8,
			NSHelpButtonBezelStyle = 9,
			NSSmallSquareBezelStyle = 10,
			NSTexturedRoundedBezelStyle = 11,
			NSRoundRectBezelStyle = 12,
			NSRecessedBezelStyle = 13,
			NSRoundedDisclosureBezelStyle = 14,

			/// <summary>
			/// Reuses 2, the value of NSRegularSquareBezelStyle, so the two members are equal and a
			/// value of 2 cannot be mapped back to one name.
			/// </summary>
			NSSmallIconButtonBezelStyle = 2
		}

		public enum NSBorderType
		{
			NSNoBorder = 0,
			NSLineBorder = 1,
			NSBezelBorder = 2,
			NSGrooveBorder = 3
		}

		public enum NSButtonType
		{
			NSMomentaryLightButton = 0,
			NSPushOnPushOffButton = 1,
			NSToggleButton = 2,
			NSSwitchButton = 3,
			NSRadioButton = 4,
			NSMomentaryChangeButton = 5,
			NSOnOffButton = 6,
			NSMomentaryPushInButton = 7,
			/// <summary>
			/// These are aliases, not new values: NSMomentaryPushButton is 0 and NSMomentaryLight
			/// is 7.
			/// </summary>
			NSMomentaryPushButton = NSMomentaryLightButton,
			NSMomentaryLight = NSMomentaryPushInButton
		}

		public enum NSCellImagePosition
		{
			NSNoImage = 0,
			NSImageOnly = 1,
			NSImageLeft = 2,
			NSImageRight = 3,
			NSImageBelow = 4,
			NSImageAbove = 5,
			NSImageOverlaps = 6
		}

		public enum NSCellType
		{
			NSNullCellType = 0,
			NSTextCellType = 1,
			NSImageCellType = 2
		}

		public enum NSControlSize
		{
			NSRegularControlSize = 0,
			NSSmallControlSize = 1,
			NSMiniControlSize = 2
		}

		public enum NSControlTint
		{
			NSDefaultControlTint = 0,
			NSBlueControlTint = 1,
			/// <summary>
			/// Values jump from 1 to 6, so casting any of 2 through 5 yields an unnamed tint.
			/// </summary>
			NSGraphiteControlTint = 6,
			NSClearControlTint = 7
		}

		public enum NSDocumentChangeType
		{
			NSChangeDone = 0,
			NSChangeUndone = 1,
			NSChangeCleared = 2
		}

		/// <summary>
		/// Numbering starts at 1 and skips 18 through 21, so default(NSEventType) is 0, which names
		/// no event type.
		/// </summary>
		public enum NSEventType
		{
			NSLeftMouseDown = 1,
			NSLeftMouseUp = 2,
			NSRightMouseDown = 3,
			NSRightMouseUp = 4,
			NSMouseMoved = 5,
			NSLeftMouseDragged = 6,
			NSRightMouseDragged = 7,
			NSMouseEntered = 8,
			NSMouseExited = 9,
			NSKeyDown = 10,
			NSKeyUp = 11,
			NSFlagsChanged = 12,
			NSAppKitDefined = 13,
			NSSystemDefined = 14,
			NSApplicationDefined = 15,
			NSPeriodic = 16,
			NSCursorUpdate = 17,
			NSScrollWheel = 22,
			NSTabletPoint = 23,
			NSTabletProximity = 24,
			NSOtherMouseDown = 25,
			NSOtherMouseUp = 26,
			NSOtherMouseDragged = 27
		}

		public enum NSOpenGLContextParameter
		{
			NSOpenGLCPSwapRectangle = 200,
			NSOpenGLCPSwapRectangleEnable = 201,
			NSOpenGLCPRasterizationEnable = 221,
			NSOpenGLCPSwapInterval = 222,
			NSOpenGLCPSurfaceOrder = 235,
			NSOpenGLCPSurfaceOpacity = 236,
			NSOpenGLCPStateValidation = 301
		}

		public enum NSOpenGLPixelFormatAttribute
		{
			NSOpenGLPFAAllRenderers        =   1,     /* choose from all available renderers          */
			NSOpenGLPFADoubleBuffer        =   5,     /* choose a double buffered pixel format        */
			NSOpenGLPFAStereo              =   6,     /* stereo buffering supported (monoscopic view) */
			NSOpenGLPFAMinimumPolicy       =  51,     /* never choose smaller buffers than requested  */
			NSOpenGLPFAMaximumPolicy       =  52,     /* choose largest buffers of type requested     */
			NSOpenGLPFAOffScreen           =  53,     /* choose an off-screen capable renderer        */
			NSOpenGLPFAFullScreen          =  54,     /* choose a full-screen capable renderer        */
			NSOpenGLPFASampleBuffers       =  55,     /* number of multi sample buffers               */
			NSOpenGLPFASamples             =  56,     /* number of samples per multi sample buffer    */
			NSOpenGLPFAAuxDepthStencil     =  57,     /* each aux buffer has its own depth stencil    */

			NSOpenGLPFASingleRenderer      =  71,     /* choose a single renderer for all screens     */
			NSOpenGLPFANoRecovery          =  72,     /* disable all failure recovery systems         */
			NSOpenGLPFAAccelerated         =  73,     /* choose a hardware accelerated renderer       */
			NSOpenGLPFAClosestPolicy       =  74,     /* choose the closest color buffer to request   */
			NSOpenGLPFARobust              =  75,     /* renderer does not need failure recovery      */
			NSOpenGLPFABackingStore        =  76,     /* back buffer contents are valid after swap    */
			NSOpenGLPFAMPSafe              =  78,     /* renderer is multi-processor safe             */
			NSOpenGLPFAWindow              =  80,     /* can be used to render to an onscreen window  */
			NSOpenGLPFAMultiScreen         =  81,     /* single window can span multiple screens      */
			NSOpenGLPFACompliant           =  83,     /* renderer is opengl compliant                 */

			NSOpenGLPFAPixelBuffer         =  90,     /* can be used to render to a pbuffer           */
			/// <summary>
			/// From here on the listing is not in numeric order, so position in the source carries
			/// no meaning.
			/// </summary>
			NSOpenGLPFAAuxBuffers          =   7,     /* number of aux buffers                        */
			NSOpenGLPFAColorSize           =   8,     /* number of color buffer bits                  */
			NSOpenGLPFAAlphaSize           =  11,     /* number of alpha component bits               */
			NSOpenGLPFADepthSize           =  12,     /* number of depth buffer bits                  */
			NSOpenGLPFAStencilSize         =  13,     /* number of stencil buffer bits                */
			NSOpenGLPFAAccumSize           =  14,     /* number of accum buffer bits                  */
			NSOpenGLPFARendererID          =  70,     /* request renderer by ID                       */
			NSOpenGLPFAScreenMask          =  84,     /* bit mask of supported physical screens       */
			NSOpenGLPFAVirtualScreenCount  = 128      /* number of virtual screens in this format     */
		}

		public enum NSPointingDeviceType
		{
			NSUnknownPointingDevice = 0,
			NSPenPointingDevice = 1,
			NSCursorPointingDevice = 2,
			NSEraserPointingDevice = 3
		}

		public enum NSPrintingOrientation
		{
			NSPortraitOrientation = 0,
			NSLandscapeOrientation = 1
		}

		public enum NSPrintingPaginationMode
		{
			NSAutoPagination = 0,
			NSFitPagination = 1,
			NSClipPagination = 2
		}

		public enum NSRectEdge
		{
			NSMinXEdge = 0,
			NSMinYEdge = 1,
			NSMaxXEdge = 2,
			NSMaxYEdge = 3
		}

		public enum NSRelativePosition
		{
			NSRelativeAfter = 0,
			NSRelativeBefore = 1
		}

		public enum NSRulerOrientation
		{
			NSHorizontalRuler = 0,
			NSVerticalRuler = 1
		}

		public enum NSSaveOperationType
		{
			NSSaveOperation = 0,
			NSSaveAsOperation = 1,
			NSSaveToOperation = 2,
			NSAutosaveOperation = 3
		}

		public enum NSScrollArrowPosition
		{
			NSScrollerArrowsMaxEnd = 0,
			NSScrollerArrowsMinEnd = 1,
			NSScrollerArrowsNone = 2
		}

		public enum NSScrollerArrow
		{
			NSScrollerIncrementArrow = 0,
			NSScrollerDecrementArrow = 1
		}

		public enum NSScrollerPart
		{
			NSScrollerNoPart = 0,
			NSScrollerDecrementPage = 1,
			NSScrollerKnob = 2,
			NSScrollerIncrementPage = 3,
			NSScrollerDecrementLine = 4,
			NSScrollerIncrementLine = 5,
			NSScrollerKnobSlot = 6
		}

		public enum NSStringEncoding
		{
			/// <summary>
			/// Zero is GSUndefinedEncoding, so an unset field of this type reads as undefined.
			/// </summary>
			GSUndefinedEncoding = 0,
			NSASCIIStringEncoding = 1,
			NSNEXTSTEPStringEncoding = 2,
			NSJapaneseEUCStringEncoding = 3,
			NSUTF8StringEncoding = 4,
			NSISOLatin1StringEncoding = 5,
			NSSymbolStringEncoding = 6,
			NSNonLossyASCIIStringEncoding = 7,
			NSShiftJISStringEncoding = 8,
			NSISOLatin2StringEncoding = 9,
			NSUnicodeStringEncoding = 10,
			NSWindowsCP1251StringEncoding = 11,
			NSWindowsCP1252StringEncoding = 12,
			NSWindowsCP1253StringEncoding = 13,
			NSWindowsCP1254StringEncoding = 14,
			NSWindowsCP1250StringEncoding = 15,
			NSISO2022JPStringEncoding = 21,
			NSMacOSRomanStringEncoding = 30,
			NSProprietaryStringEncoding = 31,
			NSKOI8RStringEncoding = 50,
			NSISOLatin3StringEncoding = 51,
			NSISOLatin4StringEncoding = 52,
			/// <summary>
			/// Values are unique but not sorted: 22 and 56 sit among the 50s and 60s.
			/// </summary>
			NSISOCyrillicStringEncoding = 22,
			NSISOArabicStringEncoding = 53,
			NSISOGreekStringEncoding = 54,
			NSISOHebrewStringEncoding = 55,
			NSISOLatin5StringEncoding = 57,
			NSISOLatin6StringEncoding = 58,
			NSISOThaiStringEncoding = 59,
			NSISOLatin7StringEncoding = 61,
			NSISOLatin8StringEncoding = 62,
			NSISOLatin9StringEncoding = 63,
			NSGB2312StringEncoding = 56,
			NSUTF7StringEncoding = 64,
			NSGSM0338StringEncoding = 65,
			NSBIG5StringEncoding = 66,
			NSKoreanEUCStringEncoding = 67
		}

		public enum NSTabViewType
		{
			NSTopTabsBezelBorder = 0,
			NSLeftTabsBezelBorder = 1,
			NSBottomTabsBezelBorder = 2,
			NSRightTabsBezelBorder = 3,
			NSNoTabsBezelBorder = 4,
			NSNoTabsLineBorder = 5,
			NSNoTabsNoBorder = 6
		}

		public enum NSTextAlignment
		{
			NSLeftTextAlignment = 0,
			NSRightTextAlignment = 1,
			NSCenterTextAlignment = 2,
			NSJustifiedTextAlignment = 3,
			NSNaturalTextAlignment = 4
		}

		public enum NSToolbarDisplayMode
		{
			NSToolbarDisplayModeDefault = 0,
			NSToolbarDisplayModeIconAndLabel = 1,
			NSToolbarDisplayModeIconOnly = 2,
			NSToolbarDisplayModeLabelOnly = 3
		}

		public enum NSUsableScrollerParts
		{
			NSNoScrollerParts = 0,
			NSOnlyScrollerArrows = 1,
			NSAllScrollerParts = 2
		}

		/// <summary>
		/// An unset instance holds index 0 and null tooltip strings for both states.
		/// </summary>
		public struct ToolbarImageInfo {
			public int imageIndexOn;
			public string toolTipImageOn;

			public int imageIndexOff;
			public string toolTipImageOff;
		}



		#endregion

		[Serializable]
		public struct _rFlags
		{
			public bool movable;
			public bool removable;
			public bool dragging;
			public bool pinned;
		}

		[Serializable]
		public struct _rFlagsType
		{
			public bool flipped_view;
			public bool has_subviews;
			public bool has_currects;
			public bool has_trkrectsp;
			public bool has_draginfo;
			public bool opaque_view;
			public bool valid_rects;
			public bool needs_display;
		}

		/// <summary>
		/// Powers of two, so options combine: NSCaseInsensitiveSearch | NSBackwardsSearch is 5.
		/// </summary>
		public enum NSStringSearchOptions
		{
			NSCaseInsensitiveSearch = 1,
			NSLiteralSearch = 2,
			NSBackwardsSearch = 4
		}

		public enum NSComparisonResult
		{
			/// <summary>
			/// The following members take 0 and 1, so SEL.caseInsensitiveCompare can cast a
			/// String.Compare result of -1, 0 or 1 directly.
			/// </summary>
			NSOrderedAscending = -1,
			NSOrderedSame,
			NSOrderedDescending
		}

		/// <summary>
		/// Every flag is false in a new instance, including the three left for subclasses.
		/// </summary>
		public struct GSWindowFlagsType
		{
			public bool accepts_drag;
			public bool is_one_shot;
			public bool needs_flush;
			public bool is_autodisplay;
			public bool optimize_drawing;
			public bool dynamic_depth_limit;
			public bool cursor_rects_enabled;
			public bool cursor_rects_valid;
			public bool visible;
			public bool is_key;
			public bool is_main;
			public bool is_edited;
			public bool is_released_when_closed;
			public bool is_miniaturized;
			public bool menu_exclude;
			public bool hides_on_deactivate;
			public bool accepts_mouse_moved;
			public bool has_opened;
			public bool has_closed;
			public bool default_button_cell_key_disabled;
			public bool can_hide;
			public bool has_shadow;
			public bool is_opaque;

			public bool subclass_bool_one;
			public bool subclass_bool_two;
			public bool subclass_bool_three;
		}

		public enum NSWindowOrderingMode
		{
			/// <summary>
			/// The sign gives the direction, above positive and below negative, and 0, the default
			/// value, is NSWindowOut.
			/// </summary>
			NSWindowAbove = 1,
			NSWindowBelow = -1,
			NSWindowOut = 0
		}


		public enum eButtonStates
		{
			/// <summary>
			/// Off is 0, so a default state is off.
			/// </summary>
			NSOffState = 0,
			NSOnState =	1,
			NSMixedState = 2
		}
			
		//	Can be set by control to a number of containing compositing operations or nothing;
		//  interpreted by the cell


		public enum NSCompositingOperation
		{
			NSCompositeClear = 0,		/* Porter-Duff compositing operations */
			NSCompositeCopy = 1,
			NSCompositeSourceOver = 2,
			NSCompositeSourceIn = 3,
			NSCompositeSourceOut = 4,
			NSCompositeAtop = 5,
			NSCompositeDestinationOver = 6,
			NSCompositeDestinationIn = 7,
			NSCompositeDestinationOut = 8,
			NSCompositeDestinationAtop = 9,
			NSCompositeXOR = 10,

			NSCompositePlusDarker = 11,
			NSCompositeHighlight = 12,
			NSCompositePlusLighter = 13

		}


		public delegate void NSUncaughtExceptionHandler(NSException exception);

		/// <summary>
		/// NSWindowController registers its windowDidResize and windowWillClose handlers with this
		/// signature.
		/// </summary>
		public delegate void NotificationEvent(NSNotification notification);

		public delegate void RunLoopCallback(object contextInfo);

		public enum eDelegateMethods
		{
			/// <summary>
			/// The only member, with value 0.
			/// </summary>
			TextBox_textDidChange
		}		


		public struct __docFlags
		{
			public bool inClose;
			public bool hasUndoManager;
			public uint RESERVED;
		}




		/// <summary>
		/// Seconds plus microseconds, both 64-bit: 1.5 seconds is tv_sec 1 and tv_usec 500000.
		/// </summary>
		public struct timeval
		{
			public Int64 tv_sec;
			public Int64 tv_usec;
		}
	

		public struct timezone
		{
			public int tz_minuteswest;
			public int tz_dsttime;
		}

		public interface INibFactory
		{
			/// <summary>
			/// NSWindowController.initWithWindowNibName passes the nib name and itself, then casts
			/// the result to INibCodeSheet, so an object returned for a window controller must
			/// implement that interface.
			/// </summary>
			INibCode CreateNibFormObject( string nibName, NSWindowController parent );
		}

		// Implemented by the host program's Forms that INibFactory hands out.
		public interface INibCode
		{
			void DisplayModal();
			// The nib's NSObjects that get awakeFromNib, or null.
			System.Collections.ArrayList GetAllFreezeDriedObjects();
		}

		public interface INibCodeSheet : INibCode
		{
			/// <summary>
			/// Called from initWithWindowNibName while that controller holds off lazy window
			/// loading.
			/// </summary>
			void initialize( NSWindowController controller );
			/// <summary>
			/// Read by NSWindowController._window_Closed on the window's form to decide whether the
			/// document is detached.
			/// </summary>
			FormInfo formInfo { get; }
		}

		/// <summary>
		/// When IsAlwaysAlive is true, NSWindowController._window_Closed keeps its document
		/// reference.
		/// </summary>
		public class FormInfo
		{
			// An always-alive window hides on close instead of closing.
			public bool IsAlwaysAlive;
		}

		#region [NSOUTLINEVIEWDATASOURCE]
		public interface INSOutlineViewDataSource
			{
				 /// <summary>
				 /// Names are selector segments joined by underscores, so the selector
				 /// "outlineView:child:ofItem:" resolves to this method through SEL.
				 /// </summary>
				 NSObject  outlineView_child_ofItem(NSOutlineView outlineView, int  index,NSObject item);
				 bool  outlineView_isItemExpandable(NSOutlineView  outlineView, NSObject  item);
				 int  outlineView_numberOfChildrenOfItem (NSOutlineView outlineView, NSObject item);
				 NSObject  outlineView_objectValueForTableColumn_byItem(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item);

			}

			/// <summary>
			/// Extends INSTableDataSource, so an implementer must also provide
			/// numberOfRowsInTableView and the table object-value method.
			/// </summary>
			public interface INSOutlineViewDataSourceWritable : INSTableDataSource
			{
				 void  outlineView_setObjectValue_forTableColumn_byItem (NSOutlineView outlineView, NSObject obj, NSTableColumn tableColumn, NSObject item);

			}
		#endregion

		#region [NSTABLEDATASOURCE]
		public interface INSTableDataSource
		{
			int numberOfRowsInTableView(NSTableView aTableView);
			/// <summary>
			/// The lowercase f is part of the name, and SEL compares names exactly, so a selector
			/// must spell it the same way.
			/// </summary>
			NSObject  tableView_objectValueforTableColumn_row(
				NSTableView aTableView,
				NSTableColumn aTableColumn,
				int rowIndex);
		}
		public interface INSTableDataSourceWritable : INSTableDataSource
		{
			void tableView_setObjectValue_forTableColumn_row(NSTableView aTableView, NSObject anObject, NSTableColumn aTableColumn, int rowIndex);
		}
		#endregion

	}

}
