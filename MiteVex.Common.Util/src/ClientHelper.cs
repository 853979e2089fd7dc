namespace MiteVex.Common.Util
{
	using System;
	using System.Net.Sockets;
	using System.Runtime.Remoting;
	using log4net;

	/// <summary>
	/// Provides common client error handling methods.
	/// </summary>
	public class ClientHelper
	{
		#region class methods -----------------------------------------------
		//----------------------------------------------------------------------
		/// <summary>
		/// Log a remoting exception.
		/// </summary>
		/// <param name="log">   A log4net logger passed in by the caller. </param>
        /// <param name="function">  The name of the caller function. </param>
        /// <param name="uri">  The URI identifying the remote server. </param>
        /// <param name="re">  The remoting exception that needs logging. </param>
		 public static void LogRemotingException (ILog log, string function, string uri, RemotingException re)
		{
			// Logged at Warn with the message only, so no stack trace is recorded for a remoting
			// failure.
			log.Warn (function + ": URI = " + uri + ", remoting exception: " + re.Message);
		}
		
		//--------------------------------------------------------------------
		/// <summary>
		/// Log a socket exception.
		/// </summary>
		/// <param name="log">   A log4net logger passed in by the caller. </param>
        /// <param name="function">  The name of the caller function. </param>
        /// <param name="uri">  The URI identifying the remote server. </param>
        /// <param name="se">  The socket exception that needs logging. </param>
		 public static void LogSocketException (ILog log, string function, string uri, SocketException se)
		{
			// Same Warn level and message-only format as remoting failures, with a different tag
			// so the two can be told apart in the log.
			log.Warn (function + ": URI = " + uri + ", socket exception: " + se.Message);
		}
	
		//--------------------------------------------------------------------
		/// <summary>
		/// Log a regular exception.
		/// </summary>
		/// <param name="log">   A log4net logger passed in by the caller. </param>
        /// <param name="function">  The name of the caller function. </param>
        /// <param name="uri">  The URI identifying the remote server. </param>
        /// <param name="e">  The system exception that needs logging. </param>
		public static void LogException (ILog log, string function, string uri, Exception e)
		{
			// Unlike the two Warn helpers, the exception object itself goes to log4net at Error,
			// so its type and stack trace are written with the message.
			log.Error (function + ": URI = " + uri, e);
		}
		#endregion class methods --------------------------------------------
	}
}
