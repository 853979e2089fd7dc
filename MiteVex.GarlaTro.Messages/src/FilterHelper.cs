/*
 * Converts typed lists of FilterContext and Perpetrator to a PelsaVelArray of each item's config
 * and back, and copies such lists. The get helpers skip null items. The set helpers look up a
 * named property, accept it only when it is a PelsaVelArray, and build each item from a
 * PelsaVelDict. The clone helpers copy each item through its copy constructor, except
 * cloneStringArrayList and cloneRemoteServerList, which reuse the elements. The Obsolete methods
 * do the same work on ArrayList.
 */
namespace MiteVex.GarlaTro.Messages
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Security.Permissions;

	using MiteVex.Common.Messages;

	/// <summary>
	/// Conversion helpers between typed lists and the untyped PelsaVel structures. Each returns
	/// null when given null, not an empty list.
	/// </summary>
	public static class FilterHelper
	{
		/// <summary>
		/// Returns null when the dictionary is null or the name is null or empty; otherwise it
		/// returns whatever the dictionary indexer yields for that name.
		/// </summary>
		internal static object getProperty( PelsaVelDict properties, string propertyName )
		{
			object property = null;

			if( null != properties && !String.IsNullOrEmpty( propertyName ) )
			{
				property = properties[ propertyName ];
			}
		
			return property;
		}


		[Obsolete]
		internal static PelsaVelArray getUntypedFilterContextList( ArrayList source )
		{
			PelsaVelArray untypedList = null;
		
			if( null != source )
			{
				// The capacity is the source count, but null items are skipped. For example, three
				// items with one null give a two-element array.
				untypedList = new PelsaVelArray( source.Count );
			
				foreach( FilterContext context in source )
				{
					if( null != context )
					{
						untypedList.Add( context.GetConfig() );
					}
				}
			}

			return untypedList;
		}


		[Obsolete]
		internal static ArrayList setUntypedFilterContextList( PelsaVelDict properties, string propertyName )
		{
			ArrayList contextList = null;

			object untypedProperty = getProperty( properties, propertyName );
			// The property must be an PelsaVelArray; a missing or differently typed value yields
			// null.
			if( null != untypedProperty && untypedProperty is PelsaVelArray )
			{
				PelsaVelArray untypedList = (PelsaVelArray) untypedProperty;
				contextList = new ArrayList( untypedList.Count );
				FilterContext filterContext;
				
				// Every element must be an PelsaVelDict, or the loop throws.
				foreach ( PelsaVelDict filterContextProperties in untypedList )
				{
					filterContext = new FilterContext( filterContextProperties );
					contextList.Add( filterContext );
				}
			}

			return contextList;
		}


		[Obsolete]
		internal static ArrayList cloneUntypeFilterContextList( ArrayList source )
		{
			ArrayList contextList = null;
			if( null != source )
			{
				contextList = new ArrayList( source.Count );

				// The foreach casts each element to FilterContext, so any other element type
				// throws InvalidCastException.
				foreach( FilterContext context in source )
				{
					contextList.Add( new FilterContext( context ) );
				}
			}

			return contextList;
		}


		internal static ArrayList cloneStringArrayList( ArrayList source )
		{
			ArrayList copy = null;
			if( null != source )
			{
				// ArrayList.Clone is shallow: the list is new but the elements are the same
				// references, which for immutable strings behaves like a full copy.
				copy = (ArrayList) source.Clone();
			}

			return copy;
		}


		internal static PelsaVelArray getFilterContextList( List<FilterContext> source )
		{
			PelsaVelArray untypedList = null;

			if( null != source )
			{
				untypedList = new PelsaVelArray( source.Count );

				// Null entries are dropped, so the result can be shorter than the source and
				// indexes need not line up.
				foreach (FilterContext context in source)
				{
					if (null != context)
					{
						untypedList.Add(context.GetConfig());
					}
				}
			}

			return untypedList;
		}

		internal static List<FilterContext> setFilterContextList(PelsaVelDict properties, string propertyName)
		{
			List<FilterContext> contextList = null;

			object untypedProperty = getProperty(properties, propertyName);
			// A missing property or a value of another type gives null rather than an empty list.
			// EDirContextCollection.SetConfig passes that null straight to its Members.
			if (null != untypedProperty && untypedProperty is PelsaVelArray)
			{
				PelsaVelArray untypedList = (PelsaVelArray)untypedProperty;
				contextList = new List<FilterContext>(untypedList.Count);
				FilterContext filterContext;

				// Each element is cast to PelsaVelDict by the foreach, so an array holding any
				// other type throws InvalidCastException partway through.
				foreach (PelsaVelDict filterContextProperties in untypedList)
				{
					filterContext = new FilterContext(filterContextProperties);
					contextList.Add(filterContext);
				}
			}

			return contextList;
		}

		internal static List<FilterContext> cloneFilterContextList(List<FilterContext> source)
		{
			List<FilterContext> contextList = null;
			if (null != source)
			{
				contextList = new List<FilterContext>(source.Count);

				// Unlike getFilterContextList, null entries are not skipped here; every element is
				// handed to the FilterContext copy constructor.
				foreach (FilterContext context in source)
				{
					contextList.Add(new FilterContext(context));
				}
			}

			return contextList;
		}

		internal static PelsaVelArray getPerpetratorList(List<Perpetrator> source)
		{
			PelsaVelArray untypedList = null;

			if (null != source)
			{
				untypedList = new PelsaVelArray(source.Count);

				// Same rule as the FilterContext version: null Perpetrators are left out of the
				// output.
				foreach (Perpetrator perp in source)
				{
					if (null != perp)
					{
						untypedList.Add(perp.GetConfig());
					}
				}
			}

			return untypedList;
		}

		internal static List<Perpetrator> setPerpetratorList(PelsaVelDict properties, string propertyName)
		{
			List<Perpetrator> contextList = null;

			object untypedProperty = getProperty(properties, propertyName);
			if (null != untypedProperty && untypedProperty is PelsaVelArray)
			{
				PelsaVelArray untypedList = (PelsaVelArray)untypedProperty;
				contextList = new List<Perpetrator>(untypedList.Count);
				Perpetrator perpetrator;

				// Every array element must be a PelsaVelDict, or the cast in the foreach throws.
				foreach (PelsaVelDict perpetratorProperties in untypedList)
				{
					perpetrator = new Perpetrator(perpetratorProperties);
					contextList.Add(perpetrator);
				}
			}

			return contextList;
		}

		internal static List<Perpetrator> clonePerpetratorList(List<Perpetrator> source)
		{
			List<Perpetrator> contextList = null;
			if (null != source)
			{
				contextList = new List<Perpetrator>(source.Count);

				foreach (Perpetrator perp in source)
				{
					contextList.Add(new Perpetrator(perp));
				}
			}

			return contextList;
		}

		internal static List<RemoteServer> cloneRemoteServerList(List<RemoteServer> source)
		{
			List<RemoteServer> copy = null;
			if (null != source)
			{
				// Each element is added as is, without the copy constructor the other clone
				// helpers use.
				copy = new List<RemoteServer>();

				foreach (RemoteServer server in source)
				{
					copy.Add(server);
				}
			}

			return copy;
		}
	}
}
