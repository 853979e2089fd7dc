/*
 * Parses document-category definitions from settings strings into name, risk level, typical-scan
 * flag and file extensions. Characters 0–1 hold the risk, character 3 holds the flag, and from
 * index 5 come the name and extensions separated by ';' or ','. For example,
 * "05;1;Office;*.doc,*.docx" gives risk 5, TypicalScan true, Name "Office" and extensions ".doc"
 * and ".docx". The list overloads skip null or empty entries and log the first parse error.
 */
using System;
using System.Collections.Generic;
using NLog;
using System.Collections.Specialized;

namespace DLPConsoleWPF.Core
{
    public class DocumentCategory
    {
        private readonly List<string> _extensions = new List<string>();

        private static Logger logger = LogManager.GetCurrentClassLogger();

        public string Name { get; set; }
        public int RiskLevel { get; set; }
        public bool TypicalScan { get; set; }
        public List<string> Extensions { get { return _extensions; } }

        public static DocumentCategory FromSettings(string settingsString)
        {
            int risk = 0;
            // If parsing fails, risk stays 0, but a string shorter than 2 characters throws
            // ArgumentOutOfRangeException, and so does one shorter than 4 at the next Substring.
            int.TryParse(settingsString.Substring(0, 2), out risk);

            var flag = 0;
            var typicalScan = false;
            if (int.TryParse(settingsString.Substring(3, 1), out flag))
            {
                typicalScan = flag == 1;
            }

            // Remove(0, 5) throws when the string is shorter than 5 characters, and pars[0] throws
            // when nothing but separators follows index 5.
            string[] pars = settingsString.Remove(0, 5).Replace(',', ';').Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            var category = new DocumentCategory { Name = pars[0], RiskLevel = risk, TypicalScan = typicalScan };
            for (int j = 1; j < pars.Length; j++)
            {
                // Every '*' is stripped, so "*.doc" becomes ".doc", and duplicate extensions are
                // kept.
                category.Extensions.Add(pars[j].Trim().Replace("*", ""));
            }
            return category;
        }

        public static List<DocumentCategory> FromSettings(IEnumerable<string> list)
        {
            var result = new List<DocumentCategory>();
            // The try encloses the whole loop, so a bad entry ends parsing: categories before it
            // are returned and later ones are dropped.
            try
            {
                foreach (string optionString in list)
                {
                    if (!string.IsNullOrEmpty(optionString))
                    {
                        result.Add(FromSettings(optionString));
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("Error on parsing document categories from settings: {0}", e.Message);
            }
            return result;
        }

        /// <summary>
        /// Same parsing as the IEnumerable overload, for the non-generic StringCollection used by
        /// application settings.
        /// </summary>
        public static List<DocumentCategory> FromSettings(StringCollection collection)
        {
            var result = new List<DocumentCategory>();
            try
            {
                foreach (string optionString in collection)
                {
                    if (!string.IsNullOrEmpty(optionString))
                    {
                        result.Add(FromSettings(optionString));
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("Error on parsing document categories from settings: {0}", e.Message);
            }
            return result;
        }
    }
}
