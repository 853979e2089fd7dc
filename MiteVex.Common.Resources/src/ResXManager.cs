/*
 * Provides process-wide lookup of localized strings from an external .resx file, chosen by the
 * entry assembly's module name and a culture. The static Initialize must run first. It creates the
 * single instance with the resources folder, module name and culture, and then the private
 * initialize resolves the file name, falls back to en-US when the culture's file is missing, and
 * opens the file as a resource set. Until a file loads, GetString returns the requested name and
 * GetObject returns null.
 */
using System;
using System.IO;
using System.Resources;
using System.Globalization;
using System.Windows.Forms;
using System.Reflection;
using log4net;
using System.Security.Principal;

namespace MiteVex.Common.Resources {
    /// <summary>
    /// Do not use the .NET resxmanager, because it doesnt support external resource files.
    /// This one supports that and also looking up language specific resources.
    /// </summary>
    public class ResXManager {
        private static ResXManager resxManagerInstance = null;
        /// <summary>
        /// Logs under the ResourceManager type's name rather than this class's name, so logging
        /// configuration for that logger controls these messages.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(System.Resources.ResourceManager));

        #region constants

        private const string kDefaultCulture = "en-US";
        private const string kResourceFolder = "Resources";
        private const string kResxExtension = "resx";

        #endregion constants

        /// <summary>
        /// Stays null until Initialize assigns an instance. The private constructor leaves
        /// Initialize as the only way to create one.
        /// </summary>
        public static ResXManager ResXManagerInstance {
            get { return resxManagerInstance; }
        }

        /// <summary>
        /// Gets the path and filename of the .resx file based on current thread culture
        /// </summary>
        private string ResxFileName {
            get {
                // Built lazily and then cached. Setting the field to null or empty forces a
                // rebuild from the current culture. For example, folder P, module "App.exe" and
                // culture "fr-FR" give P, a separator, then "App.exe.fr-FR.resx".
                if (string.IsNullOrEmpty(resxFileName)) {
                    resxFileName = string.Format("{0}{1}{2}.{3}.{4}",
                        _strResourcesPath,
                        Path.DirectorySeparatorChar,
                        _entryAssemblyName,
                        _cultureInfo.Name,
                        kResxExtension);
                }

                return resxFileName;
            }
        }

        public ResourceSet NVResourceSet {
            get { return resourceSet; }
        }

        public CultureInfo CurrentCulture {
            get {
                if (_cultureInfo == null) {
                    _cultureInfo = CultureInfo.CurrentCulture;
                }
                return (_cultureInfo);
            }
        }

        public string CultureName { get { return _cultureInfo.Name; } }

        #region fields

        private CultureInfo _cultureInfo;
        private string _strResourcesPath = string.Empty;
        private string _entryAssemblyName = string.Empty;
        private string resxFileName = string.Empty;
        private ResourceSet resourceSet;
        private FileStream fsResx;

        #endregion fields

        private ResXManager() { }

        private void initialize() {
            // Reading ResxFileName here also fills the field that the Replace below works on. When
            // the culture's file is absent, "App.exe.fr-FR.resx" becomes "App.exe.en-US.resx" and
            // the culture switches to match.
            if (!File.Exists(ResxFileName)) {
                // Fall back to
                resxFileName = resxFileName.Replace(_cultureInfo.Name, kDefaultCulture);
                _cultureInfo = new CultureInfo(kDefaultCulture);
            }

            // If the default also does not exist, do nothing.
            // When GetString is run, it will return what is passed to it.
            if (File.Exists(resxFileName)) {
                try {
                    // Opens the file read-only, lets other readers share it, and uses an 8-byte
                    // buffer with a random-access hint. The stream stays referenced by fsResx.
                    fsResx = new FileStream(ResxFileName,
                        FileMode.Open,
                        FileAccess.Read,
                        FileShare.Read,
                        8 /* minimum is 8 */,
                        FileOptions.RandomAccess /* use as a hint*/);

                    //  The .NET native reader is faster, but does not work with mono
                    if (Type.GetType("Mono.Runtime") == null) {
                        resourceSet = new ResXResourceSet(fsResx);
                    } else {
                        resourceSet = new NvResXStringResourceSet(fsResx);
                    }

                } catch (Exception ex) {
                    log.Fatal(String.Format("Failed to load resource file {0}", ResxFileName), ex);
                }
            }
        }

        public static void Initialize() {
            // Later calls return at once while an instance exists. With no entry assembly, no
            // instance is created.
            if (resxManagerInstance == null) {
                Assembly entryAssembly = Assembly.GetEntryAssembly();
                if (entryAssembly != null) {
                    // Any exception in this block is swallowed without logging. If the exception
                    // happens before the assignment below, ResXManagerInstance stays null.
                    try {
                        string entryAssemblyName = entryAssembly.ManifestModule.Name;
                        string resourcesPath = string.Format("{0}{1}{2}",
                            AppDomain.CurrentDomain.BaseDirectory,
                            Path.DirectorySeparatorChar,
                            kResourceFolder);

                        CultureInfo currentCulture = CultureInfo.CurrentCulture;
                        // An empty culture name, as with the invariant culture, is replaced by
                        // en-US so the file name still has a culture part.
                        if (string.IsNullOrEmpty(currentCulture.Name)) {
                            currentCulture = new CultureInfo(kDefaultCulture);
                        }

                        log.DebugFormat("Attempting to initialize ResxManager using path of {0} and a cultureinfo with values of: DisplayName={1},EnglishName={2},IetfLanguageTag={3},Name={4},NativeName={5},3LtrISO={6},3LtrWin={7},2LtrIso={8}",
                            resourcesPath,
                            currentCulture.DisplayName,
                            currentCulture.EnglishName,
                            currentCulture.IetfLanguageTag,
                            currentCulture.Name,
                            currentCulture.NativeName,
                            currentCulture.ThreeLetterISOLanguageName,
                            currentCulture.ThreeLetterWindowsLanguageName,
                            currentCulture.TwoLetterISOLanguageName
                            );


                        resxManagerInstance = new ResXManager() {
                            _entryAssemblyName = entryAssemblyName,
                            _strResourcesPath = resourcesPath,
                            _cultureInfo = currentCulture
                        };

                        ResXManagerInstance.initialize();
                    } catch { }
                }
            }
        }

        public string GetString(string stringName) {
            if (resourceSet == null) return stringName;

            // The lookup ignores case, and a null name is passed as an empty string. A missing or
            // empty value makes the method return the requested name instead.
            string res = resourceSet.GetString(stringName ?? string.Empty, true);
            if (string.IsNullOrEmpty(res)) return stringName;

            return res;
        }

        public object GetObject(string objName) {
            if (resourceSet == null) return null;

            object res = resourceSet.GetObject(objName);

            return res;
        }

        public bool SetCulture(string cultureName) {
            try {
                // An unknown culture name throws ArgumentException, which is logged and returns
                // false with the previous culture kept. On success, only the cached file name is
                // cleared, and the loaded resource set is left as it is.
                _cultureInfo = new CultureInfo(cultureName);
                resxFileName = null;
            } catch (ArgumentException ae) {
                log.ErrorFormat("Error in SetCulture with culture name {0}: {1}", cultureName, ae.Message);
                return false;
            }

            return true;
        }

        public bool SetCulture(CultureInfo cultureInfo) {
            // Checks the target file by textual replacement of the current culture name; on
            // success the cached file name is cleared so it is rebuilt for the new culture.
            string newResxFileName = ResxFileName.Replace(_cultureInfo.Name, cultureInfo.Name);
            if (File.Exists(newResxFileName)) {
                // Cloning gives this manager its own culture object, separate from the one the
                // caller passed in.
                _cultureInfo = (CultureInfo)cultureInfo.Clone();
                resxFileName = null;
                return true;
            }
            return false;
        }
    }
}
