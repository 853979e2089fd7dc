/*
 * Holds scan settings plus include and exclude lists of file extensions, and decides whether a
 * file name's extension may be scanned. LoadFileTypes must run first: it clears both lists, fills
 * them from a text file of include=... and exclude=... lines, lowercases every entry and sorts
 * both lists. FileTypeSupported depends on that sorting, because it looks entries up with binary
 * search.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DLPScanner
{
    public class Options
    {
        public bool DoSubfolders = false;
        public bool OnlyShowMatches = true;
        public bool ShowExceptions = true;
        public int KbSizeLimit = 0;
        public int PreCaptureSize = 20;
        public int PostCaptureSize = 20;
        public int SubFolderDepth = 1;

        private List<string> excludetypes;
        private List<string> includetypes;

        public Options()
        {
            this.excludetypes = new List<string>();
            this.includetypes = new List<string>();
        }

        /// <summary>
        /// Reads the file line by line; empty lines and lines starting with "//" are skipped, and
        /// lines whose key is neither include nor exclude (any case) are ignored. A key line
        /// without '=' has no value part, so indexing it throws and the exception leaves this
        /// method.
        /// </summary>
        public void LoadFileTypes(string datafile)
        {
            String[] Types = new String[2];
            String UrlType;
            Boolean IsComment = false;

            includetypes.Clear();
            excludetypes.Clear();

            TextReader vFileReader = new StreamReader(datafile);
            while ((UrlType = vFileReader.ReadLine()) != null)
            {
                try
                {
                    IsComment = false;
                    if (UrlType.Length > 0)
                    {
                        if (UrlType.Length >= 2)
                        {
                            if (UrlType.StartsWith("//"))
                            {
                                IsComment = true;
                            }
                        }

                        if (!IsComment)
                        {
                            // Only the text between the first and second '=' is used. For example,
                            // "Include=PDF,Docx" adds "pdf" and "docx". Entries are not trimmed,
                            // so "pdf, doc" stores " doc" with its leading space.
                            Types = UrlType.Split('=');
                            if (Types[0].ToLower() == "include")
                            {
                                foreach (string url in Types[1].Split(','))
                                    includetypes.Add(url.ToLower());
                            }
                            else if (Types[0].ToLower() == "exclude")
                            {
                                foreach (string url in Types[1].Split(','))
                                    excludetypes.Add(url.ToLower());
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            vFileReader.Close();

            // Both lists must stay sorted, because List.BinarySearch in FileTypeSupported gives
            // wrong answers on unsorted data.
            includetypes.Sort();
            excludetypes.Sort();
        }

        /// <summary>
        /// Takes a name like "report.pdf"; only the part after the last dot is tested, so
        /// "a.tar.gz" gives "gz".
        /// </summary>
        public Boolean FileTypeSupported(string FileExtension)
        {
            if (String.IsNullOrEmpty(FileExtension))
                return false;

            var rootfs = FileExtension.Split('.');
            string extension = rootfs[Math.Max(1, rootfs.Length - 1)].ToLower();

            // Exclusion is checked before any include rule. For example, with exclude=exe and
            // include=*.*, "setup.exe" is still rejected.
            if (excludetypes.BinarySearch(extension) > -1)
                return (false); // Exclude list overides everything

            if (includetypes.Count == 0)
                return (true); // no include types listed is a shortcut to everything

            // The wildcard counts only when an include entry is literally "*.*"; a bare "*" is
            // treated as an ordinary extension.
            if (includetypes.BinarySearch("*.*") > -1)
                return (true); // * is the alternative all shortcut that then lists all

            if (includetypes.BinarySearch(extension) > -1)
                return (true); // Finally the file is explicitly listed

            return (false);
        }

        /// <summary>
        /// Both properties return the live lists, so anything added through them must be re-sorted
        /// for lookups to stay correct.
        /// </summary>
        public List<string> ExcludeTypes => this.excludetypes;
        public List<string> IncludeTypes => this.includetypes;

    }
}
