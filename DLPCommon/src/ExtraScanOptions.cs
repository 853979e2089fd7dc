/*
 * Holds per-scan limits that FSTreeWalker reads: a folder depth cap, a file size cap and a
 * selection of file types, plus per-pattern hit caps. Every property setter stores the value and
 * then raises OnChanged with the property's name, so one listener can follow any edit. The size
 * and type limits start switched on and the depth limit starts off.
 */
using System;
using System.Collections.Generic;

namespace DLPCommon
{
    [Serializable]
    public class ExtraScanOptions
    {
        public delegate void OnChangedHandler(string propName);
        public Guid ScanId { get; set; }

        /// <summary>
        /// Depth counts from the scanned root, whose direct subfolders are level 1. With
        /// IsLimitDepth true and LimitDepthValue 0, only the root folder's own files are walked.
        /// </summary>
        bool _isLimitDepth;
        uint _limitDepthValue;

        /// <summary>
        /// FSTreeWalker applies the size cap only while this flag is true and FileSizeLimitValue is
        /// above zero, so a value of 0 switches the cap off. The cap is compared against each
        /// file's length.
        /// </summary>
        bool _isFileSizeLimit = true;
        long _fileSizeLimitValue = 2097152;

        /// <summary>
        /// FSTreeWalker builds its include-extension list only while this flag is true and
        /// SelectedTypesList is non-empty.
        /// </summary>
        bool _isLimitByTypes = true;
        string _limitByTypesValue = "1";

        /// <summary>
        /// Each entry's Value holds semicolon-separated patterns such as "*.doc;*.pdf".
        /// FSTreeWalker keeps the text after the first dot of each pattern.
        /// </summary>
        List<SerializableKeyValuePair> _selectedTypesList = new List<SerializableKeyValuePair>();
        List<SerializableKeyValuePair> _additionalDocumentCategoriesList = new List<SerializableKeyValuePair>();

        ulong _maxHitsPerFileForPattern;
        ulong _maxCutOffFilesForPattern;

        public ExtraScanOptions()
        {
        }

        public bool IsLimitDepth
        {
            get { return _isLimitDepth; }
            set { _isLimitDepth = value; NotifyPropChanged("IsLimitDepth"); }
        }

        public uint LimitDepthValue
        {
            get { return _limitDepthValue; }
            set { _limitDepthValue = value; NotifyPropChanged("LimitDepthValue"); }
        }


        public bool IsFileSizeLimit
        {
            get { return _isFileSizeLimit; }
            set { _isFileSizeLimit = value; NotifyPropChanged("IsFileSizeLimit"); }
        }

        public long FileSizeLimitValue
        {
            get { return _fileSizeLimitValue; }
            set { _fileSizeLimitValue = value; NotifyPropChanged("FileSizeLimitValue"); }
        }

        public bool IsLimitByTypes
        {
            get { return _isLimitByTypes; }
            set { _isLimitByTypes = value; NotifyPropChanged("IsLimitByTypes"); }
        }

        public string LimitByTypesValue
        {
            get { return _limitByTypesValue; }
            set { _limitByTypesValue = value; NotifyPropChanged("LimitByTypesValue"); }
        }

        public List<SerializableKeyValuePair> SelectedTypesList
        {
            get { return _selectedTypesList; }
            set { _selectedTypesList = value; NotifyPropChanged("SelectedTypesList");  }
        }

        public List<SerializableKeyValuePair> AdditionalDocumentCategoriesList
        {
            get { return _additionalDocumentCategoriesList; }
            set { _additionalDocumentCategoriesList = value; NotifyPropChanged("AdditionalDocumentCategoriesList"); }
        }

        public ulong MaxHitsPerFileForPattern
        {
            get { return _maxHitsPerFileForPattern; }
            set { _maxHitsPerFileForPattern = value; NotifyPropChanged("MaxHitsPerFileForPattern"); }
        }

        public ulong MaxCutOffFilesForPattern
        {
            get { return _maxCutOffFilesForPattern; }
            set { _maxCutOffFilesForPattern = value; NotifyPropChanged("MaxCutOffFilesForPattern"); }
        }

        public event OnChangedHandler OnChanged;

        /// <summary>
        /// The handler runs synchronously on the thread that called the setter, and only when
        /// something is subscribed.
        /// </summary>
        public void NotifyPropChanged(string propName)
        {
            if (OnChanged != null)
                OnChanged(propName);
        }
    }
}
