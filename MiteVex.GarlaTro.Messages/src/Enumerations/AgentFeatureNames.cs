namespace MiteVex.GarlaTro.Messages.Enumerations
{
    /// <summary>
    /// This class contains a string array of all the feature names an agent can specify that it supports.
    /// </summary>
    public class AgentFeatureNames
    {
		/// <summary>
		/// The entries are positional and index 0 is "None". Inserting or reordering a name shifts
		/// every later index, so new names belong at the end.
		/// </summary>
		public static readonly string[] FeatureNames = new string[] { "None", 
                                                                       "Active Directory Browsing",
                                                                       "Windows File System Browsing",
                                                                       "eDirectory Browsing",
                                                                       "Nss File System Browsing",
                                                                       "Exchange Mailbox Browsing",
                                                                       "NetApp Object Browsing"};
        
        /// <summary>
        /// Construct.
        /// </summary>
        public AgentFeatureNames()
        {
        }
    }
}
