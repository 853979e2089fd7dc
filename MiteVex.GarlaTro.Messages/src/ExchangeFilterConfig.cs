/*
 * Holds an Exchange event registration filter: a Hashtable of MailboxInfo objects keyed by mailbox
 * alias, plus a list of ExchangeEventEntry items, one per event type that can be registered. The
 * default constructor fills the list from the ExchangeFilterType enum, with every entry
 * unregistered. GetConfig and SetConfig turn both collections into PelsaVelDict and PelsaVelArray
 * values and back. The ISerializable pair stores them under the keys "mailboxInfos" and
 * "exchangeEventEnties". The property accessors take a lock on the instance.
 */
using System;
using System.Runtime.Serialization;
using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;
using MiteVex.GarlaTro.Messages.Interfaces;
using System.Collections;
using MiteVex.GarlaTro.Messages.Enumerations;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

namespace MiteVex.GarlaTro.Messages {

	[Serializable()]
	public class ExchangeFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig, ISerializable 
	{
		private Hashtable _mailboxInfos;
		private List<ExchangeEventEntry> _exchangeEventEntries;

		public ExchangeFilterConfig() {
			_mailboxInfos = new Hashtable();

			_exchangeEventEntries = new List<ExchangeEventEntry>();
			// GetFields returns the enum's public fields, and any field with no
			// DescriptionAttribute is skipped by the test below.
			FieldInfo[] fields = typeof(ExchangeFilterType).GetFields();
			foreach (FieldInfo field in fields) {
				DescriptionAttribute[] attributes = (DescriptionAttribute[]) field.GetCustomAttributes(typeof(DescriptionAttribute), false);
				// Only the first Description is read, and it is lowercased first, so "None",
				// "NONE" and "none" are all left out of the list.
				if (attributes != null && attributes.Length > 0 && attributes[0].Description.ToLower().CompareTo("none") != 0) {
					ExchangeEventEntry pair = new ExchangeEventEntry();
					pair.EventName = attributes[0].Description;
					pair.OwnerMask = OwnerMask.kNone;
					pair.RegisterThisEvent = false;
					// The field name is parsed back into its enum member, ignoring case, so each
					// entry carries the member its description came from.
					pair.ExchangeFilterType = (ExchangeFilterType)Enum.Parse(typeof(ExchangeFilterType), field.Name, true);
					_exchangeEventEntries.Add(pair);
				}
			}
		}

		/// <summary>
		/// The original's two collections must not be null. The copy gets new containers, so adding
		/// or removing items in it does not change the original's tables, but the items are added
		/// as they are.
		/// </summary>
		public ExchangeFilterConfig(ExchangeFilterConfig original) : base(original) {
			_mailboxInfos = new Hashtable();
			foreach (DictionaryEntry item in original._mailboxInfos) {
				_mailboxInfos.Add(item.Key, item.Value);
			}

			_exchangeEventEntries = new List<ExchangeEventEntry>();
			foreach (ExchangeEventEntry item in original._exchangeEventEntries) {
				_exchangeEventEntries.Add(item);
			}
		}

		[SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		protected ExchangeFilterConfig(SerializationInfo info, StreamingContext context) : base(info, context) {
			// The misspelled key "exchangeEventEnties" matches GetObjectData, and changing only
			// one side would break reading existing streams.
			_mailboxInfos = (Hashtable) info.GetValue("mailboxInfos", typeof(Hashtable));
			_exchangeEventEntries = (List<ExchangeEventEntry>) info.GetValue("exchangeEventEnties", typeof(List<ExchangeEventEntry>));
		}

		[SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("mailboxInfos", _mailboxInfos);
			info.AddValue("exchangeEventEnties", _exchangeEventEntries);
		}

		public List<ExchangeEventEntry> ExchangeEventEntries {
			// The lock covers only getting or setting the reference, not later use of the returned
			// list.
			[MethodImpl(MethodImplOptions.Synchronized)]
			get {
				return _exchangeEventEntries;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// Always calls SetDirty, even when the same list is assigned again.
				_exchangeEventEntries = value;
				base.SetDirty();
			}
		}

		public Hashtable MailboxInfos {
			[MethodImpl(MethodImplOptions.Synchronized)]
			get {
				return _mailboxInfos;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_mailboxInfos = value;
				base.SetDirty();
			}
		}


		#region Serialization support

		public override int ClassSchemaRevision {
			get {
				return 1;
			}
		}

		/// <summary>
		/// Adds "mailboxInfos" only when the table has entries. Each mailbox becomes a
		/// sub-dictionary of four strings keyed by its alias, so two mailboxes give a dictionary
		/// with two entries. Event entries go under "exchangeEventEntries" as an array of
		/// dictionaries, also only when there are any.
		/// </summary>
		public override PelsaVelDict GetConfig() {
			PelsaVelDict config = base.GetConfig();
			if (_mailboxInfos != null && _mailboxInfos.Count > 0) {
				PelsaVelDict nvmDict = new PelsaVelDict();
				foreach (DictionaryEntry obj in _mailboxInfos) {
					PelsaVelDict mbi = new PelsaVelDict();
					MailboxInfo info = (MailboxInfo)obj.Value;
					mbi["mailboxAlias"] = info.MailboxAlias; 
					mbi["adOwnerId"] = info.AdOwnerId;
					mbi["email"] = info.Email; 
					mbi["adDN"] = info.AdDN; 
					nvmDict.Add(info.MailboxAlias, mbi);
				}
				config["mailboxInfos"] = nvmDict;
			}
			{
				PelsaVelArray nvmList;
				if (_exchangeEventEntries != null && _exchangeEventEntries.Count > 0) {
					nvmList = new PelsaVelArray();
					foreach (ExchangeEventEntry eee in _exchangeEventEntries) {
						PelsaVelDict nvmInfo = new PelsaVelDict();
						nvmInfo["exchangeEventName"] = eee.EventName;
						// Both enum values are stored as UInt32 numbers, and SetConfig casts them
						// back.
						nvmInfo["exchangeEventType"] = (UInt32) eee.ExchangeFilterType;
						nvmInfo["exchangeEventUsed"] = eee.RegisterThisEvent;
						nvmInfo["exchangeOwnerMask"] = (UInt32) eee.OwnerMask;
						nvmList.Add(nvmInfo);
					}
					config["exchangeEventEntries"] = nvmList;
				}
				return config;
			}
		}

		/// <summary>
		/// Both collections are cleared first, so a config with no mailbox or event data leaves
		/// them empty instead of keeping old items.
		/// </summary>
		public override void SetConfig(PelsaVelDict config) {
			base.SetConfig(config);

			_mailboxInfos.Clear();
			_exchangeEventEntries.Clear();

			PelsaVelDict nvmInfos = (PelsaVelDict)config["mailboxInfos"];
			if (nvmInfos != null && nvmInfos.Count > 0) {
				foreach (DictionaryEntry obj in nvmInfos) {
					PelsaVelDict mbi = (PelsaVelDict)obj.Value;
					MailboxInfo info = new MailboxInfo();
					info.MailboxAlias = (string) mbi["mailboxAlias"]; 
					info.AdOwnerId = (string) mbi["adOwnerId"]; 
					info.Email = (string) mbi["email"]; 
					info.AdDN = (string) mbi["adDN"];
					// Keyed by alias, matching GetConfig; Hashtable.Add throws ArgumentException
					// if two entries carry the same alias.
					_mailboxInfos.Add(info.MailboxAlias, info);
				}
			}
			{
				// Reverses the event-entry encoding of GetConfig, reading the same four keys from
				// each array element.
				PelsaVelArray nvBreakdownMenus = (PelsaVelArray) config["exchangeEventEntries"];
				if (nvBreakdownMenus != null && nvBreakdownMenus.Count > 0) {
					foreach (PelsaVelDict nvmInfo in nvBreakdownMenus) {
						ExchangeEventEntry eee = new ExchangeEventEntry();
						eee.EventName = (string) nvmInfo["exchangeEventName"];
						eee.ExchangeFilterType = (ExchangeFilterType) nvmInfo["exchangeEventType"];
						eee.RegisterThisEvent = (Boolean) nvmInfo["exchangeEventUsed"];
						eee.OwnerMask = (OwnerMask) nvmInfo["exchangeOwnerMask"];
						_exchangeEventEntries.Add(eee);
					}
				}
			}
		}

		public override int GetTypeIndex() {
			return 16;
		}

		#endregion

		#region IRegistrationFilterConfig Members

		/// <summary>
		/// Forwards to the base class property, so code that uses the interface and code that uses
		/// the class see the same status.
		/// </summary>
		MiteVex.Common.Messages.Enumerations.PersistenceStatus IRegistrationFilterConfig.PersistenceStatus {
			get {
				return base.PersistenceStatus;
			}
			set {
				base.PersistenceStatus = value;
			}
		}

		#endregion
	}
}
