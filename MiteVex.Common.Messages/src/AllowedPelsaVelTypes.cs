using System;
using System.Collections;

using MiteVex.Common.Messages.Enumerations;

namespace MiteVex.Common.Messages {
	/// <summary>
	/// AllowedPelsaVelTypes supplies declared constants for the .NET primitive
	/// type names that are permissible for use as Nv* message values. 
	/// </summary>
	public class AllowedPelsaVelTypes {
		/// <summary>
		/// Both the C# keyword spelling and the CLR Name spelling are kept for each type.
		/// GetType().Name only ever yields the CLR form (for example "Int32", "Byte[]"), while the
		/// keyword form lets callers of IsAllowedType pass names such as "int".
		/// </summary>
		public const string kint = "int";
		public const string kInt32 = "Int32";
		public const string kuint = "uint";
		public const string kUint32 = "UInt32";

		public const string klong = "long";
		public const string kInt64 = "Int64";
		public const string kulong = "ulong";
		public const string kUInt64 = "UInt64";

		public const string kstring = "string";
		public const string kString = "String";
		public const string kbyteArray = "byte[]";
		public const string kByteArray = "Byte[]";

		public const string kbool = "bool";
		public const string kBoolean = "Boolean";
		public const string kfloat = "float";
		public const string kSingle = "Single";
		public const string kdouble = "double";
		public const string kDouble = "Double";
		public const string kdecimal = "decimal";
		public const string kDecimal = "Decimal";

		public const string kInstant = "Instant";
		public const string kTimeSpan = "TimeSpan";

		public const string kPelsaVelDict = "PelsaVelDict";
		public const string kPelsaVelArray = "PelsaVelArray";
    
		/// <summary>
		/// This table maps every accepted type name to its AllowedTypes value. It is filled once by
		/// the static constructor and only read after that.
		/// </summary>
		private static Hashtable allowedTypes;

		// ctor
		static AllowedPelsaVelTypes() {
			allowedTypes = new Hashtable();
			// Hashtable.Add throws on a duplicate key, so a repeated name here would make the type
			// initializer fail. Every later use of this class would then fail with
			// TypeInitializationException.
			allowedTypes.Add(kint, AllowedTypes.kInt);
			allowedTypes.Add(kInt32, AllowedTypes.kInt);
			allowedTypes.Add(kuint, AllowedTypes.kUint);
			allowedTypes.Add(kUint32, AllowedTypes.kUint);

			allowedTypes.Add(klong, AllowedTypes.kLong);
			allowedTypes.Add(kInt64, AllowedTypes.kLong);
			allowedTypes.Add(kulong, AllowedTypes.kUlong);
			allowedTypes.Add(kUInt64, AllowedTypes.kUlong);

			allowedTypes.Add(kstring, AllowedTypes.kString);
			allowedTypes.Add(kString, AllowedTypes.kString);
			allowedTypes.Add(kbyteArray, AllowedTypes.kByteArray);
			allowedTypes.Add(kByteArray, AllowedTypes.kByteArray);

			allowedTypes.Add(kbool, AllowedTypes.kBool);
			allowedTypes.Add(kBoolean, AllowedTypes.kBool);
			allowedTypes.Add(kfloat, AllowedTypes.kFloat);
			allowedTypes.Add(kSingle, AllowedTypes.kFloat);
			allowedTypes.Add(kdouble, AllowedTypes.kDouble);
			allowedTypes.Add(kDouble, AllowedTypes.kDouble);
			allowedTypes.Add(kdecimal, AllowedTypes.kDecimal);
			allowedTypes.Add(kDecimal, AllowedTypes.kDecimal);

			// Instant, PelsaVelDict and PelsaVelArray are matched by their short Name alone, so
			// any type with one of these names in another namespace is accepted too.
			allowedTypes.Add(kInstant, AllowedTypes.kInstant);
			allowedTypes.Add(kTimeSpan, AllowedTypes.kTimeSpan);

			allowedTypes.Add(kPelsaVelDict, AllowedTypes.kPelsaVelDict);
			allowedTypes.Add(kPelsaVelArray, AllowedTypes.kPelsaVelArray);
		}

		/// <summary>
		/// IsOfAllowedType determines if the passed object is of an allowed type - 
		/// a.k.a, a .NET primitive value type or an PelsaVelDict.
		/// </summary>
		/// <param name="o">the object to test for allowable type</param>
		/// <returns>bool; returns true if type of 'o' is allowable.</returns>
		public static bool IsOfAllowedType(object o) {
			// A null value counts as allowed, which matches writeValue serializing null as a nil
			// element.
			bool isOk = true;
			if (o != null) {
				// The lookup uses the unqualified Name, so this checks the exact runtime type.
				// Derived types and other integer widths such as Int16 are rejected.
				string objectTypeName = o.GetType().Name;
				if (allowedTypes.ContainsKey(objectTypeName) == false) {
					isOk = false;
				}
			}
			return isOk;
		}

		/// <summary>
		/// IsAllowedType determines if the passed type nae is allowed - 
		/// a.k.a, a .NET primitive value type or an PelsaVelDict.
		/// </summary>
		/// <param name="typeName">string - the name of a type to test for allowability</param>
		/// <returns>bool; returns true if 'typeName' is an allowable type.</returns>
		public static bool IsAllowedType(string typeName) {
			bool isOk = true;
			if (allowedTypes.ContainsKey(typeName) == false) {
				isOk = false;
			}
			return isOk;
		}

		/// <summary>
		/// GetAllowedType returns the AllowedTypes enum for the type of the provided object.
		/// </summary>
		/// <param name="o">the object whose type is looked up</param>
		/// <returns>enum AllowedTypes; kNull for null, kUnsupported for an unknown type.</returns>
		public static AllowedTypes GetAllowedType(object o) {
      // The result is kNull for null, kUnsupported for a name missing from the table, and
      // otherwise the mapped enum value.
      AllowedTypes at = AllowedTypes.kUnsupported;
      if (o == null) {
        at = AllowedTypes.kNull;
      }
      else {
        string typeName = o.GetType().Name;
        if (allowedTypes.ContainsKey(typeName) == true) {
          at = (AllowedTypes)allowedTypes[typeName];
        }
      }

			return at;
		}

		/// <summary>
		/// CloneObject returns a copy of the provided object. The type of the cloned
		/// object is the same as the original. If the type is one of our built-in
		/// mutable types, then the clone is constructed accordingly; immutable value
		/// types and null are returned as they are.
		/// </summary>
		/// <param name="o">object to be cloned</param>
		/// <exception cref="ArgumentException">if the object type was unexpected and we can't reasonably clone it</exception>
		/// <returns>an object of the same type as the input parameter.</returns>
		internal static object CloneObject(object o) {
			object payload = o;
      // This sentinel cannot clash with a real type name, because GetType().Name never returns
      // "nil" for a shown type.
      string itemType = "nil";
      if (o != null) {
        itemType = o.GetType().Name;
      }
			
      switch (itemType) {
				case kInstant:
					// Instant, byte arrays, dictionaries and arrays are mutable, so they get a
					// fresh copy. The dictionary and array copy constructors are what make the
					// copy deep.
					payload = new Instant((Instant)o);
					break;
				case kbyteArray:
				case kByteArray:
					byte[] rgb = (byte[])o;
					// Array.Clone makes a shallow copy, which is enough here because the elements
					// are bytes.
					payload = rgb.Clone();
					break;
				case kPelsaVelDict:
					payload = new PelsaVelDict((PelsaVelDict)o);
					break;
				case kPelsaVelArray:
					payload = new PelsaVelArray((PelsaVelArray)o);
					break;
				// all the simple value types are immutable - no need to clone them
				case kint:
				case kInt32:
				case kuint:
				case kUint32:
				case klong:
				case kInt64:
				case kulong:
				case kUInt64:
				case kstring:
				case kString:
				case kbool:
				case kBoolean:
				case kfloat:
				case kSingle:
				case kdouble:
				case kDouble:
				case kdecimal:
				case kDecimal:
				case kTimeSpan:
          // all of these value types are immutable. We do not return new objects.
					break;
        case "nil":
          // nothing to do
          break;
				// Anything outside the table is rejected rather than passed through, so a caller
				// never gets a shared reference to an unknown mutable object.
				default:
					string msg = string.Format("unsupported type \"{0}\"", itemType);
					throw new ArgumentException(msg, "o");
			}
			return payload;
		}
	} // class AllowedPelsaVelTypes
} // ns
