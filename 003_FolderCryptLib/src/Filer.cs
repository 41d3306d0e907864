using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace FolderCryptLib
{
    using LLCryptoLib;
    using LLCryptoLib.Crypto;
    using LLCryptoLib.Shred;

    public abstract class Filer
    {
        protected string errorMsg;
        protected StringCollection operationsLog;

        /// <summary>
        /// FileCrypt archive class for internal use.
        /// </summary>
        protected Archiver zip;

        /// <summary>
        /// Builds a Filer abstract instance.
        /// </summary>
        protected Filer()
        {
            this.operationsLog = new StringCollection();
            this.errorMsg = StringsLib.S00035;
        }

        /// <summary>
        /// Copy one StringCollection content to another.
        /// </summary>
        /// <param name="logToAppend">Source string collection.</param>
        /// <param name="receivingLog">Destination string collection.</param>
        public static void AppendToLog(StringCollection logToAppend,
            StringCollection receivingLog)
        {
            string[] strArr = new string[logToAppend.Count];
            logToAppend.CopyTo(strArr, 0);
            receivingLog.AddRange(strArr);
        }

        /// <summary>
        /// Computes the size of a folder or a file.
        /// </summary>
        /// <param name="archive">Metadata container archive.</param>
        /// <returns>Folder or file size in bytes.</returns>
        public static long ComputeArchiveSize(ArchiveInfo archive)
        {
            long size = -1;
            if (!archive.Recurse)
            {
                size = SingleFolderSize(archive.SourcePath);
            }
            else
            {
                size = ComputeSize(archive.SourcePath);
            }

            return size;
        }

        /// <summary>
        /// Returns the number of files in a given folder (supports not recursive counting).
        /// </summary>
        /// <param name="folder">Actual folder.</param>
        /// <param name="recursive">Count recursively?</param>
        /// <returns>Files count.</returns>
        public static int FolderFileCount(DirectoryInfo folder, bool recursive)
        {
            int sum = 0;
            return CountFiles(folder, ref sum, recursive);
        }
        
        public bool TouchFolder(DirectoryInfo folder, bool recursive)
        {
            if (!folder.Exists)
            {
                errorMsg = StringsLib.S00031 + folder.ToString() + StringsLib.S00021;
                return false;
            }

            try 
            {
                FileInfo[] fileInfos = folder.GetFiles();
                foreach(FileInfo fInfo in fileInfos)
                {
                    // Read-only flags are cleared so the file can be opened for append, which
                    // proves it is writable and unlocked.
                    if ( (fInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        fInfo.Attributes &= ~FileAttributes.ReadOnly;
                    }

                    FileStream stream = fInfo.Open(FileMode.Append, FileAccess.Write);
                    stream.Close();
                }

                if (recursive)
                {
                    DirectoryInfo[] dInfos = folder.GetDirectories();

                    foreach(DirectoryInfo dInfo in dInfos)
                    {
                        // Stops at the first subfolder that fails, leaving errorMsg from that
                        // folder.
                        if (!TouchFolder(dInfo, true))
                        {
                            return false;
                        }
                    }
                }
            } 
            catch (Exception e)
            {
                errorMsg = e.Message;
                return false;
            }            

            return true;
        }

        public bool MoveFile(string file, string destinationDir)
        {
            bool retVal = true;
            if (IsReadOnly(destinationDir))
            {
                errorMsg = destinationDir + StringsLib.S00036;
                retVal = false;
            }
            else
            {
                // A bare drive such as "D:" gets a backslash so Path.Combine builds "D:\name"
                // rather than a drive-relative path.
                if (destinationDir.EndsWith(":"))
                {
                    destinationDir += @"\";
                }

                try
                {
                    string fileToBeMoved = Path.Combine(destinationDir,
                        Path.GetFileName(file));
                    // do not allow a folder or a file copy onto the container itself
                    if (String.Compare(file, fileToBeMoved, true) != 0)
                    {
                        // Copy, then delete (protected by security privileges)
                        if (File.Exists(fileToBeMoved))
                        {
                            File.Delete(fileToBeMoved);
                        }
                        File.Copy(file, fileToBeMoved);
                        File.Delete(file);
                    }
                }
                catch (IOException e)
                {
                    errorMsg = e.Message;
                    retVal = false;
                }
                catch (UnauthorizedAccessException e)
                {
                    errorMsg = e.Message;
                    retVal = false;
                }
            }
            return retVal;
        }

        public static bool IsReadOnly(string destination)
        {
            bool isReadOnly = false;
            // Writability is probed by creating and deleting a fixed-name file; any creation
            // failure counts as read-only.
            string testFile = destination + "\\lk423j4dklh23i4u.axs";  // Ok on all systems...

            try
            {
                FileStream stream = File.Create(testFile);
                stream.Close();
            }
            catch (Exception)
            {
                isReadOnly = true;
            }

            try
            {
                File.Delete(testFile);
            }
            catch (IOException)
            {
            }

            return isReadOnly;
        }

        /// <summary>
        /// Get the short pathname of the directory used by Folder Crypt
        /// in order to store .axs files.
        /// </summary>
        public static string TempDir
        {
            get
            {
                return Application.LocalUserAppDataPath;
            }
        }

        /// <summary>
        /// Clear local user application temp directory
        /// from any .axs files remained from a previous session.
        /// </summary>
        public static void ClearTempDir()
        {
            try 
            {
                DirectoryInfo localAppFc = new DirectoryInfo(TempDir);
                // Deletes every file in the per-user data folder, not only leftover temp archives;
                // an IOException stops the loop quietly.
                FileInfo[] fileToBeDeleted = localAppFc.GetFiles();
				
                foreach (FileInfo fInfo in fileToBeDeleted)
                {
                    fInfo.Delete();
                }
            } 
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Append to TempDir a proper archive filename.
        /// </summary>
        /// <param name="archivePath">Archive fullpath.</param>
        /// <returns>Temp filename fullpath.</returns>
        public static string BuildTempDirPath(string archivePath)
        {
            StringBuilder appendTmpNameBuilder = new StringBuilder(TempDir); 
            appendTmpNameBuilder.Append("\\"); 
            appendTmpNameBuilder.Append(Path.GetFileName(archivePath));
            appendTmpNameBuilder.Append(".tmp");

            return appendTmpNameBuilder.ToString();
        }

        /// <summary>
        /// Create a Zip Solid archive from a folder.
        /// </summary>
        /// <param name="sourceFolder">Folder to be archived.</param>
        /// <param name="cbp">For GUI-supported operations, use Callback (if null, GUI not supported).</param>
        /// <param name="recurseSubdirs">Recursive archive or not.</param>
        /// <param name="compressionLevel">Zip solid archive internal compresion level.</param>
        /// <returns>Size in KB of the solid archive, or -1 on failure.</returns>
        protected int CreateSolidArchive(string sourceFolder, CallbackPoint cbp,
            bool recurseSubdirs, int compressionLevel)
        {
            int archiveSizeKB = -1;
            try
            {
                // temp filename
                string solidFilename = BuildTempDirPath(sourceFolder);

                if (!recurseSubdirs)
                {
                    zip.CreateSolidArchive(sourceFolder, solidFilename, cbp, compressionLevel);
                }
                else
                {
                    // the folder to be encrypted is the same of the archive)
                    DirectoryInfo parent = new DirectoryInfo(sourceFolder);
                    zip.CreateSolidArchive(solidFilename, parent, cbp, compressionLevel);
                }

                FileInfo solidFileInfo = new FileInfo(solidFilename);
                if (solidFileInfo.Exists)
                {
                    // Returns the solid archive size in KB, so an archive under 1024 bytes gives 0;
                    // only -1 means failure.
                    archiveSizeKB = (int)(solidFileInfo.Length / 1024);
                }

                AppendToLog(zip.OperationsLog, this.operationsLog);
            }
            catch (Exception ex)
            {
                this.operationsLog.Add(StringsLib.S00037 + ex.Message);
                archiveSizeKB = -1; // Display a zero bar with this value
            }
            return archiveSizeKB;
        }
        
        /// <summary>
        /// Encrypt a folder, by building a solid archive first, then encrypting it.
        /// </summary>
        /// <param name="archive">Metadata container archive.</param>
        /// <param name="cbp">Interface providing GUI updates.</param>
        /// <returns>True if the encryption operations were successfull.</returns>
        protected bool Encrypt(ArchiveInfo archive, CallbackPoint cbp)
        {
            bool retVal = false;

            // Archive source folder
            DirectoryInfo srcDir = new DirectoryInfo(archive.SourcePath);
            // Encrypted AXS filename
            string axsFile = archive.FullName;

            int tempSize = CreateSolidArchive(srcDir.FullName, cbp, archive.Recurse, archive.Metadata.CompressionLevel);
            
            if (tempSize >= 0)
            {
                // file nr update
                int nrOfFiles = zip.FileCount;
                archive.Metadata.NrOfFiles = nrOfFiles;

                // Negative values appear to switch the progress callback to a new phase; here half
                // the archive size in KB is passed with a status text.
                cbp(-tempSize/2, StringsLib.S00038);

                // encrypt archive
                if (EncryptSolidArchive(archive, cbp))
                {
                    // deleting original data
                    if (zip.IsSolidArchiveValid(axsFile))
                    {
                        // DELETING ORIGINAL FILE(S) ?
                        if (archive.DeleteOriginal)
                        {
                            string msgTitle = StringsLib.S00040;
                            if (archive.Shredding != AvailableShred.NoShred)
                            {
                                msgTitle = StringsLib.S00039;
                            }
                            int counter = FolderFileCount(srcDir, archive.Recurse);
                            cbp(-counter, msgTitle);

                            // new Deleter instance allows deletion operation to be monitored
                            Deleter fDel = new Deleter(archive.Shredding, this.operationsLog);
                            if (archive.Recurse)
                            {
                                fDel.DeleteFolderRecurse(srcDir, cbp);
                            }
                            else
                            {
                                fDel.DeleteFilesOnlyRecurse(srcDir, cbp);
                            }
                        }

                        retVal = true; // no more need to move AXS file
                    }
                    else
                    {
                        this.errorMsg = StringsLib.S00041 + axsFile + StringsLib.S00042;           
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Given a Zip solid archive (temp name), encrypt it 
        /// into the archive file.
        /// </summary>
        /// <param name="archive">Metadata container archive.</param>
        /// <param name="cbp">For GUI-supported encryption.</param>
        /// <returns>True if the encryption operations were successfull.</returns>
        protected bool EncryptSolidArchive(ArchiveInfo archive, CallbackPoint cbp)
        {
            bool retVal = true;

            try
            {
                // encrypted AXS filename
                string axsFile = archive.FullName;
                // Encryption Algorithm
                IStreamAlgorithm algorithm = archive.Metadata.Algorithm;
                string password = archive.Password;
                // Temporary Solid Archive fullpathName
                string tempSolidFilename = BuildTempDirPath(archive.SourcePath);

                // start Encrypt operation
                this.operationsLog.Add(StringsLib.S00043 + axsFile + StringsLib.S00044 + algorithm.ToString() + "...");
                if (File.Exists(tempSolidFilename))
                {
                    StreamCrypter c = new StreamCrypter(algorithm);
                    c.GenerateKeys(password);
                    this.operationsLog.Add(StringsLib.S00045);
                    c.EncryptDecrypt(tempSolidFilename, axsFile, true, cbp);
                    
                        // cleanup temp files
                        try
                        {
                            // The unencrypted temp archive is removed right after encryption; a
                            // failure is only logged and the archive still counts as encrypted.
                            File.Delete(tempSolidFilename);
                        }
                        catch (IOException u)
                        {
                            this.operationsLog.Add(StringsLib.S00020 + tempSolidFilename + ": " + u.Message);
                        }
                }
                else
                {
                    this.errorMsg = StringsLib.S00046 + tempSolidFilename;
                    this.operationsLog.Add(this.errorMsg);
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                this.errorMsg = ex.Message;
                operationsLog.Add(StringsLib.S00047 + ex.Message);
            }

            return retVal;
        }

        private static int CountFiles(DirectoryInfo dir, ref int sum, bool recursive)
        {
            if (!dir.Exists)
            {
                throw new ArgumentException(StringsLib.S00048 + dir.ToString());
            }

            FileInfo[] files = dir.GetFiles();
            sum += files.Length;

            if (recursive)
            {
                DirectoryInfo[] dirs;
                dirs = dir.GetDirectories();

                foreach (DirectoryInfo d in dirs)
                {
                    CountFiles(d, ref sum, true);
                }
            }

            return sum;
        }

        private static long ComputeSize(string sourcePath)
        {
            long size = 0;
            try 
            {
                // Unreadable folders stop the sum at that point and return the partial size, with
                // no error reported.
                size = SingleFolderSize(sourcePath);

                var foldersInside = new DirectoryInfo(sourcePath)
                    .GetDirectories();

                foreach(var di in foldersInside)
                {
                    // recursion
                    size += ComputeSize(di.FullName);
                }
            }
            catch(Exception){}

            return size;
        }

        private static long SingleFolderSize(string sourcePath)
        {
            long size = 0;
            try 
            {
                var filesInside = new DirectoryInfo(sourcePath)
                    .GetFiles();

                foreach(var fi in filesInside)
                {
                    size += fi.Length;
                }
            }
            catch(Exception){}

            return size;
        }
    }
}
