/*
 * Keeps running totals while a share is profiled and passes two events on to listeners. Nothing
 * here writes to ProfilingResults except Clear, so callers add the CategoryResults entries. Files
 * outside every category only raise the "other" counters. Each processed folder is counted before
 * FolderProcessed is raised. Clear resets the totals but keeps StartTime and both handlers. The
 * handlers are XmlIgnore, so only the totals and StartTime reach the stored XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ZetaLongPaths;

namespace DLPConsoleWPF.Core
{
    /// <summary>
    /// What profiling found in a share: per document category the number and size of its files,
    /// and the files and folders outside every category. Stored as XML in Share.SerializedProfile.
    /// </summary>
    public class ShareProfile
    {
        public class CategoryResults
        {
            /// <summary>
            /// XmlSerializer needs this public parameterless constructor to rebuild entries when it
            /// reads a stored profile.
            /// </summary>
            public CategoryResults()
            {
            }

            public CategoryResults(DocumentCategory documentCategory)
            {
                DocumentCategory = documentCategory;
            }

            public DocumentCategory DocumentCategory { get; set; }
            public int DocumentsCount { get; set; }
            public decimal DocumentsSize { get; set; }
        }

        public delegate void ProfilingDocumentFoundHandler(ZlpFileInfo document, decimal categorySize);
        public delegate void FolderProcessedHandler(ZlpDirectoryInfo folder);

        /// <summary>
        /// The property exposes only a getter, so XmlSerializer fills this same list by adding to
        /// it when deserializing.
        /// </summary>
        private readonly List<CategoryResults> _profilingResults = new List<CategoryResults>();

        public DateTime StartTime { get; set; }
        public List<CategoryResults> ProfilingResults { get { return _profilingResults; } }
        public long OtherFilesCount { get; set; }
        public decimal OtherFilesSize { get; set; }
        public int DirectoriesCount { get; set; }

        /// <summary>
        /// Delegates cannot be serialized, so both handlers stay out of the XML.
        /// </summary>
        [XmlIgnore]
        public ProfilingDocumentFoundHandler ProfilingDocumentFound { get; set; }

        [XmlIgnore]
        public FolderProcessedHandler FolderProcessed { get; set; }

        public void Clear()
        {
            _profilingResults.Clear();
            OtherFilesCount = 0;
            OtherFilesSize = 0;
            DirectoriesCount = 0;
        }

        /// <summary>
        /// The profiler has already added the file to its categories' counts.
        /// </summary>
        public void OnProfilingDocumentFound(ZlpFileInfo document, decimal categorySize)
        {
            // The handler is copied first, so a handler set to null on another thread between the
            // check and the call cannot raise a NullReferenceException.
            var handler = ProfilingDocumentFound;
            if (handler != null)
                handler(document, categorySize);
        }

        public void OnNonProfilingDocumentFound(ZlpFileInfo document, long size)
        {
            // Two other files of 100 and 250 bytes give OtherFilesCount 2 and OtherFilesSize 350.
            OtherFilesCount += 1;
            OtherFilesSize += size;
        }

        public void OnFolderProcessed(ZlpDirectoryInfo folder)
        {
            // The folder is counted before the handler runs, so a listener already sees it in
            // DirectoriesCount.
            DirectoriesCount += 1;
            var handler = FolderProcessed;
            if (handler != null)
                handler(folder);
        }
    }
}
