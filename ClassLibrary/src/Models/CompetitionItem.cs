/*
 * SQLite table row for a competition, holding the same details as Competition with some types
 * changed: ref_id is a string and org_id is an int.
 */
using SQLite;

namespace ClassLibrary.Models
{
    public class CompetitionItem
    {
        /// <summary>
        /// Fills every string with "" and every int with 0, so no column starts as null.
        /// </summary>
        public CompetitionItem()
        {
            id = 0;
            name = "";
            jury = "";
            startDate = "";
            endDate = "";
            organizer = "";
            internetID = "";
            place = "";
            ref_id = "";
            countryID = 0;
            country = "";
            org_id = 0;
        }

        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string name { get; set; }
        public string jury { get; set; }
        public string startDate { get; set; }
        public string endDate { get; set; }
        public string organizer { get; set; }
        public string internetID { get; set; }
        public string place { get; set; }
        public string ref_id { get; set; }
        public int countryID { get; set; }
        public string country { get; set; }
        public int org_id { get; set; }
    }
}
