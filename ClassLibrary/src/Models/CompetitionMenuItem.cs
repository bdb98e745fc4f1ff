namespace ClassLibrary.Models
{
    // A smaller competition object for context menu purpose
    public class CompetitionMenuItem
    {
        // Title for context menu
        public string name { get; set; }
        public string ref_id { get; set; }

        public CompetitionMenuItem ()
        {
            name = string.Empty;
            ref_id = string.Empty;
        }

        /// <summary>
        /// c is the menu title and r is the competition ref_id.
        /// </summary>
        public CompetitionMenuItem ( string c, string r )
        {
            name = c;
            ref_id = r;
        }

        /// <summary>
        /// Only calls the base, so hashing stays by reference.
        /// </summary>
        public override int GetHashCode ()
        {
            return base.GetHashCode ();
        }

    }
}
