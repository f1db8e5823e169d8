/*
 * Data holder for one princeCouples row: an id, a season, two image file names, and a forename,
 * surname and number for each of two adults and two kids. The main grid creates one column per
 * property and hides id and both image names.
 */
namespace dradatia
{
    internal class PrinceCouple
    {
        public PrinceCouple() { }

        public int id { get; set; }
        public string? saison { get; set; }
        public string? imageAdult { get; set; }
        public string? imageKids { get; set; }

        public string? adult1_forename { get; set; }
        public string? adult1_surname { get; set; }
        public int adult1_number { get; set; }

        public string? adult2_forename { get; set; }
        public string? adult2_surname { get; set; }
        public int adult2_number { get; set; }

        public string? kids1_forename { get; set; }
        public string? kids1_surname { get; set; }
        public int kids1_number { get; set; }

        public string? kids2_forename { get; set; }
        public string? kids2_surname { get; set; }
        public int kids2_number { get; set; }
    }
}
