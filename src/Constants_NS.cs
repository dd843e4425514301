/*
 * The shared constants: zero geometry, event modifier and autoresizing masks, and the names of
 * notifications, pasteboards and attributes. Each name is one shared NSString, so a caller may
 * compare it by reference as well as by its text.
 */
using NextStep.Definitions;

namespace NextStep
{
    /// <summary>
    /// Every member is created once, when the class is first used. Callers read these values and
    /// never assign them.
    /// </summary>
    public static class Constants_NS
    {
        /// <summary>
        /// Reading a static readonly struct gives the caller a copy, so a local can be changed
        /// freely while the shared value stays zero. For example, NSScrollView.tile assigns
        /// NSZeroPoint to clipFrame.origin, then adds a ruler's thickness to clipFrame.origin.x,
        /// and NSZeroPoint still holds (0, 0).
        /// </summary>
        public static readonly NSRect NSZeroRect = new NSRect(0, 0, 0, 0);
        public static readonly NSPoint NSZeroPoint = new NSPoint(0, 0);
        public static readonly NSSize NSZeroSize = new NSSize(0, 0);

        // Modifier masks share NSEvent.modifierFlags() with the event-type bits 0x2 to 0x8000000.
        public const int NSControlKeyMask = 0x40000;
        /// <summary>
        /// Each modifier mask is a single bit, so masks combine with | and are tested with &amp;.
        /// For example, Control with Shift gives 0x40000 | 0x10000000 = 0x10040000, and (flags
        /// &amp; NSShiftKeyMask) != 0 then detects Shift.
        /// </summary>
        public const int NSAlternateKeyMask = 0x80000;
        public const int NSCommandKeyMask = 0x100000;
        public const int NSNumericPadKeyMask = 0x200000;
        public const int NSShiftKeyMask = 0x10000000;

        /// <summary>
        /// NSViewNotSizable is 0, meaning no bit is set. The six masks after it are the distinct
        /// bits 1 through 32, so any mix of them is their sum. For example, NSViewWidthSizable |
        /// NSViewHeightSizable = 2 + 16 = 18.
        /// </summary>
        public const int NSViewNotSizable = 0;
        public const int NSViewMinXMargin = 1;
        public const int NSViewWidthSizable = 2;
        public const int NSViewMaxXMargin = 4;
        public const int NSViewMinYMargin = 8;
        public const int NSViewHeightSizable = 16;
        public const int NSViewMaxYMargin = 32;

        /// <summary>
        /// Each notification's text matches its field name exactly. A notification posted under the
        /// same text therefore equals these constants by text even when it is a different NSString
        /// object.
        /// </summary>
        public static readonly NSString NSWindowDidBecomeMainNotification = new NSString("NSWindowDidBecomeMainNotification");
        public static readonly NSString NSWindowDidResignMainNotification = new NSString("NSWindowDidResignMainNotification");
        public static readonly NSString NSWindowDidResizeNotification = new NSString("NSWindowDidResizeNotification");
        public static readonly NSString NSWindowDidUpdateNotification = new NSString("NSWindowDidUpdateNotification");
        public static readonly NSString NSWindowWillCloseNotification = new NSString("NSWindowWillCloseNotification");
        public static readonly NSString NSWindowDidEndSheetNotification = new NSString("NSWindowDidEndSheetNotification");
        public static readonly NSString CustomNSWindowCloseNoLicenseNotification = new NSString("CustomNSWindowCloseNoLicenseNotification");
        public static readonly NSString NSApplicationWillFinishLaunchingNotification = new NSString("NSApplicationWillFinishLaunchingNotification");
        public static readonly NSString NSApplicationDidFinishLaunchingNotification = new NSString("NSApplicationDidFinishLaunchingNotification");
        public static readonly NSString NSApplicationWillTerminateNotification = new NSString("NSApplicationWillTerminateNotification");
        public static readonly NSString NSUndoManagerWillCloseUndoGroupNotification = new NSString("NSUndoManagerWillCloseUndoGroupNotification");
        public static readonly NSString NSUndoManagerDidUndoChangeNotification = new NSString("NSUndoManagerDidUndoChangeNotification");
        public static readonly NSString NSUndoManagerDidRedoChangeNotification = new NSString("NSUndoManagerDidRedoChangeNotification");
        public static readonly NSString NSUndoManagerCheckpointNotification = new NSString("NSUndoManagerCheckpointNotification");
        public static readonly NSString NSViewFrameDidChangeNotification = new NSString("NSViewFrameDidChangeNotification");
        public static readonly NSString NSViewBoundsDidChangeNotification = new NSString("NSViewBoundsDidChangeNotification");
        public static readonly NSString NSTableViewSelectionDidChangeNotification = new NSString("NSTableViewSelectionDidChangeNotification");
        public static readonly NSString NSOutlineViewSelectionDidChangeNotification = new NSString("NSOutlineViewSelectionDidChangeNotification");
        public static readonly NSString NSControlTextDidChangeNotification = new NSString("NSControlTextDidChangeNotification");
        public static readonly NSString NSTextDidEndEditingNotification = new NSString("NSTextDidEndEditingNotification");

        /// <summary>
        /// Pasteboard names and types, a color space name and a run loop mode, all shared in the
        /// same way as the notification names.
        /// </summary>
        public static readonly NSString NSGeneralPboard = new NSString("NSGeneralPboard");
        public static readonly NSString NSDragPboard = new NSString("NSDragPboard");
        public static readonly NSString NSFilenamesPboardType = new NSString("NSFilenamesPboardType");
        public static readonly NSString NSColorPboardType = new NSString("NSColorPboardType");
        public static readonly NSString NSCalibratedRGBColorSpace = new NSString("NSCalibratedRGBColorSpace");
        public static readonly NSString NSEventTrackingRunLoopMode = new NSString("NSEventTrackingRunLoopMode");
        /// <summary>
        /// Unlike the names above, the text of the two attribute names differs from the field name:
        /// "NSFont" here and "NSColor" on the next line. A key compared by text must use that text,
        /// not the field name.
        /// </summary>
        public static readonly NSString NSFontAttributeName = new NSString("NSFont");
        public static readonly NSString NSForegroundColorAttributeName = new NSString("NSColor");

        /// <summary>
        /// Comparing by reference to this instance matches only this object. Another NSString built
        /// from "" is equal by text but not by reference.
        /// </summary>
        public static readonly NSString EmptyString = new NSString("");
    }
}
