/*
 * Holds the name and team number kept in Settings.user, which its reset methods blank.
 */
namespace ClassLibrary.DataLayer
{
    public class User
    {
        public string firstname { get; set; }

        public string lastname { get; set; }

        public string teamnumber { get; set; }

        public User() { }
    }
}
