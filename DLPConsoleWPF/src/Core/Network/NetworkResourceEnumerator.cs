/*
 * Wraps the Windows WNet enumeration calls in Mpr.dll to list the children of one network
 * container and pass each to a callback. The container is given at construction, or is a default
 * NETRESOURCE, and is handed to WNetOpenEnum. Enumerate then fetches one entry per
 * WNetEnumResource call into a single unmanaged buffer, copies it into a managed NETRESOURCE and
 * raises OnNetworkResource with the entry and that container.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace DLPConsoleWPF.Core.Network
{

	public class NetworkResourceEnumerator
	{
		private ArrayList aData = new ArrayList();

		/// <summary>
		/// The ANSI entry point is used, which matches the default ANSI marshalling of the string
		/// fields in NETRESOURCE.
		/// </summary>
		[DllImport("Mpr.dll", EntryPoint = "WNetOpenEnumA")]
		private static extern int WNetOpenEnum(
			ResourceScope	dwScope,
			ResourceType	dwType,
			ResourceUsage	dwUsage,
			NETRESOURCE		p,
			out IntPtr		lphEnum
		);

		[DllImport("Mpr.dll", EntryPoint = "WNetCloseEnum")]
		private static extern int WNetCloseEnum(
			IntPtr  hEnum
		);

		[DllImport("Mpr.dll", EntryPoint = "WNetEnumResourceA")]
		private static extern int WNetEnumResource(
			IntPtr  hEnum,
			ref uint lpcCount,
			IntPtr  buffer,
			ref uint lpBufferSize
		);

		/// <summary>
		/// The second argument is always the NETRESOURCE this enumerator was opened on, so it is
		/// the same object for every child.
		/// </summary>
		public delegate void OnNetworResourceEnumerated(NETRESOURCE netResource, NETRESOURCE parentResource);

		/// <summary>
		/// The container whose children are listed; it is passed to WNetOpenEnum and reported as
		/// the parent of every entry.
		/// </summary>
		private NETRESOURCE pRsrc;

		public OnNetworResourceEnumerated OnNetworkResource { get; set; }

		public NetworkResourceEnumerator()
		{
			pRsrc = new NETRESOURCE();
		}

		public NetworkResourceEnumerator(NETRESOURCE res)
		{
			pRsrc = res;
		}

		public int Count
		{
			get
			{
				return aData.Count;
			}
		}

		public void Enumerate(ResourceScope scope, ResourceType type, ResourceUsage usage, ResourceDisplayType displayType)
		{
			// The size is passed by reference, so the native call can change it between loop
			// passes.
			uint bufferSize = 16384;
			IntPtr handle = IntPtr.Zero;
			int cResponse = 0;
			// Only one entry is requested per call, so each successful call leaves a single struct
			// at the start of the buffer.
			uint cEntries = 1;

			cResponse = WNetOpenEnum(scope, type, usage, pRsrc, out handle);

			// The buffer is allocated before the open result is checked, so the single FreeHGlobal
			// below covers both the success and the failure paths.
			var ptr = Marshal.AllocHGlobal((int)bufferSize);
			
			if (cResponse == (int)ErrorCodes.NO_ERROR)
			{
				// The loop ends on ERROR_NO_MORE_ITEMS and breaks early on any other error code;
				// in both cases the handle is then closed.
				do
				{
					NETRESOURCE item;
					
					cResponse = WNetEnumResource(handle, ref cEntries, ptr, ref bufferSize);
					
					if (cResponse == (int)ErrorCodes.NO_ERROR)
					{
						item = new NETRESOURCE();
						// The fields, strings included, are copied into the managed item, so the
						// same buffer can be reused by the next call.
						Marshal.PtrToStructure(ptr, item);
						if (OnNetworkResource != null)
							OnNetworkResource(item, pRsrc);
					}
					else if (cResponse != (int)ErrorCodes.ERROR_NO_MORE_ITEMS)
						break;
				}
				while (cResponse != (int)ErrorCodes.ERROR_NO_MORE_ITEMS);
				
				WNetCloseEnum(handle);
			}
			
			Marshal.FreeHGlobal(ptr);
		}

		private enum ErrorCodes
		{
			NO_ERROR = 0,
			ERROR_NO_MORE_ITEMS = 259
		}

		/// <summary>
		/// Sequential layout lets PtrToStructure fill the fields in native order, and as a class it
		/// is marshalled to WNetOpenEnum as a pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class NETRESOURCE
		{
			public ResourceScope        dwScope = 0;
			public ResourceType         dwType = 0;
			public ResourceDisplayType  dwDisplayType = 0;
			public ResourceUsage        dwUsage = 0;
			public string               lpLocalName = null;
			public string               lpRemoteName = null;
			public string               lpComment = null;
			public string               lpProvider = null;
		}
	}
}
