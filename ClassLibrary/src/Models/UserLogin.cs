namespace ClassLibrary.Models
{
    /// <summary>
    /// Login response; user stays null until it is assigned.
    /// </summary>
    public class UserLogin
    {
        public UserLogin()
        {
            cookie = "";
            cookie_name = "";
            status = "";
        }

        public string cookie { get; set; }
        public string cookie_name { get; set; }
        public string status { get; set; }
        public User user { get; set; }

        /// <summary>
        /// Resets cookie, cookie_name and status as the constructor does; user is kept, so to
        /// reset the profile, call user.Empty().
        /// </summary>
        public void Empty()
        {
            cookie = "";
            cookie_name = "";
            status = "";
        }
    }

}
