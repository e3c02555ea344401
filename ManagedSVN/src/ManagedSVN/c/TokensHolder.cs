using System.Security.Principal;
using PriveLix.Utils;

namespace ManagedSVN.c
{
	/// <summary>
	/// Represents parsed strings of some file that is subject to comparing. Total is
	/// not changed in process of comparing. Current increases when element marked as
	/// added or deleted (but not when changed element is processed).
	/// </summary>
	internal class TokensHolder
	{
		public int current;
		public int total;
		public Client.LineData[] strings;

		public TokensHolder(Client.LineData[] s)
		{
			this.current = 0;
			this.total = s.Length;
			this.strings = s;
		}
	};
}
