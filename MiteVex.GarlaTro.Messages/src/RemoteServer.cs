/*
 * Holds a remote server's connection settings and converts them to and from a PelsaVelDict. The
 * dictionary constructor reads each value under its RegistrationFilterTags key, and GetConfig
 * writes the same eight keys back, so a config made by GetConfig rebuilds an object with equal
 * values.
 */
using System;

using MiteVex.Common.Messages;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// A remote server (NetApp filer) that an agent connects to, with the account it uses. In a
	/// config its values are keyed by RegistrationFilterTags' constants.
	/// </summary>
	[Serializable]
	public class RemoteServer
	{
		public RemoteServer()
		{
		}

		public RemoteServer(RemoteServer original)
		{
			this.IdGuid = original.IdGuid;
			this.ServerName = original.ServerName;
			this.IpAddress = original.IpAddress;
			this.Username = original.Username;
			this.Password = original.Password;
			this.TargetAgentName = original.TargetAgentName;
			this.Interval = original.Interval;
			this.KeyId = original.KeyId;
		}

		public RemoteServer(PelsaVelDict config)
		{
			// new Guid accepts the braced "B" form that GetConfig writes; a missing key gives
			// null, and new Guid throws ArgumentNullException.
			this.IdGuid = new Guid((string)config[RegistrationFilterTags.kIdGuid]);
			this.ServerName = (string)config[RegistrationFilterTags.kServerName];
			this.IpAddress = (string)config[RegistrationFilterTags.kIpAddress];
			this.Username = (string)config[RegistrationFilterTags.kUserName];
			this.Password = (string)config[RegistrationFilterTags.kPassword];
			this.TargetAgentName = (string)config[RegistrationFilterTags.kTargetAgentName];
			// Unboxing: a missing key throws NullReferenceException, and a number stored as
			// another type, such as long, throws InvalidCastException; the string values above may
			// simply be null.
			this.Interval = (int)config[RegistrationFilterTags.kInterval];
			this.KeyId = (int)config[RegistrationFilterTags.kKeyId];
		}

		public Guid IdGuid { get; set; }
		public string ServerName { get; set; }
		public string IpAddress { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		public string TargetAgentName { get; set; }
		public int Interval { get; set; }
		public int KeyId { get; set; }

		public PelsaVelDict GetConfig()
		{
			PelsaVelDict config = new PelsaVelDict();
			// "B" writes the Guid in braces.
			config[RegistrationFilterTags.kIdGuid] = this.IdGuid.ToString("B");
			config[RegistrationFilterTags.kServerName] = this.ServerName;
			config[RegistrationFilterTags.kIpAddress] = this.IpAddress;
			config[RegistrationFilterTags.kUserName] = this.Username;
			config[RegistrationFilterTags.kPassword] = this.Password;
			config[RegistrationFilterTags.kTargetAgentName] = this.TargetAgentName;
			config[RegistrationFilterTags.kInterval] = this.Interval;
			config[RegistrationFilterTags.kKeyId] = this.KeyId;
			return config;
		}
	}
}
