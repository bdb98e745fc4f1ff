/*
 * Profile of an account whose strings start as "" and whose id starts at 0. Empty puts the same
 * values back, so one instance can be reset in place.
 */
namespace ClassLibrary.Models
{
    public class User
    {
        public User ()
        {
            avatar = "";
            capabilities = "";
            description = "";
            displayname = "";
            email = "";
            firstname = "";
            id = 0;
            lastname = "";
            nicename = "";
            nickname = "";
            registered = "";
            url = "";
            username = "";
        }

        public string avatar { get; set; }
       public string capabilities { get; set; }
       public string description { get; set; }
       public string displayname { get; set; }
       public string email { get; set; }
       public string firstname { get; set; }
       /// <summary>
       /// id is the only number; every other field is a string.
       /// </summary>
       public int id { get; set; }
       public string lastname { get; set; }
       public string nicename { get; set; }
       public string nickname { get; set; }
       public string registered { get; set; }
       public string url { get; set; }
       public string username { get; set; }

        /// <summary>
        /// Mirrors the constructor field for field. A new field must be added to both, or a reset
        /// leaves its old value.
        /// </summary>
        public void Empty()
        {
            avatar = "";
            capabilities = "";
            description = "";
            displayname = "";
            email = "";
            firstname = "";
            id = 0;
            lastname = "";
            nicename = "";
            nickname = "";
            registered = "";
            url = "";
            username = "";
        }

    }
}
