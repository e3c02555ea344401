using System;

using PriveLix.UI;

namespace PriveLix.Core
{
  public class OptionsVerificator
  {
    /// <summary>
    /// Verifies the specified generalOptionsPage.
    /// </summary>
    /// <param name="page">The generalOptionsPage.</param>
    /// <returns>
    /// 	<c>true</c> if the specified generalOptionsPage is correct; otherwise, <c>false</c>.
    /// </returns>
    public static bool Verify(IGeneralOptionsPage page)
    {

      string[] ignores = page.ProjectIgnores;
      string badItem;
      if (!CheckSlashInIgnores(ignores, out badItem))
      {
        string message = OptionsPrompts.IgnoreContainsSlash(badItem);
        page.ShowErrorMessageBox(message);

        return false;
      }

      return true;
    }

    /// <summary>
    /// Verifies the fields of the options dialog; a bad ignore is reported and its field focused.
    /// </summary>
    public static bool VerifyDialogFields(OptionsDialog dialog)
    {
      dialog.ClearErrors();
      string badItem;
      if (!CheckSlashInIgnores(dialog.NewProjectIgnores, out badItem))
      {
        string message = OptionsPrompts.IgnoreContainsSlash(badItem);
        dialog.ShowErrorMessageBox(message);
        dialog.SetError(OptionsDialogField.ProjectIgnores, message);

        return false;
      }

      return true;
    }

    static char[] badIgnoreChars = new char[] { '/', '\\' };

    private static bool CheckSlashInIgnores(string[] ignores, out string badItem)
    {
      badItem = System.String.Empty;
      foreach (string item in ignores)
      {
        if (item.IndexOfAny(badIgnoreChars) != -1)
        {
          badItem = item;
          return false;
        }
      }
      return true;
    }
  }
}
