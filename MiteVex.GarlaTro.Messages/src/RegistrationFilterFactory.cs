/*
 * Maps an integer filter type index to the matching registration filter class, for three jobs:
 * making a new default filter, preparing one for editing, and copying one. CreateFilter and
 * CloneFilter recognise the same 24 indexes. Their switches must be kept in step, so a type added
 * to one is also added to the other. CloneFilter reads the index from the filter's own
 * GetTypeIndex, so a filter built by CreateFilter for index N is copied by the N case of
 * CloneFilter. Any index neither switch knows gives null rather than an exception.
 */
using System;

//** using .MiteVex namespaces
using MiteVex.LogSupport;

//** using MiteVex.GarlaTro namespaces
using MiteVex.GarlaTro.Messages;
using MiteVex.GarlaTro.Messages.Enumerations;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Creates, prepares for editing and clones registration filters by their type index.
	/// </summary>
	public static class RegistrationFilterFactory
	{
		/// <summary>
		/// Create a new RegistrationFilterConfig of the specified type.
		/// </summary>
		/// <param name="typeIndex">The type index used to create the RegistrationFilterConfig.</param>
		/// <returns>The RegistrationFilterConfig.</returns>
		public static RegistrationFilterBase CreateFilter(int typeIndex)
		{
			// Stays null when typeIndex matches no case below; this null is what callers get for
			// an unknown index.
			RegistrationFilterBase result = null;

			// Case labels mix RegistrationFilterBase and RegistrationFilterTags constants. C#
			// requires every label in one switch to be a distinct constant, so a new index that
			// equals an existing one will not compile.
			switch(typeIndex)
			{
				case RegistrationFilterBase.kTypeWindowsDomain:			result = new WindowsDomainFilterConfig();		break;
				case RegistrationFilterBase.kTypeEDirectoryDomain:		result = new EDirDomainFilterConfig();			break;
				case RegistrationFilterBase.kTypeWindowsAdContext:		result = new WindowsAdContextFilterConfig();	break;
				case RegistrationFilterBase.kTypeEDirContext:			result = new EDirContextFilterConfig();			break;
				case RegistrationFilterBase.kTypeWindowsAdClass:		result = new WindowsAdClassFilterConfig();		break;
				case RegistrationFilterBase.kTypeEDirClass:				result = new EDirClassFilterConfig();			break;
				case RegistrationFilterBase.kTypeWindowsAdAttribute:	result = new WindowsAdAttributeFilterConfig();	break;
				case RegistrationFilterBase.kTypeEDirAttribute:			result = new EDirAttributeFilterConfig();		break;
				case RegistrationFilterBase.kTypeWindowsAdObject:		result = new WindowsAdObjectFilterConfig();		break;
				case RegistrationFilterBase.kTypeEDirObject:			result = new EDirObjectFilterConfig();			break;
				case RegistrationFilterBase.kTypeWindowsPerpetrator:	result = new WindowsAdPerpetratorFilterConfig(); break;
				case RegistrationFilterBase.kTypeEDirPerpetrator:		result = new EDirPerpetratorFilterConfig();		break;
				case RegistrationFilterBase.kTypeWindowsPath:			result = new WindowsFsPathFilterConfig();		break;
				case RegistrationFilterBase.kTypeNssPath:				result = new NssFsPathFilterConfig();			break;
				case RegistrationFilterBase.kTypeExchange:				result = new ExchangeFilterConfig();			break;
				case RegistrationFilterBase.kTypeNetAppFiler:			result = new NetAppFilerFilterConfig();			break;
				case RegistrationFilterBase.kTypeNetAppEvent:			result = new NetAppEventFilterConfig();			break;
				case RegistrationFilterBase.kTypeNetAppPath:			result = new NetAppFsPathFilterConfig();		break;
				case RegistrationFilterBase.kTypeNetAppPerpetrator:		result = new NetAppPerpetratorFilterConfig();	break;
				case RegistrationFilterBase.kTypeSuccess:				result = new SuccessFilterConfig();				break;
				case RegistrationFilterBase.kTypeWorkstation:			result = new WorkstationFilterConfig();			break;
				// These last three indexes come from RegistrationFilterTags rather than
				// RegistrationFilterBase, yet they are matched the same way as the ones above.
				case RegistrationFilterTags.kLinuxFsPathIndex:			result = new LinuxFsPathFilterConfig();			break;
				case RegistrationFilterTags.kLinuxPerpetratorIndex:		result = new LinuxPerpetratorFilterConfig();	break;
				case RegistrationFilterTags.kIpAddressIndex:			result = new IpAddressFilterConfig();			break;
			}

			// Null here means the index was not recognised, for example a value outside the 24
			// listed; callers must check before using the result.
			return result;
		}

		/// <summary>
		/// Make the specified filter completely populated for editing in the management application.  This will usually
		/// just initialize the message-based lists (ie. etc. ContextList) so that they are no longer null.  Thus, there
		/// is nothing to say whether the filter is null or an empty list.
		/// </summary>
		/// <param name="filter">The filter to ensure population of.</param>
		public static void ConfigureForEditing(RegistrationFilterBase filter)
		{
			// A null filter is ignored here, whereas CloneFilter throws for null.
			if(filter != null)
			{
				// Dispatch is on the index the filter reports, and each case casts to the class
				// for that index. A filter whose GetTypeIndex disagrees with its actual class
				// would make the cast throw InvalidCastException.
				switch(filter.GetTypeIndex())
				{
					case RegistrationFilterBase.kTypeWindowsAdContext:
						WindowsAdContextFilterConfig context = (WindowsAdContextFilterConfig)filter;
						// The list is seeded only when it is empty, so calling this twice on the
						// same filter still leaves exactly one added entry. A list that already
						// holds contexts is left untouched.
						if(context.ContextList.Count == 0)
						{
							// Gives the editor one row to show: a FilterContext with an empty
							// string and true. The meaning of those two values belongs to
							// FilterContext.
							context.ContextList.Add(new FilterContext(string.Empty, true));
						}
						break;

					case RegistrationFilterBase.kTypeEDirContext:
						EDirContextFilterConfig context2 = (EDirContextFilterConfig)filter;
						break;

					case RegistrationFilterBase.kTypeWindowsPerpetrator:
						WindowsAdPerpetratorFilterConfig perp1 = (WindowsAdPerpetratorFilterConfig)filter;
						break;

					case RegistrationFilterBase.kTypeEDirPerpetrator:
						EDirPerpetratorFilterConfig perp2 = (EDirPerpetratorFilterConfig)filter;
						break;

					case RegistrationFilterBase.kTypeWindowsPath:
						WindowsFsPathFilterConfig winpath = (WindowsFsPathFilterConfig)filter;
						break;

					case RegistrationFilterBase.kTypeNssPath:
						NssFsPathFilterConfig nsspath = (NssFsPathFilterConfig)filter;
						break;

					case RegistrationFilterBase.kTypeWorkstation:
						WorkstationFilterConfig wkstn = (WorkstationFilterConfig)filter;
						break;
				}
			}
		}

		/// <summary>
		/// Clone the registration filter as the correct object.
		/// </summary>
		/// <param name="original">The original filter to clone.</param>
		/// <returns>The cloned filter.</returns>
		public static RegistrationFilterBase CloneFilter(RegistrationFilterBase original)
		{
			RegistrationFilterBase result = null;
			// The null check runs before GetTypeIndex is called, so a null argument produces
			// ArgumentNullException rather than NullReferenceException.
			if(original == null)
			{
				throw new ArgumentNullException("original");
			}

			// Each case casts original to the class its index names and passes it to that class's
			// copy constructor. The result is therefore the same concrete type as the original,
			// not just a RegistrationFilterBase. What is copied, and how deeply, is up to each
			// copy constructor.
			switch(original.GetTypeIndex())
			{
				case RegistrationFilterBase.kTypeWindowsDomain:			result = new WindowsDomainFilterConfig((WindowsDomainFilterConfig)original);		break;
				case RegistrationFilterBase.kTypeEDirectoryDomain:		result = new EDirDomainFilterConfig((EDirDomainFilterConfig)original);				break;
				case RegistrationFilterBase.kTypeWindowsAdContext:		result = new WindowsAdContextFilterConfig((WindowsAdContextFilterConfig)original);	break;
				case RegistrationFilterBase.kTypeEDirContext:			result = new EDirContextFilterConfig((EDirContextFilterConfig)original);			break;
				case RegistrationFilterBase.kTypeWindowsAdClass:		result = new WindowsAdClassFilterConfig((WindowsAdClassFilterConfig)original);		break;
				case RegistrationFilterBase.kTypeEDirClass:				result = new EDirClassFilterConfig((EDirClassFilterConfig)original);				break;
				case RegistrationFilterBase.kTypeWindowsAdAttribute:	result = new WindowsAdAttributeFilterConfig((WindowsAdAttributeFilterConfig)original); break;
				case RegistrationFilterBase.kTypeEDirAttribute:			result = new EDirAttributeFilterConfig((EDirAttributeFilterConfig)original);		break;
				case RegistrationFilterBase.kTypeWindowsAdObject:		result = new WindowsAdObjectFilterConfig((WindowsAdObjectFilterConfig)original);	break;
				case RegistrationFilterBase.kTypeEDirObject:			result = new EDirObjectFilterConfig((EDirObjectFilterConfig)original);				break;
				case RegistrationFilterBase.kTypeWindowsPerpetrator:	result = new WindowsAdPerpetratorFilterConfig((WindowsAdPerpetratorFilterConfig)original); break;
				case RegistrationFilterBase.kTypeEDirPerpetrator:		result = new EDirPerpetratorFilterConfig((EDirPerpetratorFilterConfig)original);	break;
				case RegistrationFilterBase.kTypeWindowsPath:			result = new WindowsFsPathFilterConfig((WindowsFsPathFilterConfig)original);		break;
				case RegistrationFilterBase.kTypeNssPath:				result = new NssFsPathFilterConfig((NssFsPathFilterConfig)original);				break;
				case RegistrationFilterBase.kTypeExchange:				result = new ExchangeFilterConfig((ExchangeFilterConfig)original);					break;
				// The Success case comes before the NetApp cases here, unlike in CreateFilter.
				// Order does not matter in a switch, but it makes comparing the two lists by eye
				// harder.
				case RegistrationFilterBase.kTypeSuccess:				result = new SuccessFilterConfig((SuccessFilterConfig)original);					break;
				case RegistrationFilterBase.kTypeNetAppFiler:			result = new NetAppFilerFilterConfig((NetAppFilerFilterConfig)original);			break;
				case RegistrationFilterBase.kTypeNetAppEvent:			result = new NetAppEventFilterConfig((NetAppEventFilterConfig)original);			break;
				case RegistrationFilterBase.kTypeNetAppPath:			result = new NetAppFsPathFilterConfig((NetAppFsPathFilterConfig)original);			break;
				case RegistrationFilterBase.kTypeNetAppPerpetrator:		result = new NetAppPerpetratorFilterConfig((NetAppPerpetratorFilterConfig)original); break;
				case RegistrationFilterBase.kTypeWorkstation:			result = new WorkstationFilterConfig((WorkstationFilterConfig)original);			break;
				case RegistrationFilterTags.kLinuxFsPathIndex:			result = new LinuxFsPathFilterConfig((LinuxFsPathFilterConfig)original);			break;
				case RegistrationFilterTags.kLinuxPerpetratorIndex:		result = new LinuxPerpetratorFilterConfig((LinuxPerpetratorFilterConfig)original);	break;
				case RegistrationFilterTags.kIpAddressIndex:			result = new IpAddressFilterConfig((IpAddressFilterConfig)original);				break;
			}

			// Even for a non-null original, the result is null if its type index matches none of
			// the cases, so an unrecognised filter is not copied and no error is raised.
			return result;
		}
	}
}
