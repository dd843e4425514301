/*
 * Tests the text wrappers over WinForms TextBox controls. A text field reports each text change to
 * its delegate and to notification observers, and sends its action on Enter and again when a
 * formatted value is written back on leave. A secure field masks its input. NSText reports the end
 * of editing on Enter, and an NSTextView either wraps a given box or, once added to a view in a
 * window, takes the window's field editor.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class TextTests
	{
		/// <summary>
		/// Records every notification it receives from either method, in arrival order.
		/// </summary>
		class TextDelegate : NSObject
		{
			public ArrayList notes = new ArrayList();
			public void controlTextDidChange(NSNotification n) { notes.Add(n); }
			public void textDidEndEditing(NSNotification n) { notes.Add(n); }
		}

		[Fact]
		public void TextFieldReportsTypingAndFormatsANumberOnLeave()
		{
			NSWindow window = TestHost.NewWindow();
			TextBox box = Controls.On(window, new TextBox());
			NSTextField field = new NSTextField(box, window);
			TextDelegate textDelegate = new TextDelegate();
			field.setDelegate(textDelegate);
			ActionTarget target = new ActionTarget();
			field.setTargetAndAction(target, target.clicked);
			int posted = 0;
			NSObject observer = new NSObject();
			NSNotificationCenter.defaultCenter().addObserver(observer, n => posted++, Constants_NS.NSControlTextDidChangeNotification, field);

			// Setting the text raises one change: one delegate note with the field as its object,
			// and one posted notification.
			box.Text = "12";
			Assert.Single(textDelegate.notes);
			Assert.Same(field, ((NSNotification)textDelegate.notes[0]).object_());
			Assert.Equal(1, posted);
			// Enter, sent as a key press, makes the field send its action with itself as the
			// sender.
			Controls.Raise(box, "OnKeyPress", new KeyPressEventArgs('\r'));
			Assert.Same(field, target.senders[0]);

			NSNumberFormatter formatter = new NSNumberFormatter();
			formatter.minimum = 0;
			formatter.maximum = 10;
			formatter.positiveFormat = "0.00";
			field.setFormatter(formatter);
			// On leave, 2.5 lies within 0 to 10 and is formatted with "0.00" to "2.50". The action
			// is sent a second time.
			box.Text = "2.5";
			Controls.Raise(box, "OnLeave", EventArgs.Empty);
			Assert.Equal("2.50", box.Text);
			Assert.Equal(2, target.senders.Count);
			Assert.Equal(0, field.tag());
			NSNotificationCenter.defaultCenter().removeObserver(observer);

			NSSecureTextField secret = new NSSecureTextField(Controls.On(window, new TextBox()), window);
			Assert.Equal('*', secret.textBox.PasswordChar);
		}

		[Fact]
		public void TextEndsEditingAndTextViewWrapsATextBoxOrTheFieldEditor()
		{
			NSWindow window = TestHost.NewWindow();
			TextBox box = Controls.On(window, new TextBox());
			NSText text = new NSText(box, window);
			TextDelegate textDelegate = new TextDelegate();
			text.setDelegate(textDelegate);
			// A key up of Enter on the plain NSText sends the end-of-editing notification to its
			// delegate.
			Controls.Raise(box, "OnKeyUp", new KeyEventArgs(Keys.Enter));
			Assert.Equal(Constants_NS.NSTextDidEndEditingNotification, ((NSNotification)textDelegate.notes[0]).name());

			NSTextView wrapped = new NSTextView(box, window);
			Assert.Same(box, wrapped.textBox);
			NSView root = Views.Root(window);
			NSTextView editor = new NSTextView();
			editor.initWithFrame(new NSRect(10, 20, 100, 30));
			Assert.Equal(new NSRect(10, 20, 100, 30), editor.frame());
			root.addSubview(editor);
			// The text view built without a box takes the window's field editor once it is in the
			// window, and that control is placed in the root view.
			Assert.Same(window.fieldEditor(true, null).winControl, editor.textBox);
			Assert.Same(root.winControl, editor.textBox.Parent);
		}
	}
}
