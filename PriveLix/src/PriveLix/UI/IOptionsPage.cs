/*
 * This is the base contract for every settings page, letting callers report errors through it.
 */
namespace PriveLix.UI
{
  public interface IOptionsPage
  {
    void ShowErrorMessageBox(string message);
  }
}
