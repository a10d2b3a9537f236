/*
 * Exposes AxHost's protected picture conversion as a static call that turns an Image into a COM
 * IPictureDisp; outside code cannot create instances.
 */
namespace VelvaTo.SQLite.Utilities
{
    using System.Drawing;
    using System.Windows.Forms;
    using stdole;

    internal class ImageConverter : AxHost
    {
        private ImageConverter() : base(string.Empty)
        {
            
        }

        public static IPictureDisp GetIPictureDispFromImage(Image image)
        {
            return (IPictureDisp)GetIPictureDispFromPicture(image);
        }
    }
}
