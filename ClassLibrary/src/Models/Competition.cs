/*
 * Plain competition record whose ToString shows name and internet id, for example "Open: 42".
 * Unlike CompetitionItem, it keeps org_id as a string and has red_id in place of ref_id.
 */
namespace ClassLibrary.Models
{
    public class Competition
    {
        public Competition ()
        { }

        public string id { get; set; }
        public string name { get; set; }
        public string jury { get; set; }
        public string startDate { get; set; }
        public string endDate { get; set; }
        public string organizer { get; set; }
        public string internetId { get; set; }
        public string place { get; set; }
        public int red_id { get; set; }
        public int countryID { get; set; }
        public string country { get; set; }
        public string org_id { get; set; }

        public override string ToString ()
        {
            return name + ": " + internetId;
        }

    }
}
