/*
 * Main is the program's own entry point, and it builds and runs the WPF application only after a
 * fixed sequence of startup steps. It enforces a single instance, parses the command line into
 * ProgramOptions.Instance, and applies registry and option values as extra DLPScanner arguments.
 * It then configures licensing and imports activation files, finds the scanner executable,
 * extracts the SQLite interop library, and opens or creates the database behind a login dialog.
 * ProgramOptions.Instance and the static DLPScanner members are the state shared between steps, so
 * later steps depend on earlier ones having run. Temporary downloads are cleared both at startup
 * and on application exit.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using NLog;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using DLPConsoleWPF.Dialogs;
using System.Diagnostics;
using DLPConsoleWPF.Core.Scanning;
using DLPConsoleWPF.Core;
using DalsaNor.Common.Licensing;
using CommandLine;

namespace DLPConsoleWPF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Cache for CurrentPath; an empty string means the folder has not been computed yet.
        /// </summary>
        private static string currentExePath = string.Empty;

        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Writes the native SQLite interop library under a relative name, so it lands in the
        /// current directory that Main has already set to the executable's folder. Main calls it
        /// before any database access so the library is on disk when SQLite first loads it.
        /// </summary>
        private static void ExtractSQLiteLibraries()
        {
            if (!File.Exists("SQLite.Interop.dll"))
            {
                // An 8-byte pointer means a 64-bit process, so the embedded library chosen matches
                // the bitness of the running process.
                byte [] sqlite_interop = IntPtr.Size == 8 ?
                    _3dparty.SQLite.Interop.SQLite_x64.SQLite_Interop :
                    _3dparty.SQLite.Interop.SQLite_x86.SQLite_Interop;

                // Runs only when the file is missing, so a library that is already present is
                // never overwritten.
                File.WriteAllBytes("SQLite.Interop.dll", sqlite_interop);
            }
        }

        /// <summary>
        /// Path to the folder with current executable file of this software.
        /// </summary>
        /// <value>
        /// The current path.
        /// </value>
        public static string CurrentPath
        {
            get
            {
                // Computed once on first access and reused by every later call.
                if (currentExePath == string.Empty)
                {
                    // Drops the file name, e.g. "C:\App\Console.exe" becomes "C:\App". The
                    // result has no trailing separator.
                    currentExePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }

                return currentExePath;
            }
        }

        /// <summary>
        /// Overriding the default on Timeline affects every animation that does not set its own
        /// DesiredFrameRate. WPF allows this override only once per type, so it must not run a
        /// second time in the same process.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // This code forces FramePerSecond=30 do not delete!
            Timeline.DesiredFrameRateProperty.OverrideMetadata(
                typeof(Timeline),
                new FrameworkPropertyMetadata { DefaultValue = 30 });
        }

        /// <summary>
        /// Gets the stealth seek key. Creates if needed.
        /// </summary>
        /// <param name="isCurrentUser">if set to <c>true</c> [is current user].</param>
        /// <returns></returns>
        public static RegistryKey GetStealthSeekKey(bool isCurrentUser)
        {
            // Stays null when neither registry path exists under the local machine hive, or when
            // an exception occurs before a key is opened.
            RegistryKey key = null;

            try
            {
                logger.Info("GetStealthSeekKey() isCurrentUser={0}. Step 1", isCurrentUser);

                RegistryKey root = isCurrentUser ?
                    Registry.CurrentUser : Registry.LocalMachine;

                logger.Info("GetStealthSeekKey() isCurrentUser={0}. Step 2", isCurrentUser);

                // The second argument asks for write access, so the key is writable under the
                // current user and read-only under the local machine hive.
                key = root.OpenSubKey(@"SOFTWARE\DalsaNor\StealthSEEK", isCurrentUser);

                logger.Info("GetStealthSeekKey() isCurrentUser={0}. Step 3", isCurrentUser);

                if(key == null)
                {
                    // Second attempt under the 32-bit registry view path, for a key written there
                    // by 32-bit software on a 64-bit system.
                    key = root.OpenSubKey(@"SOFTWARE\Wow6432Node\DalsaNor\StealthSEEK", isCurrentUser);
                    logger.Info("GetStealthSeekKey() isCurrentUser={0}. Step 4", isCurrentUser);
                }

                // Only the current-user hive gets the key created when both lookups fail; for the
                // machine hive a missing key yields null.
                if(isCurrentUser)
                {
                    logger.Info("GetStealthSeekKey() isCurrentUser={0}. Step 5", isCurrentUser);

                    if (key == null)
                    {
                        key = root.CreateSubKey(@"SOFTWARE\DalsaNor\StealthSEEK");

                        logger.Info("GetStealthSeekKey() isCurrentUser={0}. Step 6", isCurrentUser);
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception is logged and swallowed, so callers see only a null or partially
                // resolved key and must check for null.
                logger.Error("Error opening regitry key", exc);
            }
            // The caller receives an open RegistryKey and owns it.
            return key;
        }

        /// <summary>
        /// Reads the file, trims surrounding whitespace and passes the text as a key to
        /// License.Activate along with the file's name. Main calls it once for each activation file
        /// name, and a missing file does nothing.
        /// </summary>
        public static void ImportActivationFile(string activationFilePath)
        {
            if (File.Exists(activationFilePath))
            {
                string key = File.ReadAllText(activationFilePath).Trim();
                try
                {
                    if (License.Activate(key, Path.GetFileName(activationFilePath), 0))
                    {
                        logger.Info("Successfully imported license activation file: " + Path.GetFileName(activationFilePath));
                        try
                        {
                            // The file is deleted after a successful activation so it is not
                            // applied again on the next start; a failed delete is ignored and
                            // leaves the file in place.
                            File.Delete(activationFilePath);
                        }
                        catch
                        { }
                    }
                    else
                    {
                        logger.Error("Unable to import license activation file: " + Path.GetFileName(activationFilePath));
                    }
                }
                catch (Exception exc)
                {
                    // Exceptions from activation are logged and do not stop startup.
                    logger.ErrorException("Unable to activate license file: " + Path.GetFileName(activationFilePath), exc);
                }
            }
        }

        /// <summary>
        /// WPF windows and dialogs require the entry thread to be single-threaded apartment.
        /// </summary>
        [STAThread()]
        public static void Main(string[] args)
        {
            App application = null;

            // The named mutex is created already owned; isOnlyInstance is false when another
            // process holds it. The using block keeps it held until Main returns, which is after
            // application.Run finishes.
            using (Mutex mutex = new Mutex(true, "DLPConsoleWPF", out bool isOnlyInstance))
            {
                try
                {
                    // Must come first: the SQLite library name, the scanner probe paths and the
                    // other relative file names used later resolve against the executable's
                    // folder.
                    Environment.CurrentDirectory = CurrentPath;
                    
                    logger.Info("Starting with PID = {0}", System.Diagnostics.Process.GetCurrentProcess().Id);
                    var parser = new CommandLine.CommandLineParser();
                    // Fills the ProgramOptions.Instance singleton that the rest of Main reads; a
                    // parse failure throws and is shown by the general handler below.
                    if (!parser.ParseArguments(args, ProgramOptions.Instance))
                        throw new Exception(string.Format("Incorrect options: {0}", string.Join(" ", args)));

                   
                    // The arguments are parsed before this check, so a second instance with a bad
                    // command line reports the error instead of forwarding it. Valid arguments are
                    // passed to the running instance's window and this process exits with code 0.
                    if (!isOnlyInstance)
                    {
                        logger.Info("Another instance of application is already running");
                        CommandArguments.SendToOtherInstance(args);
                        Environment.Exit(0);
                    }

                    logger.Debug("Main()=> Checking if splash enabled");
                    if (!ProgramOptions.Instance.NoSplash)
                    {
                        logger.Debug("Main()=> Showing splash");
                        Splash.Global.ShowSplash();
                        logger.Debug("Main()=> Showing splash done");

                        logger.Debug("Main()=> Setting version to splash");
                        Splash.Global.SetVersion(Assembly.GetExecutingAssembly().GetName().Version.ToString());
                        logger.Debug("Main()=> Setting version to splash done");
                    }

                    logger.Info("Reading StoreScanData registry option");
                    // Passing false means the local machine hive, opened read-only and never
                    // created; if the key is absent, the StoreScanData step is skipped entirely.
                    RegistryKey cuKey = GetStealthSeekKey(false);

                    if (cuKey != null)
                    {
                        object value = cuKey.GetValue("StoreScanData");
                        logger.Info("StoreScanData = {0}", value);
                        if (value != null)
                        {
                            // The value is read as an integer, so any nonzero value enables
                            // storing and 0 disables it. When the value is absent, the option
                            // keeps whatever the command line set.
                            ProgramOptions.Instance.StoreScanData = (int)value != 0;
                        }

                        if (!ProgramOptions.Instance.StoreScanData)
                        {
                            // Applied only when the registry key exists, so with no key the option
                            // is left as parsed and this scanner argument is not added.
                            DLPScanner.AddAdditionalScannerArgs("--noscandata");
                        }
                    }

                    // Test mode runs only the test window, with no licensing, activation, database
                    // or login steps. The return prevents the Run call at the end of Main from
                    // starting a second message loop.
                    if (ProgramOptions.Instance.TestFormOnly)
                    {
                        application = new App();
                        application.StartupUri = new Uri(@"Test\TestWindow.xaml", UriKind.RelativeOrAbsolute);
                        application.InitializeComponent();
                        application.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(AppDispatcherUnhandledException);
                        application.Run();
                        return;
                    }


                    logger.Info("Start initialize licensing");
                    DalsaNor.Common.Licensing.Configuration.Set(
                        @"<LICENSE_CONFIGURATION_KEY>",
                        @"<LICENSE_CONFIGURATION_DATA>",
                        "StealthSEEK.lic", false, false);
                    logger.Info("End initialize licensing");

                    logger.Info("Start initialize licensing webconfig");
                    //License server setup:
                    License.RegisterLogHandlers(logger.Error, logger.Info);
                    WebConfig.Set(
                        "https://licensing.example/licensing/stealthseek/first",
                        "https://licensing.example/licensing/stealthseek/subsequent",
                        typeof(DLPConsoleWPF.Screens.LicensingSettings.ConnectionErrorControl),
                        false);
                    logger.Info("End initialize licensing webconfig");

                    if (ProgramOptions.Instance.ResetSettings)
                    {
                        DLPConsoleWPF.Properties.Settings.Default.Reset();
                        logger.Warn("Settings have been reset to default");
                    }

                    if (ProgramOptions.Instance.NoWelroBex)
                    {
                        DLPScanner.AddAdditionalScannerArgs("--noisys");
                        logger.Warn("No welroBex mode enabled");
                    }

                    if (!String.IsNullOrEmpty(ProgramOptions.Instance.DefaultRegexEngine))
                    {
                        DLPScanner.AddAdditionalScannerArgs("--defaultregexengine " + ProgramOptions.Instance.DefaultRegexEngine);
                        logger.Info("Default regex engine is " + ProgramOptions.Instance.DefaultRegexEngine);
                    }
                    // Unlike the neighbouring options, this argument is always added, carrying the
                    // option's value as text.
                    DLPScanner.AddAdditionalScannerArgs("--defaultuseregexforkeywords " + ProgramOptions.Instance.DefaultUseRegexForKeywords);
                    logger.Info("Default use regex for keywords is " + ProgramOptions.Instance.DefaultUseRegexForKeywords);

                    if (!String.IsNullOrEmpty(ProgramOptions.Instance.DefaultRegexEngineForKeywords))
                    {
                        DLPScanner.AddAdditionalScannerArgs("--defaultregexengineforkeywords " + ProgramOptions.Instance.DefaultRegexEngineForKeywords);
                        logger.Info("Default regex engine for keywords is " + ProgramOptions.Instance.DefaultRegexEngineForKeywords);
                    }

                    logger.Info("Begin check for license activation files");

                    logger.Info("Looking for Activation.lic");
                    // The path is built from the entry assembly's code base, a file URI, and
                    // converted with Uri.LocalPath into a file system path next to the executable.
                    // Both activation file names go through the same import.
                    string licenseActivationFile = Path.Combine(new Uri(Path.GetDirectoryName(Assembly.GetEntryAssembly().CodeBase)).LocalPath, "Activation.lic");
                    logger.Info("Applying Activation.lic: {0}", licenseActivationFile);
                    ImportActivationFile(licenseActivationFile);

                    logger.Info("Looking for Activation.key");
                    string keyActivationFile = Path.Combine(new Uri(Path.GetDirectoryName(Assembly.GetEntryAssembly().CodeBase)).LocalPath, "Activation.key");
                    logger.Info("Applying Activation.key: {0}", keyActivationFile);
                    ImportActivationFile(keyActivationFile);

                    logger.Info("End check for license activation files");

                    // Runs after the activation files are imported, so a license activated during
                    // this start is reflected in the splash text.
                    if (!ProgramOptions.Instance.NoSplash)
                    {
                        string Description = DLPConsoleWPF.Common.Licensing.Description;

                        logger.Debug("Main()=> Setting license to splash");
                        Splash.Global.SetLicense(Description);
                        logger.Debug("Main()=> Setting license to splash done");
                    }


                    logger.Info("Searching for DLPScanner's location..");

                    // Checked in order and the first folder containing DLPScanner.exe wins: the
                    // executable's folder, a DLPScanner subfolder, then a relative build-output
                    // folder.
                    string[] scannerLocations = { @".\",
                                                @"DLPScanner\",
                                                @"..\..\..\DLPScanner\bin\Release\"};
                    for (int i = 0; i < scannerLocations.Length; i++)
                    {
                        logger.Debug(string.Format("Checking existence of DLPScanner.exe inside '{0}'", scannerLocations[i]));
                        string path = scannerLocations[i] + "DLPScanner.exe";
                        if (File.Exists(path))
                        {
                            var di = new DirectoryInfo(scannerLocations[i]);
                            // Each probe path ends with a separator, so DirectoryInfo yields an
                            // absolute folder with a trailing separator; for example, with the
                            // executable in C:\App, the second entry becomes C:\App\DLPScanner\.
                            DLPScanner.Location = di.FullName;
                            logger.Info(string.Format("DLP Scanner was found inside '{0}'", DLPScanner.Location));
                            break;
                        }
                    }


                    // No probe matched: the user is told, the splash is hidden and the process
                    // exits before any database or license work.
                    if (DLPScanner.Location == null)
                    {
                        MessageBox.Show("Couldn't find DLP Scanner binaries, exiting...");

                        if (!ProgramOptions.Instance.NoSplash)
                        {
                            logger.Debug("Main()=> Hiding splash");
                            Splash.Global.HideSplash();
                            logger.Debug("Main()=> Hiding splash done");
                        }
                        Environment.Exit(0);
                    }

                    //Delete temporary downloaded files left from possible crash
                    CleanTempFolder();

                    // Extracted before the database check so SQLite can load when the database is
                    // first touched.
                    ExtractSQLiteLibraries();

                    // A missing database file is treated as a first run: the login dialog opens
                    // with gEnter hidden, then the schema script runs and the built-in patterns
                    // are seeded.
                    if (!File.Exists(DLPDbContext.DLPDbName))
                    {
                        logger.Info("Main()=> DB does not exist");
                        
                        Login login = new Login();
                        login.gEnter.Visibility = Visibility.Collapsed;
                        bool? result = login.ShowDialog();
                        // A false or null dialog result means the user did not confirm, so the
                        // process exits without creating the database.
                        if (!result.GetValueOrDefault() || !result.HasValue)
                        {
                            Environment.Exit(0);
                        }
                        else
                        {
                            logger.Info("Main()=> Login dialog returned OK");
                            if (!ProgramOptions.Instance.NoSplash)
                            {
                                logger.Debug("Main()=> Showing splash");
                                Splash.Global.ShowSplash();
                                logger.Debug("Main()=> Showing splash done");
                            }
                        }

                       // The create script runs on NonCachedContext before any entity is added, so
                       // the Patterns table exists for the seed rows.
                       DLPDbContext.Instance.NonCachedContext.Database.ExecuteSqlCommand(DB.Resource.create);

                        // Nine exception-type patterns marked IsSystem are seeded, one for each
                        // scanner exception category listed.
                        PatternDefinition[] patternDefinitions = new PatternDefinition[]
                        {
                            new PatternDefinition(PatternDefinition.Types.Exception, "Access Denied") { IsSystem = true },
                            new PatternDefinition(PatternDefinition.Types.Exception, "Encrypted") { IsSystem = true },
                            new PatternDefinition(PatternDefinition.Types.Exception, "Unsupported File Type") { IsSystem = true },
                            new PatternDefinition(PatternDefinition.Types.Exception, "Slow file") { IsSystem = true },
                            new PatternDefinition(PatternDefinition.Types.Exception, "Mismatched Extension") { IsSystem = true },
                            new PatternDefinition(PatternDefinition.Types.Exception, "Possibly malicious file") { IsSystem = true },
                            new PatternDefinition(PatternDefinition.Types.Exception, "Password protected") { IsSystem = true },
                            new PatternDefinition(PatternDefinition.Types.Exception, "File cutoff") { IsSystem = true },
                            new PatternDefinition(PatternDefinition.Types.Exception, "File skipped") { IsSystem = true }
                        };

                        foreach (PatternDefinition pd in patternDefinitions)
                        {
                            DLPDbContext.Instance.Patterns.Add(pd);
                        }

                        // One SaveChanges call commits all nine seeded patterns together.
                        DLPDbContext.Instance.SaveChanges();
                    }
                    else
                    {
                        // An existing database opens the login dialog with gSet hidden; a database
                        // failure anywhere in this block is handled by the DLPDbException handler
                        // below.
                        logger.Info("Main()=> DB exists");
                        
                        Login login = new Login();
                        login.gSet.Visibility = Visibility.Collapsed;
                        bool? result = login.ShowDialog();
                        if (!result.GetValueOrDefault() || !result.HasValue)
                        {
                            Environment.Exit(0);
                        }
                        else
                        {
                            logger.Info("Main()=> Login dialog returned OK");
                            if (!ProgramOptions.Instance.NoSplash)
                            {
                                logger.Debug("Main()=> Showing splash");
                                Splash.Global.ShowSplash();
                                logger.Debug("Main()=> Showing splash done");
                            }
                        }
                    }

                    // Runs only after a successful login and database setup.
                    DLPNetworkModel.Instance.Initialize();

                    DLPScanner.ScannerPortInAppletMode = DLPConsoleWPF.Properties.Settings.Default.ScannerPortInAppletMode;
                    DLPScanner.ScannerPortInNetworkMode = DLPConsoleWPF.Properties.Settings.Default.ScannerPortInNetworkMode;
                    logger.Info("ScannerPortInAppletMode = {0}, ScannerPortInNetworkMode = {1}", DLPScanner.ScannerPortInAppletMode, DLPScanner.ScannerPortInNetworkMode);

                    // First part in Application start 
                    application = new App();
                    
                    // The application object is created here, but Run waits until after the try
                    // block, so it starts only when no exception was thrown before this point.
                    application.StartupUri = new Uri(@"MasterPage.xaml", UriKind.RelativeOrAbsolute);

                    // On exit the temporary download folder is cleared again.
                    application.Exit += new ExitEventHandler(app_Exit);
                    application.InitializeComponent();
                    application.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(AppDispatcherUnhandledException);
                }
                catch (DLPDbException exc)
                {
                    // Database errors are reported with a fixed password-or-corruption message;
                    // this handler must stay before the general Exception handler to be reached.
                    MessageDialog md = new MessageDialog
                    {
                        Kind = MessageDialog.DialogKind.dkOK,
                        Title = "Database initialization error",
                        Prompt = "Incorrect password or database is corrupted"
                    };
                    md.ShowDialog();
                    logger.Fatal("DB exception: {0}", exc);
                }
                catch (Exception exc)
                {
                    // Any other startup failure, including bad command-line options, is shown with
                    // the exception's message and logged as fatal.
                    MessageDialog md = new MessageDialog
                    {
                        Kind = MessageDialog.DialogKind.dkOK,
                        Title = "Application error",
                        Prompt = exc.Message
                    };
                    md.ShowDialog();
                    logger.Fatal("Application error: {0}", exc);
                }
                
                // Run blocks until the application shuts down, and the instance mutex stays held
                // for that whole time.
                if(application != null)
                    application.Run();
            }
        }

        private static void app_Exit(object sender, ExitEventArgs e)
        {
            CleanTempFolder();
        }

        /// <summary>
        /// Clears leftover files from the temporary download folder, creating the folder first when
        /// it is missing. Main calls it at startup and app_Exit calls it on exit.
        /// </summary>
        public static void CleanTempFolder()
        {
            string temp_download_folder = string.Format(@"{0}\dlp_temp_download",
                Path.GetTempPath());
            if(!Directory.Exists(temp_download_folder))
                Directory.CreateDirectory(temp_download_folder);
            try
            {
                // Only top-level files are deleted, not subfolders; the first file that fails to
                // delete stops the loop, and the exception is swallowed.
                foreach (string file in Directory.EnumerateFiles(temp_download_folder))
                {
                    File.Delete(file);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Creates the scans folder named in settings when it is missing; CreateDirectory also
        /// creates any missing parent folders.
        /// </summary>
        public static void EnsureScansFolderCreated()
        {
            logger.Debug("App()=> Checking for Scans folder: {0}", DLPConsoleWPF.Properties.Settings.Default.ScansFolder);
            if (!Directory.Exists(DLPConsoleWPF.Properties.Settings.Default.ScansFolder))
            {
                logger.Info("App()=> Creating Scans folder: {0}", DLPConsoleWPF.Properties.Settings.Default.ScansFolder);
                Directory.CreateDirectory(DLPConsoleWPF.Properties.Settings.Default.ScansFolder);
            }
        }

        private static void AppDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            logger.Error("Unhandled exception: {0}", e.Exception.ToString());
            // Marking the exception handled keeps the application running after logging instead of
            // letting WPF terminate it.
            e.Handled = true;
        }
    }
}
