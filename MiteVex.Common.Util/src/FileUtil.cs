namespace MiteVex.Common.Util
	{
	using System;
	using System.Threading;
	using System.Text;
	using System.IO;

	public class FileUtil 
	{
		/// <summary>
		/// Generates a unique filename using the given file name as a suffix
		/// appended to some form of unique random number.
		/// </summary>
		/// <param name="baseName"></param>
		/// <returns></returns>
		static public string UniqueFilename(string baseName)
             {
             if (null == baseName)
             {
             throw new ArgumentNullException ("baseName");
             }
             System.Text.StringBuilder sb;
             // The set has 32 characters, so a 5-bit index (0..31) always falls inside it.
             string characterSet = "bcdefghjklmnopqrstvwxyz123456789";

             //with the new StringBuilder constructor the string built will
             //initially be large enough to hold the additional stuff appended
             //so we won't have to worry about reallocation until VERY WEIRD things
             //start to happen
             string name = Path.GetFileNameWithoutExtension(baseName);
             string ext = Path.GetExtension(baseName);
             // Extra capacity of 15 covers the separator, 13 time characters and 1 counter
             // character. For example, "report.txt" becomes "report_" plus 14 characters plus
             // ".txt".
             sb = new System.Text.StringBuilder(name, (name.Length + ext.Length + 15));
             //usiqueness test
             ulong uniquifier =(ulong) DateTime.UtcNow.Ticks;
             sb.Append('_');  //just to make it readable to humans

             //we assume that we have lots of time between two calls to this method
             //if this isn't the case a counter to create a monatomically increasing
             //set of values would be needed here

             //set up for 13 iterations of the loop
             int preappend = sb.Length;
             // Thirteen characters of 5 bits each hold 65 bits, enough for all 64 bits of the tick
             // count. These placeholders are overwritten right to left below.
             sb.Append('_', 13);

             //loop 13 iterations
             for (int i = 0; i < 13; i++)
             {
                   // The lowest 5 bits land in the rightmost slot, so names made close together in
                   // time differ near the end of the time part.
                   int loworder = ((int)uniquifier &31);
                      //only use lower 5 bits for our selection
                      uniquifier >>= 5;
                      //comparing to i felt funny so...
                      sb[13-i+preappend-1] = characterSet[loworder];
                }
                	// The counter tells apart two calls within the same tick. Masking with 31
                	// keeps the index in 0..31 even after the counter wraps to negative values.
                	int uniquifier2=31 & Interlocked.Increment(ref uniqueFilenameCounter);
             		sb.Append(characterSet[uniquifier2]);
             		sb.Append(ext);
             		return sb.ToString();
             	}

		static private int uniqueFilenameCounter;
		}
}
