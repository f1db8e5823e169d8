/*
 * Holds an album's title, folder, preview image name and season as settable strings.
 */
namespace dradatia
{
    class GaleryAlbum
    {
        public string title { get; set; }
        public string folder { get; set; }
        public string previewImage { get; set; }
        public string season { get; set; }
    }
}
