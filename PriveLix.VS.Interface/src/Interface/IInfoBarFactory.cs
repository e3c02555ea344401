/*
 * Declares one factory method that builds a license notification info bar from an icon, text and
 * action link.
 */
namespace PriveLix.VS.Interface
{
    public interface IInfoBarFactory
    {
        IInfoBar CreateLicenseNotificationInfoBar(InfoBarIcon icon, string text, string actionLink);
    }
}
