using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.IO;
using System.Net.Mime;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Schema;

using log4net;

using MiteVex.Common.Exceptions;
using MiteVex.Common.Util;

namespace MiteVex.Common.Messages {
	/// <summary>
	/// The PelsaVel class provides mechanisms to construct messages from a 
	/// collection of primitive type values. The message attribute and value 
	/// collections are implemented as hash tables and so they provide semantics
	/// similar to Dictionary types. PelsaVel does not support all primitive types
	/// (such as "short"), but it does support for signed and unsigned values for 
	/// 32- and 64-bit integer types.  
	///
	/// Values stored as attributes within the PelsaVel object may be any of the
	/// .NET primitive types. This includes Booleans (i.e., bool (or Boolean)), 
	/// integers (i.e., int, Int32, uint, UInt32)), another PelsaVel object, and so
	/// forth. PelsaVel supports the concept of document metadata and keeps it separate
	/// from the document body (or data payload).
	///
	/// Ideally, we would support strong typing for the attribute value types such 
	/// that we would not need to distinguish between UInt32, Int32, etc, but .NET's 
	/// lack of support for typedef makes this problematic. Instead, we make a 
	/// special effort to parse serialized PelsaVels and faithfully reconstruct
	/// the native data type of the attribute values. Regardless of the fact that
	/// we are sending unsigned int data, we will know what that type of data is
	/// on the receiving end.
	///
	/// Serialization is accomplished by the serialization framework; unfortunately
	/// it will not serialize attributes such as Version (irrelevant) or the Hashtable
	/// within the object that holds all the attribute-value pairs. Since all messages
	/// use the same schema for serialization, and there doesn't seem to be any way
	/// to specify only partial schemas, we implement the XML serialization 
	/// manually by implementing ISerializable methods.
	/// </summary>
	[Serializable()]
  public class PelsaVel : MessageBase, ISerializable {
    /// <summary>
    /// This is built lazily on first use with no locking. Two threads racing on first use may each
    /// build it, and the last assignment wins.
    /// </summary>
    private static XmlReaderSettings schemaValidatorSettings = null;
    private static readonly ILog log = LogManager.GetLogger(typeof(PelsaVel));

		// Tags and constants for serializing the attributes hashtable
		public const string kSchemaFilename = "PelsaVel.xsd";
		protected const string kFilePrefix = "file:";
		public const string kOpenAngle = "<";
		public const string kCloseAngle = ">";
		public const string kOpenCloseElement = "</";
		public const string kCloseEmptyElement = " />";
		public const string kPelsaVelTag = "pelsavel";
		public const string kBodyTag = "body";
		public const string kMetadataTag = "metadata";
		public const string kEntryTag = "entry";
		public const string kNameTag = "name";
		public const string kValueTag = "value";
		public const string kValuemetaTag = "valuemeta";

		public const string kTrue = "true";
		public const string kFalse = "false";

		public const string kTypeI4 = "i4";
		public const string kTypeUi4 = "ui4";
		public const string kTypeI8 = "i8";
		public const string kTypeUi8 = "ui8";
		public const string kTypeString = "string";
		public const string kTypeBase64 = "base64";
		public const string kTypeHex = "hex";
		public const string kTypeBool = "bool";
		public const string kTypeFloat = "float";
		public const string kTypeDouble = "double";
		public const string kTypeDecimal = "decimal";
		public const string kTypeInstant = "instant";
		public const string kTypeSpan = "span";
		public const string kTypeDict = "dict";
		public const string kTypeArray = "array";
		public const string kTypeNil = "nil";

		private PelsaVelDict data;		// The hashtable of document data (body)
		private PelsaVelDict metadata;	// The hashtable of document metadata 
		
    #region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public PelsaVel() {
		}

		/// <summary>
		/// Copy constructor. PelsaVels are deep-copied.
		/// </summary>
		public PelsaVel(PelsaVel original) 
			: base(original) {
			// Each non-null dictionary is copied, while a null one stays null and is created
			// lazily by Data or Metadata.
			if (original != null) {
				if (original.data != null) {
					this.data = new PelsaVelDict(original.data);
				}
				if (original.metadata != null) {
					this.metadata = new PelsaVelDict(original.metadata);
				}
			}
    }

    #endregion 

		/// <summary>
		/// Stores compiled XmlReaderSettings for schema validation.
		/// (Compilation is required for schema validation.)
		/// </summary>
    protected static XmlReaderSettings SchemaValidatorSettings {
      get {
        if (schemaValidatorSettings == null) {
					string localPath = PelsaVel.kFilePrefix;
					if (System.Type.GetType("Mono.Runtime") == null) {
						localPath += Path.DirectorySeparatorChar;
					}
					string schemaUri = string.Format("{0}{1}{2}", 
						Path.GetDirectoryName(
						Assembly.GetExecutingAssembly().CodeBase).Replace(localPath, ""), 
						Path.DirectorySeparatorChar, PelsaVel.kSchemaFilename);
					
					using (XmlTextReader r = new XmlTextReader(schemaUri)) {
						XmlSchemaSet sSet = new XmlSchemaSet();

						// add schema for use validation purposes
						sSet.Add(null, r);

						// create Reader Settings for subsequent use
						schemaValidatorSettings = new XmlReaderSettings();
						// Setting Schemas alone does not turn on validation, because
						// ValidationType stays at its default of None.
						schemaValidatorSettings.ConformanceLevel = ConformanceLevel.Document;
						schemaValidatorSettings.IgnoreWhitespace = true;
						schemaValidatorSettings.IgnoreComments = true;
						schemaValidatorSettings.Schemas = sSet;
						schemaValidatorSettings.CloseInput = true;
					}
				}
				return schemaValidatorSettings;
			}
		}

		/// <summary>
		/// ClassSchemaRevision gets the current revision of PelsaVel serializable
		/// object schema.
		/// </summary>
		public override int ClassSchemaRevision {
			get { return 1;	}
		}

		/// <summary>
		/// Data is the payload of the PelsaVel, stored internally as a
		/// PelsaVelDict.
		/// </summary>
		public PelsaVelDict Data {
			get {
				if (this.data == null) {
					this.data = new PelsaVelDict();
				}
				return this.data;
			}
			set {
				this.data = value;
			}
		}

		/// <summary>
		/// Metadata is additional information about PelsaVel and the data it
		/// contains. Stored internally as an PelsaVelDict.
		/// </summary>
		public PelsaVelDict Metadata {
			get {
				if (this.metadata == null) {
					this.metadata = new PelsaVelDict();
				}
				return this.metadata;
			}
			set {
				this.metadata = value;
			}
		}

    #region message de-serializer
		/// <summary>
		/// De-serialize the hex from the reader.
		/// </summary>
		/// <param name="hexEncoded">hex encoded string</param>
		/// <param name="reader">message source</param>
		/// <returns>the decoded bytes</returns>
		protected static byte[] convertFromHex(string hexEncoded, XmlReader reader) {
			// A null hex string is a caller error and is not treated as a parse error.
			if(hexEncoded == null) {
				throw new ArgumentNullException("hexEncoded");
			}
			
			byte[] value = null;
			try {
				value = StringUtil.BytesFromHex(hexEncoded);
			}
			catch (Exception e) {
				// Line and position are only available from XmlTextReader. The reader from
				// XmlReader.Create that Parse uses is not one, so that path reports no position.
				if (reader is XmlTextReader) {
					XmlTextReader tr = (XmlTextReader)reader;
					string msg = string.Format("hex parse error: line {0}, position, {1}", 
						tr.LineNumber, tr.LinePosition);
					throw new NvException(msg, e, (int)NvExceptionErrors.GeneralError);
				}
				else {
					throw new NvException("hex parse error", e, (int)NvExceptionErrors.GeneralError);
				}
			}
			return value;
		} // convertFromHex()

		/// <summary>
		/// De-serialize the value element from the reader. MUST be in the value element.
    /// Leaves reader AFTER </value>
		/// </summary>
		/// <param name="reader">message source</param>
		/// <returns>the de-serialized value</returns>
		protected static object readValue(XmlReader reader) {
			object value = null;

			bool requireValueEndElement = true;
				
			if (reader == null) {
				throw new ArgumentNullException("reader");
			}
			reader.ReadStartElement(PelsaVel.kValueTag);
			// After ReadStartElement the reader sits on the type element, for example "i4", so its
			// Name selects the decoder.
			string valueType = reader.Name;
			// open the element unless we will not be able to read it.
			if (valueType != PelsaVel.kTypeInstant && valueType != PelsaVel.kTypeNil) {
				// All of these 'reads' below move the 'reader' position to AFTER 
				// the "</value>" element (e.g., leaving this readValue() method's
				// caller positioned inside "<entry>" with the "</value>" element
				// having been read.)
				reader.ReadStartElement();
			}
			// Number parsing uses the current culture, while the writer uses ToString in the
			// current culture. Sender and receiver must therefore share number formats, for
			// example the decimal separator.
			switch (valueType) {
				case PelsaVel.kTypeI4:
					value = Int32.Parse(reader.ReadString());
					break;
				case PelsaVel.kTypeUi4:
					value = UInt32.Parse(reader.ReadString());
					break;
				case PelsaVel.kTypeI8:
					value = Int64.Parse(reader.ReadString());
					break;
				case PelsaVel.kTypeUi8:
					value = UInt64.Parse(reader.ReadString());
					break;
				case PelsaVel.kTypeString:
					// String values are passed through StringUtil.InsertCarriageReturns on read.
					// The writer only escapes them.
					value = StringUtil.InsertCarriageReturns(reader.ReadString());
					break;
				case PelsaVel.kTypeBase64:
					// the data comes in as a base 64 encoded string of characters;
					// parse them to convert back into the original binary data.
					value = Convert.FromBase64String(reader.ReadString());
					break;
				case PelsaVel.kTypeHex:
					value = convertFromHex(reader.ReadString(), reader);
					break;
				case PelsaVel.kTypeBool:
					string tf = reader.ReadString();
					if (string.Compare(tf, PelsaVel.kTrue, true) == 0) {
						value = true;
					}
					else if (string.Compare(tf, PelsaVel.kFalse, true) == 0) {
						value = false;
					}
					else {
						string msg3 = string.Format("unsupported bool value: \"{0}\"", tf);
						throw new NvException(msg3, (int)NvExceptionErrors.GeneralError);
					}
					break;
				case PelsaVel.kTypeFloat:
					value = Single.Parse(reader.ReadString());
					break;
				case PelsaVel.kTypeDouble:
					value = Double.Parse(reader.ReadString());
					break;
				case PelsaVel.kTypeDecimal:
					value = Decimal.Parse(reader.ReadString());
					break;
				case PelsaVel.kTypeInstant:
					// Instant.ReadXml consumes the instant element itself. The following
					// ReadStartElement then moves past whatever Instant leaves behind.
					if (reader.IsEmptyElement) {
						requireValueEndElement = false;
					}
					value = Instant.ReadXml(reader);
          reader.ReadStartElement();
					break;
				case PelsaVel.kTypeSpan:
					value = TimeSpan.Parse(reader.ReadString());
					break;
				case PelsaVel.kTypeDict:
          // readDict and readArray consume their own closing tag and then the closing value tag,
          // so the value end element must not be read again here.
          value = readDict(reader, PelsaVel.kTypeDict, false);
          requireValueEndElement = false;
					break;
				case PelsaVel.kTypeArray:
					value = readArray(reader, PelsaVel.kTypeArray);
          requireValueEndElement = false;
					break;
				case PelsaVel.kTypeNil:
					// An empty nil element is both opened and closed by ReadStartElement. A
					// non-empty one leaves its end tag for the ReadEndElement below.
					if (reader.IsEmptyElement) {
						requireValueEndElement = false;
					}
          reader.ReadStartElement();
					break;
				default:
					string msg2 = string.Format("unsupported type tag \"{0}\"", valueType);
					throw new NvException(msg2, (int)NvExceptionErrors.GeneralError);
			}

			// if there's a matching close element for the value, then use it
			if (requireValueEndElement) {
				reader.ReadEndElement();
			}

			// read the <valuemeta> if there is any...
			if (reader.NodeType == XmlNodeType.Element) {
				reader.ReadStartElement(PelsaVel.kValuemetaTag);
				reader.ReadString();  // ignored for now
				reader.ReadEndElement();	// valuemeta
			}

			// This closes the value element. Callers rely on the reader being positioned just
			// after it.
			reader.ReadEndElement();	// value
			return value;
		}

		/// <summary>
		/// Read an entry from an Vision message. Reader MUST be in an "entry" 
    /// element; leaves reader AFTER "</entry>".
		/// </summary>
		/// <param name="reader">message source.</param>
		/// <returns>
		/// value read. Read the name of this attribute; returns (value, name).
		/// </returns>
		protected static object readEntry(XmlReader reader, out string name) {
			object value = null;
			if (reader == null) {
				throw new ArgumentNullException("reader");
			}

			reader.ReadStartElement(PelsaVel.kEntryTag);
			reader.ReadStartElement(PelsaVel.kNameTag);
			name = reader.ReadString();
			reader.ReadEndElement();	// name
			value = readValue(reader);
			// An entry holds exactly one name and one value, and anything else between them
			// throws.
			reader.ReadEndElement();	// entry
			return value;
		}

		/// <summary>
    /// De-serialize a dict from PelsaVel. Reader MUST be just AFTER "{openTag}".
    /// Leaves reader just after "</{closeTag}>".
		/// </summary>
		/// <param name="reader">message source</param>
    /// <param name="openTag">dict start tag</param>
    /// <param name="readOpenTag">flag - whether the start tag shall be read</param>
    /// <returns>the de-serialized dict PelsaVelDict</returns>
    protected static PelsaVelDict readDict(XmlReader reader, string openTag, bool readOpenTag) {
			PelsaVelDict dict = new PelsaVelDict();

			if (reader == null) {
				throw new ArgumentNullException("reader");
			}
      if (openTag == null) {
        throw new ArgumentNullException("openTag");
      }

      if (readOpenTag) {
        reader.ReadStartElement(openTag);
      }

			// read entries until we hit</openTag>
			bool end = false;
			while (end == false) {
				// see if you should leave the loop...
				// we use NodeType instead of NameTable in case there is whitespace preceding the tag
				if (reader.NodeType == XmlNodeType.EndElement) {
					reader.ReadEndElement();	// the element part of the element without the name
					end = true;
				}
        else if (reader.NodeType == XmlNodeType.Element && reader.Name == PelsaVel.kEntryTag) {
					string entryName = string.Empty;
					object o = readEntry(reader, out entryName);
					// PelsaVelDict.Add is used, so how duplicate entry names behave depends on
					// that class.
					dict.Add(entryName, o);
				}
				else {
					// if we read all entries and nothing but end element is left, we won't get here...
					// malformed XML document? SPACE after <value>?
					throw new NvException("error reading dictionary entry", (int)NvExceptionErrors.GeneralError);
				}
			}
			
      return dict;
		}

		/// <summary>
    /// Deserialize an array from Vision message. Reader MUST be just AFTER the array start tag.
    /// Leaves reader just after "</{closeTag}>".
		/// </summary>
		/// <param name="reader">message source</param>
		/// <param name="closeTag">close array tag string</param>
		/// <returns>the deserialized array PelsaVelArray</returns>
		protected static PelsaVelArray readArray(XmlReader reader, string closeTag) {
			if (reader == null) {
				throw new ArgumentNullException("reader");
			}
			if (closeTag == null) {
				throw new ArgumentNullException("closeTag");
			}

			PelsaVelArray pelsaVelArray = new PelsaVelArray();
			
			// read all children
			bool end = false;
			while (end == false) {
				// see if you should leave the loop...
				if (reader.NodeType == XmlNodeType.EndElement) {
					reader.ReadEndElement();	// get out of close tag
					end = true;
				}
				// is this an element we know?
				else if (reader.NodeType == XmlNodeType.Element && reader.Name == PelsaVel.kValueTag) {
					pelsaVelArray.Add(readValue(reader));
				}
				else {
					// if we read all entries and nothing but end element is left, we won't get here...
					// malformed XML document? SPACE after <value>?
					throw new NvException("error reading array value", (int)NvExceptionErrors.GeneralError);
				}
			}
			return pelsaVelArray;
		}

		/// <summary>
		/// De-serializes the body of an Vision PelsaVel from the provided XML reader. 
		/// The reader MUST be positioned before &lt;body&gt;.
		/// </summary>
		/// <param name="reader">the source of XML</param>
		/// <returns>the de-serialized message body</returns>
		protected static PelsaVelDict readData(XmlReader reader) {
			if (reader == null) {
				throw new ArgumentNullException("reader");
			}
      // The open tag is read here because body and metadata are not preceded by a value element
      // the way nested dicts are.
      return readDict(reader, PelsaVel.kBodyTag, true);
		}

		/// <summary>
		/// De-serializes the Metadata of an Vision PelsaVel from the provided XML reader. 
		/// The reader MUST be positioned before &lt;metadata&gt;.
		/// </summary>
		/// <param name="reader">the source of XML</param>
		/// <returns>the de-serialized metadata</returns>
		protected static PelsaVelDict readMetadata(XmlReader reader) {
			if (reader == null) {
				throw new ArgumentNullException("reader");
			}
      return readDict(reader, PelsaVel.kMetadataTag, true);
		}

		/// <summary>
		/// Construct an PelsaVel from the specified XML source. Reader MUST 
    /// be positioned before "<pelsavel".
		/// </summary>
		/// <param name="reader">source of de-serialized values</param>
    protected static PelsaVel readMessage(XmlReader reader) {
			if (reader == null) {
				throw new ArgumentNullException("reader");
			}

			PelsaVel pelsaVel = new PelsaVel();

			// get rid of whitespace looking for openPelsaVelTag.
			reader.MoveToContent();
			// We expect an PelsaVel XML doc, which will be the first thing
			// in the stream, so we should not need to capture the output...
			reader.ReadStartElement(PelsaVel.kPelsaVelTag);

			// rest of this message is <metadata> dict </metadata><body> dict </body>
			pelsaVel.Metadata = readMetadata(reader);
			// Metadata must be read before body, because the writer emits metadata first and the
			// reader is forward-only.
			pelsaVel.Data = readData(reader);
      // we fully process the full pelsaVel, so we should be done
			reader.ReadEndElement(); // </pelsavel>		just to be neat and tidy...
      return pelsaVel;

		} // readMessage

    #endregion message de-serializer

    #region static Parse methods

		/// <summary>
		/// Parse() parses an XML serialized PelsaVel and returns the PelsaVel.
		/// </summary>
		/// <param name="docReader">TextReader from which to read the document</param>
		/// <returns>PelsaVel</returns>
		public static PelsaVel Parse(TextReader docReader) {
			PelsaVel pelsaVel = null;
			// The settings close the underlying TextReader when this XmlReader is disposed
			// (CloseInput is true).
			using (XmlReader reader = XmlReader.Create(docReader, 
        PelsaVel.SchemaValidatorSettings)) {
				// deserialize the XML into the PelsaVel...
				pelsaVel = PelsaVel.readMessage(reader);
			}
			return pelsaVel;
		}

		/// <summary>
		/// Parse() parses an XML serialized PelsaVel from a string input and 
		/// returns the PelsaVel. 
		/// </summary>
		/// <param name="xmlDoc">the source of XML serialized object</param>
		/// <returns>an PelsaVel containing the deserialized content</returns>
		public static PelsaVel Parse(string xmlDoc) {
			PelsaVel pelsaVel = null;
			// make sure we have something to chew on...
			if (StringUtil.IsNullOrEmpty(xmlDoc)) {
				throw new ArgumentException("PelsaVel XML document must not be null or empty");
			}

			using (TextReader textReader = new StringReader(xmlDoc)) {
				pelsaVel = PelsaVel.Parse(textReader);
			}
			return pelsaVel;
		}

		/// <summary>
		/// TryParse() returns a new PelsaVel from an XML representation, or an empty
		/// PelsaVel if parsing fails for any reason.
		/// </summary>
		/// <param name="xmlDoc">string - the XML to be parsed</param>
		/// <returns>PelsaVel</returns>
		public static PelsaVel TryParse(string xmlDoc) {
			PelsaVel nvm = null;
			// A null or whitespace-only input is never parsed. Both that case and any parse
			// failure yield an empty message rather than null.
			if (xmlDoc != null && xmlDoc.Trim().Length > 0) {
				try {
					nvm = PelsaVel.Parse(xmlDoc);
				}
				catch (Exception e) {
          // The failure is logged at Info level only, and the caller cannot tell a parse failure
          // from a truly empty message.
          PelsaVel.log.Info("TryParse()", e);
				}
			}
			if (nvm == null) {
				nvm = new PelsaVel();
			}
			return nvm;
		}
    #endregion static Parse methods

    #region message serializer

		/// <summary>
		/// escapeString() appends the XML-escaped form of a string.
		/// </summary>
		internal static void escapeString(StringBuilder sb, string s) {
			StringUtil.EscapeXmlString(sb, s);
		}

		/// <summary>
		/// This method writes the opening tag representing a list attribute (e.g., an Array 
    /// or Dictionary). Writes "<tag>"
		/// </summary>
    /// <param name="sb">StringBuilder to write to</param>
		/// <param name="tabLevel">indentation level</param>
		/// <param name="tag">element tag for list intype annotation</param>
    protected void writeOpenElement(StringBuilder sb, int tabLevel, string tag) {
			sb.Append(' ', tabLevel * 2);
			sb.Append(PelsaVel.kOpenAngle);
			sb.Append(tag);
			sb.Append(PelsaVel.kCloseAngle);
		}

		/// <summary>
    /// Write open element and then append a newline. Writes "<tag>".
		/// </summary>
    /// <param name="sb">the StringBuilder to write to</param>
		/// <param name="tabLevel">tablevel for indentation</param>
		/// <param name="tag">the element tag name</param>
		protected void writeOpenElementLine(StringBuilder sb, int tabLevel, string tag) {
			sb.Append(' ', tabLevel * 2);
			sb.Append(PelsaVel.kOpenAngle);
			sb.Append(tag);
			sb.AppendLine(PelsaVel.kCloseAngle);
		}

		/// <summary>
    /// This method writes the prefix for a close tag representing a list attribute 
    /// (e.g., an Array, a Dictionary)... "</{Tag}>".
		/// </summary>
    /// <param name="sb">the String builder to write the string to</param>
    /// <param name="tabLevel">the indentation level in tabs</param>
    /// <param name="tag">the tag being closed</param>
    protected void writeCloseElement(StringBuilder sb, int tabLevel, string tag) {
			sb.Append(' ', tabLevel * 2);
			sb.Append(PelsaVel.kOpenCloseElement);
			sb.Append(tag);
			sb.Append(PelsaVel.kCloseAngle);
		}

		/// <summary>
    /// This method writes the prefix and postfix for a close tag representing a 
    /// list attribute (e.g., an Array, a Dictionary), followed by a newline,
    /// a.k.a "</{tag}>\n"
		/// </summary>
    /// <param name="sb">the StringBuilder to write to</param>
    /// <param name="tabLevel">the indentation level</param>
    /// <param name="tag">the element tag to close</param>
    protected void writeCloseElementLine(StringBuilder sb, int tabLevel, string tag) {
			sb.Append(' ', tabLevel * 2);
			sb.Append(PelsaVel.kOpenCloseElement);
			sb.Append(tag);
			sb.AppendLine(PelsaVel.kCloseAngle);
		}

    /// Writes an opening element, appends the String representation of the object, 
    /// and writes the closing element. To wit, "<tag>the object</tag>."
		/// <param name="sb">StringBuilder to write to</param>
		/// <param name="o">the object to serialize</param>
		/// <param name="tag">the element tag name</param>
		protected void writeValueElement(StringBuilder sb, object o, string tag) {
			writeOpenElement(sb, 0, tag);
			// ToString is culture-dependent for float, double and decimal, and it must round-trip
			// through the matching Parse calls in readValue.
			sb.Append(o.ToString());
			writeCloseElement(sb, 0, tag);
		}

    /// <summary>
    /// This is special case of the other 'writeValueElement' methods; it 
    /// serializes a Bool value; "<bool>true</bool>." (no newline)
    /// </summary>
    /// <param name="sb">StringBuilder to write to</param>
    /// <param name="b">the value to serialize</param>
    protected void writeBoolValue(StringBuilder sb, bool b) {
			writeOpenElement(sb, 0, PelsaVel.kTypeBool);
      if (b) {
        sb.Append(PelsaVel.kTrue);
      }
      else {
        sb.Append(PelsaVel.kFalse);
      }
			writeCloseElement(sb, 0, PelsaVel.kTypeBool);
		}

    /// <summary>
    /// This is special case of the other 'writeValueElement' methods; it 
    /// serializes a String value; "<string>the string value</string>." (no newline)
    /// </summary>
		protected void writeStringValue(StringBuilder sb, string s) {
			writeOpenElement(sb, 0, PelsaVel.kTypeString);
			// Strings are escaped so that characters such as "<" and "&" do not break the
			// document.
			escapeString(sb, s);
			writeCloseElement(sb, 0, PelsaVel.kTypeString);
		}

		/// <summary>
		/// write value emits the text form of a value
		/// </summary>
    /// <param name="sb">StringBuilder to write to</param>
		protected void writeValue(StringBuilder sb, int tabLevel, object o) {
			writeOpenElement(sb, tabLevel, PelsaVel.kValueTag);

			// This relies on the same sentinel convention as CloneObject. No real CLR type Name
			// equals "nil", so this case only ever matches null.
			string itemType = PelsaVel.kTypeNil;
			if (o != null) {
				itemType = o.GetType().Name;
			}
			switch (itemType) {
				case AllowedPelsaVelTypes.kint:
				case AllowedPelsaVelTypes.kInt32:
					writeValueElement(sb, o, PelsaVel.kTypeI4);
					break;
				case AllowedPelsaVelTypes.kuint:
				case AllowedPelsaVelTypes.kUint32:
					writeValueElement(sb, o, PelsaVel.kTypeUi4);
					break;
				case AllowedPelsaVelTypes.klong:
				case AllowedPelsaVelTypes.kInt64:
					writeValueElement(sb, o, PelsaVel.kTypeI8);
					break;
				case AllowedPelsaVelTypes.kulong:
				case AllowedPelsaVelTypes.kUInt64:
					writeValueElement(sb, o, PelsaVel.kTypeUi8);
					break;
				case AllowedPelsaVelTypes.kstring:
				case AllowedPelsaVelTypes.kString:
					writeStringValue(sb, (string)o);
					break;
				case AllowedPelsaVelTypes.kbyteArray:
				case AllowedPelsaVelTypes.kByteArray:
					// Base64 output is wrapped every 76 characters. Convert.FromBase64String
					// ignores the line breaks, so the value still round-trips.
					writeValueElement(sb, Convert.ToBase64String((byte[])o,
            Base64FormattingOptions.InsertLineBreaks), PelsaVel.kTypeBase64);
					break;
				case AllowedPelsaVelTypes.kbool:
				case AllowedPelsaVelTypes.kBoolean:
					writeBoolValue(sb, (bool)o);
					break;
				case AllowedPelsaVelTypes.kfloat:
				case AllowedPelsaVelTypes.kSingle:
					writeValueElement(sb, o, PelsaVel.kTypeFloat);
					break;
				case AllowedPelsaVelTypes.kdouble:
				case AllowedPelsaVelTypes.kDouble:
					writeValueElement(sb, o, PelsaVel.kTypeDouble);
					break;
				case AllowedPelsaVelTypes.kdecimal:
				case AllowedPelsaVelTypes.kDecimal:
					writeValueElement(sb, o, PelsaVel.kTypeDecimal);
					break;
				case AllowedPelsaVelTypes.kInstant:
					((Instant)o).WriteXml(sb);
					// Instant is a special case where the class helps to format the "<instant>...</instant>"
					// XML text for itself.
          break;
				case AllowedPelsaVelTypes.kTimeSpan:
					writeValueElement(sb, o, PelsaVel.kTypeSpan);
					break;
				case AllowedPelsaVelTypes.kPelsaVelDict:
					// Nested containers start on a new line one level deeper, and the trailing
					// indent lines up the closing value tag. Whitespace is ignored on read
					// (IgnoreWhitespace).
					sb.AppendLine();
					writeDict(sb, tabLevel + 1, (PelsaVelDict)o, PelsaVel.kTypeDict);
					// indent properly...
					sb.Append(' ', tabLevel * 2);
					break;
				case AllowedPelsaVelTypes.kPelsaVelArray:
					sb.AppendLine();
					writeArray(sb, tabLevel + 1, (PelsaVelArray)o);
					// indent properly...
					sb.Append(' ', tabLevel * 2);
					break;
        case PelsaVel.kTypeNil:
          // we've inserted a null value and need to close this properly...
          sb.Append(PelsaVel.kOpenAngle);
          sb.Append(PelsaVel.kTypeNil);
          sb.Append(PelsaVel.kCloseEmptyElement);    // Note that we are left with NO carriage return!
          break;
				default:
					string msg = string.Format("unsupported type \"{0}\"", itemType);
					throw new ArgumentException(msg, "o");
			}
			writeCloseElementLine(sb, 0, PelsaVel.kValueTag);
		}

		/// <summary>
    /// This method writes the XML text notation for a Dictionary. First, the
    /// tag is written, and then each KeyValuePair is serialized to XML 
    /// form and written recursively. Finally the closing tag for the list is 
    /// serialized and written.
		/// </summary>
    /// <param name="sb">StringBuilder to write text to</param>
    /// <param name="tabLevel">indentation level (level)s</param>
		/// <param name="h">the dictionary to serialize</param>
		/// <param name="tag">the list intype annotation</param>
    protected void writeDict(StringBuilder sb, int tabLevel, PelsaVelDict h, string tag) {
			// indent once, then write opening tag
			writeOpenElementLine(sb, tabLevel, tag);

			// only do any of this if we have a PelsaVelDict
			if (h != null) {
				foreach (DictionaryEntry o in h) {
					// the entry...
					writeOpenElementLine(sb, tabLevel + 1, PelsaVel.kEntryTag);
					// entry name...
					writeOpenElement(sb, tabLevel + 2, PelsaVel.kNameTag);
					// Keys are written through ToString, so a non-string key is read back as a
					// string.
					escapeString(sb, o.Key.ToString());
					writeCloseElementLine(sb, 0, PelsaVel.kNameTag);
					// entry value...
					writeValue(sb, tabLevel + 2, o.Value);
					// close the entry...
					writeCloseElementLine(sb, tabLevel + 1, PelsaVel.kEntryTag);
				}
			}
			writeCloseElementLine(sb, tabLevel, tag);
		}

		/// <summary>
    /// writeArray() formats a PelsaVelArray. Indents once, writes an open tag,
    /// serializes the contained members, and then closes the tag once all the
    /// contents are serialized. The tag used is the kTypeArray tag.
		/// </summary>
		/// <param name="sb">StringBuilder to write to</param>
		/// <param name="tabLevel">indentation level</param>
		/// <param name="a">the array to serialize</param>
    protected void writeArray(StringBuilder sb, int tabLevel, PelsaVelArray a) {
			// indent once, then write opening tag
			writeOpenElementLine(sb, tabLevel, PelsaVel.kTypeArray);

			// iterate over the array writing and indenting elements below the open array tag...
			if (a != null) {
				foreach (object o in a) {
					// no need to write key for an array
					writeValue(sb, tabLevel + 1, o);
				}
			}
      writeCloseElementLine(sb, tabLevel, PelsaVel.kTypeArray);
		}

		/// <summary>
		/// ToXml serializes an PelsaVel as XML.
		/// </summary>
		/// <returns>string</returns>
    public string ToXml() {
      StringBuilder sb = new StringBuilder();
      int level = 0;
      // The declaration claims utf-8, but the result is a .NET string. Whoever writes it to bytes
      // must actually encode it as UTF-8.
      sb.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
      sb.Append(PelsaVel.kOpenAngle);
      sb.Append(PelsaVel.kPelsaVelTag);
      sb.AppendLine(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"PelsaVel.xsd\">");
      // The order, metadata then body, has to match readMessage.
      writeDict(sb, level + 1, this.Metadata, PelsaVel.kMetadataTag);
      writeDict(sb, level + 1, this.Data, PelsaVel.kBodyTag);
      writeCloseElementLine(sb, level, PelsaVel.kPelsaVelTag);

			return sb.ToString();
		}

    public override string ToString() {
			// Using Data and Metadata here creates the empty dictionaries as a side effect when
			// they are null.
			return string.Format("{{ {0} data items, {1} metadata items }}", this.Data.Count, this.Metadata.Count);
		}
    #endregion message serializer

    #region ISerializable support
		/// <summary>
		/// ctor - for de-serialization
		/// </summary>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		protected PelsaVel(SerializationInfo info, StreamingContext context)
			: base(info, context) {

			// The data key is the literal "data", while metadata uses kMetadataTag ("metadata").
			// Both must stay in step with GetObjectData.
			this.data = (PelsaVelDict)info.GetValue("data", typeof(PelsaVelDict));
			this.metadata = (PelsaVelDict)info.GetValue(PelsaVel.kMetadataTag, typeof(PelsaVelDict));
		}

		/// <summary>
		/// GetObjectData internally provides the actual ISerializable behavior
		/// for this object. It replaces the .NET ISerializable mechanism.
		/// </summary>
		/// <param name="info">data destination for serializing members</param>
		/// <param name="context">serialization info</param>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			// first base, then this (ctor)
			base.GetObjectData(info, context);

			info.AddValue("data", this.data);
			info.AddValue(PelsaVel.kMetadataTag, this.metadata);
		}
    #endregion ISerializable support
  } // class PelsaVel
} // namespace
