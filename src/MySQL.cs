/*
 * Gives the window read, insert and delete access to the princeCouples and galleries tables
 * through one MySqlConnection. Every method opens that connection, runs one parameterized command
 * and closes it again, so calls must run one after another and never overlap. Both readers sort
 * newest first by the created column. They turn NULL text into "" and NULL kid numbers into 0. On
 * failure the methods behave differently: reads return an empty list, delete returns false and
 * inserts rethrow.
 */
using MySql.Data.MySqlClient;

namespace dradatia
{
    internal class MySQL
    {
        private const string server = "database.example";
        private const int port = 3306;
        private const string databasename = "club-website";
        private const string username = "dbuser";
        private const string password = "<DB_PASSWORD>";

        /// <summary>
        /// Reused by every method. Each method opens it at the start and closes it before returning
        /// or inside its catch.
        /// </summary>
        private MySqlConnection MySqlConnection;

        public MySQL()
        {
            MySqlConnectionStringBuilder mySqlConnectionStringBuilder = new MySqlConnectionStringBuilder();
            // An environment variable wins when it is set. `??` falls back only on null, so a
            // variable set to an empty string is used as it is.
            mySqlConnectionStringBuilder.Server = Environment.GetEnvironmentVariable("MYSQL_SERVER") ?? server;
            // The port and database name have no environment override.
            mySqlConnectionStringBuilder.Port = port;
            mySqlConnectionStringBuilder.Database = databasename;
            mySqlConnectionStringBuilder.UserID = Environment.GetEnvironmentVariable("MYSQL_USER") ?? username;
            mySqlConnectionStringBuilder.Password = Environment.GetEnvironmentVariable("MYSQL_PASSWORD") ?? password;

            // Only builds the connection object; nothing connects until a method calls Open.
            MySqlConnection = new MySqlConnection(mySqlConnectionStringBuilder.ToString());
        }

        /// <summary>
        /// Failures are written to the console and thrown on, so no caller reports a failed insert
        /// as saved.
        /// </summary>
        public void InsertPrinceCouple(PrinceCouple pc)
        {
            try
            {
                MySqlConnection.Open();

                Console.WriteLine("Verbindung erfolgreich!");

                // The table's column names differ from the property names: adult1_forename goes
                // into adult_1, kids2_number into kids_2_number, and so on. The parameter list
                // below does this mapping. couples_ID and created are not listed, so their values
                // are left to the database.
                string sql = @"insert into princeCouples
                (
                    saison, image_adult, image_kids,
                    adult_1, adult_1_surname, adult_1_number,
                    adult_2, adult_2_surname, adult_2_number,
                    kids_1, kids_1_surname, kids_1_number,
                    kids_2, kids_2_surname, kids_2_number
                )
                VALUES
                (
                    @saison, @imageAdult, @imageKids,
                    @adult_1, @adult_1_surname, @adult_1_number,
                    @adult_2, @adult_2_surname, @adult_2_number,
                    @kids_1, @kids_1_surname, @kids_1_number,
                    @kids_2, @kids_2_surname, @kids_2_number
                )
                ";

                using (MySqlCommand cmd = new MySqlCommand(sql, MySqlConnection))
                {
                    // AddWithValue infers each parameter's database type from the runtime type of
                    // the .NET value.
                    cmd.Parameters.AddWithValue("@saison", pc.saison);
                    cmd.Parameters.AddWithValue("@imageAdult", pc.imageAdult);
                    cmd.Parameters.AddWithValue("@imageKids", pc.imageKids);
                    cmd.Parameters.AddWithValue("@adult_1", pc.adult1_forename);
                    cmd.Parameters.AddWithValue("@adult_1_surname", pc.adult1_surname);
                    cmd.Parameters.AddWithValue("@adult_1_number", pc.adult1_number);
                    cmd.Parameters.AddWithValue("@adult_2", pc.adult2_forename);
                    cmd.Parameters.AddWithValue("@adult_2_surname", pc.adult2_surname);
                    cmd.Parameters.AddWithValue("@adult_2_number", pc.adult2_number);
                    cmd.Parameters.AddWithValue("@kids_1", pc.kids1_forename);
                    cmd.Parameters.AddWithValue("@kids_1_surname", pc.kids1_surname);
                    cmd.Parameters.AddWithValue("@kids_1_number", pc.kids1_number);
                    cmd.Parameters.AddWithValue("@kids_2", pc.kids2_forename);
                    cmd.Parameters.AddWithValue("@kids_2_surname", pc.kids2_surname);
                    cmd.Parameters.AddWithValue("@kids_2_number", pc.kids2_number);

                    int rowsAffected = cmd.ExecuteNonQuery();
                    Console.WriteLine($"{rowsAffected} Zeilen aktualisiert.");
                }

                // Closed on this path and again in the catch, so the connection is not left open
                // when the exception travels on.
                MySqlConnection.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Fehler: " + ex.Message);
                MySqlConnection.Close();
                throw;
            }
        }

        public List<PrinceCouple> GetPrinceCouples()
        {
            List<PrinceCouple> princeCouples = new List<PrinceCouple>();

            try
            {
                MySqlConnection.Open();

                // SELECT * returns every column, so each one below is looked up by name, never by
                // position.
                string sql = "SELECT * FROM princeCouples order by created desc";

                using (MySqlCommand cmd = new MySqlCommand(sql, MySqlConnection))
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        PrinceCouple pc = new PrinceCouple();

                        // couples_ID, saison, adult_1_number and adult_2_number are read without a
                        // NULL check. A NULL in any of them throws, and the catch then returns an
                        // empty list for the whole call.
                        pc.id = reader.GetInt32("couples_ID");
                        pc.saison = reader.GetString("saison");
                        // NULL text columns become "", so the grid shows empty cells instead of
                        // null.
                        pc.imageAdult = reader.IsDBNull(reader.GetOrdinal("image_adult")) ? "" : reader.GetString("image_adult");
                        pc.imageKids = reader.IsDBNull(reader.GetOrdinal("image_kids")) ? "" : reader.GetString("image_kids");
                        pc.adult1_forename = reader.IsDBNull(reader.GetOrdinal("adult_1")) ? "" : reader.GetString("adult_1");
                        pc.adult1_surname = reader.IsDBNull(reader.GetOrdinal("adult_1_surname")) ? "" : reader.GetString("adult_1_surname");
                        pc.adult1_number = reader.GetInt32("adult_1_number");
                        pc.adult2_forename = reader.IsDBNull(reader.GetOrdinal("adult_2")) ? "" : reader.GetString("adult_2");
                        pc.adult2_surname = reader.IsDBNull(reader.GetOrdinal("adult_2_surname")) ? "" : reader.GetString("adult_2_surname");
                        pc.adult2_number = reader.GetInt32("adult_2_number");
                        pc.kids1_forename = reader.IsDBNull(reader.GetOrdinal("kids_1")) ? "" : reader.GetString("kids_1");
                        pc.kids1_surname = reader.IsDBNull(reader.GetOrdinal("kids_1_surname")) ? "" : reader.GetString("kids_1_surname");
                        // A NULL kid number becomes 0, so 0 stands for "no number" in these two
                        // fields.
                        pc.kids1_number = reader.IsDBNull(reader.GetOrdinal("kids_1_number")) ? 0 : reader.GetInt32("kids_1_number");
                        pc.kids2_forename = reader.IsDBNull(reader.GetOrdinal("kids_2")) ? "" : reader.GetString("kids_2");
                        pc.kids2_surname = reader.IsDBNull(reader.GetOrdinal("kids_2_surname")) ? "" : reader.GetString("kids_2_surname");
                        pc.kids2_number = reader.IsDBNull(reader.GetOrdinal("kids_2_number")) ? 0 : reader.GetInt32("kids_2_number");

                        princeCouples.Add(pc);
                    }
                }

                // The using blocks have already disposed the reader and command, so the connection
                // is closed with no open reader.
                MySqlConnection.Close();
                return princeCouples;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Fehler: " + ex.Message);
                MySqlConnection.Close();
                // Any failure in open, query or mapping returns a fresh empty list, and rows read
                // before the failure are dropped.
                return new List<PrinceCouple>();
            }
        }

        /// <summary>
        /// Returns true whenever the command ran, even if no row matched. For example, coupleId 42
        /// with no such row affects 0 rows and still returns true, and the window then deletes the
        /// images.
        /// </summary>
        public bool DeletePrinceCouple(int coupleId)
        {
            try
            {
                MySqlConnection.Open();
                
                string sql = "delete from princeCouples where couples_ID = @id";

                using (MySqlCommand cmd = new MySqlCommand(sql, MySqlConnection))
                {
                    cmd.Parameters.AddWithValue("@id", coupleId);

                    int rowsAffected = cmd.ExecuteNonQuery();
                    Console.WriteLine($"{rowsAffected} Zeilen aktualisiert.");
                }

                MySqlConnection.Close();

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Fehler: " + ex.Message);
                MySqlConnection.Close();
                return false;
            }
        }

        public List<GaleryAlbum> GetGaleryAlbums()
        {
            List<GaleryAlbum> galeriesAlbum = new List<GaleryAlbum>();

            try
            {
                MySqlConnection.Open();

                // Same newest-first order and NULL-to-"" mapping as GetPrinceCouples.
                string sql = "SELECT * FROM galleries order by created desc";

                using (MySqlCommand cmd = new MySqlCommand(sql, MySqlConnection))
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        GaleryAlbum ga = new GaleryAlbum();

                        // Each of these four columns may be NULL. Other columns the query returns
                        // are ignored.
                        ga.title = reader.IsDBNull(reader.GetOrdinal("title")) ? "" : reader.GetString("title");
                        ga.folder = reader.IsDBNull(reader.GetOrdinal("folder")) ? "" : reader.GetString("folder");
                        ga.previewImage = reader.IsDBNull(reader.GetOrdinal("previewImage")) ? "" : reader.GetString("previewImage");
                        ga.season = reader.IsDBNull(reader.GetOrdinal("season")) ? "" : reader.GetString("season");

                        galeriesAlbum.Add(ga);
                    }
                }

                MySqlConnection.Close();
                return galeriesAlbum;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Fehler: " + ex.Message);
                MySqlConnection.Close();
                return new List<GaleryAlbum>();
            }
        }

        /// <summary>
        /// Like InsertPrinceCouple, a failed insert is logged and thrown on to the caller.
        /// </summary>
        public void InsertGalery(GaleryAlbum ga)
        {
            try
            {
                MySqlConnection.Open();

                Console.WriteLine("Verbindung erfolgreich!");

                string sql = @"insert into galleries
                (
                    title, folder, previewImage, season
                )
                VALUES
                (
                    @title, @folder, @previewImage, @season
                )
                ";

                // Only the four album fields are sent; any other columns of the galleries table
                // are left to the database.
                using (MySqlCommand cmd = new MySqlCommand(sql, MySqlConnection))
                {
                    cmd.Parameters.AddWithValue("@title", ga.title);
                    cmd.Parameters.AddWithValue("@folder", ga.folder);
                    cmd.Parameters.AddWithValue("@previewImage", ga.previewImage);
                    cmd.Parameters.AddWithValue("@season", ga.season);

                    int rowsAffected = cmd.ExecuteNonQuery();
                    Console.WriteLine($"{rowsAffected} Zeilen aktualisiert.");
                }

                MySqlConnection.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Fehler: " + ex.Message);
                // Closing before the rethrow keeps the shared connection free for the next call.
                MySqlConnection.Close();
                throw;
            }
        }

    }
}
