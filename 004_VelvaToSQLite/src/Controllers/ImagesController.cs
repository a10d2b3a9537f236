/*
 * Converts a PDF into BMP images placed beside it and limits each image's size. ConvertPDFToBMP
 * renders the PDF at 300 DPI on white with Magick.NET into a fresh temporary subfolder. It then
 * resizes each produced file and moves it next to the PDF, replacing any file with the same name.
 * Resize scales large images so the longer side becomes 3000 pixels, using ResizeImage and a .temp
 * file swap. Conversion failures come back as InternalServerError with the exception as Message,
 * while resize failures are only logged.
 */
using ImageMagick;
using VelvaTo.Core.Helpers;
using VelvaTo.SQLite.Interfaces;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;

namespace VelvaTo.SQLite.Controllers
{
    public class ImagesController
    {
        private ISmartApp SmartApp;
        public ImagesController(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        public SmartResponseObj ConvertPDFToBMP(string imagePath)
        {
            try
            {

                MagickReadSettings settings = new MagickReadSettings();
                settings.Density = new Density(300, 300);
                settings.BackgroundColor = MagickColors.White;


                // A new GUID each call gives every conversion its own folder inside the PDF's
                // directory.
                string tempFolder = Path.GetDirectoryName(imagePath) + "\\TEMP" + Guid.NewGuid().ToString();

                if (!Directory.Exists(tempFolder))
                    Directory.CreateDirectory(tempFolder);

                using (MagickImageCollection images = new MagickImageCollection())
                {
                    images.Read(imagePath, settings);


                    // "report.pdf" becomes "report.bmp". The Replace is case-sensitive, so
                    // "Report.PDF" gives "Report.PDF.bmp".
                    images.Write(tempFolder + "\\" + Path.GetFileName(imagePath.Replace(".pdf", "")) + ".bmp");
                }

                DirectoryInfo tempDirectory = new DirectoryInfo(tempFolder);

                foreach (var file in tempDirectory.GetFiles())
                {
                    Resize(file.FullName);
                    if (File.Exists(Path.GetDirectoryName(imagePath) + "\\" + file.Name))
                        File.Delete(Path.GetDirectoryName(imagePath) + "\\" + file.Name);
                    File.Move(file.FullName, Path.GetDirectoryName(imagePath) + "\\" + file.Name);
                }

                // Directory.Delete without recursion needs an empty folder, which holds once every
                // file has been moved out.
                if (Directory.Exists(tempFolder))
                    Directory.Delete(tempFolder);

                return new SmartResponseObj() { Status = HttpStatusCode.OK, Message = "Success" };
            }
            catch (Exception ex)
            {
                return new SmartResponseObj() { Status = HttpStatusCode.InternalServerError, Message = ex };
            }
        }

        /// <summary>
        /// Overwrites the file in place with a scaled copy. It saves to a .temp file first, so the
        /// original is deleted only after the copy exists.
        /// </summary>
        public void Resize(string fullPath)
        {

            try
            {
                Image image = Image.FromFile(fullPath);

                // Images of 3000×3000 or smaller are left untouched.
                if (image.Width <= 3000 && image.Height <= 3000)
                {
                    image.Dispose();
                    return;
                }

                string fileName = Path.GetFileName(fullPath);
                string folder = Path.GetDirectoryName(fullPath);

                double fixedWidth = 3000;
                double fixedHeight = 0;
                double percentage;

                // The percentage is based on the longer side. For 6000×4000 it is 300000/6000 =
                // 50, giving 3000×2000; for 4000×6000 it is also 50, giving 2000×3000.
                percentage = image.Width >= image.Height ? (fixedWidth * 100) / image.Width : (fixedWidth * 100) / image.Height;

                string tempFilePath = folder + "/" + fileName + ".temp";

                Bitmap resized = ResizeImage(image, int.Parse(Math.Round((percentage / 100) * image.Width, 0).ToString()), int.Parse(Math.Round((percentage / 100) * image.Height, 0).ToString()));
                resized.Save(tempFilePath);
                image.Dispose();

                // The original is removed only if the resized copy was saved, and then the .temp
                // file takes its name.
                if (File.Exists(tempFilePath))
                {
                    File.Delete(fullPath);
                }

                File.Move(Path.Combine(folder, fileName + ".temp"), Path.Combine(folder, fileName));
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex);
            }
        }

        /// <summary>
        /// Draws the source into a new bitmap of the requested size at the same DPI. SourceCopy and
        /// the TileFlipXY wrap mode stop edge pixels blending with empty space. The caller owns the
        /// returned Bitmap.
        /// </summary>
        private static Bitmap ResizeImage(Image image, int width, int height)
        {
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);

            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage))
            {
                graphics.CompositingMode = CompositingMode.SourceCopy;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }
    }
}
