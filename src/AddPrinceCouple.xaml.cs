/*
 * Collects a prince couple: two adults and two kids, each with a number from 1 to 10, a forename
 * and a surname, plus a season and one image each for the adults and the kids. Saving validates
 * the images and season, then scales both images to 750 pixels high under names built from the
 * season. It uploads them under "prince/", inserts the record through MySQL with those short
 * names, and deletes the local copies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace dradatia
{
    public partial class AddPrinceCouple : MetroWindow
    {
        /// <summary>
        /// Each number box holds the ints 1 to 10 and starts on the first, so SelectedValue is a
        /// boxed int for the casts in btn_save_Click.
        /// </summary>
        public AddPrinceCouple()
        {
            InitializeComponent();
            List<ComboBox> cmbs = new List<ComboBox>() { cbx_e1_number, cbx_e2_number, cbx_k1_number, cbx_k2_number };
            foreach (ComboBox item in cmbs)
            {
                for (int i = 1; i <= 10; i++)
                {
                    item.Items.Add(i);
                }
                item.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The full path goes into the button's Tag, which CheckPrerequits and btn_save_Click read.
        /// The label shows only the file name.
        /// </summary>
        private void btn_searchAdult_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string[] parts = openFileDialog.FileName.Split("\\");
                lbl_imageAdult.Content = parts[parts.Length - 1];
                btn_searchAdult.Tag = openFileDialog.FileName;
            }
        }

        private void btn_searchKids_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string[] parts = openFileDialog.FileName.Split("\\");
                lbl_imageKids.Content = parts[parts.Length - 1];
                btn_searchKids.Tag = openFileDialog.FileName;
            }
        }


        private void btn_abort_Click(object sender, RoutedEventArgs e) => Close();

        /// <summary>
        /// Checks the adult image, then the kids image, then the season, and shows an error box for
        /// the first failure only. The season must be exactly four digits, "/", four digits:
        /// "1111/2222" passes and "1111/22" fails. Names are not checked.
        /// </summary>
        private bool CheckPrerequits()
        {
            string caption = "Fehler";
            if (btn_searchAdult.Tag == null)
            {
                System.Windows.Forms.MessageBox.Show("Kein Bilder für Erwachsene ausgewählt.", caption, 
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            if (btn_searchKids.Tag == null)
            {
                System.Windows.Forms.MessageBox.Show("Kein Bilder für Kinder ausgewählt.", caption, 
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }

            string pattern = @"^\d{4}/\d{4}$";
            if (!Regex.IsMatch(tbx_season.Text, pattern))
            {
                System.Windows.Forms.MessageBox.Show("Saison hat ein falsches Format.", caption, 
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckPrerequits()) return;

            PrinceCouple prince = new PrinceCouple();
            prince.adult1_number = (int)cbx_e1_number.SelectedValue;
            prince.adult2_number = (int)cbx_e2_number.SelectedValue;
            prince.kids1_number = (int)cbx_k1_number.SelectedValue;
            prince.kids2_number = (int)cbx_k2_number.SelectedValue;
            prince.adult1_forename = tbx_e1_forename.Text;
            prince.adult2_forename = tbx_e2_forename.Text;
            prince.kids1_forename = tbx_k1_forename.Text;
            prince.kids2_forename = tbx_k2_forename.Text;
            prince.adult1_surname = tbx_e1_surname.Text;
            prince.adult2_surname = tbx_e2_surname.Text;
            prince.kids1_surname = tbx_k1_surname.Text;
            prince.kids2_surname = tbx_k2_surname.Text;
            prince.saison = tbx_season.Text;
            prince.imageAdult = btn_searchAdult.Tag.ToString();
            prince.imageKids = btn_searchKids.Tag.ToString();

            MySQL sql = new MySQL();
            S3_Connector s3 = new S3_Connector();

            // The converted names are relative, so the scaled files land in the working directory
            // and the same names become the S3 key suffixes. Saving the same season again reuses
            // those keys.
            string convertedAdultImage = ConvertImageName(prince.imageAdult, prince.saison, true);
            string convertedKidsImage = ConvertImageName(prince.imageKids, prince.saison, false);

            ImageProcessor.ScaleImage(prince.imageAdult, convertedAdultImage);
            ImageProcessor.ScaleImage(prince.imageKids, convertedKidsImage);

            // Wait blocks until each upload finishes, so the record is inserted only after both
            // images are uploaded.
            System.Threading.Tasks.Task.Run(async () => await s3.UploadFileAsync(convertedAdultImage, "prince/" + convertedAdultImage)).Wait();
            System.Threading.Tasks.Task.Run(async () => await s3.UploadFileAsync(convertedKidsImage, "prince/" + convertedKidsImage)).Wait();

            // The database gets the short converted names instead of the local source paths.
            prince.imageAdult = convertedAdultImage;
            prince.imageKids = convertedKidsImage;

            sql.InsertPrinceCouple(prince);

            // Deletion errors are ignored and leave the local copies in place. Exceptions from
            // scaling, upload or insert are not caught in this method.
            try
            {
                File.Delete(convertedAdultImage);
                File.Delete(convertedKidsImage);
            }
            catch (Exception ex)
            {
                
            }

            System.Windows.Forms.MessageBox.Show("Das Prinzenpaar wurde hinzugefügt", "Erfolg", 
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }

        /// <summary>
        /// Joins the season with "/" turned into "-", then "e" for adults or "k" for kids, then the
        /// text after the last ".". For example, "1111/2222" with "C:\\img\\a.b.png" for adults
        /// gives "1111-2222e.png". A path with no "." at all yields the whole path after the dot.
        /// </summary>
        private string ConvertImageName(string imageName, string saison, bool isAdult)
        {
            string newImageName = saison.Replace("/", "-");
            if (isAdult) newImageName += "e";
            else newImageName += "k";
            string[] parts = imageName.Split(".");
            newImageName = newImageName + "." + parts[parts.Length - 1];
            return newImageName;
        }
    }
}
