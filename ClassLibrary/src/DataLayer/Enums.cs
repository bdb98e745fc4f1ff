/*
 * Enumerations for licence tiers, fight list filters and sort options.
 */
namespace ClassLibrary.DataLayer
{
    public enum LICENCE { UNKNOWN=-1, PREVIEW=0, FREE = 1, PRO_COMPETITOR=2, TEAM_COACH=3,DEBUG=4,LEAGUE=5 };
    public enum FIGHT_FILTER { ALL = 1, COMING = 2, ENDED = 3, MYTEAM = 4, MYCOMPEITOR = 5, NONE = 6 };
    /// <summary>
    /// YEAR, MONTH and DAY take 1, 2 and 3.
    /// </summary>
    public enum SORTOPT { NONE=0, YEAR,MONTH,DAY};
   
}
