/*
 * Pairs a public image name and imageDump string with a BitmapImage that can only be reached
 * through GetImage and SetImage; nothing here fills one from another.
 */
using System.Windows.Media.Imaging;

namespace Player
{
    namespace DataClasses
    {
        /// <summary>
        /// Summary description for content image
        /// </summary>
        public class ContentImage
        {

            public string imageName;
            public string imageDump;
            /// <summary>
            /// Null until SetImage is called; GetImage returns whatever was set last.
            /// </summary>
            private BitmapImage image;

            public BitmapImage GetImage()
            {
                return image;
            }

            public void SetImage(System.Windows.Media.Imaging.BitmapImage newImage)
            {
                image = newImage;
            }

        }
    }
}
