namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Configuration constants for MiteVex.GarlaTro.
	/// </summary>
	public class AgentConstants
	{
		#region constants

		/// <summary>
		/// This is used in the config file.  It contains the list
		/// of remote servers ie. m_LocManager or d_Agent.
		/// </summary>
		public const string kAgentDomain = "agentDomain";

		/// <summary>
		/// This is used in the config file.  It gives the name
		/// of the remote server to connect to for policy updates.
		/// </summary>
		public const string kAgentServer = "agentServer";

		/// <summary>
		/// This is used in the config file as a means of specifying
		/// where to back up and to write your configuraiton to.
		/// </summary>
		public const string kConfigurationDirectory = "configurationDirectory";

		/// <summary>
		/// This is used to give a file name to the configuration.
		/// </summary>
		public const string kConfigurationFileName = "GarlaTroAdConfig.xml";

		/// <summary>
		/// Appended to the configuration file name when it is still in
		/// a partial transmit stage of the transaction.  This way we get
		/// confirmation that the configuration has been written before
		/// we overwrite what we have, thus if there is a crash during
		/// transfer we don't destroy any policy.
		/// </summary>
		public const string kTempConfigurationFileName = "GarlaTroAdConfig.xml.temp";

		/// <summary>
		/// Appeneded to the configuration file name when we take a copy of
		/// the old configuration.  Should the producer of config not know 
		/// about key value pairs (eg. xml) rename this to GarlaTroAdConfig.xml
		/// so you will get what you expect.
		/// </summary>
		public const string kBackupConfigurationFileName = "GarlaTroAdConfig.xml.bak";

		/// <summary>
		/// Upper bound in bytes; 65536 is 64 KiB. Nothing in this class applies it, so any limit it
		/// sets is enforced by whichever code reads the constant.
		/// </summary>
		public const int kMaxBytes = 65536;

		#endregion constants
	}
}
