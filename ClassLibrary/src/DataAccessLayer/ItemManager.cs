using System.Collections.Generic; 
using ClassLibrary.Models; 
using SQLite;

namespace ClassLibrary.DataAccessLayer
{
	/// <summary>
	/// Thin facade that forwards every call to the repository and adds no logic of its own.
	/// </summary>
	public class ItemManager
	{
		public LocalDBItemRepository repository;

		public ItemManager (SQLiteConnection conn, string path)
		{
			// conn and path are passed straight through to the repository constructor.
			repository = new LocalDBItemRepository (conn, path);
		}

        /// <summary>
        /// Returns a competition  from the local database
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>

		public CompetitionItem GetCompetition (string id)
		{
			return repository.GetCompetition (id);
		}

        /// <summary>
        /// Returns a lisgt of competitions from the local database
        /// </summary>
        /// <returns></returns>

		public IList<CompetitionItem> GetCompetitions ()
		{
			// Copies the result into a new list so callers can change it without affecting what
			// the repository returned.
			return new List<CompetitionItem> (repository.GetCompetitions ());
		}

        #region Alert Methods
        /// <summary>
        /// Returns an alert from the local database
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>

		public AlertItem GetAlert (int id)
		{
			return repository.GetAlert (id);
		}

        /// <summary>
        /// Returns a list of alerts from the local database
        /// </summary>
        /// <returns></returns>

		public List<AlertItem> GetAlerts ()
		{
			// Copying also materialises the IEnumerable into a concrete List.
			return new List<AlertItem> (repository.GetAlerts ());
		}

		#endregion

        /// <summary>
        /// Upserts a competition into the local database
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
		public int SaveCompetitionItem (CompetitionItem item)
		{
			return repository.SaveCompetitionItem (item);
		}

        /// <summary>
        /// Upserts an alert into the local database
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>

		public int SaveAlertItem (AlertItem item)
		{
			return repository.SaveAlertItem (item);
		}

        /// <summary>
        /// Deletes an item from the local database
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>

		public int DeleteItem (int id, int type)
		{
			return repository.DeleteItem (id, type);
		}

        /// <summary>
        /// Blocking insert of an item into the local database
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_t"></param>
        /// <param name="db_path"></param>
        public void SafeInsert<T> (T _t, string db_path)
		{
			// db_path is passed through, so the insert may target a file other than the
			// repository's own path.
			repository.SafeInsert( _t, db_path);
		}

        /// <summary>
        /// Blocking update of an item into the local database
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_t"></param>
        public void SafeUpdate<T>(T _t)
        {
            repository.SafeUpdate(_t);
        }

        /// <summary>
        /// Gets counts of Competition items
        /// </summary>
        /// <param name="db_path"></param>
        /// <returns></returns>

		public Counts GetCounts (string db_path)
		{
			// Uses the repository's GetCounts with the given path.
			return repository.GetCounts (db_path);
		}

        /// <summary>
        /// Gets a list of countries from the local database
        /// </summary>
        /// <returns></returns>
		public IList<string> GetCountries ()
		{
			return repository.GetCountries();
		}

        /// <summary>
        /// Gets A list of cities from the local database
        /// </summary>
        /// <param name="country"></param>
        /// <returns></returns>
		public IList<string> GetCities (string country)
		{
			return repository.GetCities (country);
		}

        /// <summary>
        /// Gets a list of competitions from the local database
        /// </summary>
        /// <param name="country"></param>
        /// <param name="city"></param>
        /// <returns></returns>

		public IList<CompetitionMenuItem> GetCompetitions (string country, string city)
		{
			return repository.GetCompetitions (country, city);
		}

        /// <summary>
        /// Gets A list of competions from the local database
        /// </summary>
        /// <param name="country"></param>
        /// <param name="city"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public IList<CompetitionMenuItem> GetCompetitions(string country, string city, string date)
        {
            // A null date is treated like an empty one and returns matches without date filtering.
            return repository.GetCompetitions(country, city, date);
        }

        #region ToastedAlerts

        /// <summary>
        /// Returns a boolean indication if a competition specified by refId and orgId, has a flag to indicate if an alert has already been 
        /// shown
        /// </summary>
        /// <param name="toastNumber"></param>
        /// <param name="org_id"></param>
        /// <param name="refID"></param>
        /// <returns></returns>
		public bool GetToastedFlag(int toastNumber, int org_id, string refID)
		{
			// Returns false for an empty refID, a zero org_id, or any read error.
			return repository.GetToastedFlag (toastNumber, org_id, refID);
		}

        /// <summary>
        /// Returns the estimate time of an alert by ref_id and org_id
        /// </summary>
        /// <param name="refID"></param>
        /// <param name="id"></param>
        /// <returns></returns>
		public string GetAlertEstimateTime(int refID, int id)
		{
			// Returns null when either id is zero, otherwise an empty string if nothing is found.
			return repository.GetAlertEstimateTime (refID, id);
		}

        /// <summary>
        /// Updates an alert as Toasted in the database
        /// </summary>
        /// <param name="alert"></param>
		public void UpdateToastedFlag(Alert alert)
		{
			// Does nothing for a null alert or one with a zero ref_id or org_id.
			repository.UpdateToastedFlag(alert);
		}
		#endregion
	}

}
