using System.Drawing;
using System.Drawing.Imaging;
using Amazon;
using Amazon.S3;
using MySql.Data.MySqlClient;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace dradatia.Tests
{
    /// <summary>
    /// Direct access to the database and the bucket that tests/run.sh sets up, to arrange data and
    /// to check where a job's result landed.
    /// </summary>
    static class Helpers
    {
        public const string Bucket = "club-online-images";

        static string ConnectionString => new MySqlConnectionStringBuilder
        {
            Server = Environment.GetEnvironmentVariable("MYSQL_SERVER"),
            Database = "club-website",
            UserID = "dbuser",
            Password = "<DB_PASSWORD>",
        }.ToString();

        /// <summary>
        /// Runs sql with the values as the parameters @p0, @p1, ...
        /// </summary>
        public static void Sql(string sql, params object?[] values)
        {
            using MySqlConnection connection = new MySqlConnection(ConnectionString);
            connection.Open();
            using MySqlCommand cmd = new MySqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts a row with plain SQL: the princeCouples columns from saison to kids_2_number, then created.
        /// </summary>
        public static void InsertCoupleRow(params object?[] values) =>
            Sql(@"INSERT INTO princeCouples (saison, image_adult, image_kids, adult_1, adult_1_surname, adult_1_number,
                adult_2, adult_2_surname, adult_2_number, kids_1, kids_1_surname, kids_1_number, kids_2, kids_2_surname,
                kids_2_number, created) VALUES (" + string.Join(", ", values.Select((_, i) => "@p" + i)) + ")", values);

        public static AmazonS3Client S3() => new AmazonS3Client("test", "test", RegionEndpoint.EUCentral1);

        public static async Task<List<string>> KeysAsync(string prefix)
        {
            var listing = await S3().ListObjectsV2Async(new Amazon.S3.Model.ListObjectsV2Request { BucketName = Bucket, Prefix = prefix });
            return (listing.S3Objects ?? new()).Select(o => o.Key).ToList();
        }

        public static async Task<Size> StoredImageSizeAsync(string key)
        {
            using var response = await S3().GetObjectAsync(Bucket, key);
            using MemoryStream data = new MemoryStream();
            await response.ResponseStream.CopyToAsync(data);
            using Image image = Image.FromStream(data);
            return image.Size;
        }

        public static Size ImageSize(string path)
        {
            using Image image = Image.FromFile(path);
            Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
            return image.Size;
        }

        /// <summary>
        /// Writes a JPEG; with an orientation, an EXIF block holding only that tag follows the start
        /// marker, as a camera writes it.
        /// </summary>
        public static string WriteJpeg(string path, int width, int height, byte? orientation = null)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(Color.SteelBlue);
                bitmap.Save(path, ImageFormat.Jpeg);
            }
            if (orientation is byte value)
            {
                byte[] jpeg = File.ReadAllBytes(path);
                byte[] exif =
                {
                    0xFF, 0xE1, 0, 34, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0,
                    (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0,
                    1, 0, 0x12, 0x01, 3, 0, 1, 0, 0, 0, value, 0, 0, 0,
                    0, 0, 0, 0,
                };
                File.WriteAllBytes(path, jpeg[..2].Concat(exif).Concat(jpeg[2..]).ToArray());
            }
            return path;
        }
    }
}
