/*
 * Groups the tasks of one scan in a dictionary keyed by task id and applies stop, wait or
 * terminate to every task. Each of these loops holds the dictionary's DictionaryLock for its whole
 * run.
 */
using System.Collections.Generic;
using NLog;

namespace DLPScanner
{
	public class Scan
	{
		private ConcurrentDictionary<int, ScanTask> _scanTasksById = new ConcurrentDictionary<int, ScanTask>();
		public ConcurrentDictionary<int, ScanTask> ScanTasksById
		{
			get { return _scanTasksById; }
			set { _scanTasksById = value; }
		}
		public void StopAllTasks()
		{
			lock (_scanTasksById.DictionaryLock)
			{
				Dictionary<int, ScanTask>.KeyCollection keyColl = _scanTasksById.Keys();

				foreach (int key in keyColl)
				{
					_scanTasksById[key].Stop(-1);
				}
			}
		}

		/// <summary>
		/// Each task is given maxWaitTime separately, and the method returns false at the first
		/// task that does not complete, without waiting on the rest.
		/// </summary>
		public bool WaitForCompletion(int maxWaitTime)
		{
			lock (_scanTasksById.DictionaryLock)
			{
				Dictionary<int, ScanTask>.KeyCollection keyColl = _scanTasksById.Keys();

				foreach (int key in keyColl)
				{
					var v = _scanTasksById[key].WaitForCompleted(maxWaitTime);
					if (!v)
					{
						return false;
					}
				}
			}
			return true;
		}

		public void TerminateAllTasks()
		{
			lock (_scanTasksById.DictionaryLock)
			{
				Dictionary<int, ScanTask>.KeyCollection keyColl = _scanTasksById.Keys();

				foreach (int key in keyColl)
				{
					// Only tasks that report themselves as running are terminated.
					if (_scanTasksById[key].IsRunning())
					{
						_scanTasksById[key].Terminate();
					}
				}
			}
		}
	}
}
