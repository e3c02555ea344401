/*
 * Builds the image monikers for the package's own catalog, each one the catalog GUID paired with a
 * numeric id. There are ten Solution Explorer images: Blank, plus Normal, Modified and Conflicted
 * in each of the TrafficLights, HighContrast and Shaped styles. There are also seven file-status
 * images.
 */
using System;
using Microsoft.VisualStudio.Imaging.Interop;

namespace PriveLix.VS
{
    /// <summary>
    /// Monikers of the package's own image catalog. The catalog's art (its image manifest) is not in the tree:
    /// these are placeholder monikers, for which the image service shows a blank image.
    /// </summary>
    internal static class ImageCatalogMonikers
    {
        /// <summary>
        /// Every moniker here shares this GUID, and only the id tells them apart.
        /// </summary>
        private static readonly Guid ImageCatalogGuid = new Guid("40ff4a9d-e6d6-4a5d-80c7-158b1163b122");

        /// <summary>
        /// The ids run from 1 to 17 in declaration order. Each id must keep meaning the same image,
        /// so changing a number changes which picture appears.
        /// </summary>
        public static ImageMoniker SolutionExplorerBlank => Moniker(1);
        public static ImageMoniker SolutionExplorerNormal_TrafficLights => Moniker(2);
        public static ImageMoniker SolutionExplorerModified_TrafficLights => Moniker(3);
        public static ImageMoniker SolutionExplorerConflicted_TrafficLights => Moniker(4);
        public static ImageMoniker SolutionExplorerNormal_HighContrast => Moniker(5);
        public static ImageMoniker SolutionExplorerModified_HighContrast => Moniker(6);
        public static ImageMoniker SolutionExplorerConflicted_HighContrast => Moniker(7);
        public static ImageMoniker SolutionExplorerNormal_Shaped => Moniker(8);
        public static ImageMoniker SolutionExplorerModified_Shaped => Moniker(9);
        public static ImageMoniker SolutionExplorerConflicted_Shaped => Moniker(10);
        /// <summary>
        /// The status set starts at id 11, after the ten Solution Explorer ids.
        /// </summary>
        public static ImageMoniker StatusNormal => Moniker(11);
        public static ImageMoniker StatusUnversioned => Moniker(12);
        public static ImageMoniker StatusAdded => Moniker(13);
        public static ImageMoniker StatusCopied => Moniker(14);
        public static ImageMoniker StatusConflicted => Moniker(15);
        public static ImageMoniker StatusDeleted => Moniker(16);
        public static ImageMoniker StatusModified => Moniker(17);

        /// <summary>
        /// ImageMoniker is a struct, so every property read returns a fresh value that is cheap to
        /// build.
        /// </summary>
        private static ImageMoniker Moniker(int id) => new ImageMoniker { Guid = ImageCatalogGuid, Id = id };
    }
}
