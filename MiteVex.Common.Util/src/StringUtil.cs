namespace MiteVex.Common.Util
{
using System;
using System.Collections.Specialized;
using System.Text;

/// <summary>
/// Convenience class for managing <see cref="string"/> type.
/// </summary>
/// <remarks>While the initial implementation provides a simple facility for managing <see cref="string"/> objects
/// in .NET and currently inherits from object, it's expected that this class will evolve to include functionality 
/// for allocating and releasing sets of <see cref="string"/> objects
/// used by MiteVex applications.</remarks>
public class StringUtil
{
		#region constants ------------------------------------------
		private const char kCarriageReturn = '\r';
		private const char kLinefeed = '\n';

		#endregion constants ---------------------------------------

		#region class methods ------------------------------------------

		/// <summary>
		/// Convert a number in the range [0,15] to a character representing the
		/// hexadecimal value of the nibble.
		/// </summary>
		/// <param name="n">The <c>in</c> parameter specifies a number in the range [0,15].</param>
		/// <returns>The character representing the hexadecimal value of the nibble [0-9a-f]
		/// or <c>'x'</c> (i.e. <c>0x78</c>) if the specified parameter is out of range. </returns>
		private static char nibbleToHex ( int n )
		{
			// Output digits are lowercase. Callers that mask to four bits, as HexFromBytes does,
			// never get the 'x' fallback.
			char retval = (char) (int) '0';
			if (( (int) 0x0 <= n) && (n <= (int) 0x9))
			{
				retval = System.Convert.ToChar( System.Convert.ToInt32 ('0') + n);
			}
			else if (((int) 0xa <= n) && (n <= (int) 0xf))
			{
				retval = System.Convert.ToChar( System.Convert.ToInt32 ('a') + n - 10);
			}
			else
			{
				retval = (char) 0x78;  /* 'x' */
			}
			return retval;
		}
		#endregion class methods ---------------------------------------

/* ---------------------------------------------------------------------------------------
      Public methods available on this object.
  --------------------------------------------------------------------------------------- */
		#region constructors -------------------------------------------
		#endregion constructors ----------------------------------------

		#region external methods ---------------------------------------
		/// <summary>
		///  Performs a 'left' function on a string, without the aid of Microsoft.VisualBasic.
		/// </summary>
		/// <param name="s">
		///  <para>The string to be operated on.</para></param>
		/// <param name="length">
		/// The leading portion of the string <paramref name="s"/> to be returned.  The <paramref name="length"/> specified
		/// should be non-negative.  If greater in size than the actual length of the string, the 
		/// entire string is returned. </param>
		/// <remarks>Throws an exception if <c><paramref name="length"/> &lt; 0</c>.</remarks>
		/// <returns> The leading portion of the string <paramref name="s"/>.</returns>
		static public string Left (string s, int length)
		{
			string result = string.Empty;
			if (length < 0)
			{
				throw new System.ArgumentOutOfRangeException ("length", "must be non-negative");
			}

			if (s != null)
			{
				// A null s gives an empty string. A length past the end is clamped, so Left("abc",
				// 10) is "abc".
				result = s.Substring (0,(System.Math.Min(s.Length, length)));
			}
			return result;
		}
		
		/// <summary>
		/// Performs a 'right' function on a string, without the aid of Microsoft.VisualBasic.
		/// </summary>
		/// <param name="s">
		/// <para>The string to be operated on.</para></param>
		/// <param name="length">
		/// The trailing portion of the string <paramref name="s"/> to be returned.  The <paramref name="length"/> specified
		/// should be non-negative.  If greater in size than the actual length of the string, the 
		/// entire string is returned. </param>
		/// <remarks>Throws an exception if <c><paramref name="length"/> &lt; 0</c>.</remarks>
		/// <returns> The trailing portion of the string <paramref name="s"/>.</returns>
		static public string Right (string s, int length)
		{
			string result = string.Empty;
			if (length < 0)
			{
			throw new System.ArgumentOutOfRangeException ("length", "must be non-negative");
			}
			if (s != null)
			{
				// For example, "abcdef" with length 2 starts at 4 and gives "ef". With length 10
				// the start clamps to 0 and the length to 6, giving the whole string.
				int startIndex = System.Math.Max (0, (s.Length - length));
				int actualLength = System.Math.Min (s.Length, length);
				result = s.Substring (startIndex, actualLength);
			}
			return result;
		}
		/// <summary>
		/// <see cref="String.IsNullOrEmpty"/> handling.
		/// </summary>
		/// <param name="s"> The string to test for null or empty handling</param>
		/// <returns>True or false if the string is <see cref="String.IsNullOrEmpty"/>.</returns>
		static public bool IsNullOrEmpty (string s)
		    {
		    return (s == null || s.Length == 0);
		    }

		/// <summary>
		/// Create a copy of the specified string and insert some missing carriage returns.
		/// </summary>
		/// <param name="original">Any string that needs copying to change CR and LF pairs. 
		/// An empty string is returned if null.</param>
		/// <remarks>This routine carefully checks for cases where carriage returns need to be 
		/// added because the incoming string was not appropriately terminated.  In cases where
		/// the carriage return character (<c>'\r'</c>) was already there (either embedded in the middle
		/// of the string or at the end), the character will not be replaced. </remarks>
		/// <returns>A string that is a copy of the source but with an inserted carriage return (if necessary).</returns>
		static public string InsertCarriageReturns (string original)
		    {
		    string result = string.Empty;
			
		    if (!IsNullOrEmpty(original))
				{
				// Capacity is the original length; each added CR grows the builder past it.
				StringBuilder sb = new StringBuilder (original.Length);
				char c;
				// A lone CR is copied as is, and a CR already before an LF prevents a second one,
				// so only bare LFs change. For example, "a\nb\r\n" becomes "a\r\nb\r\n".
				bool previousCharacterIsCarriageReturn = false;
				
				for (int i = 0;   i < original.Length;   i++)
				    {
				    c = original[i];
				    if (c == kCarriageReturn)
				        {
				        previousCharacterIsCarriageReturn = true;
				        }
				    else if (c == kLinefeed)
				        {
						if (!previousCharacterIsCarriageReturn)
						    {	/* we need to add a '\r' BEFORE this character */
				            sb.Append (kCarriageReturn);
						    }
				        previousCharacterIsCarriageReturn = false;
				        }
				    else /* it's anything else just record and go */
				        {
				        previousCharacterIsCarriageReturn = false;
				        }
				    sb.Append (c);
				    }
				
				result = sb.ToString ();
				}
		    return result;
		    }

		///<overload>
		///Escape characters in the specified string that have meaning in an XML document.
		///</overload>
		///
		/// <summary>
		/// Escape characters in the specified string that have meaning in an XML document.
		/// </summary>
		/// <param name="sb">The builder that receives the escaped text.</param>
		/// <param name="s">A string that can have XML-significant characters embedded.</param>
		/// <remarks>This routine simply replaces known XML-significant characters 
		/// (e.g. '&amp;', '&lt;', '&gt;') with their alphabetic &amp;amp etc. equivalents.
		/// This is convenient when returning a chunk of XML to be included into a larger XML entity.
		/// </remarks>
		static public void EscapeXmlString (System.Text.StringBuilder sb, string s)
		{
             if (null == sb)
             {
                throw new ArgumentNullException ("sb");
             }
			// Appends to whatever sb already holds without clearing it. A null or empty s appends
			// nothing.
			if (!IsNullOrEmpty (s))
				{
				char c = '\0';
				foreach (char ch in s)
				    {
				    c = ch;
				    switch (c)
				        {
				        case '<':
				            sb.Append ("&lt;");
				            break;
				        case '>':
				            sb.Append ("&gt;");
				            break;
				        case '\"':
				            sb.Append ("&quot;");
				            break;
				        case '\'':
				            sb.Append ("&apos;");
				            break;
				        // Each character is replaced once, with no check for existing entities, so
				        // "&lt;" becomes "&amp;lt;".
				        case '&':
				            sb.Append ("&amp;");
				            break;
				        default:
				            sb.Append (c);
				            break;
				        }
				    }
				}
		}


		/// <summary>
		/// Escape characters in the specified string that have meaning in an XML document.
		/// </summary>
		/// <param name="s">A string that can have XML-significant characters embedded.</param>
		/// <remarks>This routine simply replaces known XML-significant characters 
		/// (e.g. '&amp;', '&lt;', '&gt;') with their alphabetic &amp;amp etc. equivalents.
		/// This is convenient when returning a chunk of XML to be included into a larger XML entity.
		/// </remarks>
		/// <returns>A completely new string that does not contain XML-significant characters.</returns>
		static public string EscapeXmlString (string s)
		{
		    string result = string.Empty;
			if (!IsNullOrEmpty (s))
				{
				// Capacity allows about 10% growth; for example, 100 characters reserve 110. More
				// escapes simply grow the builder.
				StringBuilder sb = new StringBuilder (((11 * s.Length) / 10));
				EscapeXmlString (sb, s);
				result = sb.ToString ();
				}
		    return result;
		}

		/// <summary>
		/// Constructs a new byte array from a string of hex nibbles.
		/// </summary>
		/// <param name="hexEncoded">
		/// Specifies a string of hex characters.
		/// </param>
		/// <remarks>
		/// The byte values are specified as sets of nibbles in the character string, where each nibble's value is
		/// determined by its position.  Character '0' has value 0, up to 'f' (or 'F') which has value 15.  E.g.
		/// a pair of characters "3d" is interpretted as 61 decimal (or 0x3d).
		/// </remarks>
		/// <returns>
		/// A byte array as described above.
		/// </returns>
	static public byte[] BytesFromHex (string hexEncoded)
	{
		if (null == hexEncoded) throw new ArgumentNullException("hexEncoded");
		int strLen = hexEncoded.Length;
		// strLen / 2 is the most bytes possible. Whitespace can make the real count smaller, and
		// the array is trimmed at the end.
		byte [] bytes = new byte [ strLen / 2 ];
		byte [] tmp = null;
		byte [] result = null;
		string msg = null;
		int j = 0;
		int k = 0;
		byte lastByte = 0;
		byte curByte = 0;
		char c;
		bool gotNib = false;
		bool gotFirstNib = false;
		while ( k < strLen ) {
			c = hexEncoded [ k++ ];
			gotNib = false;
			// char.IsDigit also accepts non-ASCII decimal digits, and GetNumericValue reads them
			// by value, so they decode like '0'-'9'.
			if ( char.IsDigit ( c ) ) {
				curByte = (byte) ( char.GetNumericValue ( c ) - char.GetNumericValue ( '0' ) );
				gotNib = true;
			}
			else if ( !char.IsWhiteSpace ( c ) ) {
				switch ( c ) {
					case 'a':
					case 'A':
						curByte = 10;
						break;
					case 'b':
					case 'B':
						curByte = 11;
						break;
					case 'c':
					case 'C':
						curByte = 12;
						break;
					case 'd':
					case 'D':
						curByte = 13;
						break;
					case 'e':
					case 'E':
						curByte = 14;
						break;
					case 'f':
					case 'F':
						curByte = 15;
						break;
					default:
						msg = string.Format("bad character {0} in hex value", c);
						throw new ArgumentException(msg);
				}
				gotNib = true;
			}
			if ( gotNib ) {
				// The first nibble of a pair waits in lastByte and the second is added after
				// shifting: '3' then 'd' gives (3 << 4) + 13 = 61.
				if ( gotFirstNib ) {
					lastByte <<= 4;
					lastByte += curByte;
					bytes [ j++ ] = lastByte;
					gotFirstNib = false;
				}
				else {
					lastByte = curByte;
					gotFirstNib = true;
				}
			}
		}
		// A dangling nibble is detected only after the whole string is scanned, so a bad character
		// anywhere is reported first.
		if ( gotFirstNib ) {
			throw new ArgumentException ("odd number of hex characters in hex value");
		}
		// trim to final array size
		if ( j < strLen / 2 ) {
			tmp = new byte [ j ];
			Array.Copy ( bytes, tmp, j );
			result = tmp;
		}
		else {
			result = bytes;
		}
		return result;
	}
    
		/// <summary>
		/// Constructs a new string from an array of byte values.
		/// </summary>
		/// <param name="byteArray">
		/// Specifies the bytes to encode.
		/// </param>
		/// <returns>
		/// A hex-encoded string.
		/// </returns>
		static public string HexFromBytes (byte [] byteArray)
		{
		if (null == byteArray) throw new ArgumentNullException("byteArray");
		StringBuilder sb = new StringBuilder (byteArray.Length * 2);
		for ( int k = 0; k < byteArray.Length; k++ )
			{
			byte curByte = byteArray [ k ];
			// Each byte becomes two lowercase characters, high nibble first: 61 becomes "3d",
			// which BytesFromHex reads back to 61.
			sb.Append ( nibbleToHex ( ( curByte >> 4 ) & 0x0f ) );
			sb.Append ( nibbleToHex ( curByte & 0x0f ) );
			}
		return sb.ToString ();
		}
    
		/// <overload>
		/// A method that will copy a StringCollection class object.
		/// </overload>
		/// <summary>
		/// A method that will just copy a StringCollection class object.
		/// That is it allows cloning of a StringCollection object.
		/// </summary>
		/// <param name="source">StringCollection object whith string items. </param>
		static public StringCollection CloneStringCollection(StringCollection source)
		{
			StringCollection cloned = null;
			// Null gives null, not an empty collection. The new collection holds the same string
			// references.
			if (source != null)
			{
				cloned = new StringCollection();
				foreach (string s in source)
				{
					cloned.Add(s);
				}
			}
			return cloned;
		}

		#endregion external methods ------------------------------------

		}
}
