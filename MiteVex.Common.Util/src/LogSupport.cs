namespace MiteVex.LogSupport
{
	/// <summary>
	/// The logging helper that GenericQueueBase creates; nothing logs through it, so it holds nothing.
	/// </summary>
	public class LogSupport
	{
	}
}
