/*
 * Helpers the library calls on System.Drawing values, and the running program's folder.
 */
using System.Drawing;
using System.IO;
using System.Reflection;

namespace NextStep.Definitions
{
    public static class ExtraMethods
    {
        /// <summary>
        /// The folder of the program that is running, with no trailing separator.
        /// </summary>
        public static string GetAppFolder()
        {
            Assembly program = Assembly.GetEntryAssembly();
            if (program == null)
                program = Assembly.GetExecutingAssembly();
            return Path.GetDirectoryName(program.Location);
        }

        public static NSPoint ConvertWinPointToNSPoint(this PointF point)
        {
            return new NSPoint(point.X, point.Y);
        }

        public static NSRect ConvertWinRectToNSRect(this RectangleF rect)
        {
            return new NSRect(rect);
        }
    }
}
