namespace PriveLix.Subversion
{
	// Working copy formats the worker reports (GetWcRoot).
	public enum WcFormat
	{
		Format31 = 31,
		Format32 = 32
	}
}
