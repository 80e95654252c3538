// Stand-in for ArabicSupport.ArabicFixer: no Arabic letter shaping, only each line's characters turned into
// right-to-left order.
using System.Linq;

namespace ArabicSupport
{
	public static class ArabicFixer
	{
		public static string Fix(string str, bool showTashkeel, bool useHinduNumbers) =>
			string.Join("\n", str.Split('\n').Select(line => new string(line.Reverse().ToArray())));
	}
}
