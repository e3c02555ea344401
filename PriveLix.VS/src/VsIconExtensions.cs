/*
 * Maps each icon enum value to an image moniker for the shell's image service. Structural icons
 * (solution, folder, file) and the information, warning and error icons use the built-in
 * KnownMonikers set. Version-status icons use ImageCatalogMonikers. Any value without a case
 * throws InvalidOperationException, so a new enum member needs a mapping added here.
 */
using Microsoft.VisualStudio.Imaging;
using Microsoft.VisualStudio.Imaging.Interop;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    internal static class VsIconExtensions
    {
        public static ImageMoniker GetImageMoniker(this VsIcon icon)
        {
            switch (icon)
            {
                case VsIcon.None: return KnownMonikers.None;
                case VsIcon.Solution: return KnownMonikers.Solution;
                case VsIcon.Folder: return KnownMonikers.FolderClosed;
                case VsIcon.File: return KnownMonikers.Document;

                case VsIcon.Normal: return ImageCatalogMonikers.StatusNormal;
                case VsIcon.Unversioned: return ImageCatalogMonikers.StatusUnversioned;
                case VsIcon.Added: return ImageCatalogMonikers.StatusAdded;
                case VsIcon.Copied: return ImageCatalogMonikers.StatusCopied;
                case VsIcon.Conflicted: return ImageCatalogMonikers.StatusConflicted;
                case VsIcon.Deleted: return ImageCatalogMonikers.StatusDeleted;
                case VsIcon.Modified: return ImageCatalogMonikers.StatusModified;

                case VsIcon.Information: return KnownMonikers.StatusInformation;
                case VsIcon.Warning: return KnownMonikers.StatusWarning;
                case VsIcon.Error: return KnownMonikers.StatusError;

                default:
                    throw new System.InvalidOperationException();
            }
        }
    }
}
