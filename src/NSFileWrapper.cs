/*
 * Remembers a path set by initWithPath and reports its file name and whether it is an existing
 * directory.
 */
namespace NextStep {
	using System.IO;
	
	public class NSFileWrapper : NSObject {
		private string _path;
		
		public virtual NSObject initWithPath(NSString path) {
			_path = path;
			return this;
		}
		
		public NSString fileName() { return Path.GetFileName(_path); }
		
		public bool isDirectory() { return Directory.Exists(_path); }
	}
}
