/*
 * Groups a comparer with two token arrays, each paired with a position starting at zero and its
 * length.
 */
using System;

namespace ManagedSVN.c
{
	internal class TokensHolder
	{
		public int current;
		public int total;
		public Object[] strings;

		public TokensHolder(Object[] s)
		{
			this.current = 0;
			// A null array throws here, since its Length is read.
			this.total = s.Length;
			this.strings = s;
		}
	}

	internal class CallbackHolder
	{
		public IDiffTokenComparer comparer;
		public TokensHolder original;
		public TokensHolder changed;
	}
}
