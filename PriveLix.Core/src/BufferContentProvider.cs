/*
 * Copies the lines of a locked text buffer or a snapshot into a LineData array, each line keeping
 * its text and end-of-line type, then drops a trailing empty line marked Eof.
 */
using System.Collections.Generic;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public class BufferContentProvider : IBufferContentProvider
	{
		public LineData[] GetBufferContent(ILockedTextBuffer lockedTextBuffer)
		{
			int lineCount = lockedTextBuffer.GetLineCount();
			List<LineData> result = new List<LineData>(lineCount);

			for (int i = 0; i != lineCount; ++i)
			{
				EolType eolType;
				string text = lockedTextBuffer.GetLine(i, out eolType);
				result.Add(new LineData(text, eolType));
			}

			return WithoutEmptyLastLine(result);
		}

		public static LineData[] GetBufferContent(ITextBufferSnapshot snapshot)
		{
			int lineCount = snapshot.GetLineCount();
			List<LineData> result = new List<LineData>(lineCount);

			for (int i = 0; i != lineCount; ++i)
			{
				result.Add(snapshot.GetLine(i));
			}

			return WithoutEmptyLastLine(result);
		}

		private static LineData[] WithoutEmptyLastLine(List<LineData> result)
		{
			if (result.Count > 0)
			{
				LineData lastLine = result[result.Count - 1];
				// Only an empty last line whose type is Eof is dropped; a non-empty Eof line or an
				// empty line with another type is kept. Example: ("a", CRLF), ("", Eof) becomes
				// just ("a", CRLF).
				if (lastLine.Text.Length == 0 && lastLine.EolType == EolType.Eof)
				{
					result.RemoveAt(result.Count - 1);
				}
			}

			return result.ToArray();
		}

	}
}
