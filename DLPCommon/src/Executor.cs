/*
 * Runs a delegate on a new thread and waits up to timeout milliseconds for it. If the thread has
 * not finished by then it is aborted. The result tells whether it finished in time.
 */
using System;
using System.Threading;

namespace DLPCommon
{
    public class Executor
    {
		public delegate void Action();

		public static bool Execute<T>(Action<T> action, T param, int timeout)
		{
			var thr = new Thread(() => { if (action != null) action(param); }); 
			thr.Start();
			var hasExited = thr.Join(timeout);
			if (!hasExited)
				thr.Abort();
			return hasExited;
		}

		/// <summary>
		/// Unlike the generic overload, an exception thrown by the action is captured on the worker
		/// thread and rethrown on the caller's thread after the wait.
		/// </summary>
		public static bool Execute(Action action, int timeout)
		{
			Exception excp = null;
			var thr = new Thread(() => { try { if (action != null) action(); } catch (Exception ex) { excp = ex; } });
			thr.Start();
			var hasExited = thr.Join(timeout);
			if (!hasExited)
				thr.Abort();
			if (excp != null)
				throw excp;
			return hasExited;
		}
    }
}
