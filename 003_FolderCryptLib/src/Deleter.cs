using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using LLCryptoLib;
using LLCryptoLib.Shred;

namespace FolderCryptLib
{
	/// <summary>
	/// Deletes files and folders, shredding them with the chosen method unless the method is
	/// NoShred. Every outcome is appended to the caller's log collection.
	/// </summary>
	public sealed class Deleter
	{
		// Wipe the files
		private Shredder shredder;
		// Shredding algorithm selected
		private IShredMethod shredMethod;
		private StringCollection m_operationsLog;
		private int count;

		/// <summary>
		/// Create an object to delete folders and files recursively
		/// </summary>
		/// <param name="shredding">The method to be used</param>
		/// <param name="operationsLog">Collection that would be appended with
		/// infos about the deleting process.</param>
		public Deleter(AvailableShred shredding, StringCollection operationsLog)
		{
			m_operationsLog = operationsLog;

			// Set the shredder to use pseudo-rand values to wipe our files
			shredder = new Shredder(new Random());

			// Set the method of wiping
			shredMethod = ShredMethods.Get(shredding);

			if (shredMethod.ID != AvailableShred.NoShred)
			{
				string message = String.Format(StringsLib.S00059, shredMethod.Name);
				m_operationsLog.Add(message);
			}
		}


		internal void DeleteFilesOnlyRecurse(DirectoryInfo di, CallbackPoint cbp)
		{
			if (di == null) 
				throw new ArgumentNullException("Deleter.DedeteFolderRecurse: di cannot be null");

			FileInfo[] files = di.GetFiles();
			foreach (FileInfo fi in files)
			{
				deleteFile(fi);
			
				// count is reset only after the loop completes; an exception in the loop leaves it
				// running into the next call.
				if (cbp != null)
					cbp(++count, null);
			}
			
			count = 0;
		}


		internal bool DeleteFolderRecurse(DirectoryInfo di, CallbackPoint cbp)
		{
			if (di == null) 
				throw new ArgumentNullException("Deleter.DedeteFolderRecurse: di cannot be null");
			
			bool res = true;

			try
			{
				// Subfolders are emptied and removed first so that deleteEmptyFolder finds this
				// folder empty. A failure in a subfolder's call is returned here too.
				DirectoryInfo[] dirs = di.GetDirectories();
				foreach (DirectoryInfo d in dirs)
					res = DeleteFolderRecurse(d, cbp) && res;

				// When all the dirs are empty.. it's this call's turn
			
				FileInfo[] files = di.GetFiles();
				foreach (FileInfo fi in files) 
				{
					deleteFile(fi);
					if (cbp != null)
						cbp(++count, null);
				}

				// Now I'm empty
				deleteEmptyFolder(di);
			}
			catch 
			{
				// Any exception, such as an access error listing a folder, stops this folder's
				// work and is reported only as false.
				res = false;
			}

			return res;
		}
	
		/// <summary>
		/// Delete a File
		/// </summary>
		private void deleteFile(FileInfo fi)
		{
			StringBuilder msg = new StringBuilder();

			msg.Append(StringsLib.S00026);
			msg.Append(fi.FullName);

			if (shredMethod.ID != AvailableShred.NoShred)
			{
				try
				{
					// Shredding failures are caught and logged, so a file that could not be wiped
					// does not stop the rest of the folder.
					shredder.WipeFile(fi, shredMethod, true);
					msg.Append(StringsLib.S00027);
				}
				catch (Exception ex)
				{
					msg.Append(StringsLib.S00028);
					msg.Append(ex.Message);
					msg.Append(")");
				}
			}
			else
			{
				try
				{
					fi.Delete();
					msg.Append(StringsLib.S00029);
				}
				catch (IOException ex)
				{
					msg.Append(StringsLib.S00030 + ex.Message);
				}
			}

			m_operationsLog.Add(msg.ToString());
		}

		/// <summary>
		/// Delete empty folder
		/// </summary>
		private void deleteEmptyFolder(DirectoryInfo di)
		{
			StringBuilder msg = new StringBuilder();

			msg.Append(StringsLib.S00031);
			msg.Append(di.FullName);
	
			if (shredMethod.ID != AvailableShred.NoShred)
			{
				try
				{
					// Shred directory NAME
					string result = shredder.WipeEmptyDir(di);
					if (result != null)
					{
						msg.Append(StringsLib.S00032);
						msg.Append(result.Trim());
						msg.Append(StringsLib.S00033);
					}
				}
				catch (Exception ex)
				{
					msg.Append(StringsLib.S00028);
					msg.Append(ex.Message);
					msg.Append(")");
					m_operationsLog.Add(msg.ToString());
					throw;
				}
			}
			else
			{
				// As in the shredding branch, once logged there, an exception here goes up to
				// DeleteFolderRecurse.
				di.Delete();
				msg.Append(StringsLib.S00029);
			}

			m_operationsLog.Add(msg.ToString());
		}
	}
}
