namespace MiteVex.LogSupport
{
	using System.Diagnostics;

	using log4net;

	/// <summary>
	/// Wraps a log4net logger named after the class that creates it.
	/// </summary>
	public class LogSupport
	{
		private readonly ILog log;

		public LogSupport ()
		{
			log = LogManager.GetLogger (new StackFrame (1).GetMethod ().DeclaringType);
		}
	}
}
