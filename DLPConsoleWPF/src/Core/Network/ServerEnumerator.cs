/*
 * Finds servers on the network in three stages, each run on thread-pool threads. Scan enumerates
 * the top level, and OnNetworkResourceFound enumerates each entry found there in its own work
 * item. Every child of that level is reported through OnDomain and then enumerated inside an
 * Impersonator scope using the stored Login and Password. Every child at the third level is
 * reported through OnServer together with its parent's remote name. _threadCounter counts pending
 * nested work items, and _event is set when the count drops to zero, so Scan's worker can wait
 * before raising OnCompleted.
 */
using System;
using System.Threading;
using DLPCommon;

namespace DLPConsoleWPF.Core.Network
{
	public class ServerEnumerator
	{
		public delegate void OnServerFound(string server, string domain);

		public delegate void OnDomainFound(string server);

		public delegate void OnEnumerationCompleted();

		public OnServerFound OnServer { get; set; }

		public OnDomainFound OnDomain { get; set; }

		public OnEnumerationCompleted OnCompleted { get; set; }

		/// <summary>
		/// The impersonating work items read this value, so Scan sets it before queuing any work.
		/// </summary>
		public string Login { get; set; }


		public string Password { get; set; }

		private int _threadCounter;

		/// <summary>
		/// This is a manual-reset event, so once set it stays signalled until the next scan resets
		/// it.
		/// </summary>
		readonly ManualResetEvent _event = new ManualResetEvent(false);

		public void Scan(string login, string password)
		{
			Login=login;
			Password = password;
			ThreadPool.QueueUserWorkItem(o =>
				{
					// The reset happens before any nested work is queued, which clears a signal
					// left by an earlier scan.
					_event.Reset();
					var enumerator = new NetworkResourceEnumerator
						{
							OnNetworkResource = OnNetworkResourceFound
						};

					enumerator.Enumerate(ResourceScope.RESOURCE_GLOBALNET, ResourceType.RESOURCETYPE_DISK,
					                       ResourceUsage.RESOURCEUSAGE_CONTAINER, ResourceDisplayType.RESOURCEDISPLAYTYPE_SERVER);
					// CompareExchange with equal values is an atomic read. When nothing is
					// pending, the wait is skipped, because no decrement would ever set the event.
					if (Interlocked.CompareExchange(ref _threadCounter, 0, 0) != 0)
						_event.WaitOne();
					if (OnCompleted != null) 
						OnCompleted();
				});
		}

		private void OnNetworkResourceFound(NetworkResourceEnumerator.NETRESOURCE networkResource,
		                                    NetworkResourceEnumerator.NETRESOURCE parent)
		{
			// The count is increased on the enumerating thread before queuing, so it is already
			// above zero when the top-level Enumerate returns.
			var nCounter = Interlocked.Increment(ref _threadCounter);
			Console.WriteLine("ServerEnumerator: {0} threads working", nCounter);
			ThreadPool.QueueUserWorkItem(o =>
				{
					var res = o as NetworkResourceEnumerator.NETRESOURCE;
					if (res != null)
					{
						var enumerator = new NetworkResourceEnumerator(res)
							{
								OnNetworkResource = OnDomainResourceFound
							};

						enumerator.Enumerate(ResourceScope.RESOURCE_GLOBALNET, ResourceType.RESOURCETYPE_DISK,
						                     ResourceUsage.RESOURCEUSAGE_CONTAINER, ResourceDisplayType.RESOURCEDISPLAYTYPE_SERVER);

						var mCounter = Interlocked.Decrement(ref _threadCounter);
						Console.WriteLine("ServerEnumerator: {0} threads working", mCounter);

						// The work item that brings the count to zero wakes the waiting Scan
						// worker.
						if (mCounter == 0)
							_event.Set();
					}
				}, networkResource);
		}

		private void OnDomainResourceFound(NetworkResourceEnumerator.NETRESOURCE networkResource,
		                                   NetworkResourceEnumerator.NETRESOURCE parent)
		{
			if (OnDomain != null) OnDomain(networkResource.lpRemoteName);

			// This callback runs inside the parent's Enumerate, before that item decrements, so
			// the counter cannot reach zero while deeper work is still queued.
			var nCounter = Interlocked.Increment(ref _threadCounter);
			Console.WriteLine("ServerEnumerator: {0} threads working", nCounter);
			ThreadPool.QueueUserWorkItem(o =>
				{
					var res = o as NetworkResourceEnumerator.NETRESOURCE;
					if (res != null)
					{
						// The child enumeration and the decrement both happen inside this scope,
						// which is disposed afterwards.
						using (var impersonator = new Impersonator())
						{
							impersonator.Impersonate(res.lpRemoteName, Login, Password);

							var enumerator = new NetworkResourceEnumerator(res)
								{
									OnNetworkResource = OnServerResourceFound
								};

							enumerator.Enumerate(ResourceScope.RESOURCE_GLOBALNET, ResourceType.RESOURCETYPE_DISK,
							                     ResourceUsage.RESOURCEUSAGE_CONTAINER, ResourceDisplayType.RESOURCEDISPLAYTYPE_SERVER);
							var mCounter = Interlocked.Decrement(ref _threadCounter);
							Console.WriteLine("ServerEnumerator: {0} threads working", mCounter);
							if (mCounter == 0)
								_event.Set();
						}
					}
				}, networkResource);
		}

		private void OnServerResourceFound(NetworkResourceEnumerator.NETRESOURCE networkResource,
		                                   NetworkResourceEnumerator.NETRESOURCE parent)
		{
			// The parent is the stage-two entry this enumerator was opened on, so its remote name
			// becomes the domain argument.
			if (OnServer != null) OnServer(networkResource.lpRemoteName, parent != null ? parent.lpRemoteName : null);
		}
	}
}
