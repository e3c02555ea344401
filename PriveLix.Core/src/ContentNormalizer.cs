/*
 * Collapses Subversion keyword expansions in an array of lines while keeping each line's
 * end-of-line type. The text is copied into a string array, passed to a client's CollapseKeywords,
 * and merged back by index. The two overloads differ only in the client: one creates and disposes
 * a ManagedSVN client, the other uses the SvnClient it is given.
 */
using System.Collections.Generic;
using PriveLix.VS.Interface;
using ManagedSVN;

namespace PriveLix.Core
{
	public sealed class ContentNormalizer
	{
		public static LineData[] NormalizeKeywords(LineData[] source, string[] keywords)
		{
			// With no keywords, the same source array is returned, not a copy.
			if (keywords.Length <= 0)
				return source;

			string[] linesText = ExtractLinesText(source);

			using (Client client = new Client())
			{
				linesText = client.CollapseKeywords(linesText, keywords);
			}

			return MergeLinesText(source, linesText);
		}

		public static LineData[] NormalizeKeywords(PriveLix.Subversion.SvnClient client, LineData[] source, string[] keywords)
		{
			if (keywords.Length <= 0)
				return source;

			IReadOnlyList<string> linesText = client.CollapseKeywords(ExtractLinesText(source), keywords);

			return MergeLinesText(source, new List<string>(linesText).ToArray());
		}

		private static string[] ExtractLinesText(LineData[] lines)
		{
			string[] result = new string[lines.Length];
			for (int i = 0; i < lines.Length; i++)
			{
				result[i] = lines[i].Text;
			}
			return result;
		}

		private static LineData[] MergeLinesText(LineData[] source, string[] lines)
		{
			LineData[] result = new LineData[source.Length];
			for (int i = 0; i < result.Length; i++)
			{
				// Lines are paired by index, so the collapsed result needs at least as many
				// entries as the source; EolType is taken from the source line.
				result[i] = new LineData(lines[i], source[i].EolType);
			}
			return result;
		}
	}
}
