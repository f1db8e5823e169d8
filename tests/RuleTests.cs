/*
 * Checks single rules on their own: the EXIF rotation in AutoScaleImage and the limits
 * IsValidS3ObjectKey puts on a key.
 */
using System.Drawing;
using static dradatia.Tests.Helpers;

namespace dradatia.Tests
{
    public class RuleTests
    {
        [Fact]
        public void AutoScaleImage_TurnsAnExifOrientation6ImageUpright()
        {
            DirectoryInfo work = Directory.CreateTempSubdirectory();
            try
            {
                // Orientation 6 asks for a 90° clockwise turn, so the 400×200 pixels stand upright
                // as 200×400, and fitting the longer side to 750 gives 375×750.
                string source = WriteJpeg(Path.Combine(work.FullName, "kamera.jpg"), 400, 200, orientation: 6);
                string output = Path.Combine(work.FullName, "750_kamera.jpg");

                ImageProcessor.AutoScaleImage(source, output, 750);

                Assert.Equal(new Size(375, 750), ImageSize(output));
            }
            finally
            {
                work.Delete(true);
            }
        }

        /// <summary>
        /// The false cases cover an empty key, a backslash, a control character and leading or
        /// trailing spaces.
        /// </summary>
        [Theory]
        [InlineData("gallery/BA_2024/a.jpg", true)]
        [InlineData("", false)]
        [InlineData("gallery\\BA_2024", false)]
        [InlineData("gallery/BA\n2024", false)]
        [InlineData(" BA_2024", false)]
        [InlineData("BA_2024 ", false)]
        public void IsValidS3ObjectKey_RefusesWhatTheFolderMustNotHold(string key, bool valid)
        {
            Assert.Equal(valid, S3_Connector.IsValidS3ObjectKey(key));
        }

        [Fact]
        public void IsValidS3ObjectKey_RefusesKeysOver1024Characters()
        {
            // 1024 characters is the longest key still accepted.
            Assert.True(S3_Connector.IsValidS3ObjectKey(new string('a', 1024)));
            Assert.False(S3_Connector.IsValidS3ObjectKey(new string('a', 1025)));
        }
    }
}
