/*
 * Copies a list of ints element by element into a new list; a null source gives null, not an empty
 * list.
 */
namespace MiteVex.Common.Util
{
	using System.Collections.Generic;

	//============================================================================
	static public class ListOfInt
	{
		//------------------------------------------------------------------------
		static public List<int> Clone (List<int> source)
		{
			List<int> result = null;
			if (source != null)
			{
				result = new List<int>();
				foreach (int n in source)
				{
					result.Add (n);
				}
			}
			return result;
		}
	}
}
