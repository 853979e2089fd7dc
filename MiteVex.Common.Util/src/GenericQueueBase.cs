/*
 * Base for thread-safe queues of T: each derived class supplies Enqueue, Dequeue, Peek, TryPeek
 * and Clear over the shared _queue, and Count reads its size under the same lock that the derived
 * methods take.
 */
namespace MiteVex.Common.Util
{
	using System;
	using System.Collections.Generic;
	using System.Threading;

	using log4net;
	using LogSupport = MiteVex.LogSupport.LogSupport;

	//==========================================================================
	public abstract class GenericQueueBase <T>
	{
		//--------------------------------------------------------------------
		public GenericQueueBase ()
		{
			_queue = new Queue<T> ();
		}

		//--------------------------------------------------------------------
		public GenericQueueBase (int capacity)
		{
			// A capacity of zero or less falls back to default Queue sizing instead of being
			// passed on, where a negative value would throw.
			if (capacity > 0)
			{
				_queue = new Queue<T> (capacity);
			}
			else
			{
				_queue = new Queue<T> ();
			}
		}

		//--------------------------------------------------------------------
		public int Count
		{
			get
			{
				int num = 0;
				try
				{
					Monitor.Enter (_instanceLock);
					num = _queue.Count;
				}
				finally
				{
					Monitor.Exit (_instanceLock);
				}
				return num;
			}
		}

		#region abstract methods --------------------------------------------
		//--------------------------------------------------------------------
		public abstract bool Enqueue (T t);

		public abstract T Dequeue ();

		public abstract T Peek ();

		public abstract T TryPeek ();

		public abstract void Clear ();

		#endregion abstract methods -----------------------------------------

		#region data --------------------------------------------------------

		protected static readonly LogSupport _log = new LogSupport();
	
		protected static object _countLock = new Object();
		/// <summary>
		/// This lock is static, so all instances with the same T share one lock: Count and every
		/// derived operation serialize across all those queues, not just within one instance.
		/// </summary>
		protected static object _instanceLock = new Object();

		protected Queue<T> _queue;
		protected int _count;

		#endregion data -----------------------------------------------------
	}

}
