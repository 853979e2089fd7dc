/*
 * Carries a mailbox's alias, owner id, directory distinguished name and email address as a
 * serializable message. All four start as null. Every property accessor is marked Synchronized,
 * which locks the instance for the duration of each call. Serialization uses the keys
 * "mailboxAlias", "adOwnerId", "adDn" and "email".
 */
namespace MiteVex.GarlaTro.Messages
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.Serialization;
	using System.Security.Permissions;

	using MiteVex.Common.Messages;

	[Serializable]
	public class MailboxInfo : MessageBase, ISerializable
	{
		#region private members

		private string _mailboxAlias;
		private string _adOwnerId;
		private string _adDN;
		private string _email;

		#endregion


		#region constructors


		public MailboxInfo()
		{
			// Default all values to NULL
		}


		/// <summary>
		/// Reads the original's fields directly, not through its synchronized getters, so no lock
		/// on the original is taken while copying.
		/// </summary>
		public MailboxInfo(MailboxInfo original) : base(original)
		{
			_mailboxAlias = original._mailboxAlias;
			_adDN         = original._adDN;
			_adOwnerId    = original._adOwnerId;
			_email        = original._email;
		}


		#endregion


		public override int ClassSchemaRevision
		{
			get
			{
				return 1;
			}
		}

		#region public properties

		public string MailboxAlias
		{
			// The Synchronized attribute locks this instance for each call, so no two synchronized
			// accessors of one object run at once. The lock covers a single get or set, not a read
			// followed by a write.
			[MethodImpl(MethodImplOptions.Synchronized)]
			get { return _mailboxAlias; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _mailboxAlias = value; }
		}


		public string AdOwnerId
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			get { return _adOwnerId; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _adOwnerId = value; }
		}


		public string AdDN
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			get { return _adDN; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _adDN = value; }
		}


		public string Email
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			get { return _email; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _email = value; }
		}


		#endregion


		#region ISerializable implementation

		/// <summary> Deserialization constructor. </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		protected MailboxInfo(SerializationInfo info, StreamingContext context)
			:				base( info, context )
		{
			_mailboxAlias = info.GetString( "mailboxAlias" );
			_adOwnerId = info.GetString( "adOwnerId" );
			// The key "adDn" differs in case from the field and property names; it must match the
			// key written in GetObjectData exactly.
			_adDN = info.GetString( "adDn" );
			_email = info.GetString( "email" );
		}


		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// These four keys are the ones the deserialization constructor reads back.
			info.AddValue("mailboxAlias",	_mailboxAlias);
			info.AddValue("adOwnerId",	_adOwnerId);
			info.AddValue("adDn",			_adDN);
			info.AddValue("email",		_email);
		}

		#endregion

	}
}
