/*
 * Runs each job end to end against the live database and bucket. JPEGs are written into a per-test
 * temp folder, passed through ImageProcessor, uploaded with S3_Connector and stored with MySQL,
 * then checked directly through Helpers. xUnit builds a new instance for every test, so the
 * constructor empties both tables first and Dispose deletes the folder afterwards. The bucket is
 * not emptied here, so key checks look for particular keys rather than exact listings.
 */
using System.Drawing;
using static dradatia.Tests.Helpers;

namespace dradatia.Tests
{
    /// <summary>
    /// One test a job of shared/JOBS.md, calling the parts in the order the windows do.
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// Created per instance, so each test gets its own empty folder, which Dispose removes with
        /// its contents.
        /// </summary>
        readonly DirectoryInfo work = Directory.CreateTempSubdirectory();

        public JobTests()
        {
            // Both tables are wiped because the tests assert exact counts and orders;
            // parallelization is off for the assembly, so no other test writes meanwhile.
            Sql("DELETE FROM princeCouples");
            Sql("DELETE FROM galleries");
        }

        public void Dispose() => work.Delete(true);

        string InWork(string name) => Path.Combine(work.FullName, name);

        /// <summary>
        /// Fixed names and the numbers 1 to 4; callers set the season and may swap the image file
        /// names.
        /// </summary>
        static PrinceCouple Couple(string saison) => new PrinceCouple
        {
            saison = saison, imageAdult = "a.jpg", imageKids = "k.jpg",
            adult1_forename = "Anna", adult1_surname = "Adler", adult1_number = 1,
            adult2_forename = "Bernd", adult2_surname = "Bauer", adult2_number = 2,
            kids1_forename = "Clara", kids1_surname = "Cramer", kids1_number = 3,
            kids2_forename = "Dirk", kids2_surname = "Dorn", kids2_number = 4,
        };

        // Each list is inserted oldest last, so only the order by created puts the newest first.
        [Fact]
        public void Job1_OpeningTheWindowListsCouplesAndAlbumsNewestFirst()
        {
            InsertCoupleRow("2023/2024", "n_e.jpg", "n_k.jpg", "Anna", "Adler", 1, "Bernd", "Bauer", 2, "Clara", "Cramer", 3, "Dirk", "Dorn", 4, "2024-01-01");
            // The null kid columns are expected back as empty strings and 0, not as nulls.
            InsertCoupleRow("2019/2020", "o_e.jpg", "o_k.jpg", "Ute", "Ulm", 5, "Veit", "Vogt", 6, null, null, null, null, null, null, "2020-01-01");
            const string album = "INSERT INTO galleries (title, folder, previewImage, season, created) VALUES (@p0, @p1, @p2, @p3, @p4)";
            Sql(album, "Neu", "BA_2024", "n.jpg", "2023/2024", "2024-02-01");
            Sql(album, "Alt", "BA_2020", "a.jpg", "2019/2020", "2020-02-01");

            MySQL sql = new MySQL();
            List<PrinceCouple> couples = sql.GetPrinceCouples();
            List<GaleryAlbum> albums = sql.GetGaleryAlbums();

            Assert.Equal(new[] { "2023/2024", "2019/2020" }, couples.Select(c => c.saison));
            PrinceCouple newest = couples[0], oldest = couples[1];
            // Equivalent compares only the anonymous object's members, so id is not checked here.
            Assert.Equivalent(new
            {
                saison = "2023/2024", imageAdult = "n_e.jpg", imageKids = "n_k.jpg",
                adult1_forename = "Anna", adult1_surname = "Adler", adult1_number = 1,
                adult2_forename = "Bernd", adult2_surname = "Bauer", adult2_number = 2,
                kids1_forename = "Clara", kids1_surname = "Cramer", kids1_number = 3,
                kids2_forename = "Dirk", kids2_surname = "Dorn", kids2_number = 4,
            }, newest);
            Assert.Equivalent(new
            {
                adult1_forename = "Ute", adult2_number = 6,
                kids1_forename = "", kids1_surname = "", kids1_number = 0,
                kids2_forename = "", kids2_surname = "", kids2_number = 0,
            }, oldest);
            Assert.Equal(new[] { "Neu", "Alt" }, albums.Select(a => a.title));
            Assert.Equivalent(new { folder = "BA_2024", previewImage = "n.jpg", season = "2023/2024" }, albums[0]);
        }

        [Fact]
        public void Job1_UnreachableDatabaseGivesEmptyListsNotAnError()
        {
            string? server = Environment.GetEnvironmentVariable("MYSQL_SERVER");
            // Rows exist before the switch, so empty results show that the failed connection is
            // swallowed rather than that the tables are empty.
            InsertCoupleRow("2023/2024", null, null, null, null, 1, null, null, 2, null, null, null, null, null, null, "2024-01-01");
            Sql("INSERT INTO galleries (title) VALUES (@p0)", "Neu");
            // Set before MySQL is constructed, since the new instance is expected to read the
            // variable; no database is expected to answer at this loopback address.
            Environment.SetEnvironmentVariable("MYSQL_SERVER", "127.0.0.2");
            try
            {
                MySQL sql = new MySQL();
                Assert.Empty(sql.GetPrinceCouples());
                Assert.Empty(sql.GetGaleryAlbums());
                // A delete that cannot reach the database reports false instead of throwing.
                Assert.False(sql.DeletePrinceCouple(1));
            }
            finally
            {
                // Restored in finally because the variable is process-wide and later tests need
                // the real server.
                Environment.SetEnvironmentVariable("MYSQL_SERVER", server);
            }
        }

        [Fact]
        public async Task Job3_AddingACoupleScalesUploadsAndInsertsIt()
        {
            string source = WriteJpeg(InWork("foto.jpg"), 3000, 2000);
            string scaled = InWork("2023-2024e.jpg");

            // A 3000×2000 source scales to 1125×750: the height becomes 750 and the width keeps
            // the 3:2 ratio, 3000 × 750 / 2000 = 1125.
            ImageProcessor.ScaleImage(source, scaled);
            // Only the scaled copy is uploaded; the key writes the season with a dash instead of a
            // slash.
            await new S3_Connector().UploadFileAsync(scaled, "prince/2023-2024e.jpg");
            PrinceCouple couple = Couple("2023/2024");
            couple.imageAdult = "2023-2024e.jpg";
            new MySQL().InsertPrinceCouple(couple);

            // Uploading a file that does not exist must throw; any exception type passes.
            await Assert.ThrowsAnyAsync<Exception>(() => new S3_Connector().UploadFileAsync(InWork("fehlt.jpg"), "prince/2023-2024k.jpg"));
            Assert.Equal(new Size(1125, 750), ImageSize(scaled));
            Assert.Equal(new Size(1125, 750), await StoredImageSizeAsync("prince/2023-2024e.jpg"));
            PrinceCouple stored = Assert.Single(new MySQL().GetPrinceCouples());
            // The database assigns the id, so it is copied over before strict equivalence compares
            // every other member.
            couple.id = stored.id;
            Assert.Equivalent(couple, stored, strict: true);
        }

        [Fact]
        public async Task Job4_DeletingACoupleRemovesItsRowAndImage()
        {
            MySQL sql = new MySQL();
            // Two couples and two images are set up so the test can show that only the chosen one
            // disappears.
            sql.InsertPrinceCouple(Couple("2022/2023"));
            sql.InsertPrinceCouple(Couple("2023/2024"));
            S3_Connector connector = new S3_Connector();
            string image = WriteJpeg(InWork("e.jpg"), 4, 4);
            await connector.UploadFileAsync(image, "prince/2022-2023e.jpg");
            await connector.UploadFileAsync(image, "prince/2023-2024e.jpg");
            // The id is looked up by season because the database assigned it.
            int id = sql.GetPrinceCouples().Single(c => c.saison == "2022/2023").id;

            // Row and image are removed by separate calls in this order; the checks below confirm
            // both, and that the other couple's row and image stay.
            Assert.True(sql.DeletePrinceCouple(id));
            await connector.DeleteS3ObjectAsync("prince/2022-2023e.jpg");

            Assert.Equal("2023/2024", Assert.Single(sql.GetPrinceCouples()).saison);
            List<string> keys = await KeysAsync("prince/");
            Assert.DoesNotContain("prince/2022-2023e.jpg", keys);
            Assert.Contains("prince/2023-2024e.jpg", keys);
        }

        [Fact]
        public async Task Job5_AddingAnAlbumScalesUploadsAndInsertsIt()
        {
            string folder = "BA_2024";
            string[] images = { WriteJpeg(InWork("quer.jpg"), 1600, 1200), WriteJpeg(InWork("hoch.jpg"), 1200, 1600) };
            S3_Connector s3 = new S3_Connector();

            // The folder name is validated before it becomes part of any key.
            Assert.True(S3_Connector.IsValidS3ObjectKey(folder));
            // The album's preview goes unscaled under the shared gallery/preview/ prefix, apart
            // from the per-album preview folders.
            await s3.UploadFileAsync(images[0], "gallery/preview/quer.jpg");
            foreach (string image in images)
            {
                string name = Path.GetFileName(image);
                // AutoScaleImage fits the longer side to the limit: 1600×1200 gives 750×562 and
                // 150×112 (562.5 and 112.5 lose the half), and the portrait image gets the
                // mirrored sizes.
                ImageProcessor.AutoScaleImage(image, InWork("750_" + name), 750);
                ImageProcessor.AutoScaleImage(image, InWork("150_" + name), 150);
                // The 150 px copies go to the album's preview folder, the 750 px copies to the
                // album folder itself.
                await s3.UploadFileAsync(InWork("150_" + name), "gallery/" + folder + "/preview/" + name);
                await s3.UploadFileAsync(InWork("750_" + name), "gallery/" + folder + "/" + name);
            }
            GaleryAlbum album = new GaleryAlbum { season = "2023/2024", title = "Büttenabend", previewImage = "quer.jpg", folder = folder };
            new MySQL().InsertGalery(album);

            Assert.Equal(new Size(750, 562), await StoredImageSizeAsync("gallery/BA_2024/quer.jpg"));
            Assert.Equal(new Size(150, 112), await StoredImageSizeAsync("gallery/BA_2024/preview/quer.jpg"));
            Assert.Equal(new Size(562, 750), await StoredImageSizeAsync("gallery/BA_2024/hoch.jpg"));
            Assert.Equal(new Size(112, 150), await StoredImageSizeAsync("gallery/BA_2024/preview/hoch.jpg"));
            Assert.Contains("gallery/preview/quer.jpg", await KeysAsync("gallery/preview/"));
            // The stored album must match the inserted one in every member.
            Assert.Equivalent(album, Assert.Single(new MySQL().GetGaleryAlbums()), strict: true);
        }
    }
}
