namespace MiteVex.Common.Messages.Enumerations {

	/// <summary>
	/// DatabaseType enumerates all the types of database we support. These values are displayed 
	/// the end-user in the settings panel.
	/// </summary>
	public enum DatabaseType {
		/// <summary>
		/// No database at all.
		/// </summary>
		None,

		/// <summary>
		/// MS SQL Server
		/// </summary>
		MsSqlServer,

		/// <summary>
		/// MySQL
		/// </summary>
		MySql,

		/// <summary>
		/// Oracle
		/// </summary>
		Oracle,

		/// <summary>
		/// Oracle Client
		/// </summary>
		OracleClient
	} // enum
} // ns
