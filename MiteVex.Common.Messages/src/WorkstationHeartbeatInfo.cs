using System;
using System.Net;
using System.Runtime.Serialization;

namespace MiteVex.Common.Messages {
	/// <summary>
	/// WorkstationHeartbeatInfo is the message exchanged between a Workstation Monitor and 
	/// Heartbeat Listener. When the Workstation Monitor service is enabled it periodically 
	/// delivers WorkstationHeartbeatInfo objects to a Heartbeat Listener to indicate that 
	/// it is still monitoring and things are operational.
	/// </summary>
	[Serializable()]
	public class WorkstationHeartbeatInfo : MessageBase, ISerializable {

		string _macAddress;
		string _ipAddress;
		string _userName;
		string _machineName;
		string _domainName;
		string _listenerIdAddress;
		string _listenerAgentName;
		DateTime _heartbeatTime;

		/// <summary>
		/// MacAddress gets and sets the MAC Address of this LAN.
		/// </summary>
		public string MacAddress {
			get { return _macAddress; }
			set { _macAddress = value; }
		}

		/// <summary>
		/// IpAddress gets and sets the IP Address of this LAN.
		/// </summary>
		public string IpAddress {
			get { return _ipAddress; }
			set { _ipAddress = value; }
		}

		/// <summary>
		/// UserName gets and sets the user name (SID) currently logged on.
		/// </summary>
		public string UserName {
			get { return _userName; }
			set { _userName = value; }
		}

		/// <summary>
		/// MachineName gets and sets the name of this machine as known to Windows domains.
		/// </summary>
		public string MachineName {
			get { return _machineName; }
			set { _machineName = value; }
		}

		/// <summary>
		/// DomainName gets and sets the name of the machine domain as known to Windows domains.
		/// </summary>
		public string DomainName {
			get { return _domainName; }
			set { _domainName = value; }
		}

		/// <summary>
		/// ListenerIpAddress gets and sets the IP address of the Mitevex CommandCapture 
		/// Server to which this heartbeat is being delivered. Note the value in the
		/// .NET string context is an IP Address and in the MINENIX terms this is typically 
		/// referred to as a ListenerId.
		/// </summary>
		public string ListenerIpAddress {
			get { return _listenerIdAddress; }
			set { _listenerIdAddress = value; }
		}

		/// <summary>
		/// ListenerAgentName gets and sets the value which describes the CommandCapture Server to 
		/// which this heartbeat is being delivered. This value is the same as provided in 
		/// WorkstationMonitorInfo.ListenerAgentName.
		/// </summary>
		public string ListenerAgentName {
			get { return _listenerAgentName; }
			set { _listenerAgentName = value; }
		}

		/// <summary>
		/// HeartbeatTime gets and sets the time this WorkstationHeartbeatInfo message was emitted.
		/// </summary>
		public DateTime HeartbeatTime {
			get { return _heartbeatTime; }
			set { _heartbeatTime = value; }
		}

		/// <summary>
		/// ClassSchemaRevision gets the current revision of the WorkstationHeartbeatInfo 
		/// serializable object schema.
		/// </summary>
		public override int ClassSchemaRevision {
			// This must be bumped whenever the serialized field set below changes.
			get { return 2; }
		}

		/// <summary>
		/// ctor
		/// </summary>
		public WorkstationHeartbeatInfo()
			: base() {
		}

		/// <summary>
		/// copy ctor
		/// </summary>
		public WorkstationHeartbeatInfo(WorkstationHeartbeatInfo origin)
			: base(origin) {
			this._macAddress = origin._macAddress;
			this._ipAddress = origin._ipAddress;
			this._userName = origin._userName;
			this._machineName = origin._machineName;
			this._domainName = origin._domainName;
			this._listenerIdAddress = origin._listenerIdAddress;
			this._listenerAgentName = origin._listenerAgentName;
			this._heartbeatTime = origin._heartbeatTime;
		}

		/// <summary>
		/// ctor - for de-serialization
		/// </summary>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		protected WorkstationHeartbeatInfo(SerializationInfo info, StreamingContext context)
			: base(info, context) {

			// These key names must match GetObjectData exactly, including case ("IPAddress" and
			// "MACAddress"). A missing key makes GetString throw SerializationException.
			this._domainName = info.GetString("DomainName");
			this._machineName = info.GetString("MachineName");
			this._userName = info.GetString("UserName");
			this._ipAddress = info.GetString("IPAddress");
			this._listenerAgentName = info.GetString("ListenerAgentName");
			this._listenerIdAddress = info.GetString("ListenerIpAddress");
			this._macAddress = info.GetString("MACAddress");
			this._heartbeatTime = info.GetDateTime("HeartbeatTime");
		}

		/// <summary>
		/// Serialization support; part of ISerializable
		/// </summary>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			// first base, then this(ctor)
			base.GetObjectData(info, context);

      // The order of AddValue calls does not matter, but every key added here must be read back in
      // the deserialization constructor.
      info.AddValue("DomainName", this._domainName);
      info.AddValue("MachineName", this._machineName);
			info.AddValue("UserName", this._userName);
			info.AddValue("IPAddress", this._ipAddress);
      info.AddValue("ListenerAgentName", this._listenerAgentName);
      info.AddValue("ListenerIpAddress", this._listenerIdAddress);
			info.AddValue("MACAddress", this._macAddress);
			info.AddValue("HeartbeatTime", this._heartbeatTime);
		}
	} // class WorkstationHeartbeatInfo
} // namespace
