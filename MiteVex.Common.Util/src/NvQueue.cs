/*
 * Disk-backed FIFO of serializable objects that persists across restarts. Put appends
 * binary-serialized objects to one of two files in the directory, and Get reads them back from a
 * stored byte offset. A state file records the put file, the get file, the read offset and the
 * disk limit. The writer moves to the other file only once the reader has caught up. Put, Get and
 * SetMaxDiskUsage share queueLock.
 */
namespace MiteVex.Common.Util
{
	using System;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;

	/// <summary>
	/// Normally a processor will interact with this queue by calling
	/// the following methods repetitively.  
	/// 1. <see cref="Put"/> object to end of queue.
	/// 2. <see cref="Get"/> object from befining of queue.
	/// Occasionally a processor will want to change the maximum disk
	/// usage, hence:  3. <see cref="SetMaxDiskUsage"/>.
	/// </summary>
	public class NvQueue
		{
		private string directoryQueue;
		private string kQueueStateFileName = "queueState.dat";

		private NvQueueState nvQueueState;
		private object queueLock;
		private string queueStateFullFileName;

		//------------------------------------------------------------------------

		public NvQueue (string inDirectory, long inMaxDiskUsage)
			{
			queueLock = new object();
			directoryQueue = inDirectory;
			// The state file lives beside the two data files; the fresh state built next is only
			// the default, used when no state file exists yet.
			queueStateFullFileName = Path.Combine (inDirectory, kQueueStateFileName);
			nvQueueState = new NvQueueState (inDirectory, inMaxDiskUsage);

			// This must run before SetMaxDiskUsage: it replaces nvQueueState with the saved state,
			// so a limit passed in that differs from the saved one is applied and saved
			// afterwards.
			LoadState();
			SetMaxDiskUsage (inMaxDiskUsage);
			}
		
		protected void WriteObjectToFile (Object obj, string strFileName)
			{
				BinaryFormatter formatter = new BinaryFormatter();
				// Append creates the file if it is missing and adds the object after earlier ones,
				// so objects lie back to back in write order for Get to read sequentially.
				FileStream stream = new FileStream (strFileName, FileMode.Append);
				formatter.Serialize (stream, obj);
				stream.Flush ();
				stream.Close ();
			}
		//------------------------------------------------------------------------

		public void LoadState ()
			{
			if (File.Exists (queueStateFullFileName))
				{
					BinaryFormatter formatter = new BinaryFormatter();
					// The binder accepts only the NvQueueState type, so any other type named in
					// the state file fails with SerializationException.
					formatter.Binder = new NvQueueStateBinder();
					FileStream stream = new FileStream (queueStateFullFileName, FileMode.Open);
					nvQueueState = (NvQueueState) formatter.Deserialize (stream);
					stream.Close ();
				}
			else
				{
					BinaryFormatter formatter = new BinaryFormatter();
					FileStream stream = new FileStream (queueStateFullFileName, FileMode.Create);
					formatter.Serialize (stream, nvQueueState);
					stream.Flush ();
					stream.Close ();
				}
			}

		//----------------------------------------------------------------------------

		public void SaveState ()
			{
				BinaryFormatter formatter = new BinaryFormatter();
				FileStream stream = new FileStream (queueStateFullFileName, FileMode.Create);
				
				formatter.Serialize(stream, nvQueueState);
				stream.Flush ();
				stream.Close ();
			}
	
		//------------------------------------------------------------------------

		public void SetMaxDiskUsage (long inMaxDiskUsage)
			{
			lock (queueLock)
				{
				if (nvQueueState.MaxDiskUsage != inMaxDiskUsage)
					{
					nvQueueState.MaxDiskUsage = inMaxDiskUsage;
					SaveState ();
					}
				}
			}

		//------------------------------------------------------------------------

		public int Put (Object obj)
			{
				int returnValue = 0;
				lock (queueLock)
					{
					FileInfo fileInfo = new FileInfo(nvQueueState.PutFileName);
						// Writing continues while the put file is missing or under half the limit.
						// For example, a limit of 50,000,000 lets a file take new writes until it
						// reaches 25,000,000 bytes, and the last object can carry it past that.
						if (fileInfo.Exists && fileInfo.Length < nvQueueState.MaxDiskUsage/2 || !fileInfo.Exists)
						{
						WriteObjectToFile (obj, nvQueueState.PutFileName);
						}
						else if (!nvQueueState.PutFileName.Equals(nvQueueState.GetFileName))
						{
						// The put file is full and the reader is still on the other file, so
						// nothing is written and -1 reports the queue as full.
						returnValue = -1;
						}
						else
						{
							// Reader and writer share the full file, so the writer switches to the
							// other file and deletes its old contents, which the reader has
							// already passed.
							if (nvQueueState.PutFileName.IndexOf (nvQueueState.kQueueAFileName) != -1)
							{
								nvQueueState.PutFileName = Path.Combine (directoryQueue, nvQueueState.kQueueBFileName);
							}
							else
							{
								nvQueueState.PutFileName = Path.Combine (directoryQueue, nvQueueState.kQueueAFileName);
							}
						File.Delete (nvQueueState.PutFileName);
						WriteObjectToFile (obj, nvQueueState.PutFileName);
						}
					}
				return returnValue;
			}

		public int Get (out Object obj)
			{
			int returnValue = 0;
			obj = null;
			lock (queueLock)
				{
				FileInfo fileInfo = new FileInfo (nvQueueState.GetFileName);
				if (fileInfo.Exists)
					{
					if ((long) nvQueueState.GetIndex >= (long) fileInfo.Length)
						{
						// If the writer is still on this file, the queue is empty (-1). Otherwise
						// reading moves to the writer's file from its start.
						if (nvQueueState.PutFileName.Equals(nvQueueState.GetFileName))
							{
							returnValue = -1;
							}
						else
							{
							nvQueueState.GetFileName = nvQueueState.PutFileName;
							nvQueueState.GetIndex = 0;
							}
						}
					if (-1 != returnValue)
						{

						FileStream fileStream = new FileStream (nvQueueState.GetFileName, FileMode.Open);
						fileStream.Seek ((long) nvQueueState.GetIndex, SeekOrigin.Begin);
						try
							{
							BinaryFormatter formatter = new BinaryFormatter();
							obj = formatter.Deserialize (fileStream);
							// Saving the new offset after each object means a restart resumes
							// after the last object returned.
							nvQueueState.GetIndex = (long) fileStream.Position;
							SaveState ();
							}
						catch
							{
							throw;
							}
						fileStream.Close ();
						}
					}
				else
					{
					// A missing get file, as before the first Put, counts as empty.
					returnValue = -1;
					}
				}
			return returnValue;
			}


		//----------------------------------------------------------------------------

		private sealed class NvQueueStateBinder : SerializationBinder
			{
			public override Type BindToType (string assemblyName, string typeName)
				{
				if (typeName == typeof (NvQueueState).FullName)
					{
					return typeof (NvQueueState);
					}
				throw new SerializationException ("Unexpected type in queue state file: " + typeName);
				}
			}

		[Serializable]
		private  class NvQueueState
			{
			private string putFileName;
			private long getIndex;
			private string getFileName;
			private long maxDiskUsage;

			/// <summary>
			/// These names are instance fields, so they are serialized with the state, and the
			/// saved values are the ones in use after LoadState.
			/// </summary>
			public string kQueueAFileName = "queueA.dat";
			public string kQueueBFileName = "queueB.dat";
			public long kDefaultMaxDiskUsage = 50000000;

			public NvQueueState (string directory, long inMaxDiskUsage)
				{
				MaxDiskUsage = inMaxDiskUsage;
				GetIndex = 0;
				PutFileName = Path.Combine (directory, kQueueAFileName);
				GetFileName = Path.Combine (directory, kQueueAFileName);
				}

				public long MaxDiskUsage
					{
					set { maxDiskUsage = value; }
					get { return maxDiskUsage; }
					}

				public long GetIndex
					{
					set { getIndex = value; }
					get { return getIndex; }
					}

				public string PutFileName
					{
					set { putFileName = value; }
					get { return putFileName; }
					}

				public string GetFileName
					{
					set { getFileName = value; }
					get { return getFileName; }
					}
			}
		}
}
