/*
 * Provides path operations over System.IO behind a shared default instance: copying, removing,
 * listing, testing existence and creating directories. Copy and remove errors are caught and
 * passed to the handler's fileManager:shouldProceedAfterError: selector as a dictionary holding
 * the exception message under "message". The handler's boolean answer becomes the result, and
 * without a handler these methods return false.
 */
namespace NextStep {
	using System;
	using System.IO;
	using NextStep.Definitions;

	public class NSFileManager : NSObject {
		public NSFileManager() {
		}

		#region Helpers
		#region Copy Path helpers
		/// <summary>
		/// Creates the target as needed and copies files with overwrite, then recurses into each
		/// subfolder under the same name; paths are joined with a backslash.
		/// </summary>
		private void copyFolder_Recursive(String source, String dest) {
			// Create the directory
			if(!Directory.Exists(dest))
				Directory.CreateDirectory(dest);

			// Copy all the files
			foreach(String file in Directory.GetFiles(source)) {
				File.Copy(file, dest + "\\" + Path.GetFileName(file), true);
			}

			// Recursive for all directories
			foreach(String folder in Directory.GetDirectories(source)) {
				String folderName = Path.GetFileName(folder);
				copyFolder_Recursive(folder, dest + "\\" + folderName);
			}
		}
		#endregion

		#endregion

		/// <summary>
		/// A directory source is copied recursively; anything else is treated as a file and
		/// overwrites the destination.
		/// </summary>
		public bool copyPath(NSString source, NSString destination, NSObject handler) {
			try {
				if(Directory.Exists(source)) {
					copyFolder_Recursive(source, destination);
					return true;
				}

				File.Copy(source, destination, true);
				return true;
			} catch(System.Exception e) {
				// The array is read as value-then-key pairs ending in null, which gives one entry
				// mapping "message" to the exception text.
				NSDictionary errorDict = new NSDictionary().initWithObjectsAndKeys(new NSObject[]{(NSString)e.Message, (NSString)"message", null});
				return handler != null && (bool)handler.call(new SEL("fileManager:shouldProceedAfterError:"), new object[] {this, errorDict});
			}
		}

		/// <summary>
		/// Clears the read-only flag first, then deletes. For a directory, each child is removed
		/// through this method with the same handler, and then the directory itself is deleted
		/// recursively; the results of the child removals are not checked.
		/// </summary>
		public bool removeFileAtPath(NSString path, NSObject handler) {
			bool continueProcess = true;


			bool isDirectory = Directory.Exists(path);
			
			try {
				bool isReadOnly = (System.IO.File.GetAttributes(path) & System.IO.FileAttributes.ReadOnly) != 0;
				// Set persmissions
				if(continueProcess) {
					if(isReadOnly)
						System.IO.File.SetAttributes(path, System.IO.File.GetAttributes(path) ^ System.IO.FileAttributes.ReadOnly); // Remove the read-only


				}
				// Kill the files inside of it
				if(isDirectory) {
					DirectoryInfo directory = new DirectoryInfo(path);

					foreach(FileInfo file in directory.GetFiles()) 
						this.removeFileAtPath(file.FullName, handler);
					foreach(DirectoryInfo dir in directory.GetDirectories()) 
						this.removeFileAtPath(dir.FullName, handler);

					// If this is the current working directory - change it to C:\\ before deleting
					// Need to do this to prevent IO error on delete
					if(System.Environment.CurrentDirectory.ToLower().Trim() == path.winString.ToLower().Trim())
						System.Environment.CurrentDirectory = "C:\\";
                    Directory.Delete(path, true);
				} else {
					File.Delete(path);
				}
			}
			catch(System.Exception e) {
				NSDictionary errorDict = new NSDictionary().initWithObjectsAndKeys(new NSObject[]{(NSString)e.Message, (NSString)"message", null});
				return handler != null && (bool)handler.call(new SEL("fileManager:shouldProceedAfterError:"), new object[] {this, errorDict});
			}

			return true;
		}
		/// <summary>
		/// Orders two strings by NSString.compare and is used to sort listings.
		/// </summary>
		public int SortStrings(NSObject obj1, NSObject obj2, object context) {
			return (int)((NSString)obj1).compare((NSString)obj2);
		}

		/// <summary>
		/// Returns file names, then folder names taken from the last segment after either slash
		/// kind, all sorted together; a missing directory gives an empty array.
		/// </summary>
		public NSArray directoryContentsAtPath(NSString path) {
			NSArray files = new NSArray();
	
			try {
				foreach(String s in Directory.GetFiles(path))
					files.addObject(NSObject.ns(Path.GetFileName(s)));
				foreach(String s in Directory.GetDirectories(path))
					if(s.Length > 0) {
						String[] splits = s.Split(@"\/".ToCharArray());
						files.addObject((NSString)splits[splits.Length - 1]);
					}
			} catch(DirectoryNotFoundException) {}

			return files.sortedArrayUsingFunction(new SortFunctionEvent(SortStrings), null);
		}

		#region Static Class

		#region Manager
		private static NSFileManager _defaultManager = new NSFileManager();
		public static NSFileManager defaultManager() {
			return _defaultManager;
		}
		#endregion

		#endregion
		#region Existance
		/// <summary>
		/// Sets isDirectory from a directory check and returns true when the path is either a file
		/// or a directory.
		/// </summary>
		public bool fileExistsAtPath(NSString path, ref bool isDirectory) {
			isDirectory = false;
			
			isDirectory = Directory.Exists(path);
			
			bool isFile = File.Exists(path);
			
			return isFile || isDirectory;
		}
		#endregion
		/// <summary>
		/// The attributes argument is ignored, and failures surface as exceptions rather than as
		/// false.
		/// </summary>
		public bool createDirectoryAtPath(NSString path, NSObject attributes) {
			Directory.CreateDirectory(path);
			return true;
		}
		
		public bool fileExistsAtPath(NSString path) {
			return File.Exists(path) || Directory.Exists(path);
		}
	}
}
