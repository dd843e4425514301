/*
 * Presents a Windows Forms scroll bar as a scroller with a float position and a knob proportion.
 * The setters translate those fractions into the bar's Value and LargeChange while _evadeEvents is
 * raised, so scrollBarScroll ignores events during programmatic changes. User scrolling reaches
 * HandleScrollBarScroll through the application's event processing. That handler records the new
 * position, classifies the move as a line, page or knob step for hitPart, and fires the target and
 * action. The drawing, tracking and control-size methods do nothing.
 */
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep
{
	public class NSScroller : NSControl
	{
		protected float _floatValue;
		protected float _knobProportion;
		protected float _pendingKnobProportion;
		protected bool _isHorizontal;
		protected bool _isEnabled;
		protected NSScrollerPart _hitPart;
		protected NSScrollArrowPosition _arrowsPosition;
		protected NSUsableScrollerParts _usableParts;
		protected bool _cacheValid;
		private static float _scrollerWidth;

		/// <summary>
		/// The last position seen from the bar and the position floatValue reports. setFloatValue
		/// syncs both, so the next user move is measured from the programmatic position.
		/// </summary>
		private int _intLastWinScrollPos = 0;
		private int _intCurrentScrollPos = 0;

		private NSScrollerPart _lastHitPart = NSScrollerPart.NSScrollerNoPart;
		/// <summary>
		/// Saved and restored rather than cleared, so a nested setter keeps it raised for the outer
		/// call.
		/// </summary>
		private bool _evadeEvents = false;

		static readonly object callInitialize = initialize();

		public new ScrollBar winControl
		{
			get { return (ScrollBar)base.winControl; }
		}

		public NSScroller(ScrollBar control, NSWindow parentWindow)
			: base(control, parentWindow)
		{
			AddEventHandlers();
		}

		public NSScroller() : base(CreateVScrollBar()) { AddEventHandlers(); }

		protected static VScrollBar CreateVScrollBar()
		{
			return new VScrollBar();
		}

		private void AddEventHandlers()
		{
			winControl.Scroll += new ScrollEventHandler( scrollBarScroll );
		}

		private static object initialize()
		{
			_scrollerWidth = 20.0f;

			return null;
		}

		public static float scrollerWidth() { return _scrollerWidth; }

		public virtual NSScrollArrowPosition arrowsPosition()
		{
			return NSScrollArrowPosition.NSScrollerArrowsMaxEnd;
		}

		public virtual float knobProportion()
		{
			// Page size as a fraction of Maximum, so LargeChange 25 of 100 gives 0.25.
			return ((float)winControl.LargeChange / (float)winControl.Maximum);
		}

		public virtual void setKnobProportion(float value)
		{
			bool oldEvade = _evadeEvents;
			_evadeEvents = true;
			if (value < 0.0)
				value = 0.0f;
			else if (value > 1.0)
				value = 1.0f;

			// The value is clamped to [0, 1] first. Then 0.3 with Maximum 100 sets LargeChange to
			// 30.
			winControl.LargeChange = (int)(value * winControl.Maximum);

			_evadeEvents = oldEvade;
		}

		public virtual void setFloatValue( float aFloat, float ratio) 
		{ 
			bool oldEvade = _evadeEvents;
			_evadeEvents = true;
			this.setKnobProportion(ratio);

			// probably not how to do this, but just to get it to have some base
			// functionality
			setFloatValue(aFloat);
			_evadeEvents = oldEvade;

		}

		public virtual void setFloatValue(float aFloat )
		{
			bool oldEvade = _evadeEvents;
			_evadeEvents = true;

			// Maps the fraction onto Maximum - LargeChange, truncated. Value is set one past that
			// position, and only when the position lies in [Minimum, Maximum); otherwise the bar
			// keeps its old value. With Maximum 100 and LargeChange 20, 0.5 gives 40 and Value 41.
			float newPos = (int) (aFloat * (winControl.Maximum - winControl.LargeChange));

			if ((int) newPos >= winControl.Minimum && (int) newPos < winControl.Maximum)
				winControl.Value = (int) newPos + 1;

			_intCurrentScrollPos = winControl.Value;
			_intLastWinScrollPos = _intCurrentScrollPos;

			_evadeEvents = oldEvade;
		}

		public override float floatValue()
		{
			// Divides by Maximum - LargeChange + 1, the highest value a user can scroll to. With
			// Maximum 100, LargeChange 20 and position 41, the result is 41 / 81.
			return (float) _intCurrentScrollPos / (float) (winControl.Maximum - winControl.LargeChange + 1);
		}

		public virtual void drawArrow(NSScrollerArrow whichButton, bool flag)
		{ }

		public virtual void drawKnobSlot()
		{ }

		public virtual void drawKnob()
		{ }

		public virtual void drawParts()
		{ }

		public virtual void highlight( bool flag )
		{ }

		public override bool managesDefaultEvent
		{
			get { return true; }
		}

		//
		// Events handling methods
		//

		public void HandleScrollBarScroll( ScrollEventArgs e )
		{
			// The move is measured from the last known position. A change of exactly SmallChange
			// or LargeChange, of either sign, is a line or page step, and anything else is a knob
			// drag. No change fires nothing. With SmallChange 1 and LargeChange 10, a jump from 30
			// to 20 is NSScrollerDecrementPage. Line steps are tested first, so they win if the
			// two changes are equal.
			int newValue = e.NewValue;
			int prevValue = _intLastWinScrollPos;

			_intCurrentScrollPos = e.NewValue;

			int diff = newValue - prevValue;

			if (diff != 0)
			{
				_intLastWinScrollPos = newValue;

				if (diff == winControl.SmallChange)
					_lastHitPart = NSScrollerPart.NSScrollerIncrementLine;
				else if (diff == winControl.LargeChange)
					_lastHitPart = NSScrollerPart.NSScrollerIncrementPage;
				else if (diff == -1 * winControl.SmallChange)
					_lastHitPart = NSScrollerPart.NSScrollerDecrementLine;
				else if (diff == -1 * winControl.LargeChange)
					_lastHitPart = NSScrollerPart.NSScrollerDecrementPage;
				else
					_lastHitPart = NSScrollerPart.NSScrollerKnob;

				callTargetAndAction();
			}
		}

		/// <summary>
		/// Drops events raised during programmatic updates. Otherwise it defers to the
		/// application's event processing under the HandleScrollBarScroll: selector.
		/// </summary>
		public void scrollBarScroll(object sender, ScrollEventArgs e)
		{
			if (_evadeEvents)
				return;

			NSApplication.NSApp.ProcessWindowsEvent( this, new SEL( "HandleScrollBarScroll:" ), e );
		}


		//
		// Event setters
		//

		public override void setAction( IBActionEvent evt )
		{
			base.setAction( evt );
		}

		// Getting information about the Scroller
		//
		public virtual NSScrollerPart hitPart()
		{
			// Reports the part inferred from the last scroll move rather than a hit test, and
			// NSScrollerNoPart until the first move.
			return _lastHitPart;
		}

		public virtual NSScrollerPart testPart(NSPoint thePoint)
		{
			// No point hit testing is done; every point reports no part.
			return NSScrollerPart.NSScrollerNoPart;
		}

		// Tracking the knob
		//
		public virtual void trackKnob(NSEvent theEvent)
		{ }

		public virtual void trackScrollButtons(NSEvent theEvent)
		{ }

		// Configuring the Scroller
		//
		public static float scrollerWidthForControlSize(NSControlSize controlSize)
		{
			return (float)0.0;
		}

		public virtual void setControlSize(NSControlSize controlSize)
		{ }

		public virtual NSControlSize controlSize()
		{
			return NSControlSize.NSRegularControlSize;
		}

		public virtual void setControlTint(NSControlTint controlTint)
		{ }

		public virtual NSControlTint controlTint()
		{
			return NSControlTint.NSDefaultControlTint;
		}
	}
}
