/*
 * COM-visible service contract with a single call that opens the main menu and returns a bool.
 */
using System.Runtime.InteropServices;

namespace PriveLix.VS
{
    [ComVisible(true)]
    [Guid("7B32C61F-A9EB-4600-9307-4422E1E18CC2")]
    public interface IMainMenuService
    {
        bool OpenMainMenu();
    }
}
