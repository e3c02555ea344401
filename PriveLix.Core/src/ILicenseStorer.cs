/*
 * Declares loading and saving a key string for each licensing milestone number.
 */
namespace PriveLix.Core
{
    public interface ILicenseStorer 
    {
        string LoadKey(int licensingMilestone);
        void SaveKey(string key, int licensingMilestone);
    }
}
