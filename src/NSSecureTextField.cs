/*
 * Text field over a native text box that masks every typed character with asterisks.
 */
namespace NextStep
{
	/// <summary>
	/// Summary description for NSSecureTextField.
	/// </summary>
	public class NSSecureTextField : NSTextField
	{
		public NSSecureTextField(System.Windows.Forms.TextBox textbox, NSWindow parent) : base (textbox, parent)
		{
			textbox.PasswordChar = '*';
		}
	}
}
