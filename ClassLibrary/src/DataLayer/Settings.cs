/*
 * Holds the app's current selections as one set of static values shared by all callers: the chosen
 * country, city and competition, the date range, the filter, the sort option, the license and the
 * user. Initialize must run first, because it is the only method that creates user. Clear and
 * ClearCompetition then reset different subsets of the values. InitializeLanguage swaps only the
 * display labels and defaults, and GetSortOpt turns a sort name into its SORTOPT number.
 */
using ClassLibrary.Models;
using System;

namespace ClassLibrary.DataLayer
{
    public static class Settings
    {
        /// <summary>
        /// Competition reference kept as a string; every reset method writes "0" here.
        /// </summary>
        public static string ref_id { get; set; }

        /// <summary>
        /// The lastSelected_ values hold what was picked, or a placeholder label after a reset; the
        /// defaultSelected_ values hold fallback labels and ids.
        /// </summary>
        public static string lastSelected_country { get; set; }
        public static string defaultSelected_country { get; set; }

        public static string lastSelected_city { get; set; }
        public static string defaultSelected_city { get; set; }
        public static string defaultSelected_team { get; set; }
        public static string defaultSelected_competitor { get; set; }
        public static string defaultSelected_competitor_id { get; set; }
        public static string defaultSelected_team_id { get; set; }

        public static string lastSelected_competition { get; set; }

        /// <summary>
        /// areas and lastSelectedArea go back to 0 in every reset method.
        /// </summary>
        public static int areas { get; set; }

        public static int lastSelectedArea { get; set; }

        public static string startDate { get; set; }

        public static string endDate { get; set; }

        public static FIGHT_FILTER selected_fight_filter { get; set; }

        public static LICENCE license { get; set; }

        public static SORTOPT sortopt { get; set; }

        /// <summary>
        /// Settings sits in the DataLayer namespace, so this User is the DataLayer type with
        /// teamnumber, not the Models profile class. It stays null until Initialize runs.
        /// </summary>
        public static User user { get; set; }

        public static string lastSelected_countryId { get; set; }
        public static string selected_date { get; set; }

        /// <summary>
        /// Maps an exact, case-sensitive name to its SORTOPT value cast to int. Anything else,
        /// including null or "year", gives NONE. Example: "MONTH" sets sort to SORTOPT.MONTH, no
        /// later test matches, and that value is returned.
        /// </summary>
        public static int GetSortOpt(string type)
        {
            int sort = (int)SORTOPT.NONE;

            if (String.Compare("YEAR", type) == 0)
                sort = (int)SORTOPT.YEAR;
            if (String.Compare("MONTH", type) == 0)
                sort = (int)SORTOPT.MONTH;
            if (String.Compare("DAY", type) == 0)
                sort = (int)SORTOPT.DAY;
            if (String.Compare("NONE", type) == 0)
                sort = (int)SORTOPT.NONE;

            return sort;
        }

        /// <summary>
        /// Unlike Initialize, this sets empty labels; ref_id "0" means no competition. user must
        /// already exist or this throws.
        /// </summary>
        public static void Clear()
        {
            ref_id = "0";
            lastSelected_country = "";
            lastSelected_city = "";
            lastSelected_competition = "";
            areas = 0;
            lastSelectedArea = 0;
            startDate = "";
            endDate = "";
            selected_fight_filter = FIGHT_FILTER.NONE;
            license = LICENCE.UNKNOWN;
            // Resets sorting to YEAR, not to the NONE that GetSortOpt falls back to.
            sortopt = SORTOPT.YEAR;
            defaultSelected_country = "Default Country";
            defaultSelected_city = "Default City";
            defaultSelected_team = "Default Team";
            defaultSelected_competitor = "Default Competitor";
            defaultSelected_competitor_id = "0";
            defaultSelected_team_id = "0";
            // Only the name fields are blanked; the same user object is reused.
            user.lastname = "";
            user.firstname = "";
            user.teamnumber = "";
            lastSelected_countryId = "";
            selected_date = "";
        }

        /// <summary>
        /// Sets the startup state with "Select ..." placeholder labels and a fresh user, so it has
        /// to run before Clear.
        /// </summary>
        public static void Initialize()
        {
            ref_id = "0";
            lastSelected_country = "Select Country";
            lastSelected_city = "Select City";
            lastSelected_competition = "Select Competition";
            areas = 0;
            lastSelectedArea = 0;
            startDate = "";
            endDate = "";
            selected_fight_filter = FIGHT_FILTER.NONE;
            license = LICENCE.UNKNOWN;
            sortopt = SORTOPT.YEAR;
            defaultSelected_country = "Default Country";
            defaultSelected_city = "Default City";
            defaultSelected_team = "Default Team";
            defaultSelected_competitor = "Default Competitor";
            defaultSelected_competitor_id = "0";
            defaultSelected_team_id = "0";
            // The only place user is created; any earlier instance is replaced.
            user = new User();
            user.lastname = "";
            user.firstname = "";
            user.teamnumber = "";
            lastSelected_countryId = "";
            selected_date = "";
        }

        /// <summary>
        /// Starts over on a new competition while keeping license, the default labels and ids, and
        /// user. The caller supplies the labels to show.
        /// </summary>
        public static void ClearCompetition(string country, string city, string competition)
        {
            ref_id = "0";
            lastSelected_country = country;
            lastSelected_city = city;
            lastSelected_competition = competition;
            areas = 0;
            lastSelectedArea = 0;
            startDate = "";
            endDate = "";
            selected_fight_filter = FIGHT_FILTER.NONE;
            sortopt = SORTOPT.YEAR;
            // login stay the same as we dont do a new login when just selecting a new competition
            lastSelected_countryId = "";
            selected_date = "";
        }

        // Initialize settigns btn tree for a selected language (Nationality or Country)
        public static void InitializeLanguage(string country, string city, string competition, string defCountry, string defCity, string defTeam, string defCompetitor)
        {
            // Only labels change here; ref_id, the ids, the dates and the filters keep their
            // values.
            lastSelected_country = country;
            lastSelected_city = city;
            lastSelected_competition = competition;
            defaultSelected_country = defCountry;
            defaultSelected_city = defCity;
            defaultSelected_team = defTeam;
            defaultSelected_competitor = defCompetitor;
        }
    }
}
