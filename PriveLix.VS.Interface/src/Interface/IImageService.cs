/*
 * Builds WinForms image lists for a list id at a given image size, DPI and background color.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PriveLix.VS.Interface
{
    public interface IImageService
    {
        ImageList GetImageList(ImageListId id, int width, int height, int dpi, Color backgroundColor);
    }

    /// <summary>The image lists that IImageService builds.</summary>
    public enum ImageListId
    {
        Status,
        StatusHighContrast,
        StatusShaped,
        PendingChanges,
        Folder
    }
}
