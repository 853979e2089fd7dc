using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Text;
using NLog;

namespace DLPConsoleWPF.Common
{
    /// <summary>
    /// Lazily created singleton that holds the category and exclude lists read from .lst files
    /// beside the executable.
    /// </summary>
    internal class LocalStoredConfig
    {
        static volatile LocalStoredConfig instance;
        static object syncRoot = new Object();

        const string CATEGORIES_FILE = "docCategories.lst";
        const string CATEGORIES_COMMENT = "@File format:\n@ '@' - comment\n@ <Risk> : <Category Name>, <*.ext1, *.ext2 .. e.t.c.>";

        const string ADDITIONAL_CATEGORIES_FILE = "customDocCategories.lst";
        const string ADDITIONAL_CATEGORIES_COMMENT = "@File format:\n@ '@' - comment\n@ <Risk> : <Category Name>, <*.ext1, *.ext2 .. e.t.c.>";

        const string EXCLUDELIST_FILE = "excludeFiles.lst";
        const string EXCLUDELIST_COMMENT = "@ File format:\n@ '@' - comment\n@ just list of extensions one per line";
        const string COMMENT_LABEL = "@";
        int _catHash = 0;
        int _extHash = 0;
        List<string> _categories = null;
        Dictionary<string, string> _additionalDocumentCategories = null;
        List<string> _excludeExtensions = null;
        static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        private LocalStoredConfig()
        {
            _categories = LoadCategories();
            _excludeExtensions = LoadExcludeList();
        }

        public static LocalStoredConfig Instance
        {
            get
            {
                // Double-checked locking. The field is volatile so a second thread never sees a
                // partly built instance.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new LocalStoredConfig();
                    }
                }

                return instance;
            }
        }

        public string GetSelfPath()
        {
            string selfLocation = "";
            string path = "";

            try
            {
                selfLocation = Assembly.GetExecutingAssembly().Location;
                path = Path.GetDirectoryName(selfLocation);
            }
            catch (PathTooLongException)
            {
            }
            // Returns "" if the assembly path is too long.
            return path;
        }

        public void Save()
        {
            SaveCategories();
            SaveExcludeList();
        }

        /// <summary>
        /// Writes only when the hash differs from the one taken at load. The comment header is
        /// written first so reloading drops it.
        /// </summary>
        void SaveCategories()
        {
            if (IsCategoriesChanged)
            {
                try
                {
                    List<string> data = new List<string> { CATEGORIES_COMMENT };
                    data.AddRange(_categories);
                    File.WriteAllLines(String.Format(@"{0}\{1}", GetSelfPath(), CATEGORIES_FILE), data);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
        }
        void SaveExcludeList()
        {
            if (IsExcludeListChanged)
            {
                try
                {
                    List<string> data = new List<string>{EXCLUDELIST_COMMENT };
                    data.AddRange(_excludeExtensions);
                    File.WriteAllLines(String.Format(@"{0}\{1}", GetSelfPath(), EXCLUDELIST_FILE), data);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
        }

        public bool IsCategoriesChanged { get { return _catHash != GetHash(_categories); } }
        public bool IsExcludeListChanged { get { return _extHash != GetHash(_excludeExtensions); } }
        public bool IsChanged { get { return IsCategoriesChanged || IsExcludeListChanged; } }

        public List<string> Categories
        {
            get
            {
                // While there are no unsaved changes, each read reloads from disk. Once the list
                // differs from the loaded hash, the in-memory copy is returned until Save or
                // CancelChanges.
                if (!IsCategoriesChanged)
                    _categories = LoadCategories();
                return _categories;
            }
            set
            {
                _categories = value;
            }
        }



        public Dictionary<string, string> AdditionalDocumentCategories
        {
            get
            {
                if (_additionalDocumentCategories == null)
                    _additionalDocumentCategories = LoadAdditionalDocumentCategories();

                return _additionalDocumentCategories;
            }
            set
            {
                // The setter writes the file immediately.
                _additionalDocumentCategories = value; SaveAdditionalDocumentCategories();
            }
        }

        public List<string> ExcludeExtensions
        {
            get
            {
                if (!IsExcludeListChanged)
                    // get fresh copy
                    _excludeExtensions = LoadExcludeList();
                return _excludeExtensions;
            }
            set
            {
                _excludeExtensions = value;
            }
        }

        List<string> LoadCategories()
        {
            List<string> result = LoadData(CATEGORIES_FILE);
            _catHash = GetHash(result);
            return result;
        }

        Dictionary<string, string> LoadAdditionalDocumentCategories()
        {
            List<string> data = LoadData(ADDITIONAL_CATEGORIES_FILE);

            Dictionary<string, string> result = new Dictionary<string, string>();

            try
            {
                foreach (string l in data)
                {
                    if (!String.IsNullOrEmpty(l))
                    {
                        // Commas become semicolons before splitting, so the key ends at the first
                        // ',' or ';'. For example, "Finance,*.xls,*.xlsx" gives key "Finance" and
                        // value "*.xls;*.xlsx". For a repeated key, the first line wins.
                        string[] kv = l.Replace(',', ';').Split(new char[] { ';' }, 2);
                        if (kv.Length > 1 && !result.ContainsKey(kv[0]))
                        {
                            result.Add(kv[0], kv[1]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return result;
        }


        void SaveAdditionalDocumentCategories()
        {
            try
            {
                List<string> data = new List<string>();
                foreach (KeyValuePair<string, string> kvp in _additionalDocumentCategories)
                {
                    // This reverses the load step: "*.xls;*.xlsx" is written back as
                    // "Finance,*.xls,*.xlsx".
                    data.Add(String.Format("{0},{1}", kvp.Key, kvp.Value.Replace(';', ',')));
                }

                {
                    List<string> lines = new List<string> {ADDITIONAL_CATEGORIES_COMMENT};
                    lines.AddRange(data);
                    File.WriteAllLines(String.Format(@"{0}\{1}", GetSelfPath(), ADDITIONAL_CATEGORIES_FILE), lines);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }

        public void AddAdditionalDocumentCategory(string cat, string ext)
        {
            string exts;
            bool res = false;

            if (AdditionalDocumentCategories.TryGetValue(cat, out exts))
            {
                // A whole-entry test against the stored extension list.
                if (!exts.Split(',', ';').Select(x => x.Trim()).Contains(ext))
                {
                    exts += "," + ext;
                    AdditionalDocumentCategories[cat] = exts;
                    res = true;
                }
            }
            else
            {
                AdditionalDocumentCategories.Add(cat, ext);
                res = true;
            }

            if (res)
                SaveAdditionalDocumentCategories();
        }

        public bool IsAdditionalDocumentCategoryRegistered(string cat, string ext)
        {
            string exts;

            if (!AdditionalDocumentCategories.TryGetValue(cat, out exts))
                return false;

            return exts.Split(',', ';').Select(x => x.Trim()).Contains(ext);
        }

        /// <summary>
        /// Starts from the list object's reference hash, so assigning a new list counts as a change
        /// even with equal contents. In-place edits are caught by XOR-ing the string hashes. A null
        /// list gives -1.
        /// </summary>
        int GetHash(IEnumerable<string> data)
        {
            if (data == null)
                return -1;

            int hash = data.GetHashCode();
            foreach (string s in data)
            {
                hash = hash ^ s.GetHashCode();
            }
            return hash;
        }

        List<string> LoadExcludeList()
        {
            List<string> result = LoadData(EXCLUDELIST_FILE);

            _extHash = GetHash(result);
            return result;
        }

        List<string> LoadData(string fileName)
        {
            List<string> l = new List<string>();

            try
            {
                // A missing or unreadable file yields an empty list. Lines whose trimmed text
                // starts with '@' are dropped. Files are read as UTF-8, which File.WriteAllLines
                // writes.
                l = File.ReadAllLines(String.Format(@"{0}\{1}", GetSelfPath(), fileName), Encoding.UTF8).Where(x => !x.Trim().StartsWith(COMMENT_LABEL)).ToList();
            }
            catch { }

            return l;
        }

        /// <summary>
        /// Reloading also resets both hashes, so the change flags go false.
        /// </summary>
        public void CancelChanges()
        {
            // reload data from files again
            _categories = LoadCategories();
            _excludeExtensions = LoadExcludeList();
        }
    }
}
