/*
 * Prepares and runs a scanner process. Main moves the working directory to the executable's
 * folder, adds an extra NLog rule so the startup settings are logged, parses the command line into
 * ProgramOptions.Instance, and writes embedded native and interop libraries next to the
 * executable. It then either runs one of the console test modes or publishes a ScannerRpc object
 * over .NET Remoting TCP and IPC channels. Every path ends on the shared _shutdownEvent: test
 * modes set it, and in server mode the RPC exit callback sets it. Main then stops the scan task
 * executor and tears down the channels. In server mode a timer quits the process when no client
 * has pinged or asked for progress for too long.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using DLPCommon;
using DLPScanner._3dparty.SQLite;
using DLPScanner._3dparty.SQLite.Interop;
using NLog;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting;
using System.Threading;
using System.Runtime.Remoting.Channels.Ipc;
using System.Management;
using DLPCommon._3dparty.Mitevex;
using MiteVex.Common.Util;
using DLPScanner._3dparty.Seek;
using CommandLine;
using DLPScanner.Patterns;
using System.Diagnostics;
using NLog.Config;
using System.Text;
using ZetaLongPaths;

namespace DLPScanner
{
    class Program
    {
        /// <summary>
        /// The single remoting object for this process. StartRpcServer attaches callbacks to this
        /// same instance before publishing it, and the self-destroy timer calls Quit on it.
        /// </summary>
        static ScannerRpc _scannerRpc = new ScannerRpc();
        static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Written only by ExtractExceptionHandlingLibraries and read by the public
        /// InitializeExceptionHandling. It is true only when exception_handling.dll was written
        /// without an exception.
        /// </summary>
        static bool ExceptionHandlingAvailable = false;
        /// <summary>
        /// Gates ExtractExceptionHandlingLibraries. While it is false, that method returns at once
        /// and marks the library as unavailable.
        /// </summary>
        static bool ExceptionHandlingEnabled = false;

        /// <summary>
        /// Stays null unless a non-empty DbKey option is given. In that case Main fills it with the
        /// decrypted key.
        /// </summary>
        public static string DBPassword = null;

        /// <summary>
        /// Starts unsignalled. Main blocks on it after startup, and test modes, the RPC exit
        /// callback and the startup failure path signal it.
        /// </summary>
        private static ManualResetEvent _shutdownEvent = new ManualResetEvent(false);

        #region welroBex native code injection

        //welroBex native assemblies to be implanted
        static string[] welroBexNativeAssemblies = new string[]
            {
                "WELROBEX10df.dll",
                "ISYSautocad.dll",
                "ISYSpdf6.dll",
                "ISYSreaders.dll",
                "ISYSreadershd.dll"
            };

        /// <summary>
        /// String.Empty is the "not yet computed" marker for CurrentPath.
        /// </summary>
        static string currentExePath = String.Empty;
        public static string CurrentPath
        {
            get
            {
                // The path is looked up on the first read and cached. Later reads return the
                // stored directory.
                if (currentExePath == String.Empty)
                {
                    // We get the full path to the EXE file and extract the directory name
                    // from the Location property.
                    currentExePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
                return currentExePath;
            }
        }

        /// <summary>
        /// Each DLL is written in its own try block, so one failed write is logged and the
        /// remaining DLLs are still attempted. The file names are relative, so they land in
        /// Environment.CurrentDirectory, which Main has already set to the executable's folder.
        /// </summary>
        static void ExtractWelroBexLibraries()
        {
            logger.Info("Extracting welroBex libraries...");

            //determine 32-bit or 64-bit architecture
            if (IntPtr.Size == 8)
                logger.Info("x64 System Detected...");
            else
                logger.Info("x86 System Detected...");

            // The outer handler covers failures while fetching a payload from the x64/x86 holders.
            // Such a failure stops the remaining extractions, is logged as fatal, and does not end
            // startup.
            try 
            { 
                //extract appropriate welroBex native DLLs (32-bit or 64-bit)
                //will overwrite existing
                byte[] WELROBEX10df_dll = IntPtr.Size == 8 ? welroBex_x64.WELROBEX10df : welroBex_x86.WELROBEX10df;
                try
                {
                    File.WriteAllBytes("WELROBEX10df.dll", WELROBEX10df_dll);
                }
                catch (Exception ex)
                {
                    logger.Error("Unable to save file WELROBEX10df.dll: ", ex);
                }

                byte[] ISYSautocad_dll = IntPtr.Size == 8 ? welroBex_x64.ISYSautocad : welroBex_x86.ISYSautocad;
                try
                {
                    File.WriteAllBytes("ISYSautocad.dll", ISYSautocad_dll);
                }
                catch (Exception ex)
                {
                    logger.Error("Unable to save file ISYSautocad.dll: ", ex);
                }

                byte[] ISYSpdf6_dll = IntPtr.Size == 8 ? welroBex_x64.ISYSpdf6 : welroBex_x86.ISYSpdf6;
                try
                {
                    File.WriteAllBytes("ISYSpdf6.dll", ISYSpdf6_dll);
                }
                catch (Exception ex)
                {
                    logger.Error("Unable to save file ISYSpdf6.dll: ", ex);
                }

                byte[] ISYSreaders_dll = IntPtr.Size == 8 ? welroBex_x64.ISYSreaders : welroBex_x86.ISYSreaders;                
                try
                {
                    File.WriteAllBytes("ISYSreaders.dll", ISYSreaders_dll);
                }
                catch (Exception ex)
                {
                    logger.Error("Unable to save file ISYSreaders.dll: ", ex);
                }

                byte[] ISYSreadershd_dll = IntPtr.Size == 8 ? welroBex_x64.ISYSreadershd : welroBex_x86.ISYSreadershd;                
                try
                {
                    File.WriteAllBytes("ISYSreadershd.dll", ISYSreadershd_dll);
                }
                catch (Exception ex)
                {
                    logger.Error("Unable to save file ISYSreadershd.dll: ", ex);
                }
                
            } catch (Exception ex)
            {
                logger.Fatal(String.Format("Error extracting WELROBEX files. Error: {0}", ex.Message));
            }
        }

        #endregion

        #region SQLite Interop

        /// <summary>
        /// Uses the same bitness choice and two-level error handling as the welroBex extraction.
        /// The single file written is SQLite.Interop.dll, and any existing copy is overwritten.
        /// </summary>
        static void ExtractSQLiteLibraries()
        {
            logger.Info("Extracting SQLite interop library...");

            //determine 32-bit or 64-bit architecture
            if (IntPtr.Size == 8)
                logger.Info("x64 System Detected...");
            else
                logger.Info("x86 System Detected...");

            try
            {
                //extract appropriate SQLite interop library (32-bit or 64-bit)
                //will overwrite existing
                byte[] SQLite_Interop_dll = IntPtr.Size == 8 ? SQLite_x64.SQLite_Interop : SQLite_x86.SQLite_Interop;
                try
                {
                    File.WriteAllBytes("SQLite.Interop.dll", SQLite_Interop_dll);
                }
                catch (Exception ex)
                {
                    logger.Error("Unable to save file SQLite.Interop.dll: ", ex);
                }

            }
            catch (Exception ex)
            {
                logger.Fatal(String.Format("Error extracting SQLite.Interop.dll file. Error: {0}", ex.Message));
            }
        }

        #endregion

        #region Google Breakpad Interop

        static void ExtractGoogleBreakpadLibraries()
        {
            logger.Info("Extracting Google Breakpad library...");

            //determine 32-bit or 64-bit architecture
            if (IntPtr.Size == 8)
                logger.Info("x64 System Detected...");
            else
                logger.Info("x86 System Detected...");

            try
            {
                //extract appropriate Google Breakpad interop library (32-bit or 64-bit)
                //will overwrite existing
                byte[] google_breakpad_dll = IntPtr.Size == 8 ? google_breakpad_x64.google_breakpad_dll : google_breakpad_x86.google_breakpad_dll;
                try
                {
                    File.WriteAllBytes("google-breakpad-dll.dll", google_breakpad_dll);
                }
                catch (Exception ex)
                {
                    logger.Error("Unable to save file google-breakpad-dll.dll: ", ex);
                }

            }
            catch (Exception ex)
            {
                logger.Fatal(String.Format("Error extracting google-breakpad-dll.dll file. Error: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Writes the exception handling DLL and records the outcome in ExceptionHandlingAvailable.
        /// Every exit path leaves that flag set, so later code can rely on it.
        /// </summary>
        static void ExtractExceptionHandlingLibraries()
        {
            logger.Info("Exception handling enabled is {0}", ExceptionHandlingEnabled);
            if (!ExceptionHandlingEnabled)
            {
                ExceptionHandlingAvailable = false;
                return;
            }

            logger.Info("Extracting Exception Handling library...");

            //determine 32-bit or 64-bit architecture
            if (IntPtr.Size == 8)
                logger.Info("x64 System Detected...");
            else
                logger.Info("x86 System Detected...");

            try
            {
                //extract appropriate exception handling library (32-bit only)
                //will overwrite existing
                byte[] exception_handling_dll = IntPtr.Size == 8 ? null : exception_handling_x86.exception_handling;
                try
                {
                    File.WriteAllBytes("exception_handling.dll", exception_handling_dll);
                    // Set only after the write returns, so a partial or failed write never marks
                    // the library as usable.
                    ExceptionHandlingAvailable = true;
                }
                catch (Exception ex)
                {
                    logger.Error("Unable to save file exception_handling.dll: ", ex);
                    ExceptionHandlingAvailable = false;
                }

            }
            catch (Exception ex)
            {
                logger.Fatal(String.Format("Error extracting exception_handling.dll file. Error: {0}", ex.Message));
                ExceptionHandlingAvailable = false;
            }
        }

        /// <summary>
        /// Unlike the other extractors, this one has no bitness choice: a single managed interop
        /// assembly is written for both architectures.
        /// </summary>
        static void ExtractNetFwInterop()
        {
            logger.Info("Extracting NetFw Interop libraries...");

            try
            {
                try
                {
                    File.WriteAllBytes("Interop.NetFwTypeLib.dll", _3dparty.NetCfg.NetFw.Interop_NetFwTypeLib);
                }
                catch (Exception ex)
                {
                    logger.Error("Unable to save file Interop.NetFwTypeLib.dll: ", ex);
                }
            }
            catch (Exception ex)
            {
                logger.Fatal(String.Format("Error extracting Interop.NetFwTypeLib.dll file. Error: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Writes pcre_cpp.dll for the current process bitness. Like every extractor here, it
        /// overwrites an existing copy and only logs failures.
        /// </summary>
        static void ExtractPcreLibraries()
        {
            logger.Info("Extracting PCRE libraries...");

            //determine 32-bit or 64-bit architecture
            if (IntPtr.Size == 8)
                logger.Info("x64 System Detected...");
            else
                logger.Info("x86 System Detected...");

            try
            {
                byte[] pcre_cpp_dll = IntPtr.Size == 8 ? pcre_cpp_x64.pcre_cpp : pcre_cpp_x86.pcre_cpp;
                try
                {
                    File.WriteAllBytes("pcre_cpp.dll", pcre_cpp_dll);
                }
                catch (Exception ex)
                {
                    logger.Error("Unable to save file pcre_cpp.dll: ", ex);
                }
            }
            catch (Exception ex)
            {
                logger.Fatal(String.Format("Error extracting pcre_cpp.dll file. Error: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Same pattern as ExtractPcreLibraries, for re2_cpp.dll.
        /// </summary>
        static void ExtractRe2Libraries()
        {
            logger.Info("Extracting RE2 libraries...");

            //determine 32-bit or 64-bit architecture
            if (IntPtr.Size == 8)
                logger.Info("x64 System Detected...");
            else
                logger.Info("x86 System Detected...");

            try
            {
                byte[] re2_cpp_dll = IntPtr.Size == 8 ? re2_cpp_x64.re2_cpp : re2_cpp_x86.re2_cpp;
                try
                {
                    File.WriteAllBytes("re2_cpp.dll", re2_cpp_dll);
                }
                catch (Exception ex)
                {
                    logger.Error("Unable to save file re2_cpp.dll: ", ex);
                }
            }
            catch (Exception ex)
            {
                logger.Fatal(String.Format("Error extracting re2_cpp.dll file. Error: {0}", ex.Message));
            }
        }
        
        #endregion

        #region Log related
        /// <summary>
        /// Joins the levels with a space after each one. For Info and Error the result is "Info
        /// Error " with a trailing space, and an empty sequence gives "".
        /// </summary>
        static String LogLevelsToString(IEnumerable<LogLevel> logLevels)
        {
            StringBuilder retSb = new StringBuilder();

            foreach (LogLevel logLevel in logLevels)
            {
                retSb.Append(logLevel).Append(" "); 
            }

            return retSb.ToString();
        }

        /// <summary>
        /// Same format as LogLevelsToString, using each target's Name.
        /// </summary>
        static String LogTargetsToString(IEnumerable<NLog.Targets.Target> targets)
        {
            StringBuilder retSb = new StringBuilder();

            foreach (NLog.Targets.Target target in targets)
            {
                retSb.Append(target.Name).Append(" ");
            }

            return retSb.ToString();
        }

        #endregion

        #region Breakpad

        [DllImport("google-breakpad-dll.dll",
            EntryPoint = "initBreakPad",
            CharSet = CharSet.Unicode)]
        private static extern void initBreakPad(string path);

        #endregion

        #region Exception Handling

        /// <summary>
        /// Native entry point taking a module name, an export name and an offset. Main treats a
        /// return of 0 as success and logs any other value as an error code.
        /// </summary>
        [DllImport("exception_handling.dll",
            EntryPoint = "initExceptionHandling",
            CharSet = CharSet.Unicode)]
        private static extern int initExceptionHandling(string module, string export, int offset);

        /// <summary>
        /// Wraps a single native call. Both a non-zero result and an exception (for example, the
        /// DLL failing to load) are only logged, so one module's failure does not prevent the next
        /// one from being tried.
        /// </summary>
        static void InitializeExceptionHandling(string module, string export, int offset)
        {
            try
            {
                logger.Info("Initializing exception handling for {0}", module);
                int res = initExceptionHandling(module, export, offset);
                if (res != 0) { logger.Error("Error {0}", res); }

            } catch (Exception ex)
            {
                logger.Error("Failed to initialize exception handling for {0}", module, ex);
            }
        }

        /// <summary>
        /// Does nothing beyond a warning unless the extraction step set ExceptionHandlingAvailable.
        /// Because of that, it must run after ExtractExceptionHandlingLibraries to have any effect.
        /// </summary>
        public static void InitializeExceptionHandling()
        {
            logger.Info("Initializig exception handling library...");

            if (ExceptionHandlingAvailable)
            {
                
                try
                {
                    // Three modules are set up in this order, each with its own export name and
                    // offset passed through unchanged. Each extracted module needs its own call.
                    InitializeExceptionHandling("ISYSreaders.dll", "GetHeapHandle", 587197);
                    InitializeExceptionHandling("ISYSreadershd.dll", "GetHeapHandle", 3081281);
                    InitializeExceptionHandling("WELROBEX10df.dll", "GetHeapHandle", 28559);
                }
                catch (Exception ex) 
                { 
                    logger.Error("Failed to initialize exception handling library", ex); 
                }   
                
            } else
            {
                logger.Warn("Exception handling library is not available");
            }
        }

        #endregion

        #region ConsoleAlloc routines

        [DllImport("kernel32.dll",
            EntryPoint = "AllocConsole",
            SetLastError = true,
            CharSet = CharSet.Auto,
            CallingConvention = CallingConvention.StdCall)]
        private static extern int AllocConsole();

        [DllImport("kernel32.dll",
            EntryPoint = "GetStdHandle",
            SetLastError = true,
            CharSet = CharSet.Auto,
            CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr GetStdHandle(int nStdHandle);

        /// <summary>
        /// Win32 identifier for the standard output handle, passed to GetStdHandle in InitConsole.
        /// </summary>
        private const int STD_OUTPUT_HANDLE = -11;
        /// <summary>
        /// Code page used to encode text written to the allocated console.
        /// </summary>
        private const int MY_CODE_PAGE = 437;

        static void Main(string[] args)
        {
            try
            {
                // Set first so that every relative file name used later (extracted DLLs, test
                // logs, databases) resolves next to the executable.
                Environment.CurrentDirectory = CurrentPath;

                // A last-resort handler for exceptions on any thread. It logs the exception,
                // releases both remoting channels so the port is freed, and ends the process with
                // exit code 1.
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(
                    (o, e) =>
                        {
                            logger.Fatal(String.Format("Unhandled exception: {0}", e.ExceptionObject != null ? e.ExceptionObject.ToString() : "null exception object"));

                            if (_tcpChannel != null)
                            {
                                _tcpChannel.StopListening(null);
                                ChannelServices.UnregisterChannel(_tcpChannel);
                            }

                            if (_ipcChannel != null)
                            {
                                _ipcChannel.StopListening(null);
                                ChannelServices.UnregisterChannel(_ipcChannel);
                            }

                            Environment.Exit(1);
                        });

                #region print config
                try
                {
                    // The existing rules are copied before the extra rules are inserted, so the
                    // printout lists only the configured rules and not the temporary StartupInfo
                    // ones.
                    List<LoggingRule> loggingRules = new List<LoggingRule>();
                    foreach (LoggingRule loggingRule in LogManager.Configuration.LoggingRules)
                        loggingRules.Add(loggingRule);
                    int ind = 0;
                    // One Info-level rule is inserted at position 0 for each target, so every
                    // insert pushes earlier ones down. With targets A, B and C the order becomes
                    // C, B, A. A is the first one created and carries Final, so StartupInfo
                    // messages reach all three targets and are then kept out of the configured
                    // rules.
                    foreach (NLog.Targets.Target target in LogManager.Configuration.AllTargets)
                    {
                        LoggingRule rule = new LoggingRule("StartupInfo", LogLevel.Info, target);
                        if (ind == 0)
                            rule.Final = true;
                        LogManager.Configuration.LoggingRules.Insert(0, rule);
                        ind++;
                    }
                    // Without this call, existing loggers would keep their cached rule set and
                    // ignore the inserted rules.
                    LogManager.ReconfigExistingLoggers();
                    Logger startupInfoLogger = LogManager.GetLogger("StartupInfo");
                    startupInfoLogger.Info("*** Logging configuration ***");
                    foreach (LoggingRule loggingRule in loggingRules)
                        startupInfoLogger.Info("logger name = {0}, targets = {1}, logging levels = {2}", loggingRule.LoggerNamePattern, LogTargetsToString(loggingRule.Targets), LogLevelsToString(loggingRule.Levels));

                    // Reading version info throws if either file is missing. The catch below logs
                    // that and lets startup continue.
                    string filesPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    startupInfoLogger.Info("*** Scanner version ***");
                    startupInfoLogger.Info("{0} - {1}", "DLPScanner.exe", FileVersionInfo.GetVersionInfo(Path.Combine(filesPath, "DLPScanner.exe")).FileVersion);
                    startupInfoLogger.Info("*** welroBex version ***");
                    startupInfoLogger.Info("{0} - {1}", "WELROBEX.documentfilters.dll", FileVersionInfo.GetVersionInfo(Path.Combine(filesPath, "WELROBEX.documentfilters.dll")).FileVersion);
                }
                catch (Exception e)
                {
                    logger.Fatal("Startup Error: {0}", e);
                }
                #endregion

                // Command line parser
                var parser = new CommandLineParser();

                // Arguments
                if (!parser.ParseArguments(args, ProgramOptions.Instance))
                    throw new Exception("Incorrect options");

                // The option carries an encrypted value. AesCryptoInit.InitAc is called first,
                // then the decrypted text is stored in DBPassword.
                if (!string.IsNullOrEmpty(ProgramOptions.Instance.DbKey))
                {
                    logger.Info("DbKey is set, trying to use it");
                    AesCryptoInit.InitAc();
                    DBPassword = MiteVex.Common.Util.AesCrypto.Decrypt(ProgramOptions.Instance.DbKey);
                }

                if (ProgramOptions.Instance.NoScanData)
                    logger.Info("Entering 'no scan data' mode");

                logger.Info("'Slow file' timeout = {0}", ProgramOptions.Instance.SlowFileTimeout);

                // -1 means the option was not given, and ScanTask keeps its own value. Any other
                // value is multiplied by 1000, so 30 becomes 30000.
                if (ProgramOptions.Instance.CheckOfflineTimeout != -1)
                    ScanTask.CheckOfflineTimeout = ProgramOptions.Instance.CheckOfflineTimeout * 1000;
                logger.Info("'Check offline timeout' = {0}", ScanTask.CheckOfflineTimeout);

                if (ProgramOptions.Instance.CheckAccessDeniedTimeout != -1)
                    ScanTask.CheckAccessDeniedTimeout = ProgramOptions.Instance.CheckAccessDeniedTimeout * 1000;
                logger.Info("'Check access denied timeout' = {0}", ScanTask.CheckAccessDeniedTimeout);

                // The factory flag is only ever set to true here. When the option is false,
                // whatever value the factory already had is left alone.
                if (ProgramOptions.Instance.NoWelroBex)
                {
                    TextExtractorFactory.Instance.NoWelrobex = ProgramOptions.Instance.NoWelroBex;
                    logger.Info("No welroBex mode enabled");
                }

                logger.Info("Default use regex for keywords is {0}", ProgramOptions.Instance.DefaultUseRegexForKeywords != 0 ? "enabled" : "disabled");

                if (ProgramOptions.Instance.DefaultRegexEngineForKeywords != null)
                    logger.Info("Default regex engine for keywords is {0}", ProgramOptions.Instance.DefaultRegexEngineForKeywords);

                logger.Info("Hello from DLPScanner on host {0}", Environment.MachineName);

                var assemblyName = Assembly.GetExecutingAssembly().GetName();
                Console.WriteLine("{0} v. {1}", assemblyName.Name, assemblyName.Version);

                // *** Extract and initialize required welroBex libraries ***
                ExtractWelroBexLibraries();

                // *** Extract and initialize required SQLite interop library
                ExtractSQLiteLibraries();

                ExtractExceptionHandlingLibraries();

                ExtractPcreLibraries();

                ExtractRe2Libraries();

                ExtractNetFwInterop();

                // Creating a firewall rule
                if (!ProgramOptions.Instance.NoTcp)
                {
                    logger.Info("Creating firewall exceptions");
                    try
                    {
                        FirewallManager firewallManager = new FirewallManager();
                        // The three calls differ only in the last argument, which the log messages
                        // pair with the domain, public and private profiles. A false result is
                        // logged and the next profile is still tried.
                        bool res = firewallManager.AuthorizeProgram("StealthSEEK", Environment.CurrentDirectory + "\\DlpScanner.exe", 0);
                        if (!res)
                            logger.Info("Can't create firewall rule for domain");
                        res = firewallManager.AuthorizeProgram("StealthSEEK", Environment.CurrentDirectory + "\\DlpScanner.exe", 1);
                        if (!res)
                            logger.Info("Can't create firewall rule for public");
                        res = firewallManager.AuthorizeProgram("StealthSEEK", Environment.CurrentDirectory + "\\DlpScanner.exe", 2);
                        if (!res)
                            logger.Info("Can't create firewall rule for private");                        
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Creation of firewall rule filed: {0}", ex);
                    }
                }

                //set up console if required
                if (ProgramOptions.Instance.Mode != "rpc" && !ProgramOptions.Instance.ShowConsole)
                    InitConsole();

                // Modes are matched exactly. "test" and "chkres" need the scan task executor
                // started first. Any mode not listed here, including "rpc", falls through to
                // server mode.
                if (ProgramOptions.Instance.Mode == "test")
                {
                    Scanner.Instance.StartScanTaskExecutor();
                    ExecuteTest(ProgramOptions.Instance.PathList);
                }
                else if (ProgramOptions.Instance.Mode == "chkres")
                {
                    Scanner.Instance.StartScanTaskExecutor();
                    ExecuteResourceTest();
                }
                else if (ProgramOptions.Instance.Mode == "traversetest")
                {
                    ExecuteTraverseTest(ProgramOptions.Instance.PathList);
                }
                else if (ProgramOptions.Instance.Mode == "isystest")
                {
                    ExecuteWELROBEXTest(ProgramOptions.Instance.PathList);
                }
                else if (ProgramOptions.Instance.Mode == "simpletest")
                {
                    ExecuteSimpleTest(ProgramOptions.Instance.PathList);
                }
                else
                {
                    // The NoStopTimer option turns off the orphan timer. This must be set before
                    // StartRpcServer, which reads it when arming the timer.
                    UseSelfDestroyTimer = !ProgramOptions.Instance.NoStopTimer;
                    Scanner.Instance.StartScanTaskExecutor();
                    StartRpcServer(ProgramOptions.Instance.Port,
                        ProgramOptions.Instance.ScannerHostQueue,
                        ProgramOptions.Instance.ScannerTotalQueue);
                }
            }
            catch (Exception ex)
            {
                // The event is set before rethrowing, even though the rethrow leaves Main before
                // WaitOne is reached.
                logger.Fatal(string.Format("Global exception handler: {0}", ex));
                _shutdownEvent.Set();
                throw;
            }

            // Blocks until a test mode finishes or an RPC client asks to exit. The shutdown steps
            // below run only after that.
            _shutdownEvent.WaitOne();

            // The executor is stopped before the channels are released. Channels are released only
            // if StartRpcServer created them.
            Scanner.Instance.StopScanTaskExecutor();

            if (_tcpChannel != null)
            {
                _tcpChannel.StopListening(null);
                ChannelServices.UnregisterChannel(_tcpChannel);
            }

            if (_ipcChannel != null)
            {
                _ipcChannel.StopListening(null);
                ChannelServices.UnregisterChannel(_ipcChannel);
            }

            logger.Info("Scanner exiting.. ");
        }

        /// <summary>
        /// Walks each path and runs a TextExtractor on every file. It writes to isystest.txt only
        /// the size of each text chunk, never the text itself. The file is recreated on each run,
        /// and AutoFlush keeps it current if a run is interrupted.
        /// </summary>
        private static void ExecuteWELROBEXTest(string[] pathList)
        {
            Console.WriteLine("isystest mode");

            StreamWriter sw = new StreamWriter("isystest.txt")
                                  {
                                      AutoFlush = true
                                  };

            foreach (string path in pathList)
            {
                // A new walker is made for each path, so the callbacks attached below apply to
                // that path only.
                FSTreeWalker tw = new FSTreeWalker();
                tw.OnDirectory = d =>
                                     {
                                         Console.WriteLine("Processing directory {0}", d.FullName);
                                     };
                tw.OnFile = f =>
                                {
                                    Console.WriteLine("Processing file {0}", f.FullName);

                                    TextExtractor te = new TextExtractor();
                                    // Whether embedded sub-documents are also extracted comes from
                                    // the SubDocuments option.
                                    te.ProcessSubfiles = ProgramOptions.Instance.SubDocuments;

                                    DateTime start = DateTime.Now;
                                    sw.WriteLine("Processing file {0}", f.FullName);

                                    te.OnTextChunk = (file, chunk, stat) =>
                                                         {
                                                             sw.WriteLine("--- begin chunk ---");
                                                             sw.WriteLine("Got chunk, {0} bytes in length", chunk.Length);
                                                             sw.WriteLine("--- end chunk ---");
                                                         };
                                    te.Execute(f.FullName, null);

                                    DateTime stop = DateTime.Now;
                                    // The time shown covers the whole extraction of one file,
                                    // including every chunk callback.
                                    Console.WriteLine("file {0} has been processed by welroBex in {1}", f.FullName, stop - start);
                                };

                // A path that is not an existing directory is treated as one file.
                if (ZlpDirectoryInfo.IsExists(path))
                    tw.Execute(new ZlpDirectoryInfo(path));
                else
                {
                    ZlpFileInfo fileInfo = new ZlpFileInfo(path);
                    fileInfo.SetLength(fileInfo.Length);
                    tw.Execute(fileInfo);
                }
            }

            Console.WriteLine("Press any key to quit...");
            Console.ReadKey();
            _shutdownEvent.Set();
        }

        /// <summary>
        /// Counts directories and files under each path without reading them. Results are appended
        /// to traversetest.log, so earlier runs are kept.
        /// </summary>
        private static void ExecuteTraverseTest(string[] pathList)
        {
            StreamWriter sw = new StreamWriter("traversetest.log", true)
                                  {
                                      AutoFlush = true
                                  };

            int numDirs = 0;
            int numFiles = 0;

            FSTreeWalker tw = new FSTreeWalker();
            tw.OnDirectory = d => numDirs++;
            tw.OnFile = f => numFiles++;

            // The start time and both counters are set once, before the loop, so each report is
            // cumulative. After paths with 10 and then 5 files, the second line reports 15 files
            // and the time since the first path began.
            DateTime start = DateTime.Now;
            try
            {
                foreach (string path in pathList)
                {
                    string text = String.Format("Traversing path {0}", path);
                    sw.WriteLine(text);
                    Console.WriteLine(text);

                    tw.Execute(path);

                    text = string.Format("Traversing took {0}, traversed {1} files, {2} directories\n", DateTime.Now - start, numFiles, numDirs);
                    sw.WriteLine(text);
                    Console.WriteLine(text);
                }
            } catch (Exception ex)
            {
                // A failure in one path ends the loop, so any later paths are not traversed.
                Console.WriteLine(ex);
            }
            
            Console.WriteLine("Press any key to quit...");
            Console.ReadKey();
            _shutdownEvent.Set();
        }

        /// <summary>
        /// Runs real scans through Scanner.Instance on the console. Each path starts one task per
        /// scan id, and the loop redraws the status of every task until all of them are done.
        /// Pressing p, r or s pauses, resumes or stops all tasks.
        /// </summary>
        private static void ExecuteTest(string[] pathList)
        {
            #region prepare ScannerSettings
            List<PatternDefinition> defs = new List<PatternDefinition>();
            defs.AddRange(LoadPatterns(PatternDefinition.Types.Regex));
            defs.AddRange(LoadPatterns(PatternDefinition.Types.Keyword));
            // If neither definitions file gives any entries, an e-mail regex and a "Test" keyword
            // are used, so the scan always has something to match.
            if (defs.Count == 0)
            {
                logger.Info("No defs specified, using default ones..");
                defs.Add(CreateDefaultRegex());
                defs.Add(CreateDefaultKeyword());
            }
            #endregion;

            ScanId[] scans =
                                new ScanId[]
                                    {
                                        new ScanId(Guid.NewGuid(), "test"),
                                    };



            // Maps each scan id to the task ids returned by StartScanTask, in start order.
            // ContainsKey below creates the list on first use.
            Dictionary<ScanId, List<int>> scanTasks = new Dictionary<ScanId, List<int>>();
            for (int i = 0; i < pathList.Length; ++i)
            {
                for (int j = 0; j < scans.Length; ++j)
                {
                    Console.WriteLine("Start scan {0} for: {1}", scans[j], pathList[i]);
                    var result = Scanner.Instance.StartScanTask(
                                        scans[j],
                                        pathList[i],
                                        new PatternMatcher(defs),
                                        null, null, null);
                                                        
                    if (!scanTasks.ContainsKey(scans[j]))
                        scanTasks[scans[j]] = new List<int>();

                    List<int> taskIds = scanTasks[scans[j]];
                    taskIds.Add(result.ScanTaskId);
                }
            }

            int total = 0;
            int complete = 0;

            // The row where the status block starts. Every pass moves the cursor back here to
            // redraw over the previous output.
            int progressStartY = Console.CursorTop;

            string cmd = "";
            while (true)
            {
                if (Console.KeyAvailable)
                {
                    // Only the key read in this pass counts. The command is applied to each task
                    // of the scan shown next and then cleared, so it acts only once.
                    ConsoleKeyInfo cki = Console.ReadKey();
                    if (cki.KeyChar == 'p')
                        cmd = "pause";
                    else if (cki.KeyChar == 'r')
                        cmd = "resume";
                    else if (cki.KeyChar == 's')
                        cmd = "stop";
                }

                Console.CursorTop = progressStartY;
                
                total = 0;
                complete = 0;

                for (int i = 0; i < scans.Length; ++i)
                {
                    // A new ScanId is built from the stored Guid and Value. The dictionary lookup
                    // finds the list only when equality for ScanId compares those fields.
                    ScanId scan = new ScanId() { Guid = scans[i].Guid, Value = scans[i].Value };
                    Console.WriteLine("{0}: ", scan.Guid);
                    List<int> tasks = scanTasks[scan];
                    for (int j = 0; j < tasks.Count; j++)
                    {
                        if ("pause".Equals(cmd)) Scanner.Instance.PauseScanTask(scan, tasks[j]);
                        else if ("resume".Equals(cmd)) Scanner.Instance.ResumeScanTask(scan, tasks[j]);
                        else if ("stop".Equals(cmd)) Scanner.Instance.StopScanTask(scan, tasks[j]);

                        var progress = Scanner.Instance.GetProgress(scan, tasks[j]);
                        var status = Scanner.Instance.GetStatus(scan, tasks[j]);

                        // The trailing spaces overwrite any leftover text from a longer status
                        // drawn in the same row on an earlier pass.
                        Console.WriteLine("\ttask {0} : {1}                       ", tasks[j], (status == DLPCommon.AbstractTask.Status.Queued && progress.IsQueued) ? "Queued" : status.ToString());
                        total++;
                        // A task counts as finished if it is Completed, or if its status is Queued
                        // while its progress says it is no longer queued.
                        if (status == DLPCommon.AbstractTask.Status.Completed || ((status == DLPCommon.AbstractTask.Status.Queued) && !progress.IsQueued))
                            complete++;
                    }

                    cmd = "";
                }

                // Loops until every task counts as finished. With 3 tasks, the loop ends on the
                // first pass where complete reaches 3.
                if (total == complete)
                {
                    Scanner.Instance.StopAllScanTasks();
                    break;
                }

                // A 1 ms pause between passes, so the loop keeps redrawing without spinning
                // without any pause at all.
                Thread.Sleep(1);
            }

            Console.WriteLine("Scan tasks completed successfully");
            Console.WriteLine("Press eny key to continue");
            // The event is set before the key wait, so Main's WaitOne is already released while
            // the prompt is shown.
            _shutdownEvent.Set();
            Console.ReadKey();
        }

        /// <summary>
        /// Stress test that allocates 4 MB blocks until 2 GB are reached or an allocation fails.
        /// Each block is kept in the list, so the garbage collector cannot free it and the total
        /// keeps growing.
        /// </summary>
        private static void ExecuteResourceTest()
        {
            logger.Debug("ExecuteResourceTest()=>");
            List<byte[]> allocatedMem = new List<byte[]>();

            long totclloc = 0;
            // The limit is kept in a long because 1024 * 1024 * 2048 is 2147483648, one more than
            // int.MaxValue. Reaching it takes 512 blocks.
            long lim = 1024 * 1024;
            lim *= 2048; // 2 GB

            while (totclloc < lim)
            {
                const int SIZE = 4 * 1024 * 1024; //4Mb
                logger.Debug("ExecuteResourceTest()=> Allocating memory, size = {0}", SIZE);
                try
                {
                    byte[] mem = new byte[SIZE];
                    allocatedMem.Add(mem);
                    totclloc += SIZE;
                }
                catch (Exception ex)
                {
                    // An OutOfMemoryException or any other allocation failure ends the loop. The
                    // amount reached is then logged below.
                    logger.Debug("ExecuteResourceTest()=> Failed to allocate memory -> {0}", ex);
                    break;
                }
                logger.Debug("ExecuteResourceTest()=> Total memory = {0}", totclloc);
            }
            logger.Debug("ExecuteResourceTest()=> Totally allocated {0}", totclloc);
        }

        /// <summary>
        /// Reads a tab-separated definitions file for the given type. Column 0 is the name, column
        /// 1 is the value, and extra columns are ignored. For example, "Card\t\d{16}" makes a
        /// definition named Card with value \d{16}. Types other than Regex and Keyword get an empty
        /// list.
        /// </summary>
        private static List<PatternDefinition> LoadPatterns(PatternDefinition.Types type)
        {
            List<PatternDefinition> defs = new List<PatternDefinition>();

            if (type != PatternDefinition.Types.Regex && type != PatternDefinition.Types.Keyword)
                return defs;

            string fileName = (type == PatternDefinition.Types.Regex)
                                ? ProgramOptions.Instance.RegexDefsFile
                                : ProgramOptions.Instance.KeywordDefsFile;
            // A missing or empty file option gives an empty list, which lets callers fall back to
            // the default definitions.
            if (!string.IsNullOrEmpty(fileName))
            {
                logger.Info(string.Format("Loading {0} defs file {1}", type == PatternDefinition.Types.Regex ? "regex" : "keyword", fileName));
                StreamReader sr = null;
                try
                {
                    sr = File.OpenText(fileName);
                    string defLine = null;
                    while ((defLine = sr.ReadLine()) != null)
                    {
                        var strNameAndValue = defLine.Split(new char[] { '\t' });
                        // Lines with no tab, including blank lines, are skipped silently.
                        if (strNameAndValue.Length >= 2)
                        {
                            var defName = strNameAndValue[0];
                            var defValue = strNameAndValue[1];
                            // Each definition gets a new Guid, so loading the same file twice
                            // gives different ids.
                            defs.Add(new PatternDefinition()
                            {
                                PatternId = Guid.NewGuid(),
                                Type = type == PatternDefinition.Types.Regex
                                            ? PatternDefinition.Types.Regex
                                            : PatternDefinition.Types.Keyword,
                                Value = defValue,
                                Name = defName,
                                NumMatches = 0
                            });
                        }
                    }
                    logger.Info("Loaded {0} {1} defs", defs.Count, type == PatternDefinition.Types.Regex ? "regex" : "keyword");
                }
                catch (Exception ex)
                {
                    // A read error is only logged. Definitions read before the error are still
                    // returned.
                    logger.Warn("Failed to load pattern defs file {0}", ex);
                }
                finally
                {
                    // Closes the reader on both the success and error paths. sr stays null when
                    // opening the file failed.
                    if (sr != null)
                        sr.Close();
                }
            }

            return defs;
        }

        /// <summary>
        /// Default regex used when no definition files give entries. It matches one e-mail address
        /// or a list of addresses separated by commas or semicolons, with optional spaces after
        /// each separator.
        /// </summary>
        private static PatternDefinition CreateDefaultRegex()
        {
            return new PatternDefinition()
                        {
                            PatternId = Guid.NewGuid(),
                            Type = PatternDefinition.Types.Regex,
                            Value = @"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*([,;]\s*\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*)*", //e-mail
                            Name = "e-mail",
                            NumMatches = 0
                        };
        }

        /// <summary>
        /// Default keyword definition. It has no Name, unlike the default regex.
        /// </summary>
        private static PatternDefinition CreateDefaultKeyword()
        {
            return new PatternDefinition()
                        {
                            PatternId = Guid.NewGuid(),
                            Type = PatternDefinition.Types.Keyword,
                            Value = "Test",
                            NumMatches = 0
                        };
        }

        /// <summary>
        /// Builds ScanTask objects directly, without the Scanner executor. Each path gets its own
        /// Storage database named simpletest-0.db, simpletest-1.db and so on, and the task id
        /// matches that index.
        /// </summary>
        private static void ExecuteSimpleTest(string[] pathList)
        {
            #region prepare ScannerSettings
            List<PatternDefinition> defs = new List<PatternDefinition>();
            defs.AddRange(LoadPatterns(PatternDefinition.Types.Regex));
            defs.AddRange(LoadPatterns(PatternDefinition.Types.Keyword));
            if (defs.Count == 0)
            {
                logger.Info("No defs specified, using default ones..");
                defs.Add(CreateDefaultRegex());
                defs.Add(CreateDefaultKeyword());
            }
            #endregion;

            List<ScanTask> simpleTasks = new List<ScanTask>();

            int i = 0;
            foreach (string path in pathList)
            {
                // Each task receives a list with just its own path, so tasks do not share work.
                List<string> testPathList = new List<string>{ path };
                Storage storage = new Storage(new ResourceTree());
                storage.Init(string.Format("simpletest-{0}.db", i));
                ScanTask t = new ScanTask(new Scan(), testPathList, new PatternMatcher(defs), storage, i++, null, null, null);
                simpleTasks.Add(t);
            }

            // All tasks are started before any wait, so they can run at the same time. The second
            // loop then waits for each one in order.
            foreach (ScanTask t in simpleTasks)
                t.Start(true);

            foreach (ScanTask t in simpleTasks)
            {
                t.WaitForCompleted(-1);
            }
            
            Console.WriteLine("Scan tasks completed successfully");
            Console.WriteLine("Press eny key to continue");
            _shutdownEvent.Set();
            Console.ReadKey();
        }

        /// <summary>
        /// Create and initialize the console window for stdout messages.
        /// </summary>
        private static void InitConsole()
        {
            // Windows only: elsewhere the process keeps the console it was started from.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;
            // A process can own at most one console, and the call's result is not checked, so one
            // that already exists is simply reused.
            AllocConsole();
            IntPtr stdHandle = GetStdHandle(STD_OUTPUT_HANDLE);
            // ownsHandle is true, so disposing of the stream also closes the standard output
            // handle.
            var safeFileHandle = new Microsoft.Win32.SafeHandles.SafeFileHandle(stdHandle, true);
            var fileStream = new FileStream(safeFileHandle, FileAccess.Write);
            var encoding = System.Text.Encoding.GetEncoding(MY_CODE_PAGE);
            var standardOutput = new StreamWriter(fileStream, encoding) { AutoFlush = true };
            // From here on, Console.WriteLine output goes through this writer. AutoFlush makes
            // each line appear at once.
            Console.SetOut(standardOutput);
        }

        #endregion


        /// <summary>
        /// Stays null when the NoTcp option is given. Shutdown code checks for null before
        /// releasing it.
        /// </summary>
        private static TcpServerChannel _tcpChannel = null;
        /// <summary>
        /// Created on every server-mode start, whatever the NoTcp option says.
        /// </summary>
        private static IpcChannel _ipcChannel = null;

        /// <summary>
        /// Main sets this from the NoStopTimer option before starting the server. Every timer
        /// callback checks it before re-arming the timer.
        /// </summary>
        private static bool UseSelfDestroyTimer = true;
        /// <summary>
        /// Idle limit right after startup: 300000 ms, which is five minutes.
        /// </summary>
        private static readonly int _selfDestroyOnStartupAfter = 300000;
        /// <summary>
        /// Idle limit after each ping, progress request or completed scan start: 60000 ms, which is
        /// one minute.
        /// </summary>
        private static readonly int _selfDestroyAfter = 60000;
        /// <summary>
        /// Created with the single-argument constructor, so it stays inactive until Change arms it.
        /// When it fires, it first disarms itself, so Quit runs only once per arming.
        /// </summary>
        private static readonly Timer _selfDestroyTimer = new Timer(_ =>
        {
            _selfDestroyTimer.Change(Timeout.Infinite, Timeout.Infinite);

            logger.Info("Scanner seems to be orphaned => quiting... ");
            Program._scannerRpc.Quit();

        });


        /// <summary>
        /// Publishes _scannerRpc on remoting channels. It must run after StartScanTaskExecutor,
        /// because it changes limits on Scanner.Instance.ScanTaskExecutor.
        /// </summary>
        static void StartRpcServer(int port = -1, int maxScansTasksPerHost = -1, int maxScansTasks = -1)
        {
            // Create the channel.
            if (port == -1)
            {
                logger.Info("Port to listen wasn't passed, defaulting to {0}", 3334);
                port = 3334;
            }

            if (!ProgramOptions.Instance.NoTcp)
            {
                logger.Info("Starting listening port {0} on IPv4 interfaces...", port);

                System.Collections.IDictionary props = new System.Collections.Hashtable();
                props["name"] = "tcp4";
                props["port"] = port;
                props["bindTo"] = "0.0.0.0";
                _tcpChannel = new TcpServerChannel(props, null);
                // false: ensureSecurity is not requested for the channel.
                ChannelServices.RegisterChannel(_tcpChannel, false);
                logger.Info("TCP channel created {0}", _tcpChannel.GetChannelUri());
                Console.WriteLine("TCP Listening on {0}", _tcpChannel.GetChannelUri());
            }

            // The IPC port name is built from the TCP port number. With the default port it is
            // "localhost:3334", so local clients can derive it from the same value.
            _ipcChannel = new IpcChannel(String.Format("localhost:{0}", port));
            ChannelServices.RegisterChannel(_ipcChannel, false);
            logger.Info("IPC channel created: {0}", _ipcChannel.ChannelName);
            Console.WriteLine("IPC Listening on: {0}", _ipcChannel.ChannelName);

            if (_tcpChannel != null)
            {
                logger.Info("TCP priority {0}", _tcpChannel.ChannelPriority);
                Console.WriteLine("TCP priority {0}", _tcpChannel.ChannelPriority);
            }

            logger.Info("IPC priority {0}", _ipcChannel.ChannelPriority);
            Console.WriteLine("IPC priority {0}", _ipcChannel.ChannelPriority);


            // -1 keeps the executor's existing limits. Any other value replaces them before the
            // limits are logged.
            if (maxScansTasksPerHost != -1)
                Scanner.Instance.ScanTaskExecutor.MaxScanTasksPerHost = maxScansTasksPerHost;
            if (maxScansTasks != -1)
                Scanner.Instance.ScanTaskExecutor.TotalTasksAllowed = maxScansTasks;

            logger.Info("Total scan tasks allowed = {0}, scan tasks per host = {1}",
                Scanner.Instance.ScanTaskExecutor.TotalTasksAllowed,
                Scanner.Instance.ScanTaskExecutor.MaxScanTasksPerHost);

            // This callback releases Main's WaitOne and so starts the normal shutdown path.
            _scannerRpc.OnExit = () => _shutdownEvent.Set();

            // Expose the remote object
            // We are marshaling it so we could intercept OnGetProgress and OnExit methods
            _scannerRpc.OnGetProgress = () =>
            {
                if (UseSelfDestroyTimer)
                    _selfDestroyTimer.Change(_selfDestroyAfter, _selfDestroyAfter);
            };

            _scannerRpc.OnPing = () => 
            {
                if (UseSelfDestroyTimer)
                    _selfDestroyTimer.Change(_selfDestroyAfter, _selfDestroyAfter);
            };

            _scannerRpc.OnAboutToStartScanning = () => 
            {
                // The timer is disarmed while a scan is being started, so a slow start is not
                // mistaken for an orphaned process. The next callback re-arms it.
                if (UseSelfDestroyTimer)
                    _selfDestroyTimer.Change(Timeout.Infinite, Timeout.Infinite);
            };

            _scannerRpc.OnStartScanningCompleted = () =>
            {
                if (UseSelfDestroyTimer)
                    _selfDestroyTimer.Change(_selfDestroyAfter, _selfDestroyAfter);
            };

            // With RemoteOnly, remote callers get generic error details, while callers on this
            // machine get full exception information.
            RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.RemoteOnly;
            RemotingServices.Marshal(_scannerRpc, "ScannerRpc");

            // Armed last, with the longer startup limit, to give the first client five minutes to
            // connect before the process quits itself.
            if (UseSelfDestroyTimer)
                _selfDestroyTimer.Change(_selfDestroyOnStartupAfter, _selfDestroyOnStartupAfter);

            logger.Info("Rpc server initialized...");
        }
    }
}
