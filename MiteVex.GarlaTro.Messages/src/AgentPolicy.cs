using System;
using System.Collections;
using System.Runtime.Serialization;
using log4net;
using MiteVex.Common.Util;
using MiteVex.Common.Messages;
using MiteVex.Common.Exceptions;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// AgentPolicy represents a policy configuration for the Monitor Agent.
	/// </summary>
	/// <remarks>
	/// <para>
	/// An agent policy configures a set of event registrations as well as a
	/// scheduling configuration.  Agent policies can be used to perform mass updates to 
	/// the Monitor Agent configuration. This class is a serializable class and can
	/// be remoted via the .NET remoting infrastructure.
	/// </para>
	/// </remarks>
	[Serializable]
	public class AgentPolicy : MessageBase, ISerializable
	{
		#region Member Variables:
		/// <summary>
		/// Log4Net logging instance
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(typeof(AgentPolicy));

		/// <summary>
		/// Zero until an identifier is assigned.
		/// </summary>
		private		long				policyId;
		/// <summary>
		/// Guid.Empty marks a policy that has not yet been given an occurrence identifier.
		/// </summary>
		private		System.Guid			guid = System.Guid.Empty;
		private		String				name = String.Empty;
		private		bool				enabled;
		private		String				templateCategory = String.Empty;
		private		bool				builtIn;
		/// <summary>
		/// A new policy starts at revision 1, not 0.
		/// </summary>
		private		int					revision = 1;

		// - the policy information
		private		PolicySchedule		schedule;
		private		ArrayList			eventRegistrations;
		#endregion

		#region Constructors:
		/// <summary>
		/// Default constructor
		/// </summary>
		public AgentPolicy() 
		{
		}//End of constructor

		/// <summary>
		/// Copy Constructor
		/// </summary>
		public AgentPolicy(AgentPolicy original) : base (original)
		{
			this.policyId = original.policyId;
			this.guid = original.guid;
			this.name = original.name;
			this.enabled = original.enabled;
			this.templateCategory = original.templateCategory;
			this.builtIn = original.builtIn;
			this.revision = original.revision;
			// The schedule and each registration are deep copied so edits to the copy never reach
			// the original. This assumes the original's schedule copy constructor accepts whatever
			// the original holds, including null.
			this.schedule = new PolicySchedule(original.schedule);
			// Reads through the property, not the field, so an original with no registrations list
			// yields an empty list rather than a null reference failure.
			this.eventRegistrations = new ArrayList(original.EventRegistrations.Count);
			// Every element must be an EventRegistrationConfig; any other element type throws an
			// InvalidCastException during the copy.
			foreach (EventRegistrationConfig config in original.EventRegistrations)
				this.eventRegistrations.Add(new EventRegistrationConfig(config));
		}//End of constructor
		#endregion

		#region Properties:
		/// <summary>
		/// The class schema revision.
		/// </summary>
		public override int ClassSchemaRevision
		{
			get { return 1; }
		}
		/// <summary>
		/// The policy identifier.
		/// </summary>
		public long PolicyId
		{
			get { return this.policyId; }
			set { this.policyId = value; }
		}//End of Set
		/// <summary>
		/// The policy occurrence identifier(Globally Unique Identifier).
		/// </summary>
		public System.Guid Guid
		{
			get { return this.guid; }
			set { this.guid = value; }
		}//End of Set
		/// <summary>
		/// The policy name.
		/// </summary>
		public String Name
		{
			get { return this.name; }
			set { this.name = value; }
		}//End of Set
		/// <summary>
		/// True if Policy is enabled, False if disabled.
		/// </summary>
		public bool Enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; }
		}//End of Set
		/// <summary>
		/// The notification template category.
		/// </summary>
		public String TemplateCategory
		{
			get { return this.templateCategory; }
			set { this.templateCategory = value; }
		}//End of Set
		/// <summary>
		/// True if this is a built in policy.
		/// </summary>
		public bool BuiltIn
		{
			get { return this.builtIn; }
			set { this.builtIn = value; }
		}//End of Set

		/// <summary>
		/// Policy revision number for versioning.
		/// </summary>
		public int Revision
		{
			get { return this.revision; }
			set { this.revision = value; }
		}//End of Set

		/// <summary>
		/// Policy schedule configuration.
		/// </summary>
		public PolicySchedule Schedule
		{
			get { return this.schedule; }
			set { this.schedule = value; }
		}//End of Set
		/// <summary>
		/// Policy Event registration configurations.
		/// </summary>
		public ArrayList EventRegistrations
		{
			get 
			{ 
				// The list is created lazily, so callers can add registrations without first
				// assigning a list. Because of this, the property never returns null.
				if (this.eventRegistrations == null)
					this.eventRegistrations = new ArrayList();
				return this.eventRegistrations; 
			}
			// Assigning null is allowed; the next get replaces it with a new empty list.
			set { this.eventRegistrations = value; }
		}//End of Set
		#endregion

		#region Serialization Constructors:
		/// <summary>
		/// Constructor for serialization
		/// </summary>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter = true)]
		protected AgentPolicy(SerializationInfo info, StreamingContext context): base(info, context)
		{
			this.policyId = info.GetInt64("policyId");
			// Guid has no typed getter on SerializationInfo, so it is read with GetValue and then
			// cast.
			this.guid = (System.Guid)info.GetValue("guid", typeof(System.Guid));
			this.name = (String)info.GetString("name");
			this.enabled = info.GetBoolean("enabled");
			this.templateCategory = (String)info.GetString("templateCategory");
			this.builtIn = info.GetBoolean("builtIn");
			this.revision = info.GetInt32("revision");
			this.schedule = (PolicySchedule)info.GetValue("schedule", typeof(PolicySchedule));
			// A policy serialized with a null list comes back with a null field. The property
			// getter covers this, but direct field use does not.
			this.eventRegistrations = (ArrayList)info.GetValue("eventRegistrations", typeof(ArrayList));
		}//End of constructor


		/// <summary>
		/// Populates a SerializationInfo with the data needed to serialize the target object.
		/// </summary>
		/// <param name="info">The SerializationInfo to populate with data.</param>
		/// <param name="context">The destination for this serialization.</param>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The base data must be written first to match the base(info, context) call in the
			// serialization constructor.
			base.GetObjectData(info, context);
			/* Serialize the members */
			info.AddValue("policyId", this.policyId);
			info.AddValue("guid", this.guid);
			info.AddValue("name", this.name);
			info.AddValue("enabled", this.enabled);
			info.AddValue("templateCategory", this.templateCategory);
			info.AddValue("builtIn", this.builtIn);
			info.AddValue("revision", this.revision);
			info.AddValue("schedule", this.schedule);
			// Each registration in the list is serialized along with the policy, so every element
			// must itself be serializable or remoting fails.
			info.AddValue("eventRegistrations", this.eventRegistrations);
		}//End of method
		#endregion
	}//End of class
}//End of namespace
