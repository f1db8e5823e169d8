/*
 * Lets the user create a gallery album by picking a preview image and a set of photos, choosing an
 * event type and a season that prefill an S3 folder name, and saving. Saving checks the inputs and
 * uploads the preview. It then scales each photo to a 750-pixel and a 150-pixel copy in a local
 * tmp folder, uploads both under the folder, and inserts the album row through MySQL. The chosen
 * files live in the Tag of the two select buttons: a path string for the preview and a string
 * array for the photos. A null Tag means nothing was chosen.
 */
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using System.Windows.Media;

namespace dradatia
{
    public partial class AddGaleryAlbum : MetroWindow
    {
        /// <summary>
        /// CreateFolderString matches on these exact event-type strings, so a label changed here
        /// must be changed there as well.
        /// </summary>
        public AddGaleryAlbum()
        {
            InitializeComponent();
            lbl_Images.Content = "";
            lbl_previewImage.Content = "";
            List<string> items = new List<string>()
            {
                "11.11.", "Weinprobe", "Büttenabend", "4 Tolle Tage"
            };
            cbx_eventType.Items.Clear();
            foreach (string item in items)
                cbx_eventType.Items.Add(item);

            cbx_eventType.SelectedIndex = 0;
        }

        private void btn_abort_Click(object sender, RoutedEventArgs e) => Close();

        /// <summary>
        /// Each failed check returns without a message. Wait blocks this handler until the preview
        /// upload ends, and the row is inserted only after the preview and all photos are uploaded.
        /// An exception in any upload stops the method before the insert.
        /// </summary>
        private async void btn_save_Click(object sender, RoutedEventArgs e)
        {
            string title = tbx_title.Text;
            if (title.Length == 0) return;
            if (!S3_Connector.IsValidS3ObjectKey(tbx_folder.Text)) return;
            if (btn_selectImages.Tag == null) return;
            if (btn_selectPreview.Tag == null) return;

            string previewPath = (string)btn_selectPreview.Tag;

            // The file name is the last segment after a backslash: "C:\\pics\\a.jpg" gives the key
            // "gallery/preview/a.jpg" and the stored previewImage "a.jpg".
            string[] parts = previewPath.Split("\\");

            System.Threading.Tasks.Task.Run(async () =>
            {
                S3_Connector connector = new S3_Connector();
                await connector.UploadFileAsync(previewPath, "gallery/preview/" + parts[parts.Length - 1]);
            }).Wait();

            await UploadFilesAsync();

            GaleryAlbum ga = new GaleryAlbum();
            ga.season = tbx_season.Text;
            ga.title = tbx_title.Text;
            ga.previewImage = parts[parts.Length - 1];
            ga.folder = tbx_folder.Text;

            MySQL sql = new MySQL();
            sql.InsertGalery(ga);
        }


        /// <summary>
        /// Casts the select button's Tag to a photo array, so it relies on btn_save_Click having
        /// checked that Tag is not null.
        /// </summary>
        private async Task UploadFilesAsync()
        {
            string[] imagePaths = (string[])btn_selectImages.Tag;
            string folder = tbx_folder.Text;
            S3_Connector s3 = new S3_Connector();

            pgb_upload.Maximum = imagePaths.Length;

            if (!Directory.Exists("tmp")) Directory.CreateDirectory("tmp");

            for (int i = 0; i < imagePaths.Length; i++)
            {
                string[] parts = imagePaths[i].Split("\\");
                string previewPath = "tmp\\150_" + parts[parts.Length - 1];
                string bigPath = "tmp\\750_" + parts[parts.Length - 1];
                ImageProcessor.AutoScaleImage(imagePaths[i], bigPath, 750);
                ImageProcessor.AutoScaleImage(imagePaths[i], previewPath, 150);
                // The 150-pixel copy goes to "gallery/<folder>/preview/<name>" and the 750-pixel
                // copy to "gallery/<folder>/<name>". Each upload is awaited before the next one
                // starts.
                await s3.UploadFileAsync(previewPath, "gallery/" + folder + "/preview/" + parts[parts.Length - 1]);
                await s3.UploadFileAsync(bigPath, "gallery/" + folder + "/" + parts[parts.Length - 1]);
                pgb_upload.Value = i + 1;
                // Value and Maximum are doubles, so after 3 of 8 photos this shows 3 / 8 * 100 =
                // "37.5 %".
                txt_progress.Text = Math.Round(pgb_upload.Value / pgb_upload.Maximum * 100, 2).ToString() + " %";
            }
        }

        private void btn_selectPreview_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Multiselect = false;

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string[] parts = openFileDialog.FileName.Split("\\");
                lbl_previewImage.Content = parts[parts.Length - 1];
                btn_selectPreview.Tag = openFileDialog.FileName;
            }
        }

        private void btn_selectImages_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Multiselect = true;

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                lbl_Images.Content = openFileDialog.FileNames.Length.ToString() + " Bilder ausgewählt";
                btn_selectImages.Tag = openFileDialog.FileNames;
            }
        }

        /// <summary>
        /// Turns the border red and sets a tooltip when S3_Connector rejects the text, and green
        /// otherwise. Texts of two characters or fewer are not checked and keep the last colour.
        /// </summary>
        private void tbx_folder_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbx_folder.Text.Length > 2)
            {
                if (!S3_Connector.IsValidS3ObjectKey(tbx_folder.Text))
                {
                    tbx_folder.BorderBrush = new SolidColorBrush(Colors.Red);
                    tbx_folder.ToolTip = "Ungültiger S3-Schlüssel!";
                }
                else
                {
                    tbx_folder.BorderBrush = new SolidColorBrush(Colors.Green);
                    tbx_folder.ToolTip = null;
                }
            }
        }

        /// <summary>
        /// Builds the folder name from the event type and the season split at "/". With season
        /// "1111/2222", "Büttenabend" gives "BA_2222", "11.11." gives "11_11_1111", "Weinprobe"
        /// gives "Weinprobe_1111" and "4 Tolle Tage" gives "4_Tolle_Tage_2222".
        /// </summary>
        private void CreateFolderString()
        {

            string folder = "";
            if (cbx_eventType == null) return;
                    
            if(cbx_eventType.SelectedIndex == -1) { return; }
            // A season without "/" makes seasonParts[1] throw, and the empty catch leaves the
            // folder text as it was. The two types that use seasonParts[0] still write a name
            // built from the whole season text.
            try
            {
                string[] seasonParts = tbx_season.Text.Split("/");
                switch (cbx_eventType.SelectedItem as string)
                {
                    case "Büttenabend":
                        folder = "BA_" + seasonParts[1];
                        break;
                    case "11.11.":
                        folder = "11_11_" + seasonParts[0];
                        break;
                    case "Weinprobe":
                        folder = "Weinprobe_" + seasonParts[0];
                        break;
                    case "4 Tolle Tage":
                        folder = "4_Tolle_Tage_" + seasonParts[1];
                        break;
                }
                // Replaces any folder name typed by hand.
                tbx_folder.Text = folder;
            }
            catch { }
        }

        private void cbx_eventType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CreateFolderString();
        }

        private void tbx_season_TextChanged(object sender, TextChangedEventArgs e)
        {
            CreateFolderString();
        }
    }
}
