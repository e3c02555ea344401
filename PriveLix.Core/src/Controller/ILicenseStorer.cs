/*
 * Declares loading a stored key and saving one with a success flag.
 */
namespace Controller
{
	public interface ILicenseStorer
	{
		string LoadKey();
		bool SaveKey(string key);
	}
}
