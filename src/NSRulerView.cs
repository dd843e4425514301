/*
 * Draws a ruler beside a scroll view's document view and lets the user work with markers on it. A
 * static table maps unit names to GSRulerUnit objects, and setMeasurementUnits picks one.
 * _verifyCachedValues turns the unit's conversion factor and step cycles into hash mark and label
 * spacing, measured at the document view's current scale. Across its thickness the ruler holds an
 * accessory band, then a marker band, then the rule itself; baselineLocation marks where the rule
 * starts. Every setter that changes units, offset or client calls invalidateHashMarks so the next
 * drawRect rebuilds the cache. The thickness setters retile the scroll view, so setScrollView must
 * come first.
 */
using System;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep
{
	public class NSRulerView : NSView
	{
		/// <summary>
		/// Current measurement unit. Every cache rebuild reads it, and initWithScrollView starts it
		/// at Points.
		/// </summary>
		protected GSRulerUnit _unit;
		protected NSScrollView _scrollView;
		// Parent view on which we're drawn to serve as the ruler.
		protected NSView _clientView;
		// Additional view embedded in upper-left corner of scrollview.
		protected NSView _accessoryView;
		// Offset from zero location, same sign as required by 'convertPoint'.
		protected float _originOffset;
		/// <summary>
		/// Markers drawn in the marker band. It is null when there are none and is cleared whenever
		/// the client view changes.
		/// </summary>
		protected NSMutableArray _markers;
		// Orientation - NSHorizontalRuler or NSVerticalRuler
		protected NSRulerOrientation _orientation;

		// Define the distance in the uninverted direction between the
		// scrollView edge and the clipView edge.
		protected float _ruleThickness;
		/// <summary>
		/// Depth of the band from coordinate 0 across the ruler kept for the accessory view.
		/// _markersRect and baselineLocation count from it.
		/// </summary>
		protected float _reservedThicknessForAccessoryView;
		/// <summary>
		/// Depth of the marker band. It grows to fit the thickest marker, and adding markers never
		/// lowers it.
		/// </summary>
		protected float _reservedThicknessForMarkers;

		// Cached values
		protected bool _cacheIsValid;
		protected float _markDistance;    // pixels between hash marks
		protected float _labelDistance;   // pixels between labels
		protected int _marksToBigMark; // bigger-than-your-average
		// mark, not necessarily a scale
		// label.    Hard to describe the
		// semantics.
		protected int _marksToMidMark;    // intermediate-size mark
		protected int _marksToLabel;		// hashmarks between
		// consecutive labels   
		protected float _UNUSED;
		protected float _unitToRuler;   // Conversion factor between
		// viewUnits and rulerUnits
		protected NSString _labelFormat; // NSString format for labels


		public NSRulerView(PictureBox pic, NSWindow parent)
			: base(pic, parent)
		{
			implementsDrawRect = true;
		}

		public NSRulerView()
			: base(CreatePictureBox())
		{
		 }

		public static PictureBox CreatePictureBox()
		{
			return new PictureBox();
		}

		public new PictureBox winControl
		{
			get { return (PictureBox)_winControl; }
		}

		public override void dealloc()
		{

		}

		/// <summary>
		/// Registry of units keyed by name. It is declared before callInitialize because static
		/// initializers run in textual order; in the reverse order this null initializer would wipe
		/// the dictionary that initialize builds.
		/// </summary>
		private static NSMutableDictionary units = null;

		/// <summary>
		/// Runs initialize once during type initialization, so the built-in units exist before any
		/// instance looks one up.
		/// </summary>
		static readonly object callInitialize = initialize();

		private static object initialize()
		{

			units = new NSMutableDictionary();

			// An up-cycle entry multiplies the spacing when stepping to coarser marks. A
			// down-cycle entry divides it, through its reciprocal, when stepping to finer marks.
			// _stepForIndex walks both cycles round-robin.
			NSArray half = NSArray.arrayWithObject(NSNumber.numberWithFloat(0.5f));
			NSArray halfFifth = NSArray.arrayWithObjects(NSNumber.numberWithFloat(0.5f),
							 NSNumber.numberWithFloat(0.2f), null);
			NSArray two = NSArray.arrayWithObject(NSNumber.numberWithFloat(2.0f));
			NSArray ten = NSArray.arrayWithObject(NSNumber.numberWithFloat(10.0f));

			// The factor is the number of points in one unit, matching Points at 1.0.
			// _verifyCachedValues scales it into ruler pixels.
			registerUnitWithName(NSObject.ns("Inches"), NSObject.ns("in"), 72.0f, two, half);
			registerUnitWithName(NSObject.ns("Centimeters"), NSObject.ns("cm"), 28.35f, two, halfFifth);
			registerUnitWithName(NSObject.ns("Points"), NSObject.ns("pt:"), 1.0f, ten, half);
			registerUnitWithName(NSObject.ns("Picas"), NSObject.ns("pc"), 12.0f, two, half);

			return null;
		}


		/// <summary>
		/// setScrollView runs first because setRuleThickness and the reserved-thickness setters
		/// call tile on the scroll view. A horizontal ruler reserves 15 for markers and a vertical
		/// one reserves none.
		/// </summary>
		public virtual NSRulerView initWithScrollView(NSScrollView aScrollView,
						NSRulerOrientation o)
		{
			base.initWithFrame(Constants_NS.NSZeroRect);
			setScrollView(aScrollView);
			setOrientation(o);
			setMeasurementUnits(ns("Points"));
			setRuleThickness(16.0f);
			setOriginOffset(0.0f);
			setReservedThicknessForAccessoryView(0.0f);

			if (o == NSRulerOrientation.NSHorizontalRuler)
				setReservedThicknessForMarkers(15.0f);
			else
				setReservedThicknessForMarkers(0.0f);

			invalidateHashMarks();

			return this;
		}

		/// <summary>
		/// Builds a unit and stores it under its name, so registering an existing name replaces the
		/// earlier unit.
		/// </summary>
		public static void registerUnitWithName(NSString uName, NSString abbreviation,
							float conversionFactor, NSArray stepUpCycle,
							NSArray stepDownCycle)
		{
			GSRulerUnit newUnit;
			newUnit = GSRulerUnit.unitWithName(uName, abbreviation, conversionFactor,
							    stepUpCycle, stepDownCycle);

			units.setObject(newUnit, uName);
		}

		/// <summary>
		/// An unknown name raises NSInvalidArgumentException before _unit is touched. Otherwise the
		/// hash mark cache is dropped so the spacing is recomputed for the new unit.
		/// </summary>
		public virtual void setMeasurementUnits(NSString uName)
		{
			GSRulerUnit unit = (GSRulerUnit)units.objectForKey(uName);
			if (unit == null)
				NSException.raise("NSInvalidArgumentException", "Unknown measurement unit " + (string)uName);
			_unit = unit;
			invalidateHashMarks();
		}


		public virtual NSString measurementUnits()
		{
			return _unit.unitName();
		}

		/// <summary>
		/// If the outgoing client implements rulerView:willSetClientView:, it is told which view
		/// replaces it. All markers are then dropped because they belong to the old client.
		/// </summary>
		public virtual void setClientView(NSView aView)
		{
			// Short circut if we're not making a change.
			if (_clientView == aView)
				return;

			// Let client view know that we're forgetting it
			if ((_clientView != null) &&
							  _clientView.respondsToSelector(new SEL("rulerView:willSetClientView:")))
				_clientView.call(new SEL("rulerView:willSetClientView:"), this, aView);

			// Forget the old client view... do not retain it!
			_clientView = aView;
			setMarkers(null);   // Clear out markers which don'tapply to new 
			// client

			invalidateHashMarks();      // Reset all our cached values

		}

		public virtual bool isOpaque()
		{
			return true;
		}

		public virtual NSView clientView()
		{
			return _clientView;
		}

		public virtual void setOriginOffset(float offset)
		{
			_originOffset = offset;
			invalidateHashMarks();
		}

		public virtual float originOffset()
		{
			return _originOffset;
		}

		/// <summary>
		/// Raises the marker reserve to the largest thicknessRequiredInRuler of any marker. The
		/// reserve only ever grows, so removing a thick marker leaves its space reserved. With no
		/// markers this does nothing.
		/// </summary>
		public virtual void _verifyReservedThicknessForMarkers()
		{
			NSEnumerator iter;
			NSRulerMarker marker;
			float thickness = _reservedThicknessForMarkers;

			if (_markers == null)
				return;

			iter = _markers.objectEnumerator();

			while ((marker = (NSRulerMarker)iter.nextObject()) != null)
			{
				float thickForThisMarker = marker.thicknessRequiredInRuler();
				if (thickForThisMarker > thickness)
					thickness = thickForThisMarker;
			}

			if (thickness > _reservedThicknessForMarkers)
			{
				setReservedThicknessForMarkers(thickness);
			}
		}

		/// <summary>
		/// Installing markers needs a client view. Passing null clears them without one, which
		/// setClientView relies on.
		/// </summary>
		public virtual void setMarkers(NSArray newMarkers)
		{
			if ((newMarkers != null) && (_clientView == null))
				NSException.raise("NSInternalInconsistencyException", "Cannot set markers without a client view");
			if (newMarkers != null)
			{
				_markers = NSMutableArray.arrayWithArray(newMarkers);
				_verifyReservedThicknessForMarkers();
			}
			else
			{
				_markers = null;
			}
			setNeedsDisplay(true);
		}

		public virtual NSArray markers()
		{
			return _markers;
		}

		/// <summary>
		/// Without a client view this raises NSInternalInconsistencyException. The first marker
		/// creates the array and later ones append, so the newest marker is drawn last and
		/// hit-tested first.
		/// </summary>
		public virtual void addMarker(NSRulerMarker aMarker)
		{
			float thickness = aMarker.thicknessRequiredInRuler();

			if (_clientView == null)
				NSException.raise("NSInternalInconsistencyException", "Cannot add a marker without a client view");

			// verify - (re)set markers thickness if it's greater than
			// the current value from 'requiredMarkersThickness'

			if (thickness > reservedThicknessForMarkers())
				setReservedThicknessForMarkers(thickness);

			if (_markers == null)
			{
				_markers = (NSMutableArray)new NSMutableArray().initWithObjects(aMarker, null);
			}
			else
			{
				_markers.addObject(aMarker);
			}

			setNeedsDisplay(true);          // Markers can draw into ruler
			// background!

		}

		public virtual void removeMarker(NSRulerMarker aMarker)
		{

			_markers.removeObject(aMarker); // markers retain parent view

			setNeedsDisplay(true);          // Markers can draw into ruler background!
		}

		// Forward to the aMarker to do the right thing...
		public virtual bool trackMarker(NSRulerMarker aMarker, NSEvent theEvent)
		{

			if (aMarker == null)
				NSException.raise("NSParameterAssert", "marker is null");

			return aMarker.trackMouse(theEvent, true); // be adding & removing only

		}


		/// <summary>
		/// The rule strip is _ruleThickness deep. A horizontal ruler in flipped coordinates starts
		/// it at baselineLocation, after the accessory and marker bands, and a vertical ruler puts
		/// it at x = baselineLocation. Example: with accessory 0, markers 15 and rule 16, the strip
		/// spans y 15 to 31.
		/// </summary>
		public virtual NSRect _rulerRect()
		{
			NSRect rulerRect = this.bounds();

			if (_orientation == NSRulerOrientation.NSHorizontalRuler)
			{
				rulerRect.size.height = _ruleThickness;
				if (isFlipped())
				{
					rulerRect.origin.y = this.baselineLocation();
				}
				else
				{
					rulerRect.origin.y = this.baselineLocation() - _ruleThickness;
				}
			}
			else
			{               // else must be NSVerticalRuler
				rulerRect.size.width = _ruleThickness;
				rulerRect.origin.x = this.baselineLocation();
			}

			return rulerRect;
		}

		/// <summary>
		/// Rectangle of the marker band. mouseDown uses it to decide whether a click goes to a
		/// marker.
		/// </summary>
		public virtual NSRect _markersRect()
		{
			NSRect markersRect = this.bounds();

			if (_orientation == NSRulerOrientation.NSHorizontalRuler)
			{
				markersRect.size.height = _reservedThicknessForMarkers;
				if (isFlipped())
				{
					markersRect.origin.y = _reservedThicknessForAccessoryView;
				}
				else
				{
					markersRect.origin.y = _ruleThickness;
				}
			}
			else
			{               // else must be NSVerticalRuler
				markersRect.size.width = _reservedThicknessForMarkers;
				markersRect.origin.x = _reservedThicknessForAccessoryView;
			}

			return markersRect;
		}

		/// <summary>
		/// Searches markers newest first so that, where images overlap, the marker that
		/// drawMarkersInRect draws on top wins. Returns null when no marker image contains the
		/// point.
		/// </summary>
		public virtual NSRulerMarker _markerAtPoint(NSPoint point)
		{
			NSEnumerator iter;
			bool flipped = this.isFlipped();
			NSRulerMarker marker;

			if (_markers == null)
				return null;

			iter = _markers.reverseObjectEnumerator();
			while ((marker = (NSRulerMarker)iter.nextObject()) != null)
			{
				if (Methods_NS.NSMouseInRect(point, marker.imageRectInRuler(),
								 flipped))
				{
					return marker;
				}
			}

			return null;
		}

		/// <summary>
		/// The window location is converted into this view's space before the rectangle tests. A
		/// click on the rule goes to the client through rulerView:handleMouseDown:, if the client
		/// implements it. A click in the marker band drags the marker under the pointer. A click in
		/// the accessory band does nothing.
		/// </summary>
		public override void mouseDown(NSEvent theEvent)
		{
			NSPoint where;
			bool flipped = this.isFlipped();

			where = this.convertPoint_fromView(theEvent.locationInWindow(), null);

			if (Methods_NS.NSMouseInRect(where, _rulerRect(), flipped))
			{
				if ((_clientView != null) && _clientView.respondsToSelector(new SEL("rulerView:handleMouseDown:")))
				{
					_clientView.call(new SEL("rulerView:handleMouseDown:"), this, theEvent);
				}
			}
			else if (Methods_NS.NSMouseInRect(where, _markersRect(), flipped))
			{
				NSRulerMarker marker;

				marker = this._markerAtPoint(where);
				if (marker != null)
					marker.trackMouse(theEvent, false);     // don't be
				// adding & removing only
			}
		}

		public override void drawRect(NSRect aRect)
		{
			try
			{
				// Fills with the control colour first so marks draw on a clean background. Markers
				// are drawn last so they sit over the hash marks.
				NSColor.controlColor().set();
				Methods_NS.NSRectFill(aRect);

				this.drawHashMarksAndLabelsInRect(aRect);
				this.drawMarkersInRect(aRect);
			}
			catch(System.Exception ex)
			{
				throw ex;
			}
		}

		//
		// Helper functions for caching hash mark values.
		//

		//
		// If step is positive, it means that we should step it up by that
		// factor.
		// If it's negative, we should step it down.
		//

		public virtual float _stepForIndex(int index)
		{
			// -1, 1 => 1, 0 => 2
			if (index > 0)
			{
				// A positive index reads the up-cycle, with index 1 taking entry 0, and returns
				// the factor as is. Zero and negative indexes read the down-cycle and return its
				// reciprocal. For Points (up [10], down [0.5]), index 2 gives 10, and index 0 or
				// -1 gives 2.
				NSArray up = _unit.stepUpCycle();
				int cycle = ((index - 1) % up.count());
				return ((NSNumber)up.objectAtIndex(cycle)).floatValue();
			}
			else
			{
				NSArray down = _unit.stepDownCycle();
				int cycle = -index % down.count();
				return 1.0f / ((NSNumber)down.objectAtIndex(cycle)).floatValue();
			}
		}

		/// <summary>
		/// Rebuilds the spacing once after each invalidation. The unit size is converted from the
		/// document view, so its scale changes the result. For Inches at scale 1: 72 px halves four
		/// times to 4.5 and then doubles back to 9 px per mark at step -3. Mid marks fall every 2
		/// marks and big marks every 4. The label distance doubles from 9 to 72 px, giving a label
		/// every 8 marks with one decimal.
		/// </summary>
		public virtual void _verifyCachedValues()
		{
			if (!_cacheIsValid)
			{
				NSSize unitSize;
				float conversionFactor = _unit.conversionFactor();
				int step;

				unitSize = this.convertSize_fromView(
								 Methods_NS.NSMakeSize(conversionFactor, conversionFactor),
								 _scrollView.documentView());

				if (_orientation == NSRulerOrientation.NSHorizontalRuler)
				{
					_unitToRuler = unitSize.width;
				}
				else
				{
					_unitToRuler = unitSize.height;
				}

				_markDistance = _unitToRuler;    // multiple of unit, at least 5 pixels
				// The first loop steps down to finer divisions while marks are wider than 5 px,
				// and the second steps back up until they reach at least 5 px. For Points at scale
				// 1, 1 px becomes 10 px, with mid marks every 10 marks and big marks every 100.
				for (step = 0; _markDistance > 5.0f; step--)
					_markDistance /= this._stepForIndex(step);
				for (; _markDistance < 5.0f; _markDistance *= this._stepForIndex(step))
					step++;

				_marksToMidMark = (int)Methods_NS.rint(this._stepForIndex(step + 1));
				_marksToBigMark = _marksToMidMark *
								  (int)Methods_NS.rint(this._stepForIndex(step + 2));

				_labelDistance = _markDistance;          // need at least 40 pixels between labels
				for (; _labelDistance < 40.0f; _labelDistance *= this._stepForIndex(step))
					 step++;

				// Rounded so the modulo tests in drawHashMarksAndLabelsInRect put labels on whole
				// marks.
				_marksToLabel = (int)Methods_NS.rint(_labelDistance / _markDistance);

				// Labels one unit or more apart get one decimal. Closer labels get enough decimals
				// for the fraction: labels 0.01 unit apart give ceil(log10(100)) = 2, which builds
				// the .NET format {0:f2}.
				if ((_labelDistance / _unitToRuler) >= 1.0f)
					_labelFormat = NSObject.ns("{0:f1}");
				else
				{
					int x = (int)Math.Ceiling(Math.Log10(1.0f / (_labelDistance / _unitToRuler)));

					// Hack to get %0.xf without using C printf format syntax.
					_labelFormat = NSString.stringWithFormat("{{0:f{0}}}", x);
				}

				_cacheIsValid = true;
			}
		}

		/// <summary>
		/// Appends a line of the given length from the current point straight across the ruler,
		/// along y for a horizontal ruler and along x for a vertical one.
		/// </summary>
		private void drawHashMark(NSBezierPath path, int size)
		{
			if (_orientation == NSRulerOrientation.NSHorizontalRuler)
				path.relativeLineToPoint(Methods_NS.NSMakePoint(0.0, size));
			else
				path.relativeLineToPoint(Methods_NS.NSMakePoint(size, 0.0));
		}

		/// <summary>
		/// Positions are measured from the document bounds origin plus _originOffset, converted
		/// into ruler coordinates, so mark i sits at clientOrigin + i * _markDistance. Only the
		/// span of the document that falls inside aRect is drawn.
		/// </summary>
		public virtual void drawHashMarksAndLabelsInRect(NSRect aRect)
		{
			NSView clientView = _scrollView.documentView();
			NSRect clientRect = clientView.bounds();
			NSRect clientBaseLineRect;
			NSRect drawRect;
			float x, clientMin, xmin, xmax;
			float baselineLocation = this.baselineLocation();
			NSPoint origin;
			float clientOrigin;
			NSBezierPath path;
			NSFont sys = NSFont.systemFontOfSize(NSFont.smallSystemFontSize());
			NSDictionary attributes = new NSDictionary();
			// Object and key pairs, ending in null, for initWithObjectsAndKeys: the small system
			// font and black text for labels.
			NSObject[] keys = { sys, Constants_NS.NSFontAttributeName, NSColor.blackColor(), Constants_NS.NSForegroundColorAttributeName, null };

			NSDictionary labelAttributes = attributes.initWithObjectsAndKeys(keys);


			int firstMark, lastMark;
			int firstLabel, lastLabel;
			int i;

			origin.x = clientRect.origin.x + _originOffset;
			origin.y = clientRect.origin.y + _originOffset;
			origin = this.convertPoint_fromView(origin, clientView);

			if (_orientation == NSRulerOrientation.NSHorizontalRuler)
			{
				clientOrigin = origin.x;
			}
			else
			{
				clientOrigin = origin.y;
			}

			// The cache must be current before _markDistance and the mark counts are read below.
			this._verifyCachedValues();

			// The document rectangle is squashed to a 1-pixel line at the baseline. Filling its
			// intersection with aRect therefore draws the rule line only where the document
			// extends.
			clientBaseLineRect = this.convertRect_fromView(clientRect, clientView);
			if (_orientation == NSRulerOrientation.NSHorizontalRuler)
			{
				clientBaseLineRect.origin.y = baselineLocation;
				clientBaseLineRect.size.height = 1.0f;

				clientMin = (float)Methods_NS.NSMinX(clientBaseLineRect);
				drawRect = Methods_NS.NSIntersectionRect(clientBaseLineRect, aRect);
				xmin = (float)Methods_NS.NSMinX(drawRect);
				xmax = (float)Methods_NS.NSMaxX(drawRect);
			}
			else
			{               // else must be NSVerticalRuler
				clientBaseLineRect.origin.x = baselineLocation;
				clientBaseLineRect.size.width = 1.0f;

				clientMin = (float)Methods_NS.NSMinY(clientBaseLineRect);
				drawRect = Methods_NS.NSIntersectionRect(clientBaseLineRect, aRect);
				xmin = (float)Methods_NS.NSMinY(drawRect);
				xmax = (float)Methods_NS.NSMaxY(drawRect);
			}

			// Section 1:
			//		Now set up the parameters for drawing the hashmarks and labels.
			//		Draw backing, rulerline, and other bits and pieces.

			NSColor.blackColor().set();
			Methods_NS.NSRectFill(drawRect);

			// Indexes of the first and last marks inside [xmin, xmax]. Example: origin 0, 9 px
			// marks, xmin 20 and xmax 100 give marks 3 through 11.
			firstMark = (int)Math.Ceiling((xmin - clientOrigin) / _markDistance);
			lastMark = (int)Math.Floor((xmax - clientOrigin) / _markDistance);

			// Section 2:
			//		Find our how large to make the hashmarks.

			// Now run the loop to draw all the hashmarks.

			path = NSBezierPath.new_();
			for (i = firstMark; i <= lastMark; i++)
			{
				x = clientOrigin + i * _markDistance;

				if (_orientation == NSRulerOrientation.NSHorizontalRuler)
				{
					path.moveToPoint(Methods_NS.NSMakePoint(x, baselineLocation));
				}
				else
				{           // else must be NSVerticalRuler
					path.moveToPoint(Methods_NS.NSMakePoint(baselineLocation, x));
				}

				// The tests run from most to least significant, so a mark that is both a label
				// mark and a big mark gets the label length. The lengths are 11, 6, 4 and 2.
				if ((i % _marksToLabel) == 0)
				{
					drawHashMark(path, (12 - 1));      // label
				}
				else if ((i % _marksToBigMark) == 0) 	  // big marker
				{
					drawHashMark(path, 7 - 1);
				}
				else if ((i % _marksToMidMark) == 0)	  // middle size marker
				{
					drawHashMark(path, 5 - 1);
				}
				else
				{
					drawHashMark(path, 3 - 1);       // little marker
				}
			}
			path.stroke();
			path = null;

			// Section 3:
			//		Draw actual labels.

			firstLabel = (int)Math.Floor(((xmin - clientOrigin) / (_marksToLabel * _markDistance)));
			lastLabel = (int)Math.Floor(((xmax - clientOrigin) / (_marksToLabel * _markDistance)));

			// Labels are counted in groups of _marksToLabel marks. A label landing before the
			// document's start is skipped.
			if (((clientOrigin + firstLabel * _marksToLabel * _markDistance) < clientMin))
				firstLabel++;                       // Slide down to next label

			for (i = firstLabel; i <= lastLabel; i++)
			{
				NSString label;
				NSSize size;
				NSPoint point;

				x = clientOrigin + i * _marksToLabel * _markDistance;
				// The label text is the distance from the origin in units. For Inches, label 2
				// sits 144 px out and reads 144 / 72 = 2.0.
				label = NSString.stringWithFormat((string)_labelFormat, (x - clientOrigin) / _unitToRuler);

				size = label.sizeWithAttributes(labelAttributes);

				if (_orientation == NSRulerOrientation.NSHorizontalRuler)
				{
					point.x = (x + 1.0f);	// so labels align with marks
					// The text starts 1 px after its mark and ends 15 px past the baseline, beside
					// the 11 px label mark.
					point.y = baselineLocation + 11 + 4 - size.height;
				}
				else
				{
					point.y = x + 1;
					point.x = baselineLocation + 11 + 4 - size.width;
				}

				label.drawAtPoint(point, labelAttributes);
			}
			// Section 4:
			//		Cleanup.

			labelAttributes = null;
		}

		/// <summary>
		/// Draws markers in array order, so later markers overlap earlier ones.
		/// </summary>
		public virtual void drawMarkersInRect(NSRect aRect)
		{
			if (_markers != null)
			{
				NSRulerMarker marker;
				NSEnumerator iter = _markers.objectEnumerator();

				while ((marker = (NSRulerMarker)iter.nextObject()) != null)
					marker.drawRect(aRect);
			}
		}

		/// <summary>
		/// Every change that affects spacing goes through here, and the cache is rebuilt lazily on
		/// the next draw.
		/// </summary>
		public virtual void invalidateHashMarks()
		{
			_cacheIsValid = false;
			setNeedsDisplay(true);
			return;
		}

		public virtual void setScrollView(NSScrollView scrollView)
		{
			_scrollView = scrollView;
			return;
		}

		public virtual NSScrollView scrollView()
		{
			return _scrollView;
		}

		public virtual void setOrientation(NSRulerOrientation o)
		{
			_orientation = o;
			return;
		}

		public virtual NSRulerOrientation orientation()
		{
			return _orientation;
		}

		/// <summary>
		/// Retiles the scroll view after the change, so _scrollView must already be set. The same
		/// holds for the other two thickness setters.
		/// </summary>
		public virtual void setReservedThicknessForAccessoryView(float thickness)
		{
			_reservedThicknessForAccessoryView = thickness;
			_scrollView.tile();
		}

		public virtual float reservedThicknessForAccessoryView()
		{
			return _reservedThicknessForAccessoryView;
		}

		public virtual void setReservedThicknessForMarkers(float thickness)
		{
			_reservedThicknessForMarkers = thickness;
			_scrollView.tile();
		}

		public virtual float reservedThicknessForMarkers()
		{
			return _reservedThicknessForMarkers;
		}

		public virtual void setRuleThickness(float thickness)
		{
			_ruleThickness = thickness;
			_scrollView.tile();
		}

		public virtual float ruleThickness()
		{
			return _ruleThickness;
		}

		/// <summary>
		/// Total depth across the ruler, for example 16 + 0 + 15 = 31 for a new horizontal ruler.
		/// </summary>
		public virtual float requiredThickness()
		{
			return ruleThickness() + reservedThicknessForAccessoryView() +
					 reservedThicknessForMarkers();
		}

		/// <summary>
		/// Where the rule starts, past the accessory and marker bands. For a new horizontal ruler
		/// this is 15.
		/// </summary>
		public virtual float baselineLocation()
		{
			return reservedThicknessForAccessoryView() + reservedThicknessForMarkers();
		}

		/// <summary>
		/// A vertical ruler follows the document view's flipping. A horizontal ruler always reports
		/// flipped, which puts the accessory band at coordinate 0.
		/// </summary>
		public override bool isFlipped()
		{
			if (_orientation == NSRulerOrientation.NSVerticalRuler)
				return _scrollView.documentView().isFlipped();
			else
				return true;
		}
	}
}
