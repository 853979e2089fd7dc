using CommandLine;

namespace DLPConsoleWPF
{
    /// <summary>
    /// The console's command line. Main fills Instance; a second start hands its arguments to the
    /// running console, which parses them into an object of its own (only Scans is used there).
    /// The scanner options are passed on to every scanner the console starts.
    /// </summary>
    public class ProgramOptions
    {
        private static readonly ProgramOptions _instance = new ProgramOptions();

        public ProgramOptions()
        {
            StoreScanData = true;
        }

        public static ProgramOptions Instance
        {
            get { return _instance; }
        }

        [Option(null, "nosplash")]
        public bool NoSplash { get; set; }

        [Option(null, "testform")]
        public bool TestFormOnly { get; set; }

        [Option(null, "resetsettings")]
        public bool ResetSettings { get; set; }

        [Option(null, "noisys")]
        public bool NoWelroBex { get; set; }

        [Option(null, "defaultregexengine", DefaultValue = null)]
        public string DefaultRegexEngine { get; set; }

        [Option(null, "defaultuseregexforkeywords", DefaultValue = 1)]
        public int DefaultUseRegexForKeywords { get; set; }

        [Option(null, "defaultregexengineforkeywords", DefaultValue = null)]
        public string DefaultRegexEngineForKeywords { get; set; }

        /// <summary>
        /// Names of scans to start (silently) once the console is up.
        /// </summary>
        [OptionArray(null, "scans")]
        public string[] Scans { get; set; }

        /// <summary>
        /// Not a command-line option: the StoreScanData registry value sets it.
        /// </summary>
        public bool StoreScanData { get; set; }
    }
}
