/*
 * Main window of an admin tool that lists prince couples and gallery albums from MySQL in two data
 * grids. The constructor creates the database helper and fills both grids. The add buttons open
 * modal dialogs and reload the matching grid once the dialog closes. Deleting a couple removes its
 * row first and then its two images from S3. On load, the installed version is read from
 * version.log and an AutoUpdater check is started. On closing, the local tmp folder is removed.
 */
using Amazon;
using AutoUpdaterDotNET;
using MahApps.Metro.Controls;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace dradatia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        private S3_Connector connector;
        /// <summary>
        /// Shared helper for every database read and delete in this window. Each of its calls opens
        /// and closes the connection itself, so nothing here has to manage it.
        /// </summary>
        private MySQL sql;

        public MainWindow()
        {
            InitializeComponent();

            connector = new S3_Connector();
            sql = new MySQL();

            // GetPrinceCouples returns an empty list on any database error, so the grid starts
            // empty instead of the constructor throwing.
            this.dg_princeCouples.ItemsSource = sql.GetPrinceCouples();
            this.dg_galeryAlbums.ItemsSource = sql.GetGaleryAlbums();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            String version;

            // Without version.log the installed version counts as 0.0.0, so any published version
            // is offered as newer. Otherwise only the first line is read, and it must parse as a
            // Version, such as "1.2.3".
            if (!File.Exists("version.log"))
                version = "0.0.0";
            else
                version = File.ReadAllLines("version.log")[0];

            AutoUpdater.InstalledVersion = new Version(version);
            // The handler must be attached before Start, because Start fetches the remote data and
            // raises this event to turn it into update info.
            AutoUpdater.ParseUpdateInfoEvent += AutoUpdater_ParseUpdateInfoEvent;
            AutoUpdater.Start("https://updates.example/software/web-admin/update-info.json");
        }

        private void AutoUpdater_ParseUpdateInfoEvent(ParseUpdateInfoEventArgs args)
        {
            // The remote JSON must carry version, changelog and url properties. They are bound
            // dynamically at runtime, so the compiler checks none of these names.
            dynamic json = JsonConvert.DeserializeObject(args.RemoteData);
            args.UpdateInfo = new UpdateInfoEventArgs
            {
                CurrentVersion = json.version,
                ChangelogURL = json.changelog,
                DownloadURL = json.url,
            };
        }

        private void btn_addPrince_Click(object sender, RoutedEventArgs e)
        {
            AddPrinceCouple addPrinceCouple = new AddPrinceCouple();
            // ShowDialog blocks until the dialog closes, so the reload below sees any row it
            // inserted. The grid is reloaded even when nothing was added.
            addPrinceCouple.ShowDialog();

            this.dg_princeCouples.ItemsSource = sql.GetPrinceCouples();
        }

        /// <summary>
        /// Called once per public property of PrinceCouple while the grid builds its columns. It
        /// hides the id and both image names and gives German headers to the other properties. A
        /// property missing from the switch keeps its own name as its header.
        /// </summary>
        private void dg_princeCouples_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var hideColumns = new HashSet<string>
            {
                "imageAdult",
                "imageKids",
                "id",
            };

            if (hideColumns.Contains(e.PropertyName))
            {
                e.Column.Visibility = Visibility.Collapsed;
            }

            switch (e.PropertyName)
            {
                case "saison":
                    e.Column.Header = "Saison";
                    break;
                case "imageAdult":
                    e.Column.Header = "Bild Erwachsene";
                    break;
                case "imageKids":
                    e.Column.Header = "Bild Kinder";
                    break;
                case "adult1_forename":
                    e.Column.Header = "Erwachsener 1 Vorname";
                    break;
                case "adult1_surname":
                    e.Column.Header = "Erwachsener 1 Nachname";
                    break;
                case "adult1_number":
                    e.Column.Header = "Erwachsener 1 Nummer";
                    break;
                case "adult2_forename":
                    e.Column.Header = "Erwachsener 2 Vorname";
                    break;
                case "adult2_surname":
                    e.Column.Header = "Erwachsener 2 Nachname";
                    break;
                case "adult2_number":
                    e.Column.Header = "Erwachsener 2 Nummer";
                    break;
                case "kids1_forename":
                    e.Column.Header = "Kind 1 Vorname";
                    break;
                case "kids1_surname":
                    e.Column.Header = "Kind 1 Nachname";
                    break;
                case "kids1_number":
                    e.Column.Header = "Kind 1 Nummer";
                    break;
                case "kids2_forename":
                    e.Column.Header = "Kind 2 Vorname";
                    break;
                case "kids2_surname":
                    e.Column.Header = "Kind 2 Nachname";
                    break;
                case "kids2_number":
                    e.Column.Header = "Kind 2 Nummer";
                    break;
            }
        }

        private void btn_deletePrince_Click(object sender, RoutedEventArgs e)
        {
            S3_Connector connector = new S3_Connector();
            // The delete button is enabled only while SelectedIndex is not -1, so this click
            // normally comes with a row selected.
            PrinceCouple selectedPrinceCouple = (PrinceCouple)dg_princeCouples.SelectedItem;
            // The database row is deleted before the images, and the image deletes run only when
            // this returned true, so a row that stays keeps its images.
            bool sqlResult = sql.DeletePrinceCouple(selectedPrinceCouple.id);

            if (sqlResult)
            {
                // Keys are the stored file names under "prince/", so imageAdult "a.jpg" deletes
                // "prince/a.jpg". Wait blocks until each delete finishes. DeleteS3ObjectAsync only
                // logs its own errors, so a failed image delete does not stop this handler.
                Task.Run(async () => await connector.DeleteS3ObjectAsync("prince/" + selectedPrinceCouple.imageAdult)).Wait();
                Task.Run(async () => await connector.DeleteS3ObjectAsync("prince/" + selectedPrinceCouple.imageKids)).Wait();
            }

            // Reloaded whatever the outcome, so the grid always matches the table after a delete
            // attempt.
            this.dg_princeCouples.ItemsSource = sql.GetPrinceCouples();
        }

        private void dg_princeCouples_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // -1 means nothing is selected, which also happens after ItemsSource is replaced.
            if (this.dg_princeCouples.SelectedIndex != -1)
            {
                this.btn_deletePrince.IsEnabled = true;
            }
            else
            {
                this.btn_deletePrince.IsEnabled = false;
            }
        }

        private void btn_addGalery_Click(object sender, RoutedEventArgs e)
        {
            AddGaleryAlbum galeryAlbum = new AddGaleryAlbum();
            galeryAlbum.ShowDialog();
            this.dg_galeryAlbums.ItemsSource = sql.GetGaleryAlbums();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The path is relative to the working directory. The recursive flag removes the
            // folder's files and subfolders too; without it a non-empty folder would throw.
            if (Directory.Exists("tmp"))
                Directory.Delete("tmp", true);
        }
    }
}
