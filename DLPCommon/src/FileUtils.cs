/*
 * Replaces characters that are invalid in file names with a given character, but only after the
 * last directory separator, so the folder part of the path is kept as it is.
 */
using System.IO;
using System.Text;

namespace DLPCommon
{
	public class FileUtils
	{
		public static string PurifiedPath(string path, char replaceChar)
		{
			// If there is no separator, LastIndexOf returns -1, so the whole string is treated as
			// the name. On Windows, "C:\dir\a?b*.txt" becomes "C:\dir\a_b_.txt".
			var posAfterDirsWithSeperator = path.LastIndexOf(Path.DirectorySeparatorChar) + 1;
			var sb = new StringBuilder();
			sb.Append(path.Substring(0, posAfterDirsWithSeperator));
			for (var i = posAfterDirsWithSeperator; i < path.Length; i++)
			{
				var cur = path[i];
				foreach (char c in Path.GetInvalidFileNameChars())
				{
				    if (!cur.Equals(c)) continue;
				    cur = replaceChar;
				    break;
				}
				sb.Append(cur);
			}
			return sb.ToString();
		}

		public static string PurifiedPath(string path)
		{
			return FileUtils.PurifiedPath(path, '_');
		}
	}
}
