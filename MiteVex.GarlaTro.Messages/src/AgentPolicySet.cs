using System;
using System.Collections;

using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;

using System.Runtime.Serialization;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Class AgentPolicySet.
	/// </summary>
	[Serializable()]
	public class AgentPolicySet : MessageBase, ISerializable
	{	
		private Hashtable policies;
		private long revision = -1;
		#region Serialized Data Member - <wfsOperationSets>
		/// <summary>
		/// member wfsOperationSets
		/// </summary>
		private System.Collections.Hashtable wfsOperationSets;
		#endregion

		#region Constructors
		/// <summary>
		/// AgentPolicySet constructor.
		/// </summary>
		public AgentPolicySet() 
		{
		}
		
		/// <summary>
		/// AgentPolicySet copy constructor
		/// </summary>
		public AgentPolicySet(AgentPolicySet original) : base(original) 
		{
			// The copy reads Policies directly, so a null source table throws; Clone is shallow,
			// so policy objects are shared.
			policies = (Hashtable) original.Policies.Clone();
			revision = original.revision;
			wfsOperationSets = original.wfsOperationSets == null ? null : ( System.Collections.Hashtable )original.wfsOperationSets.Clone();
		}
		#endregion	

		#region Serialization support

		#region Serialized Data Access - Property <WfsOperationSets>
		/// <summary>
		/// Gets or sets the WfsOperationSets value.
		/// </summary>
		[Obsolete()]
		public System.Collections.Hashtable WfsOperationSets
		{
			get
			{
				if( null == wfsOperationSets )
				{
					wfsOperationSets = new System.Collections.Hashtable(  );
				}
				return this.wfsOperationSets;
			}
			set
			{
				this.wfsOperationSets = value;
			}
		}

		#endregion

		public override int ClassSchemaRevision
		{
			get
			{
				return 2;
			}
		}

		#region Serialized Data Access - Property <Policies>
		/// <summary>
		/// Gets or sets the Policies value.
		/// </summary>
		public System.Collections.Hashtable Policies
		{
			get
			{
				return this.policies;
			}
			set
			{
				this.policies = value;
			}
		}
		#endregion

		#region Serialized Data Access - Property <Revision>
		/// <summary>
		/// Gets or sets the Revision value.
		/// </summary>
		public long Revision
		{
			get
			{
				return this.revision;
			}
			set
			{
				this.revision = value;
			}
		}
		#endregion

		public int Count {
			get {
				int count = 0;
				if (policies != null) {
					count = policies.Count;
				}
				return count;
			}
		}

		/// <summary>
		/// With a null table, reads return null and writes are silently ignored.
		/// </summary>
		public object this[object key] {
			get {
				object value = null;
				if (policies != null) {
					value = policies[key];
				}
				return value;
			}
			set {
				if (policies != null) {
					policies[key] = value;
				}
			}
		}

		/// <summary>
		/// Add creates the table when it is null and Remove ignores a null table; Add
		/// also throws on a duplicate id.
		/// </summary>
		public void Add(long policyId, AgentPolicy agentPolicy) {
			if (policies == null) {
				policies = new Hashtable();
			}
			policies.Add(policyId, agentPolicy);
		}

		public bool ContainsKey(object key) {
			bool containsKey = false;
			if (policies != null) {
				containsKey = policies.ContainsKey(key);
			}
			return containsKey;
		}

		public void Remove(long policyId) {
			if (policies != null) {
				policies.Remove(policyId);
			}
		}

		/// <summary>
		/// AgentPolicySet Constructor used when reading data from stream.
		/// </summary>
		/// <param name="info">The object to deserialize.</param>
		/// <param name="context">The source for this deserialization.</param>
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter=true)]
		protected AgentPolicySet(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			policies = (System.Collections.Hashtable) info.GetValue("policies", typeof(System.Collections.Hashtable));
			revision = info.GetInt64("revision");
			wfsOperationSets = null;
			try	{
				// Streams with more than three members carry a "_csv" revision, and
				// wfsOperationSets is read only from revision 2 on. Any read failure is swallowed,
				// which leaves it null.
				if( info.MemberCount > 3 ) {
					int csv = info.GetInt32( "_csv" );
					if (csv >= 2) {
						wfsOperationSets = (System.Collections.Hashtable) info.GetValue("wfsOperationSets", typeof(System.Collections.Hashtable));
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Serialize the object into a SerializationInfo
		/// </summary>
		/// <param name="info">The object to serialize into.</param>
		/// <param name="context">The destination context of the serialization.</param>	
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("policies", policies);
			info.AddValue("revision", revision);
			info.AddValue("wfsOperationSets", wfsOperationSets);
			
		}
		#endregion
	} // class AgentPolicySet
}
