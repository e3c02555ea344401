using System.Drawing;
using System.Windows.Forms;

namespace PriveLix.Core
{
    /// <summary>
    /// The image lists of the pending changes window: one status image per item status (added,
    /// copied, conflict, deleted, modified, normal, unversioned) and one type image per item kind
    /// (folder, file), in the order PendingChangesModelBuilder indexes them. The product's art is
    /// not in the tree, so each image is a blank 16x16 placeholder, for the classic and the Metro
    /// theme alike.
    /// </summary>
    public class PendingChangesIconsProvider
    {
        private const int StatusImagesCount = 7;
        private const int ItemImagesCount = 2;

        public PendingChangesIconsProvider(bool isMetroUI)
        {
        }

        public ImageList GetStatusIcons()
        {
            return CreateImageList(StatusImagesCount);
        }

        public ImageList GetItemIcons()
        {
            return CreateImageList(ItemImagesCount);
        }

        private static ImageList CreateImageList(int count)
        {
            ImageList imageList = new ImageList();
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            imageList.ImageSize = new Size(16, 16);
            for (int i = 0; i < count; i++)
            {
                imageList.Images.Add(new Bitmap(imageList.ImageSize.Width, imageList.ImageSize.Height));
            }
            return imageList;
        }
    }
}
