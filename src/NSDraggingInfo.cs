/*
 * Carries the pasteboard and location of a drag. Both are assigned directly through the public
 * fields. draggedImageLocation returns the same point as draggingLocation.
 */
using NextStep.Definitions;

namespace NextStep
{
    /// <summary>
    ///     <para>Full Bridge Class - Does not entirely match .Net APIs</para>
    /// </summary>
    public class NSDraggingInfo : NSObject
    {
        public NSPasteboard _draggingPasteboard;
        public NextStep.Definitions.NSPoint _draggingLocation;
        public NSPasteboard draggingPasteboard()
        {
            return _draggingPasteboard;
        }
        public NextStep.Definitions.NSPoint draggingLocation()
        {
            return _draggingLocation;
        }
        public NextStep.Definitions.NSPoint draggedImageLocation()
        {
            return _draggingLocation;
        }
    }
}
