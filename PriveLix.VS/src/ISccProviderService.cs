/*
 * COM-visible contract to connect or disconnect the provider, map a PathStatus to an icon index,
 * and switch to high-contrast or dark icon sets.
 */
using PriveLix.VS.Interface;
using System.Runtime.InteropServices;

namespace PriveLix.VS
{
    [ComVisible(true), Guid("A9E58259-6CDE-41EB-864A-D918488219A5")]
    public interface ISccProviderService
    {
        void Connect();
        void Disconnect();

        int GetIconIndexForPathStatus(PathStatus pathStatus);
        void SetHighContrastIcons(bool highContrast);
        void SetDarkThemeIcons(bool darkTheme);
    }
}
