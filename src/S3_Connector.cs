/*
 * Works with one S3 bucket in the EU Central 1 region: it deletes single objects, uploads local
 * files and checks key strings. The client is built from environment-variable credentials, or from
 * constants when those are unset. A delete only logs its failures, while an upload logs and
 * rethrows them.
 */
using Amazon;
using Amazon.S3;
using Amazon.S3.Transfer;

namespace dradatia
{
    internal class S3_Connector
    {
        private const String bucketName = "club-online-images";

        private const String AccessKey = "<AWS_ACCESS_KEY>";
        private const String Secret = "<AWS_SECRET_KEY>";

        private static readonly RegionEndpoint bucketRegion = RegionEndpoint.EUCentral1;
        /// <summary>
        /// Static, so every new S3_Connector replaces it, and all instances use the client from the
        /// most recent construction.
        /// </summary>
        private static IAmazonS3 s3Client;

        public S3_Connector()
        {
            // As in MySQL, `??` falls back only when a variable is unset; an empty value is used
            // as it is.
            s3Client = new AmazonS3Client(Environment.GetEnvironmentVariable("AWS_ACCESS_KEY_ID") ?? AccessKey,
                Environment.GetEnvironmentVariable("AWS_SECRET_ACCESS_KEY") ?? Secret, bucketRegion);
        }

        public async Task DeleteS3ObjectAsync(string objectKey)
        {
            try
            {
                var deleteRequest = new Amazon.S3.Model.DeleteObjectRequest
                {
                    BucketName = bucketName,
                    Key = objectKey
                };

                await s3Client.DeleteObjectAsync(deleteRequest);
                Console.WriteLine("Erfolgreich gelöscht: " + objectKey);
            }
            catch (AmazonS3Exception ex)
            {
                Console.WriteLine("Fehler: " + ex.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unerwarteter Fehler: " + ex.Message);
            }
        }

        /// <summary>
        /// Uploads to keyName in the fixed bucket. Failures are logged and thrown on, so the task
        /// faults and the caller stops.
        /// </summary>
        public async Task UploadFileAsync(string filePath, string keyName)
        {


            try
            {
                // TransferUtility chooses a single or multipart upload on its own, depending on
                // file size.
                var fileTransferUtility = new TransferUtility(s3Client);

                await fileTransferUtility.UploadAsync(filePath, bucketName, keyName);
                Console.WriteLine("Upload erfolgreich!");
            }
            catch (AmazonS3Exception ex)
            {
                Console.WriteLine("S3-Fehler: " + ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Allgemeiner Fehler: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Static, so a key can be checked before any client exists. "prince/a.jpg" passes; "" and
        /// "dir\\a.jpg" fail, and so does any key longer than 1024 characters.
        /// </summary>
        public static bool IsValidS3ObjectKey(string key)
        {
            // Prüfe, ob der Schlüssel null oder leer ist
            if (string.IsNullOrEmpty(key))
                return false;

            // Länge prüfen (max. 1024 Zeichen)
            if (key.Length > 1024)
                return false;

            // Prüfe auf ungültige Zeichen
            if (key.Contains("\\") || key.Any(char.IsControl))
                return false;

            // Prüfe auf führende/abschließende Leerzeichen
            string pattern = @"(^\s+|\s+$)";
            // Matches whitespace at either end, so " a.jpg" and "a.jpg " are rejected, while an
            // inner space as in "a b.jpg" is allowed.
            if (System.Text.RegularExpressions.Regex.IsMatch(key, pattern))
                return false;

            // Schlüssel ist gültig
            return true;
        }
    }
}
