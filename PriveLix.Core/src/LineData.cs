/*
 * Immutable pair of one line's text and its EolType value.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core {
	public class LineData {
		public readonly string Text;
		public readonly EolType EolType;
		public LineData(string text, EolType eolType) {
			Text = text;
			EolType = eolType;
		}
	}
}
