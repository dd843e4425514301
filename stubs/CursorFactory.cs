/*
 * Stand-in for TelnoNo.UI.CursorFactory, an outside library that is not available here.
 * NSImage loads an image's .cur file through Create and keeps the result as a cursor, so Create
 * reads the file into a System.Windows.Forms.Cursor.
 */
using System.IO;
using System.Windows.Forms;

namespace TelnoNo.UI
{
	public static class CursorFactory {
		public static Cursor Create(string path) {
			using (FileStream stream = File.OpenRead(path)) {
				return new Cursor(stream);
			}
		}
	}
}
