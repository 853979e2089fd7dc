/*
 * Keeps a fixed table of registration filter tags, each pairing a string tag with an int index
 * from 0 to 23, plus key-name constants, some of which match the keys used by filter
 * configurations and message serialization. A private, lazily built ArrayList stores each tag at
 * the position equal to its index. The static GetTag and GetIndex methods look up in either
 * direction and return an empty string or -1 when nothing matches. Every member is static and the
 * constructor is private, so the class is never instantiated outside itself.
 */
using System;
using System.Collections;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Provides mapping between configuration items and their corresponding index values.
	/// </summary>
	public class RegistrationFilterTags
	{
		public const string	kWindowsDomainTag	= "windowsDomain";
		public const int	kWindowsDomainIndex	= 0;

		public const string	kEDirDomainTag		= "eDirDomain";
		public const int	kEDirDomainIndex	= 1;

		public const string	kWindowsAdContextTag	= "windowsAdContext";
		public const int	kWindowsAdContextIndex	= 2;

		public const string	kEDirContextTag		= "eDirContext";
		public const int	kEDirContextIndex	= 3;

		public const string	kWindowsAdClassTag		= "windowsAdClass";
		public const int	kWindowsAdClassIndex	= 4;

		public const string	kEDirClassTag		= "eDirClass";
		public const int	kEDirClassIndex		= 5;

		public const string	kWindowsAdAttributeTag	= "windowsAdAttribute";
		public const int	kWindowsAdAttributeIndex= 6;

		public const string	kEDirAttributeTag	= "eDirAttribute";
		public const int	kEDirAttributeIndex	= 7;

		public const string	kWindowsAdObjectTag		= "windowsAdObject";
		public const int	kWindowsAdObjectIndex	= 8;

		public const string	kEDirObjectTag		= "eDirObject";
		public const int	kEDirObjectIndex	= 9;

		public const string	kWindowsAdPerpetratorTag	= "windowsAdPerpetrator";
		public const int	kWindowsAdPerpetratorIndex	= 10;

		public const string	kEDirPerpetratorTag	= "eDirPerpetrator";
		public const int	kEDirPerpetratorIndex= 11;

		public const string	kWindowsFsPathTag	= "windowsFsPath";
		public const int	kWindowsFsPathIndex	= 12;

		public const string	kLinuxFsPathTag		= "linuxFsPath";
		public const int	kLinuxFsPathIndex	= 13;

		public const string	kLinuxPerpetratorTag	= "linuxPerpetrator";
		public const int	kLinuxPerpetratorIndex	= 14;

		public const string kSuccessTag	= "success";
		public const int	kSuccessIndex = 15;

		public const string kExchangeMailboxTag = "exchangeMailbox";
		public const int	kExchangeMailboxIndex = 16;

		public const string kNssFsPathTag = "nssFsPath";
		public const int	kNssFsPathIndex = 17;

		public const string kNetAppFilerTag = "netAppFiler";
		public const int	kNetAppFilerIndex = 18;

		public const string kNetAppEventTag = "netAppEvent";
		public const int	kNetAppEventIndex = 19;

		public const string kNetAppFsPathTag = "netAppFsPath";
		public const int	kNetAppFsPathIndex = 20;

		public const string kNetAppPerpetratorTag = "netAppPerpetrator";
		public const int	kNetAppPerpetratorIndex = 21;

		public const string kIpAddressTag	= "ipAddress";
		public const int	kIpAddressIndex = 22;

		/// <summary>
		/// Unlike the other tags, this one contains spaces and capitals; lookups compare the exact
		/// string.
		/// </summary>
		public const string kWorkstationTag	= "Workstation Events";
		public const int	kWorkstationIndex = 23;



		/// <summary>
		/// Must equal the number of tags inserted into the mapping, because GetTag's range check
		/// and Count rely on it; with 24 entries, indexes 0 to 23 are valid.
		/// </summary>
		private const int   kTagCount	= 24;

		/// <summary>
		/// Key names shared across messages; kCsv names the schema value that AgentInfo's
		/// deserializing constructor reads before its hash tables.
		/// </summary>
		public const string kCsv							= "_csv";
		public const string kInclude						= "include";
		public const string kValues							= "values";
		public const string kContext						= "context";
		public const string kSubtree						= "subtree";
		public const string kGroup							= "group";
		public const string kOrgRole						= "orgRole";
		public const string kUser							= "user";
		public const string kContainer						= "container";
		public const string kPaths							= "paths";
		public const string kWfsOpSetId						= "wfsOpSetId";
		public const string kDomain							= "domain";
		public const string kComputer						= "computer";
		public const string kPath							= "path";
		public const string kSidType						= "sidtype";
		public const string kIsDirectory					= "isDirectory";
		public const string kIncludeSuccess					= "includeSuccess";
		public const string kIncludeFailure					= "includeFailure";
		public const string kIncludeList					= "includeList";
		public const string kExcludeList					= "excludeList";
		public const string kIncludeCollections				= "includeCollections";
		public const string kExcludeCollections				= "excludeCollections";
		public const string kWildCards						= "wildCards";
		public const string kFilterMask						= "filterMask";
		public const string kFilterMaskExchange				= "filterMaskExchange";
		public const string kMailboxInfos					= "mailboxInfos";
		public const string kMailboxAlias					= "mailboxAlias";
		public const string kAdOwnerId						= "adOwnerId";
		public const string kEmail							= "email";
		public const string kAdDN							= "adDN";
		public const string kExchangeEventEntries			= "exchangeEventEntries";
		public const string kExchangeEventName				= "exchangeEventName";
		public const string kExchangeEventType				= "exchangeEventType";
		public const string kExchangeOwnerMask				= "exchangeOwnerMask";
		public const string kExchangeEventUsed				= "exchangeEventUsed";
		public const string kRemoteServers					= "remoteServers";
		public const string kIdGuid							= "idGuid";
		public const string kUserName						= "userName";
		public const string kPassword						= "password";
		public const string kServerName						= "serverName";
		/// <summary>
		/// Has the same text as kIpAddressTag, so GetIndex("ipAddress") returns 22 whichever
		/// constant supplied the string.
		/// </summary>
		public const string kIpAddress						= "ipAddress";
		public const string kTargetAgentName				= "targetAgentName";
		public const string kInterval						= "interval";
		public const string kKeyId							= "keyId";
		public const string kRegistrationId					= "registrationId";

		/// <summary>
		/// Null until the mapping property first runs; after that the same list is returned on
		/// every access.
		/// </summary>
		private static ArrayList mappingList;

		private static ArrayList mapping
		{
			get
			{
				if ( mappingList == null )
				{
					// Sets capacity only: the list starts empty, so each Insert must use an index
					// no greater than the current count, or ArrayList throws
					// ArgumentOutOfRangeException.
					mappingList = new ArrayList( kTagCount );

					// The inserts run in ascending index order, so each one appends and each tag
					// ends at the position named by its index. A new tag needs the next index, an
					// Insert line in order and a higher kTagCount.
					mappingList.Insert(kWindowsDomainIndex		, kWindowsDomainTag			);
					mappingList.Insert(kEDirDomainIndex			, kEDirDomainTag			);
					mappingList.Insert(kWindowsAdContextIndex	, kWindowsAdContextTag		);
					mappingList.Insert(kEDirContextIndex		, kEDirContextTag			);
					mappingList.Insert(kWindowsAdClassIndex		, kWindowsAdClassTag		);
					mappingList.Insert(kEDirClassIndex			, kEDirClassTag				);
					mappingList.Insert(kWindowsAdAttributeIndex	, kWindowsAdAttributeTag	);
					mappingList.Insert(kEDirAttributeIndex		, kEDirAttributeTag			);
					mappingList.Insert(kWindowsAdObjectIndex	, kWindowsAdObjectTag		);
					mappingList.Insert(kEDirObjectIndex			, kEDirObjectTag			);
					mappingList.Insert(kWindowsAdPerpetratorIndex, kWindowsAdPerpetratorTag	);
					mappingList.Insert(kEDirPerpetratorIndex	, kEDirPerpetratorTag		);
					mappingList.Insert(kWindowsFsPathIndex		, kWindowsFsPathTag			);
					mappingList.Insert(kLinuxFsPathIndex		, kLinuxFsPathTag			);
					mappingList.Insert(kLinuxPerpetratorIndex	, kLinuxPerpetratorTag		);
					mappingList.Insert(kSuccessIndex			, kSuccessTag				);
					mappingList.Insert(kExchangeMailboxIndex	, kExchangeMailboxTag		);
					mappingList.Insert(kNssFsPathIndex			, kNssFsPathTag				);
					mappingList.Insert(kNetAppFilerIndex		, kNetAppFilerTag			);
					mappingList.Insert(kNetAppEventIndex		, kNetAppEventTag			);
					mappingList.Insert(kNetAppFsPathIndex		, kNetAppFsPathTag			);
					mappingList.Insert(kNetAppPerpetratorIndex	, kNetAppPerpetratorTag		);
					mappingList.Insert(kIpAddressIndex			, kIpAddressTag				);
					mappingList.Insert(kWorkstationIndex		, kWorkstationTag			);


				}

				return mappingList;
			}
		}

		public static int Count
		{
			// Reports the constant rather than the list's size, so it is 24 even before the
			// mapping is built.
			get { return kTagCount; }
		}

		public static string GetTag( int index )
		{
			string retVal = string.Empty;

			// Range check against kTagCount: GetTag(22) returns "ipAddress", while GetTag(-1) or
			// GetTag(24) returns an empty string without building the list.
			if ( index >= 0 && index < kTagCount )
			{
				retVal = (string) mapping[ index ];
			}

			return retVal;
		}

		public static int GetIndex( string tag )
		{
			int retVal = -1;

			// Contains and IndexOf each scan the list using Equals, so matching is exact and
			// case-sensitive; GetIndex("ipaddress") returns -1, as does any unknown or null tag.
			if ( mapping.Contains( tag ) )
			{
				retVal = mapping.IndexOf( tag );
			}

			return retVal;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RegistrationFilterTags"/> class.
		/// </summary>
		private RegistrationFilterTags()
		{
		}
	}
}
