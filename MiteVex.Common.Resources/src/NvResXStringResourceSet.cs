/*
 * Parses a .resx XML document, from a stream or a file, into a case-insensitive name-to-text
 * dictionary and serves it through the ResourceSet string lookup methods. Both constructors load
 * the XML and then call ReadResources. A load or parse failure is logged, and the set keeps
 * whatever entries were read before it. Looking up an unknown name returns the name itself, and
 * object lookups return null.
 */
using System;
using System.Xml;
using System.Resources;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.IO;
using log4net;

namespace MiteVex.Common.Resources {
    public class NvResXStringResourceSet : ResourceSet {
        private static readonly ILog log = LogManager.GetLogger(typeof(NvResXStringResourceSet));
        private Stream _resxStream;
        private string _fileName = string.Empty;
        private XmlDocument _resxDoc = new XmlDocument();
        private string baseExePath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Keys compare with the current culture ignoring case, so "Title" and "TITLE" find the
        /// same entry. This comparer is what makes both GetString overloads case-insensitive.
        /// </summary>
        private Dictionary<string, string> resStringDict = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

        public NvResXStringResourceSet(Stream stream) {
            _resxStream = stream;
            try {
                _resxDoc.Load(stream);
                ReadResources();
            } catch (Exception ex) {
                log.FatalFormat("Could not initialize resource reader with given stream.  Error: {0}", ex.Message);
            }
        }

        public NvResXStringResourceSet(string fileName) {
            _fileName = fileName;

            string curDir = AppDomain.CurrentDomain.BaseDirectory;
            // The base directory is added only when it appears nowhere in the name. For example,
            // "Resources/app.resx" under base "/opt/app/" becomes "/opt/app/Resources/app.resx",
            // while a path already containing the base is kept as it is.
            if (_fileName.IndexOf(curDir, 0) < 0) {
                _fileName = string.Format("{0}{1}", curDir, _fileName);
            }

            string errMsg = "Could not initialize resource reader with given file [{0}].  Error: {1}";
            // A missing file is only logged. The dictionary stays empty, so every GetString call
            // returns the name it was given.
            if (!File.Exists(_fileName)) {
                log.FatalFormat(errMsg, _fileName, "File Not Found");
                return;
            }

            try {
                _resxDoc.Load(_fileName);
                ReadResources();
            } catch (Exception ex) {
                log.FatalFormat(errMsg, _fileName, ex.Message);
            }
        }

        protected override void ReadResources() {
            XmlNode rootNode = _resxDoc.DocumentElement;

            // Use this for absolute selecting
            XmlNodeList xmlNodes = rootNode.SelectNodes("/root/data");

            foreach (XmlNode node in xmlNodes) {
                // Only data elements marked xml:space="preserve" are kept. If a name repeats, the
                // later element overwrites the earlier value.
                if (node.Attributes["xml:space"] != null && node.Attributes["xml:space"].Value == "preserve") {
                    resStringDict[node.Attributes["name"].Value] = node.SelectNodes("value")[0].InnerText;
                }
            }
        }

        public override string GetString(string name) {
            string resVal = null;
            // A null name makes TryGetValue throw. ResXManager.GetString passes an empty string
            // instead of null.
            resStringDict.TryGetValue(name, out resVal);

            return resVal ?? name;
        }

        /// <summary>
        /// ignoreCase is not consulted, because the dictionary's comparer already ignores case.
        /// </summary>
        public override string GetString(string name, bool ignoreCase) {
            string resVal = null;
            resStringDict.TryGetValue(name, out resVal);

            return resVal ?? name;
        }

        public override object GetObject(string name) {
            return null;
        }

        public override object GetObject(string name, bool ignoreCase) {
            return null;
        }
    }
}
