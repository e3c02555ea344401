/*
 * Builds WinForms ImageLists from the Visual Studio image service. An ImageListId selects a fixed
 * sequence of image monikers, each moniker is requested from IVsImageService2 as a WinForms icon
 * at the given size, DPI and background colour, and the icons are added in sequence order, so an
 * icon's index in the list equals its position in the moniker array. The list takes its image size
 * from the first icon. If any request or conversion fails, the partly built list is disposed and
 * the exception passes on to the caller.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Imaging;
using Microsoft.VisualStudio.Imaging.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public class ImageService : IImageService
    {
        private readonly IVsImageService2 vsImageService;

        public ImageService(IVsImageService2 vsImageService)
        {
            this.vsImageService = vsImageService;
        }

        public ImageList GetImageList(ImageListId id, int width, int height, int dpi, Color backgroundColor)
        {
            ImageList imageList = null;

            try
            {
                var monikers = GetImageListMonikers(id);
                foreach (var moniker in monikers)
                {
                    // Every moniker is requested with the same width, height, DPI and background,
                    // so the icons are expected to share the size taken from the first one.
                    var uiObj = this.GetImageObject(
                        moniker,
                        _UIImageType.IT_Icon,
                        _UIDataFormat.DF_WinForms,
                        width,
                        height,
                        dpi,
                        backgroundColor);

                    // A failing HRESULT from get_Data throws here; the cast to Icon relies on
                    // DF_WinForms having been requested in GetImageObject.
                    ErrorHandler.ThrowOnFailure(uiObj.get_Data(out object data));
                    var icon = (Icon)data;

                    // The list is created lazily from the first icon. Every case of
                    // GetImageListMonikers has at least one entry, so a successful call does not
                    // return null.
                    if (imageList == null)
                    {
                        imageList = new ImageList();
                        imageList.ImageSize = icon.Size;
                        imageList.ColorDepth = ColorDepth.Depth32Bit;
                    }

                    imageList.Images.Add(icon);
                }

                return imageList;
            }
            catch
            {
                // The partly filled list owns native image handles, so it is released before the
                // bare throw rethrows the original exception with its stack trace.
                imageList?.Dispose();
                throw;
            }
        }

        /// <summary>
        /// The array order fixes the image indices that callers use. For Status, index 0 is the
        /// blank glyph and index 3 the conflicted one. Ids without a case throw
        /// InvalidOperationException.
        /// </summary>
        private static ImageMoniker[] GetImageListMonikers(ImageListId id)
        {
            switch (id)
            {
                case ImageListId.Status:
                    return new[] {
                        ImageCatalogMonikers.SolutionExplorerBlank,
                        ImageCatalogMonikers.SolutionExplorerNormal_TrafficLights,
                        ImageCatalogMonikers.SolutionExplorerModified_TrafficLights,
                        ImageCatalogMonikers.SolutionExplorerConflicted_TrafficLights
                    };

                case ImageListId.StatusHighContrast:
                    return new[] {
                        ImageCatalogMonikers.SolutionExplorerBlank,
                        ImageCatalogMonikers.SolutionExplorerNormal_HighContrast,
                        ImageCatalogMonikers.SolutionExplorerModified_HighContrast,
                        ImageCatalogMonikers.SolutionExplorerConflicted_HighContrast
                    };

                case ImageListId.StatusShaped:
                    return new[] {
                        ImageCatalogMonikers.SolutionExplorerBlank,
                        ImageCatalogMonikers.SolutionExplorerNormal_Shaped,
                        ImageCatalogMonikers.SolutionExplorerModified_Shaped,
                        ImageCatalogMonikers.SolutionExplorerConflicted_Shaped
                    };

                case ImageListId.PendingChanges:
                    return new[] {
                        KnownMonikers.Database,
                        KnownMonikers.FolderClosed,
                        KnownMonikers.FolderOpened
                    };

                case ImageListId.Folder:
                    return new[] { KnownMonikers.FolderClosed };

                default:
                    throw new InvalidOperationException();
            }
        }

        private IVsUIObject GetImageObject(
            ImageMoniker moniker,
            _UIImageType imageType,
            _UIDataFormat format,
            int width,
            int height,
            int dpi,
            Color backgroundColor)
        {
            var imageAttributesFlags = _ImageAttributesFlags.IAF_RequiredFlags;

            // The DPI flag is set only for a positive dpi. With 0 or a negative value, the Dpi
            // field is still filled in but is not marked as meaningful.
            if (dpi > 0)
                imageAttributesFlags |= _ImageAttributesFlags.IAF_Dpi;

            var imageAttributes = new ImageAttributes();

            // The interop structure must report its own size, measured with Marshal.SizeOf.
            imageAttributes.StructSize = Marshal.SizeOf(imageAttributes);
            imageAttributes.Flags = (uint)imageAttributesFlags;
            imageAttributes.ImageType = (uint)imageType;
            imageAttributes.Format = (uint)format;
            imageAttributes.LogicalWidth = width;
            imageAttributes.LogicalHeight = height;
            imageAttributes.Dpi = dpi;
            // ToArgb packs the colour into a 32-bit ARGB value, which is reinterpreted as uint.
            // For example, opaque white becomes 0xFFFFFFFF.
            imageAttributes.Background = (uint)backgroundColor.ToArgb();

            var uiObj = this.vsImageService.GetImage(moniker, imageAttributes);
            // The service returns null rather than failing when it cannot produce an image. The
            // exception message names the moniker GUID, its id and the requested size.
            if (uiObj == null)
                throw new Exception($"Cannot get image '{moniker.Guid}:{moniker.Id}, {width}x{height}' from the image service.");

            return uiObj;
        }
    }
}
