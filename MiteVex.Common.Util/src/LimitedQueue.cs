/*
 * Bounded queue with hysteresis. Once it holds upperLimit items, Enqueue stops accepting and
 * reports a suspension through the optional delegate. It accepts again only after the queue has
 * drained to restartLimit or fewer, and then reports the resumption. Dequeue, Peek, TryPeek and
 * Clear only guard the base queue with the shared lock.
 */
namespace MiteVex.Common.Util
{
	using System;
	using System.Threading;

	//==========================================================================
	public class LimitedQueue <T> : GenericQueueBase <T>
	{
		#region public enums and types --------------------------------------
		//--------------------------------------------------------------------
		public enum QueuingTransitionType
		{
			kQueuingSuspended,
			kQueuingResumed
		}
		
		/// <summary>
		/// The delegate is called while the queue lock is held, and it receives the size seen at
		/// the moment of the transition.
		/// </summary>
		public delegate
			void QueuingTransitionDelegate (QueuingTransitionType transitionType, int upperLimit, int restartLimit, int currentSize);

		#endregion public enums and types -----------------------------------

		#region constructors ------------------------------------------------
		//--------------------------------------------------------------------
		private LimitedQueue ()
		{
		}

		//--------------------------------------------------------------------
		public LimitedQueue (int upperLimit, int restartLimit, QueuingTransitionDelegate qtd) : this (upperLimit, restartLimit, qtd, 0)
		{
		}
		
		//--------------------------------------------------------------------
		public LimitedQueue (int upperLimit, int restartLimit, QueuingTransitionDelegate qtd, int capacity)
																			  : base (capacity)
		{
			this.upperLimit = upperLimit;
			this.restartLimit = restartLimit;
			this.queuingTransitionDelegate = qtd;
			queuing = true;
		}
		#endregion constructors ---------------------------------------------

		#region external methods --------------------------------------------
		//--------------------------------------------------------------------
		public override bool Enqueue (T t)
		{
			bool retval = false;	

			try
			{
				Monitor.Enter (_instanceLock);
				int count = _queue.Count;
				
				// Example with upperLimit 10 and restartLimit 5: the call that finds 10 items
				// suspends queuing, drops its item and returns false. Later calls return false
				// until one finds 5 or fewer items; that call enqueues and resumes.
				if (queuing)				
				{
					if (count < upperLimit)
					{
						_queue.Enqueue (t);
						retval = true;
					}
					else
					{
						queuing = false;
						if (queuingTransitionDelegate != null)
						{
							queuingTransitionDelegate (QueuingTransitionType.kQueuingSuspended, upperLimit, restartLimit, count);	
						}
					}
				}

				else if (_queue.Count <= restartLimit)
				{
					// While suspended, an item is accepted only here; above restartLimit it is
					// dropped and false is returned. The size reported to the delegate is the size
					// before this item is added.
					queuing = true;
					_queue.Enqueue (t);
					retval = true;
					if (queuingTransitionDelegate != null)
					{
						queuingTransitionDelegate (QueuingTransitionType.kQueuingResumed, upperLimit, restartLimit, count);
					}
				}
			}
			finally
			{
				Monitor.Exit (_instanceLock);
			}
			return retval;
		}

		//--------------------------------------------------------------------
		public override T Dequeue ()
		{
			T tmp = default(T);
			
			lock (_instanceLock)
			{
				// Queue<T>.Dequeue throws InvalidOperationException on an empty queue; the lock is
				// still released.
				tmp = _queue.Dequeue ();
			}
				return tmp;
		}

		//--------------------------------------------------------------------
		public override T Peek ()
		{
			T tmp = default(T);
			
			lock (_instanceLock)
			{
				tmp = _queue.Peek ();
			}
				return tmp;
		}
		
		//--------------------------------------------------------------------
		public override T TryPeek ()
		{
			// Unlike Peek, an empty queue yields default(T) instead of throwing, so a stored
			// default value looks the same as an empty queue.
			T tmp = default(T);
			
			lock (_instanceLock)
			{
				if (_queue.Count > 0)
				{
					tmp = _queue.Peek ();
				}
			}
				return tmp;
		}

		//--------------------------------------------------------------------
		public override void Clear ()
		{
			lock (_instanceLock)
			{
				// The queuing flag is left as it is; a suspended queue resumes on the next Enqueue
				// if restartLimit is not negative.
				_queue.Clear ();
			}
		}
		#endregion external methods -----------------------------
		
		#region internal data -----------------------------------------------

		private int upperLimit;
		private int restartLimit;
		private QueuingTransitionDelegate queuingTransitionDelegate;
		private bool queuing = true;
		#endregion internal data --------------------------------
	}
}
