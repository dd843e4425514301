/*
 * Drives the control wrappers through their native Windows Forms controls. Each wrapped control is
 * first added to a test window's form, and native input is then imitated through public click
 * methods or by calling the control's protected On… handlers via reflection. The tests check that
 * each wrapper sends its action to its target with itself, or its matrix, as sender. They also
 * check that setting state or value in code sends nothing, that values clamp and convert, and that
 * a targetless action climbs the responder chain. Several checks count target.senders
 * cumulatively, so the order of steps inside a test matters.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Controls;
using NextStep.Definitions;

namespace NextStep.Tests
{
	/// <summary>
	/// An action target of the host: records each sender.
	/// </summary>
	class ActionTarget : NSObject
	{
		/// <summary>
		/// Receives actions in the order they arrive; tests compare its contents or count against
		/// the wrappers expected to fire.
		/// </summary>
		public ArrayList senders = new ArrayList();
		public IBAction clicked(NSObject sender) { senders.Add(sender); return null; }
	}

	static class Controls
	{
		/// <summary>Puts a control on the window's form, as a nib does.</summary>
		public static T On<T>(NSWindow window, T control) where T : Control
		{
			// Wrappers are built around controls that are already parented to the form, as they
			// would be after loading.
			window.winForm.Controls.Add(control);
			return control;
		}

		/// <summary>Raises a control's protected OnXxx(args), as its native input would.</summary>
		public static void Raise(Control control, string method, EventArgs args)
		{
			// Looks up the non-public instance overload whose single parameter is exactly the
			// argument's runtime type. OnButtonClick is therefore found with
			// ToolBarButtonClickEventArgs, but an overload taking plain EventArgs is not matched
			// when a subclass is passed. When no overload matches, GetMethod returns null and the
			// Invoke call throws NullReferenceException.
			control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { args.GetType() }, null)
				.Invoke(control, new object[] { args });
		}
	}

	public class ControlTests
	{
		/// <summary>
		/// A view that answers clicked:, placed above the clicked button so that the responder
		/// chain can reach it.
		/// </summary>
		class Catcher : NSView
		{
			public ArrayList senders = new ArrayList();
			public IBAction clicked(NSObject sender) { senders.Add(sender); return null; }
		}

		[Fact]
		public void ButtonsSendTheirActionAndKeepState()
		{
			NSWindow window = TestHost.NewWindow();
			ActionTarget target = new ActionTarget();
			Button button = Controls.On(window, new Button());
			NSButton push = new NSButton(button, window);
			CheckBox box = Controls.On(window, new CheckBox());
			NSButton check = new NSButton(box, window);
			LockButton lockControl = Controls.On(window, new LockButton());
			NSButton lockButton = new NSButton(lockControl, window);
			ToolBar toolBar = Controls.On(window, new ToolBar());
			ToolBarButton toolBarButton = new ToolBarButton("Tool");
			toolBar.Buttons.Add(toolBarButton);
			NSButton tool = new NSButton(toolBarButton, window);
			// One target and action are given to four different native kinds: push button, check
			// box, lock button and toolbar button.
			foreach (NSButton b in new NSButton[] { push, check, lockButton, tool })
				b.setTargetAndAction(target, target.clicked);

			button.PerformClick();
			Controls.Raise(box, "OnClick", EventArgs.Empty);
			lockControl.innerButton.PerformClick();
			Controls.Raise(toolBar, "OnButtonClick", new ToolBarButtonClickEventArgs(toolBarButton));
			// Each click sends the action once, in click order, with the wrapper as sender.
			Assert.Equal(new object[] { push, check, lockButton, tool }, target.senders.ToArray());
			// Raising OnClick toggles the native check box, and the wrapper reads that as on.
			Assert.Equal(eButtonStates.NSOnState, check.state());
			Assert.Equal(eButtonStates.NSOnState, lockButton.state());
			check.setState(eButtonStates.NSOffState);
			Assert.Equal(eButtonStates.NSOffState, check.state());
			check.setAllowsMixedState(true);
			check.setState(eButtonStates.NSMixedState);
			check.setState(eButtonStates.NSOnState);
			Assert.Equal(eButtonStates.NSOnState, check.state());
			// The count stays at four: setState, including moves into and out of the mixed state,
			// sends no action.
			Assert.Equal(4, target.senders.Count);
			push.setStringValue("Go");
			Assert.Equal("Go", button.Text);
			Assert.Equal("Go", (string)push.cell().stringValue());
			Assert.Equal(0, push.tag());
			push.setDoubleValue(2.5);
			// 2.5 reads back as the integer 2, both through the cell and through the control.
			Assert.Equal(2, push.cell().intValue());
			Assert.Equal(2, push.intValue());
			push.setStringValue(null);
			// A null string becomes empty native text.
			Assert.Equal("", button.Text);

			// A check box made bare is set without sending its action, and leaves the mixed state.
			aMWCheckBox bare = new aMWCheckBox();
			bare.setAllowsMixedState(true);
			// Indeterminate is set directly on the native box, so the following setState has to
			// leave the mixed state.
			bare.checkBox.CheckState = CheckState.Indeterminate;
			bare.setTargetAndAction(target, target.clicked);
			bare.setState(eButtonStates.NSOnState);
			Assert.Equal(eButtonStates.NSOnState, bare.state());
			bare.setState(eButtonStates.NSOffState);
			Assert.Equal(eButtonStates.NSOffState, bare.state());
			Assert.Equal(4, target.senders.Count);

			// Without a target the action goes along the responder chain to the first that answers it.
			Catcher catcher = new Catcher();
			window.setContentView(catcher);
			NSButton loose = new NSButton();
			NSView inner = new NSView();
			catcher.addSubview(inner);
			inner.addSubview(loose);
			loose.setAction(target.clicked);
			// loose has no target, so the click's action passes from loose to inner, which does
			// not answer clicked:, and reaches catcher.
			window.makeFirstResponder(loose);
			loose.winButton.PerformClick();
			Assert.Same(loose, catcher.senders[0]);

			// A cell made bare, then given its control, selects itself in its matrix and keeps its state.
			NSButtonCell cell = new NSButtonCell();
			// The native control is attached after the cell is made and before the matrix takes
			// the cell.
			cell.winControl = Controls.On(window, new CheckBox());
			NSMatrix matrix = new NSMatrix(catcher, new NSCell[,] { { cell } });
			matrix.setTargetAndAction(target, target.clicked);
			cell.setState(eButtonStates.NSOnState);
			// state() returns 1 for on.
			Assert.Equal(1, cell.state());
			Controls.Raise(cell.winControl, "OnClick", EventArgs.Empty);
			Assert.Same(cell, matrix.selectedCell());
			// The click selects the cell and sends one action through the matrix, raising the
			// count from four to five.
			Assert.Equal(5, target.senders.Count);
		}

		[Fact]
		public void MatrixSelectsByRowColumnTagAndClick()
		{
			NSWindow window = TestHost.NewWindow();
			NSView root = Views.Root(window);
			RadioButton[] radios = new RadioButton[3];
			NSCell[,] cells = new NSCell[3, 1];
			for (int i = 0; i < 3; i++)
			{
				radios[i] = Controls.On(window, new RadioButton());
				// Tags 10, 11 and 12 follow the rows, so tag 12 is row 2.
				cells[i, 0] = new NSButtonCell(radios[i], window);
				cells[i, 0].setTag(10 + i);
			}
			NSMatrix matrix = new NSMatrix(root, cells);
			ActionTarget target = new ActionTarget();
			matrix.setTargetAndAction(target, target.clicked);
			// -1 means that no row is selected yet.
			Assert.Equal(-1, matrix.selectedRow());

			matrix.selectCellAtRow(1, 0);
			Assert.Same(cells[1, 0], matrix.selectedCell());
			Assert.Equal(1, matrix.selectedRow());
			Assert.Equal(0, matrix.selectedColumn());
			Assert.True(radios[1].Checked);
			Assert.True(matrix.selectCellWithTag(12));
			Assert.Equal(2, matrix.selectedRow());
			Assert.False(matrix.selectCellWithTag(99));
			// Selecting from code, whether by row or by tag, sends no action.
			Assert.Empty(target.senders);

			radios[0].PerformClick();
			Assert.Equal(0, matrix.selectedRow());
			// A native click selects row 0, and the action's sender is the matrix, not the cell.
			Assert.Same(matrix, target.senders[0]);
			// A cell's control view is the view the matrix was placed in.
			Assert.Same(root, cells[0, 0].controlView());
		}

		[Fact]
		public void PopUpColorWellSliderStepperAndScrollerSendActions()
		{
			NSWindow window = TestHost.NewWindow();
			ActionTarget target = new ActionTarget();

			ComboBox combo = Controls.On(window, new ComboBox());
			NSPopUpButton popUp = new NSPopUpButton(combo, window);
			popUp.setTargetAndAction(target, target.clicked);
			popUp.addItemWithTitle("One");
			popUp.addItemWithTitle("Two");
			Assert.Equal("One", (string)popUp.titleOfSelectedItem());
			// Adding items selects the first one without sending the action; a native index
			// change, below, does send it.
			Assert.Empty(target.senders);
			combo.SelectedIndex = 1;
			Assert.Same(popUp, target.senders[0]);
			popUp.selectItemWithTitle("One");
			Assert.Equal(0, popUp.indexOfSelectedItem());
			NSPopUpButton barePopUp = new NSPopUpButton();
			barePopUp.setTargetAndAction(target, target.clicked);
			barePopUp.addItemWithTitle("One");
			barePopUp.addItemWithTitle("Two");
			// A pop-up made without a control owns its own combo box and still forwards selection
			// changes.
			barePopUp.comboBox.SelectedIndex = 1;
			Assert.Same(barePopUp, target.senders[target.senders.Count - 1]);

			Button wellButton = Controls.On(window, new Button());
			NSColorWell well = new NSColorWell(wellButton, window);
			well.setTargetAndAction(target, target.clicked);
			// Cleared so that the indices below count from the colour well onward.
			target.senders.Clear();
			Timer chooser = new Timer();
			chooser.Interval = 20;
			// PerformClick opens a modal colour dialog and blocks. The dialog's message loop still
			// runs this timer, which chooses a colour and presses OK.
			chooser.Tick += (s, e) => ChooseFirstColor(chooser);
			chooser.Start();
			wellButton.PerformClick();
			// Compared by ToArgb because Color equality also compares the colour's name, not only
			// its channels.
			Assert.Equal(Color.FromArgb(255, 128, 128).ToArgb(), ((Color)well.color()).ToArgb());
			Assert.Same(well, target.senders[0]);

			NSSlider slider = new NSSlider(Controls.On(window, new TrackBar()), window);
			slider.setTargetAndAction(target, target.clicked);
			slider.setMinValue(0);
			slider.setMaxValue(10);
			// Values outside 0–10 clamp, so 20 reads back as 10 and −1 as 0.
			slider.setDoubleValue(20);
			Assert.Equal(10.0, slider.doubleValue());
			slider.setDoubleValue(-1);
			Assert.Equal(0.0, slider.doubleValue());
			// The native track holds the value at 1000 steps per unit, so 2500 reads as 2.5 once
			// OnScroll is raised.
			slider.winTrackBar.Value = 2500;
			Controls.Raise(slider.winTrackBar, "OnScroll", EventArgs.Empty);
			Assert.Equal(2.5, slider.doubleValue());
			Assert.Same(slider, target.senders[1]);
			slider.setNumberOfTickMarks(5);
			// Five tick marks over 0–10 sit at 0, 2.5, 5, 7.5 and 10. 6 is nearest to 5, and 9 is
			// nearest to 10 (1 away versus 1.5 away).
			Assert.Equal(5.0, slider.closestTickMarkValueToValue(6.0));
			Assert.Equal(10.0, slider.closestTickMarkValueToValue(9.0));
			Assert.Equal(10.0, slider.closestTickMarkValueToValue(10.0));

			UpDown arrows = Controls.On(window, new UpDown());
			NSStepper stepper = new NSStepper(arrows, window);
			stepper.setTargetAndAction(target, target.clicked);
			stepper.setIncrement(2);
			Controls.Raise(arrows, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 2, 0));
			Controls.Raise(arrows, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 2, 0));
			Controls.Raise(arrows, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 20, 0));
			// Each of the three presses sends the action, taking the count from two to five. Where
			// each press lands decides up or down, and the value ends at 2.
			Assert.Equal(2, stepper.intValue());
			Assert.Equal(5, target.senders.Count);

			VScrollBar bar = Controls.On(window, new VScrollBar());
			bar.Maximum = 100;
			bar.LargeChange = 20;
			NSScroller scroller = new NSScroller(bar, window);
			scroller.setTargetAndAction(target, target.clicked);
			// A knob proportion of 0.3 of Maximum 100 leaves 71 scroll positions, the 71 in 7/71
			// below, so 0.5 becomes 35.5, rounded to 36.
			scroller.setFloatValue(0.5f, 0.3f);
			Assert.Equal(0.3f, scroller.knobProportion());
			Assert.Equal(36, bar.Value);
			Controls.Raise(bar, "OnScroll", new ScrollEventArgs(ScrollEventType.SmallIncrement, 36, 37));
			// The scroll event type decides hitPart: a small increment is a line, a large
			// decrement is a page.
			Assert.Equal(NSScrollerPart.NSScrollerIncrementLine, scroller.hitPart());
			Controls.Raise(bar, "OnScroll", new ScrollEventArgs(ScrollEventType.LargeDecrement, 37, 7));
			Assert.Equal(NSScrollerPart.NSScrollerDecrementPage, scroller.hitPart());
			Assert.Equal(7f / 71f, scroller.floatValue());
			// Both scroll events sent the action, taking the count from five to seven.
			Assert.Equal(7, target.senders.Count);
			NSSlider bareSlider = new NSSlider();
			bareSlider.setTargetAndAction(target, target.clicked);
			// A slider made without a control owns its track bar and still sends its action on
			// scroll.
			Controls.Raise(bareSlider.winTrackBar, "OnScroll", EventArgs.Empty);
			Assert.Same(bareSlider, target.senders[7]);
		}

		static void ChooseFirstColor(Timer chooser)
		{
			// OpenForms is copied first because pressing OK closes the dialog, which would change
			// the collection during the loop.
			foreach (Form form in new ArrayList(Application.OpenForms))
				if (form.Modal)
				{
					// Stopped first so that a later tick cannot re-enter while the dialog is being
					// driven.
					chooser.Stop();
					Control colors = null, ok = null;
					foreach (Control c in form.Controls)
					{
						// The swatch grid is found by its runtime type name, and the OK button by
						// its text.
						if (c.GetType().Name == "BaseColorControl") colors = c;
						if (c.Text == "OK") ok = c;
					}
					// The swatch under (5, 20) in the grid is pressed and clicked, which selects
					// it before OK confirms the choice.
					Control first = colors.GetChildAtPoint(new Point(5, 20));
					Controls.Raise(first, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
					Controls.Raise(first, "OnClick", EventArgs.Empty);
					((Button)ok).PerformClick();
				}
		}
	}
}
