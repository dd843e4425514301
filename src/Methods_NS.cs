/*
 * Gathers static helpers for point and rectangle geometry computed directly from NSRect origin and
 * size fields. Drawing goes through NSGraphicsContext.currentContext(), and the other helpers
 * cover logging, time and key queries, and element-wise array copies. Most geometry helpers build
 * on NSMinX, NSMaxX, NSMinY and NSMaxY, which widen the float fields to double. Two static values,
 * the uncaught-exception handler and the current CGLContextObj, are shared by every caller in the
 * process and hold whatever was set last. The drawing helpers assume a current graphics context
 * exists when they are called.
 */
using System;
using System.Drawing;
using Microsoft.VisualBasic;
using NextStep.Definitions;

namespace NextStep
{
    public class Methods_NS
    {
        #region Variable de-clarations

        /// <summary>
        /// Stays null until NSSetUncaughtExceptionHandler runs; TriggerUncaughtExceptionHandler
        /// reads it.
        /// </summary>
        static NSUncaughtExceptionHandler _uncaughtExceptionHandler = null;

        #endregion
        #region Gnap AppKit methods

        /// <summary>
        /// Fills both out parameters from the current UTC time and always returns 0; the time zone
        /// is reported as zero minutes west with no daylight saving.
        /// </summary>
        public static int gettimeofday(out timeval timeVal, out timezone timeZone)
        {
            DateTime dt = System.DateTime.UtcNow;
            // DateTime ticks are 100 ns long, so dividing by 10,000,000 gives whole seconds
            // counted from DateTime's tick origin; the difference between two calls gives elapsed
            // time.
            timeVal.tv_sec = dt.Ticks / 10000000;
            // Ticks / 10 is total microseconds, and subtracting the whole seconds leaves 0 to
            // 999,999. For Ticks = 25,000,030, tv_sec = 2 and tv_usec = 2,500,003 - 2,000,000 =
            // 500,003.
            timeVal.tv_usec = (dt.Ticks / 10) - timeVal.tv_sec * 1000000;
            timeZone.tz_dsttime = 0;
            timeZone.tz_minuteswest = 0;
            return 0;
        }

        public static uint TickCount()
        {
            return 0;
        }

        #endregion
        #region AppKit methods

        public static NSUncaughtExceptionHandler uncaughtExceptionHandler()
        { return Methods_NS._uncaughtExceptionHandler; }

        /// <summary>
        /// Replaces any earlier handler; passing null makes the trigger do nothing.
        /// </summary>
        public static void NSSetUncaughtExceptionHandler(NSUncaughtExceptionHandler handler)
        {
            Methods_NS._uncaughtExceptionHandler = handler;
        }

        /// <summary>
        /// Calls the stored handler synchronously with the exception, or does nothing when none is
        /// set; the exception is not rethrown here.
        /// </summary>
        public static void TriggerUncaughtExceptionHandler(NSException anException)
        {
            if (Methods_NS._uncaughtExceptionHandler != null)
                Methods_NS._uncaughtExceptionHandler(anException);
        }

        /// <summary>
        /// This value is shared by the whole process, not kept per thread, so a context set on one
        /// thread is what CGLGetCurrentContext returns on every other thread.
        /// </summary>
        static CGLContextObj _cglCurrentContext = null;

        /// <summary>
        /// Only records the reference and always returns 0; passing null clears the current
        /// context.
        /// </summary>
        public static int CGLSetCurrentContext(CGLContextObj ctx)
        {
            Methods_NS._cglCurrentContext = ctx;
            return 0;
        }

        public static CGLContextObj CGLGetCurrentContext()
        {
            return Methods_NS._cglCurrentContext;
        }
        #endregion
        #region Foundation methods

        /// <summary>
        /// Fills aRect in white, clipped to bRect, and outlines aRect in gray. It then restores the
        /// caller's clip and fill colour, so the surrounding drawing state is left as it was.
        /// </summary>
        public static void NSDrawWhiteBezel(NSRect aRect, NSRect bRect)
        {
            // The colour and clip must be captured before set() and setClip() overwrite them on
            // the shared current context.
            NSColor savedFillColor = (NSColor)NSGraphicsContext.currentContext().currentWinColour;
            Region winClip = NSGraphicsContext.currentContext().currentWinClip;
            NSColor.whiteColor().set();
            NSGraphicsContext.currentContext().setClip(bRect);
            NSGraphicsContext.currentContext().RectFill(aRect.origin.x, aRect.origin.y, aRect.size.width, aRect.size.height);
            NSColor.grayColor().set();
            // The gray outline is still clipped to bRect, because the clip is restored only after
            // this call.
            NSFrameRect(aRect);
            NSGraphicsContext.currentContext().currentWinClip = winClip;
            savedFillColor.set();
        }


        /// <summary>
        /// Returns the runtime type's short name without its namespace, so a subclass instance
        /// yields the subclass name; a null argument throws NullReferenceException.
        /// </summary>
        public static NSString NSStringFromClass(NSObject aClass)
        {
            return aClass.GetType().Name;
        }

        /// <summary>
        /// Builds a fresh all-zero map on each call. Only one key code is reported, as bit 512 of
        /// the second word, and every other key reads as up.
        /// </summary>
        public static void GetKeys(out KeyMap theKeys)
        {
            theKeys = new KeyMap();
            if (NSApplication.NSApp.currentKeyState.currentKeyCodeDown == (int)System.Windows.Forms.Keys.Space)
                theKeys.keyMap[1] |= 512;
        }

        public static NSString NSStringFromClass(Type type)
        {
            return type.Name;
        }

        /// <summary>
        /// Treats x as half-open [minX, maxX) and y as (minY, maxY], so a point with y equal to
        /// minY is outside while one with y equal to maxY is inside.
        /// </summary>
        public static bool NSPointInRect(NSPoint aPoint, NSRect aRect)
        {
            return ((aPoint.x >= NSMinX(aRect)) && (aPoint.y > NSMinY(aRect))
                    && (aPoint.x < NSMaxX(aRect)) && (aPoint.y <= NSMaxY(aRect)));
        }


        /// <summary>
        /// A rect is empty unless both width and height are strictly positive, so zero or negative
        /// sizes count as empty.
        /// </summary>
        public static bool NSIsEmptyRect(NSRect aRect)
        {
            return (!(((NSWidth(aRect) > 0)) && ((NSHeight(aRect) > 0))));
        }

        /// <summary>
        /// Convert.ToInt32 rounds halves to the even neighbour, so 2.5 gives 2 and 3.5 gives 4; it
        /// throws OverflowException outside the int range.
        /// </summary>
        public static float rint(float x)
        {
            return Convert.ToInt32(x);
        }

        /// <summary>
        /// The flipped test is half-open [min, max) on both axes; the unflipped test uses the same
        /// edges as NSPointInRect.
        /// </summary>
        public static bool NSMouseInRect(NSPoint aPoint, NSRect aRect, bool flipped)
        {
            if (flipped)
            {
                return (aPoint.x >= NSMinX(aRect) && aPoint.y >= NSMinY(aRect) && aPoint.x < NSMaxX(aRect) && aPoint.y < NSMaxY(aRect));
            }
            else
            {
                return (aPoint.x >= NSMinX(aRect) && aPoint.y > NSMinY(aRect) && aPoint.x < NSMaxX(aRect) && aPoint.y <= NSMaxY(aRect));
            }
        }

        public static NSString ns(string s)
        {
            return new NSString(s);
        }

        public static void NSBeep()
        {
            Interaction.Beep();
        }

        /// <summary>
        /// The format goes to String.Format, so it needs .NET placeholders such as {0}; each call
        /// writes one line to standard error.
        /// </summary>
        public static void NSLog(NSString format, params Object[] param)
        {
            Console.Error.WriteLine(String.Format(format.winString, param));
        }

        public static void NSFrameRect(NSRect aRect)
        {
            NSGraphicsContext.currentContext().DrawRect(aRect.origin.x, aRect.origin.y, aRect.size.width, aRect.size.height);
        }


        public static void NSRectFill(NSRect aRect)
        {
            NSGraphicsContext.currentContext().RectFill(aRect.origin.x, aRect.origin.y, aRect.size.width, aRect.size.height);
        }

        /// <summary>
        /// Compares all four float fields for exact equality, so rects that differ only by rounding
        /// count as unequal.
        /// </summary>
        public static bool NSEqualRects(NSRect aRect, NSRect bRect)
        {
            if ((aRect.origin.x == bRect.origin.x) && (aRect.origin.y == bRect.origin.y) &&
                (aRect.size.width == bRect.size.width) && (aRect.size.height == bRect.size.height))
                return true;
            return false;
        }

        public static bool NSEqualPoints(NSPoint aPoint, NSPoint bPoint)
        {
            if ((aPoint.x == bPoint.x) && (aPoint.y == bPoint.y))
                return true;
            return false;
        }

        /// <summary>
        /// Rects with zero width or height are ignored. If both are like that the result is
        /// NSZeroRect; if only one is, the other is returned unchanged.
        /// </summary>
        public static NSRect NSUnionRect(NSRect aRect, NSRect bRect)
        {
            if ((aRect.size.width == 0 || aRect.size.height == 0) && (bRect.size.width == 0 || bRect.size.height == 0)) return Constants_NS.NSZeroRect;
            if (aRect.size.width == 0 || aRect.size.height == 0) return bRect;
            if (bRect.size.width == 0 || bRect.size.height == 0) return aRect;
            // Otherwise returns the smallest rect that encloses both, using RectangleF.Union and
            // the conversions between NSRect and RectangleF.
            return RectangleF.Union(aRect, bRect);
        }

        /// <summary>
        /// Moves each side in by dX and dY, which keeps the centre fixed: (0,0,10,10) with
        /// dX = 4 gives x = 4 and width = 2.
        /// </summary>
        public static NSRect NSInsetRect(NSRect aRect, float dX, float dY)
        {
            NSRect returnRect = new NSRect();
            returnRect.origin.x = aRect.origin.x + dX;
            returnRect.size.width = aRect.size.width - 2 * dX;
            returnRect.origin.y = aRect.origin.y + dY;
            returnRect.size.height = aRect.size.height - 2 * dY;
            return returnRect;
        }

        public static bool NSIntersectsRect(NSRect aRect, NSRect bRect)
        {
            RectangleF sourceRectangle = aRect.ConvertNSRectToWinRectF();
            RectangleF otherRectangle = bRect.ConvertNSRectToWinRectF();
            return sourceRectangle.IntersectsWith(otherRectangle);
        }

        /// <summary>
        /// Takes the larger minimum and the smaller maximum on each axis, so (0,0,10,10) and
        /// (5,5,10,10) give (5,5,5,5).
        /// </summary>
        public static NSRect NSIntersectionRect(NSRect aRect, NSRect bRect) 
        {
            NSRect result=new NSRect();
            // Rects that do not overlap, including rects that only share an edge, give an all-zero
            // rect.
            if (Methods_NS.NSMaxX(aRect)<=Methods_NS.NSMinX(bRect) || Methods_NS.NSMaxX(bRect)<=Methods_NS.NSMinX(aRect) || Methods_NS.NSMaxY(aRect)<=Methods_NS.NSMinY(bRect) || Methods_NS.NSMaxY(bRect)<=Methods_NS.NSMinY(aRect)) 
                return Constants_NS.NSZeroRect;
            if (Methods_NS.NSMinX(aRect)<=Methods_NS.NSMinX(bRect)) 
                result.origin.x=bRect.origin.x;
            else result.origin.x=aRect.origin.x;

            if (Methods_NS.NSMinY(aRect)<=Methods_NS.NSMinY(bRect)) 
                result.origin.y=bRect.origin.y;
            else result.origin.y=aRect.origin.y;

            if (Methods_NS.NSMaxX(aRect)>=Methods_NS.NSMaxX(bRect)) 
                result.size.width=(float)Methods_NS.NSMaxX(bRect)-result.origin.x;
            else result.size.width=(float)Methods_NS.NSMaxX(aRect)-result.origin.x;

            if (Methods_NS.NSMaxY(aRect)>=Methods_NS.NSMaxY(bRect)) 
                result.size.height=(float)Methods_NS.NSMaxY(bRect)-result.origin.y;
            else result.size.height=(float)Methods_NS.NSMaxY(aRect)-result.origin.y;

            return result;
        } 

        /// <summary>
        /// Returns the key unchanged and ignores table and comment, so no lookup takes place.
        /// </summary>
        public static NSString NSLocalizedStringFromTable(NSString key, NSString table, NSString comment)
        {
            return key;
        }

        public static NSRect NSOffsetRect(NSRect aRect, float dx, float dy)
        {
            NSRect offsetRect = aRect;
            offsetRect.origin.x += dx;
            offsetRect.origin.y += dy;
            return offsetRect;
        }

        /// <summary>
        /// Always returns a zero size, whatever border type is passed.
        /// </summary>
        public static NSSize _sizeForBorderType(NSBorderType type)
        {
            return Constants_NS.NSZeroSize;
        }
        #endregion

        #region NSGeometry methods

        /// <summary>
        /// The NSMake helpers take doubles but store floats, so values lose precision beyond about
        /// seven significant digits.
        /// </summary>
        public static NSPoint NSMakePoint(double x, double y)
        {
            return new NSPoint((float)x, (float)y);
        }

        public static NSSize NSMakeSize(double w, double h)
        {
            return new NSSize((float)w, (float)h);
        }

        public static NSRect NSMakeRect(double x, double y, double w, double h)
        {
            return new NSRect((float)x, (float)y, (float)w, (float)h);
        }

        public static NSRange NSMakeRange(int location, int length)
        {
            return new NSRange(location, length);
        }

        /// <summary>
        /// These accessors return double; code that stores a result back into an NSRect casts it to
        /// float, as NSIntersectionRect does.
        /// </summary>
        public static double NSMaxX(NSRect aRect)
        {
            return (aRect.origin.x + aRect.size.width);
        }

        public static double NSMaxY(NSRect aRect)
        {
            return (aRect.origin.y + aRect.size.height);
        }

        public static double NSMidX(NSRect aRect)
        {
            return (aRect.origin.x + aRect.size.width / 2);
        }

        public static double NSMidY(NSRect aRect)
        {
            return (aRect.origin.y + aRect.size.height / 2);
        }

        public static double NSMinX(NSRect aRect)
        {
            return aRect.origin.x;
        }

        public static double NSMinY(NSRect aRect)
        {
            return aRect.origin.y;
        }

        public static double NSWidth(NSRect aRect)
        {
            return (aRect.size.width);
        }

        public static double NSHeight(NSRect aRect)
        {
            return (aRect.size.height);
        }

        /// <summary>
        /// Splits aRect into a slice of thickness amount taken from edge, plus the remainder. For
        /// (0,0,10,4) with amount 3, NSMinXEdge gives slice (0,0,3,4) and remainder (3,0,7,4),
        /// while NSMaxXEdge gives slice (7,0,3,4) and remainder (0,0,7,4).
        /// </summary>
        public static void NSDivideRect(NSRect aRect, out NSRect slice,
            out NSRect remainder, float amount, NSRectEdge edge)
        {
            slice = new NSRect();
            remainder = new NSRect();
            // An empty input, including one with negative width or height, yields two all-zero
            // rects.
            if (Methods_NS.NSIsEmptyRect(aRect))
            {
                slice = Constants_NS.NSZeroRect;
                remainder = Constants_NS.NSZeroRect;
            }
            else
            {
                switch (edge)
                {
                    case NSRectEdge.NSMinXEdge:
                        // When amount exceeds the size, the whole rect becomes the slice and the
                        // remainder has zero width at the far edge. An amount equal to the size
                        // takes the else branch and gives the same result.
                        if (amount > aRect.size.width)
                        {
                            slice = aRect;
                            remainder = Methods_NS.NSMakeRect(Methods_NS.NSMaxX(aRect), aRect.origin.y, 0, aRect.size.height);
                        }
                        else
                        {
                            slice = Methods_NS.NSMakeRect(aRect.origin.x, aRect.origin.y, amount, aRect.size.height);
                            remainder = Methods_NS.NSMakeRect(NSMaxX(slice), aRect.origin.y, NSMaxX(aRect) - NSMaxX(slice), aRect.size.height);
                        }
                        break;

                    case NSRectEdge.NSMinYEdge:
                        if (amount > aRect.size.height)
                        {
                            slice = aRect;
                            remainder = Methods_NS.NSMakeRect(aRect.origin.x, Methods_NS.NSMaxY(aRect), aRect.size.width, 0);
                        }
                        else
                        {
                            slice = Methods_NS.NSMakeRect(aRect.origin.x, aRect.origin.y, aRect.size.width, amount);
                            remainder = Methods_NS.NSMakeRect(aRect.origin.x, Methods_NS.NSMaxY(slice), aRect.size.width, Methods_NS.NSMaxY(aRect) - Methods_NS.NSMaxY(slice));
                        }
                        break;

                    // On the max edges, the remainder left when amount exceeds the size keeps
                    // aRect's origin rather than sitting at the far edge.
                    case NSRectEdge.NSMaxXEdge:
                        if (amount > aRect.size.width)
                        {
                            slice = aRect;
                            remainder = Methods_NS.NSMakeRect(aRect.origin.x, aRect.origin.y, 0, aRect.size.height);
                        }
                        else
                        {
                            slice = Methods_NS.NSMakeRect(NSMaxX(aRect) - amount, aRect.origin.y, amount, aRect.size.height);
                            remainder = Methods_NS.NSMakeRect(aRect.origin.x, aRect.origin.y, NSMinX(slice) - aRect.origin.x, aRect.size.height);
                        }
                        break;

                    case NSRectEdge.NSMaxYEdge:
                        if (amount > aRect.size.height)
                        {
                            slice = aRect;
                            remainder = Methods_NS.NSMakeRect(aRect.origin.x, aRect.origin.y, aRect.size.width, 0);
                        }
                        else
                        {
                            slice = Methods_NS.NSMakeRect(aRect.origin.x, NSMaxY(aRect) - amount, aRect.size.width, amount);
                            remainder = Methods_NS.NSMakeRect(aRect.origin.x, aRect.origin.y, aRect.size.width, NSMinY(slice) - aRect.origin.y);
                        }
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Copies the first arrayLength elements into dest and returns dest itself; both arrays
        /// must hold at least that many elements, or IndexOutOfRangeException is thrown.
        /// </summary>
        public static int[] memcpy(int[] dest, int[] source, int arrayLength)
        {
            for (int i = 0; i < arrayLength; i++)
                dest[i] = source[i];
            return dest;
        }

        public static float[] memcpy(float[] dest, float[] source, int arrayLength)
        {
            for (int i = 0; i < arrayLength; i++)
                dest[i] = source[i];
            return dest;
        }

        public static double[] memcpy(double[] dest, double[] source, int arrayLength)
        {
            for (int i = 0; i < arrayLength; i++)
                dest[i] = source[i];
            return dest;
        }

        /// <summary>
        /// Copies row by row using each source row's length. No rows are allocated, so dest must
        /// already have as many rows as source, each at least as long as its source row.
        /// </summary>
        public static float[][] memcpy(float[][] dest, float[][] source)
        {
            int arrayLength = source.Length;
            int subArrayLength;
            for (int i = 0; i < arrayLength; i++)
            {
                subArrayLength = source[i].Length;
                for (int j = 0; j < subArrayLength; j++)
                    dest[i][j] = source[i][j];
            }
            return dest;
        }
    }
}
