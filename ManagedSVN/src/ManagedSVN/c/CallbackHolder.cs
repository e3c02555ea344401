namespace ManagedSVN.c
{
	/// <summary>
	/// Helper class which is used as cookie in unmanaged to managed callback
	/// functions.
	/// </summary>
	internal class CallbackHolder {
		public bool compareEol;
		public TokensHolder original;
		public TokensHolder changed;
	};
}
