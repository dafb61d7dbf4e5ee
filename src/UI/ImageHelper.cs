using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Constructor.UI
{
    /// <summary>
    /// Images from the application resources (src/Resources/Images.xaml).
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// The Source of the Image stored under <paramref name="key"/>, or the resource itself when
        /// it is already an ImageSource; null when the key is missing. It runs inside tree-node
        /// constructors, so it never throws.
        /// </summary>
        public static ImageSource GetResourceImageSource(string key)
        {
            object res = Application.Current?.Resources[key];
            return (res as Image)?.Source ?? res as ImageSource;
        }
    }
}
