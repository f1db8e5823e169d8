/*
 * Resizes images with System.Drawing and saves the result as JPEG. AutoScaleImage first applies
 * the EXIF orientation and then fits the longer side to a given size. ScaleImage skips orientation
 * and always scales to 750 pixels high. Both draw onto a new Bitmap with high-quality bicubic
 * settings.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Web;

namespace dradatia
{
    class ImageProcessor
    {
        /// <summary>
        /// Makes the longer side equal maxSize and keeps the aspect ratio: 4000x3000 at 750 gives
        /// 750x562, and 3000x4000 gives 562x750. A square takes the else branch and becomes maxSize
        /// on both sides. Images smaller than maxSize are enlarged.
        /// </summary>
        public static void AutoScaleImage(string input, string output, int maxSize)
        {
            int maxWidth = maxSize, maxHeight = maxSize;
            using (Image originalImage = Image.FromFile(input))
            {
                // The helper rotates originalImage in place and returns that same object, so the
                // width and height used below are the ones after rotation.
                using (Image rotatedImage = RotateImageByExifOrientation(originalImage))
                {
                    int newWidth, newHeight;
                    if (rotatedImage.Width > rotatedImage.Height)
                    {
                        newWidth = maxWidth;
                        newHeight = (int)(rotatedImage.Height * ((double)maxWidth / rotatedImage.Width));
                    }
                    else
                    {
                        newHeight = maxHeight;
                        newWidth = (int)(rotatedImage.Width * ((double)maxHeight / rotatedImage.Height));
                    }

                    using (Bitmap newImage = new Bitmap(newWidth, newHeight))
                    {
                        using (Graphics graphics = Graphics.FromImage(newImage))
                        {
                            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                            graphics.DrawImage(rotatedImage, 0, 0, newWidth, newHeight);
                            newImage.Save(output, ImageFormat.Jpeg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Height is fixed at 750 and width follows the ratio, so 1200x800 becomes 1125x750. A
        /// portrait image is handled the same way, and EXIF orientation is not applied.
        /// </summary>
        public static void ScaleImage(string input, string output)
        {
            using (Image originalImage = Image.FromFile(input))
            {
                int maxHeight = 750;
                int newWidth = (int)(originalImage.Width * ((double)maxHeight / originalImage.Height));
                using (Bitmap newImage = new Bitmap(newWidth, maxHeight))
                {
                    using (Graphics graphics = Graphics.FromImage(newImage))
                    {
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        graphics.DrawImage(originalImage, 0, 0, newWidth, maxHeight);
                        newImage.Save(output, ImageFormat.Jpeg);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the EXIF orientation value and rotates clockwise by 180 degrees for 3, 90 for 6
        /// and 270 for 8. Other values, including the mirrored ones, leave the pixels unchanged,
        /// but the tag is still removed whenever it was present.
        /// </summary>
        private static Image RotateImageByExifOrientation(Image img)
        {
            if (img.PropertyIdList.Contains(0x0112)) // Orientation-Tag
            {
                var prop = img.GetPropertyItem(0x0112); // Orientation
                int orientation = BitConverter.ToUInt16(prop.Value, 0);
                switch (orientation)
                {
                    case 3:
                        img.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        break;
                    case 6:
                        img.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        break;
                    case 8:
                        img.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        break;
                }

                // Entferne das Orientation-Tag, um ein erneutes Drehen zu verhindern
                try
                {
                    img.RemovePropertyItem(0x0112);
                }
                catch (ArgumentException)
                {
                    // Ignoriere Fehler, falls das Tag nicht vorhanden ist
                }
            }

            return img;
        }
    }
}
