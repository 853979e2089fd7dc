/*
 * Walks a single file or a directory tree depth-first through ZetaLongPaths types and hands each
 * kept file and visited folder to callbacks the caller supplies. Files are filtered by zero size,
 * include list, exclude list and size cap. Callers call SetExcludeExtensions and
 * SetExtraScanOptions before Execute. Most per-item errors are logged and skipped, so one bad
 * entry does not stop the walk. FSTreeWalkerAbortedException is rethrown from every handler and
 * listing step, so a callback can cancel the whole walk with it, and certain listing failures end
 * the walk the same way.
 */
using System;
using System.Collections.Generic;
using ZetaLongPaths;
using ZetaLongPaths.Native;

namespace DLPCommon
{
    /// <summary>
    /// Raised by a callback to cancel the walk, or by TraverseDirectory when a listing fails with
    /// certain native error codes. Every recursion level rethrows it, so it reaches the caller of
    /// Execute.
    /// </summary>
    public class FSTreeWalkerAbortedException : Exception
    {
        public enum Reasons
        {
            UserCancelled,
            PathNotAccessible,
            /// <summary>
            /// ManualAbort has the same value as UserCancelled, so the two compare equal.
            /// </summary>
            ManualAbort = UserCancelled
        };
        public FSTreeWalkerAbortedException(string message) : base(message) 
        {
            Reason = Reasons.UserCancelled;
        }
        /// <summary>
        /// This constructor sets Reason explicitly, whereas the one-argument constructor defaults
        /// it to UserCancelled.
        /// </summary>
        public FSTreeWalkerAbortedException(string message, Reasons reason)
        {
            Reason = reason;
        }

        public Reasons Reason { get; set; }
    }

    public class PathNotAccessibleException : Exception
    {
        public PathNotAccessibleException(string path, int errorCode = 0, string errorMessage = "") :base(errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
            Path = path;
        }

        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string Path { get; set; }

        /// <summary>
        /// The message is built from ErrorCode and ErrorMessage and leaves Path out. For example,
        /// code 0 with "Path does not exist" reads "Error 0: Path does not exist".
        /// </summary>
        public override string Message
        {
            get { return string.Format("Error {0}: {1}", ErrorCode, ErrorMessage); }
        }
     }

    public class FSTreeWalker
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        public delegate void OnFileHandler(ZlpFileInfo file);
        public delegate void OnDirectoryHandler(ZlpDirectoryInfo dir);
        public delegate void OnDirectorySizeCalculatedHandler(ZlpDirectoryInfo dir, long size);
        private List<string> _excludeExtenstions;
        private List<string> _includeExtenstions;
        private ExtraScanOptions _extraScanOptions;
        public OnFileHandler OnFile { get; set; }
        public OnDirectoryHandler OnDirectory { get; set; }
        public OnDirectorySizeCalculatedHandler OnDirectorySizeCalculated { get; set; }
        public void SetExcludeExtensions(List<string> extensions)
        {
            _excludeExtenstions = extensions;
        }

        /// <summary>
        /// Rebuilds the include list on each call. The list is reset to null, which means no type
        /// filter, unless type limiting is on with a non-empty selection. Example: Value
        /// "*.doc;*.Pdf" splits into "*.doc" and "*.Pdf", giving ".DOC" and ".PDF", and "*.tar.gz"
        /// yields only ".TAR". A pattern without a dot adds nothing, and if no pattern has a dot
        /// the list stays empty rather than null, which rejects every file.
        /// </summary>
        public void SetExtraScanOptions(ExtraScanOptions extraScanOptions)
        {
            _extraScanOptions = extraScanOptions;
            _includeExtenstions = null;
            if (_extraScanOptions != null &&
                _extraScanOptions.IsLimitByTypes &&
                _extraScanOptions.SelectedTypesList != null &&
                _extraScanOptions.SelectedTypesList.Count > 0)
            {
                _includeExtenstions = new List<string>();
                foreach (var customTypesKvp in _extraScanOptions.SelectedTypesList)
                {
                    var temp = customTypesKvp.Value.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var tSubtemp in temp)
                    {
                        var tSubSubtemp = tSubtemp.Split(new char[] {'.'});
                        if (tSubSubtemp.Length > 1)
                        {
                            _includeExtenstions.Add("."+ tSubSubtemp[1].ToUpper());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order: zero length, include list, exclude list, then size cap. The
        /// first check that rejects the file decides the result, and each rejection is logged.
        /// </summary>
        private bool IsExcluded(ZlpFileInfo file)
        {
            if (file.GetLength() == 0)
            {
                logger.Warn("File '{0}' has been excluded due to zero size", file.FullName);
                return true;
            }

            bool ret = false;

            if (_includeExtenstions != null)
            {
                // The upper-cased extension is compared with the upper-cased list. With the list
                // {".DOC"}, "a.doc" has Extension ".doc", which becomes ".DOC", so it passes,
                // while "a.txt" is rejected.
                var includeExt = _includeExtenstions.Find((o) => o == file.Extension.ToUpper());
                if (string.IsNullOrEmpty(includeExt))
                {
                    logger.Warn("File '{0}' has been excluded because its extension wasn't found in include list", file.FullName);
                    ret = true;
                }
            }

            if (!ret && _excludeExtenstions != null)
            {
                foreach (string ext in _excludeExtenstions)
                {
                    // The exclude match ignores case under the current culture, so an entry ".pdf"
                    // also rejects "X.PDF".
                    if (file.Extension.Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                    {
                        ret = true;
                        logger.Warn("File '{0}' has been excluded by extension & exclude list", file.FullName);
                        break;
                    }
                }
            }

            if (ret)
            {
                return ret;
            }

            // A file whose length cannot be read counts as size 0 and passes this check. With a
            // cap of 2097152, a file of length 2097153 is rejected and one of exactly 2097152 is
            // kept.
            if (_extraScanOptions != null && _extraScanOptions.IsFileSizeLimit && _extraScanOptions.FileSizeLimitValue > 0)
            {
                long fileSize = 0;
                try
                {
                    fileSize = file.GetLength();
                }
                catch
                {
                    fileSize = 0;
                }

                if (fileSize > 0 && fileSize > _extraScanOptions.FileSizeLimitValue)
                {
                    logger.Info("File Size limit reached: {0}, skipping folder: {1}", _extraScanOptions.FileSizeLimitValue, file.Name);
                    ret = true;
                }

            }
            return ret;
        }

        /// <summary>
        /// A single file goes through the same filters as files found while walking. The callback
        /// gets a new ZlpFileInfo for the same full path, and no directory or size callbacks fire.
        /// </summary>
        public void Execute(ZlpFileInfo fileInfo)
        {
            if (!IsExcluded(fileInfo) && OnFile != null)
            {
                OnFile(new ZlpFileInfo(fileInfo.FullName));
            }
        }

        /// <summary>
        /// The root folder is reported before its contents and is walked at level 0. Unlike the
        /// subfolder callbacks, an exception from this OnDirectory call is not caught here.
        /// </summary>
        public void Execute(ZlpDirectoryInfo dirInfo)
        {
            if (OnDirectory != null)
            {
                OnDirectory(dirInfo);
            }
            TraverseDirectory(dirInfo, 0);
        }

        /// <summary>
        /// The path is tested as a directory first and then as a file. If it is neither, the method
        /// throws PathNotAccessibleException with code 0.
        /// </summary>
        public void Execute(string path)
        {
            if (ZlpDirectoryInfo.IsExists(path))
            {
                Execute(new ZlpDirectoryInfo(path));
            } else if (ZlpFileInfo.IsExists(path))
            {
                Execute(new ZlpFileInfo(path));
            } else
            {
                throw new PathNotAccessibleException(path, 0, "Path does not exist");
            }
        }    

        /// <summary>
        /// Handles one folder in order: list its files, filter and report each, report the summed
        /// size, then list its subfolders and recurse into each allowed one at level+1. A failed
        /// listing leaves the array null, so that step is skipped and the walk goes on. Only native
        /// codes 53 and 64 turn the failure into a PathNotAccessible abort.
        /// </summary>
        private void TraverseDirectory(ZlpDirectoryInfo info, uint level)
        {
            ZlpFileInfo[] files = null;
            try
            {
                logger.Debug("Getting files list for '{0}'", info.FullName);
                files = info.GetFiles();
            } catch (ZlpIOException exf)
            {
                logger.Error("Exception on retrieving files list from {0}: {1}", info.FullName, exf.Message);
                if (exf.NativeErrorCode == 53 || exf.NativeErrorCode == 64)
                {
                    throw new FSTreeWalkerAbortedException(info.FullName, FSTreeWalkerAbortedException.Reasons.PathNotAccessible);
                }   
            } catch (FSTreeWalkerAbortedException)
            {
                throw;
            }
            catch (Exception exf)
            {
                logger.Error("Error on retrieving files list from {0}: {1}", info.FullName, exf.Message);
            }

            string strFile = null;
            try
            {
                if (files != null)
                {
                    // The sum covers every file whose length could be read, including excluded
                    // ones, and leaves out subfolders. Files of 10, 0 and 5000 give 5010, even
                    // though the zero-length file is not reported.
                    long sizeAccumulator = 0;
                    foreach (var file in files)
                    {
                        strFile = file.FullName;
                        long fileLength;
                        try
                        {
                            fileLength = file.Length;
                        }
                        catch (Exception exl)
                        {
                            logger.Error("Error on reading length of file {0}: {1}", strFile, exl.Message);
                            // A file whose length cannot be read is neither summed nor passed to
                            // the filters.
                            continue;
                        }
                        sizeAccumulator += fileLength;
                        if (!IsExcluded(file) && OnFile != null)
                        {
                            try
                            {
                                OnFile(file);
                            } catch (FSTreeWalkerAbortedException)
                            {
                                throw;
                            } catch (Exception exf)
                            {
                                logger.Error("Error in TraverseDirectory.OnFile handler for file {0}, {1}", strFile, exf);
                            }
                        }
                    }

                    // This fires whenever the file list was obtained, including an empty list,
                    // which reports size 0.
                    if (OnDirectorySizeCalculated != null)
                    {
                        OnDirectorySizeCalculated(info, sizeAccumulator);
                    }
                }
            }catch (FSTreeWalkerAbortedException)
            {
                throw;
            }
            catch (Exception exf)
            {
                // An unexpected error here, for example from the filters or the size callback,
                // ends this folder's file loop, but the subfolder step below still runs.
                logger.Error("Error in TraverseDirectory.OnFile handler for file {0}, {1}", strFile, exf);
            }

            ZlpDirectoryInfo[] subDirs = null;

            try
            {
                logger.Debug("Getting directories list for '{0}'", info.FullName);
                subDirs = info.GetDirectories();
            }
            catch (ZlpIOException exf)
            {
                logger.Error("Exception on retrieving directories list from {0}: {1}", info.FullName, exf.Message);
                if (exf.NativeErrorCode == 53 || exf.NativeErrorCode == 64)
                {
                    throw new FSTreeWalkerAbortedException(info.FullName, FSTreeWalkerAbortedException.Reasons.PathNotAccessible);
                }
            }
            catch (FSTreeWalkerAbortedException)
            {
                throw;
            }
            catch (Exception exf)
            {
                logger.Error("Error on retrieving subdirectories list from {0}: {1}", info.FullName, exf);
            }

            string strSubdir = null;
            try
            {
                if (subDirs != null)
                {
                    // Children sit one level deeper than this folder. With IsLimitDepth true and
                    // LimitDepthValue 2, subfolders at levels 1 and 2 are walked and level-3
                    // folders are skipped without a callback.
                    uint currentLevel = level + 1;
                    foreach (var subDir in subDirs)
                    {
                        strSubdir = subDir.FullName;
                        FileAttributes subDirAttributes;
                        try
                        {
                            subDirAttributes = subDir.GetAttributes();
                        }
                        catch (Exception exa)
                        {
                            logger.Error("Error on reading attributes of directory {0}: {1}", strSubdir, exa.Message);
                            // A folder whose attributes cannot be read is skipped entirely, with
                            // no callback and no recursion.
                            continue;
                        }
                        if (_extraScanOptions != null &&
                            _extraScanOptions.IsLimitDepth &&
                            currentLevel > _extraScanOptions.LimitDepthValue)
                        {
                            logger.Info("Folder depth limit reached: {0}, skipping folder: {1}", _extraScanOptions.LimitDepthValue, subDir.FullName);
                        }
                        else if ((subDirAttributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                        {
                            // Reparse points such as junctions and symbolic links are not
                            // followed, so a link pointing back into the tree cannot make the walk
                            // loop.
                            logger.Warn("Reparse point: {0}, skipping.. ", subDir.FullName);
                        }
                        else
                        { 
                            if (OnDirectory != null)
                            {
                                try
                                {
                                    OnDirectory(subDir);
                                } catch (FSTreeWalkerAbortedException)
                                {
                                    throw;
                                } catch (Exception exf)
                                {
                                    logger.Error("Error in TraverseDirectory.OnDirectory handler for directory {0}: {1} ", strSubdir, exf.Message);
                                }

                            }

                         // Recursion still happens when OnDirectory threw an error other than an
                         // abort, because that error was only logged. The recursion depth equals
                         // the folder depth.
                         TraverseDirectory(subDir, currentLevel);
                        }
                    }
                }
            }
            catch (FSTreeWalkerAbortedException)
            {
                throw;
            }
            catch (Exception exf)
            {
                logger.Error("Error in TraverseDirectory.OnDirectory handler for directory {0}: {1} ", strSubdir, exf);
            }       
        }
    }
}
