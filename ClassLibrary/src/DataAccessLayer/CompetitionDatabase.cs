using System;
using ClassLibrary.DataLayer;
using System.Collections.Generic;
using System.Linq;
using ClassLibrary.Models;
using SQLite; 


namespace ClassLibrary.DataAccessLayer
{
    /// <summary>
    /// class that handles CRUD Operations to and from Local Sqlite Database using Sqlite.net wrapper
    /// </summary>
    public class CompetitionDatabase
	{
		public SQLiteConnection database;
		public string path;
		/// <summary>
		/// One lock shared by all instances serialises the list, get, save and delete methods;
		/// GetCounts, the toasted-alert methods, SafeUpdate and SafeInsert run outside it.
		/// </summary>
		static object locker = new object ();

        /// <summary>
        /// Creates a new database if it doesn't already exist
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="path"></param>

        public CompetitionDatabase (SQLiteConnection conn, string path)
		{
			// A failure while creating the tables reaches the caller. The conn argument is never used.
			try {
				this.path = path;
                // The connection is disposed when the block ends, so the field holds a closed
                // connection afterwards; every method opens its own fresh connection from path.
                using (database = new SQLiteConnection(path)) {
					database.CreateTable<CompetitionItem> ();
                    database.CreateTable<AlertItem>();
                }
			} catch (Exception) {
				throw;
			}
		}

        /// <summary>
        /// Gets a list of Competitions from the Local Database
        /// </summary>
        /// <returns></returns>

        public IList<CompetitionItem> GetCompetitions ()
		{	
			lock (locker) {
				using (database = new SQLiteConnection (path)) {
					return (from i in database.Table<CompetitionItem> () select i).ToList ();
				}
			}
		}

		public IList<string> GetCountries ()
		{			
			lock (locker) {
				try {
				
					List<string> _clist = null;
					using (database = new SQLiteConnection (path)) {
						// All rows are loaded into memory before sorting, so ordering and Distinct
						// run in LINQ, not SQL. Distinct keeps the first occurrence of each name,
						// so the list stays in country order.
						_clist =  (from l in (from x in database.Table<CompetitionItem> ().ToList ()
                                              orderby x.country
                                              select x) select l.country).Distinct ().ToList ();
					}

					return _clist;

				} catch (Exception) {
				}
				// Reached only when reading fails; callers get null rather than an empty list.
				return null;
			}
		}

        /// <summary>
        /// Gets a list of cities from the Local Sqlite Database
        /// </summary>
        /// <param name="country"></param>
        /// <returns></returns>

		public IList<string> GetCities (string country)
		{	
			lock (locker) {
				using (database = new SQLiteConnection (path)) {
                    // Places of the given country, sorted and without duplicates.
                    return (from l in (from x in database.Table<CompetitionItem>().ToList()
                                       where x.country == country
                                       orderby x.place
                                       select x) select l.place).Distinct().ToList();
				}
			}
		}

        /// <summary>
        /// Gets a list of competitions from the local database
        /// </summary>
        /// <param name="country"></param>
        /// <param name="city"></param>
        /// <returns></returns>

		public IList<CompetitionMenuItem> GetCompetitions (string country, string city)
		{			
			lock (locker) {
				using (database = new SQLiteConnection (path)) {
                    // Both country and city are matched, so two countries with a city of the same
                    // name are kept apart.
                    return (from l in
                                (from i in database.Table<CompetitionItem>().ToList() where (i.country == country && i.place == city) orderby i.name select i)
                            select new CompetitionMenuItem(l.name, l.ref_id)).ToList();
				}
			}
		}

        /// <summary>
        /// Gets A list of competitions from the local database
        /// </summary>
        /// <param name="lastSelectedCountry"></param>
        /// <param name="lastSelectedPlace"></param>
        /// <param name="tmpDate"></param>
        /// <returns></returns>

        public List<CompetitionMenuItem> GetCompetitions(string lastSelectedCountry, string lastSelectedPlace, string tmpDate = "")
        {
            List<CompetitionMenuItem> list = null;
            // The sort option is read once before the lock, so a change made during the query does
            // not affect this call.
            var _sortopt = Settings.sortopt;
            try
            {
                lock (locker)
                {
                    // When either country or place is null or empty, no query runs and the method
                    // returns null.
                    if (!string.IsNullOrEmpty(lastSelectedCountry) && !string.IsNullOrEmpty(lastSelectedPlace))
                    {
                        using (var conn = new SQLiteConnection(path))
                        {
                            // With no date the filter is by country and place only, whatever the
                            // sort option is.
                            if (string.IsNullOrEmpty(tmpDate))
                            {
                                list = (from i in (from a in conn.Table<CompetitionItem>().ToList()
                                                   where (a.country.CompareTo(lastSelectedCountry) == 0 && a.place.CompareTo(lastSelectedPlace) == 0)
                                                   select a) select new CompetitionMenuItem(i.name, i.ref_id)).ToList();
                            }
                            else
                            {
                                // An option outside these three cases leaves list null.
                                switch (_sortopt)
                                {
                                    // Both start and end must fall in the year of tmpDate; an
                                    // event running from 30 Dec 2015 to 2 Jan 2016 matches neither
                                    // year.
                                    case SORTOPT.YEAR:
                                        list = (from i in (from a in conn.Table<CompetitionItem>().ToList()
                                                           where (a.country.CompareTo(lastSelectedCountry) == 0 &&
                                                           a.place.CompareTo(lastSelectedPlace) == 0 &&
                                                           DateTime.Parse(a.startDate).Year == DateTime.Parse(tmpDate).Year &&
                                                           DateTime.Parse(a.endDate).Year == DateTime.Parse(tmpDate).Year)
                                                           select a)
                                                select new CompetitionMenuItem(i.name, i.ref_id)).ToList(); break;

                                    // Both start and end must lie in the same year and month as
                                    // tmpDate, so an event crossing a month boundary is excluded.
                                    case SORTOPT.MONTH:
                                        list = (from i in (from a in conn.Table<CompetitionItem>().ToList()
                                                           where (a.country.CompareTo(lastSelectedCountry) == 0 &&
                                                           a.place.CompareTo(lastSelectedPlace) == 0 &&
                                                           DateTime.Parse(a.startDate).Year == DateTime.Parse(tmpDate).Year &&
                                                           DateTime.Parse(a.endDate).Year == DateTime.Parse(tmpDate).Year &&
                                                           DateTime.Parse(a.startDate).Month == DateTime.Parse(tmpDate).Month &&
                                                           DateTime.Parse(a.endDate).Month == DateTime.Parse(tmpDate).Month)
                                                           select a).ToList()
                                                select new CompetitionMenuItem(i.name, i.ref_id)).ToList(); break;
                                    // Window of two days either side on the start date only; for
                                    // tmpDate 10 May, starts from 8 May 00:00 to 12 May 00:00
                                    // match, so 12 May 09:00 does not.
                                    case SORTOPT.DAY:
                                        list = (from i in (from a in conn.Table<CompetitionItem>().ToList()
                                                           where (a.country.CompareTo(lastSelectedCountry) == 0 &&
                                                           a.place.CompareTo(lastSelectedPlace) == 0 &&
                                                           DateTime.Parse(a.startDate) >= DateTime.Parse(tmpDate).AddDays(-2) &&
                                                           DateTime.Parse(a.startDate) <= DateTime.Parse(tmpDate).AddDays(2))
                                                           select a).ToList()
                                                select new CompetitionMenuItem(i.name, i.ref_id)).ToList();
                                        break;
                                }
                            }

                        }

                    }
                }
            }
            catch(Exception)
            {
            }

            // Null on empty arguments, unknown sort option, or any exception such as an unparsable
            // date string.
            return list;
        }
	
        /// <summary>
        /// Gets a list of alerts from the database
        /// </summary>
        /// <returns></returns>

		public IEnumerable<AlertItem> GetAlerts()
		{
            lock (locker)
            {
                using (database = new SQLiteConnection(path))
                {
                    return (from i in database.Table<AlertItem>().ToList() select i).ToList();
                }
            }
            
		}

        /// <summary>
        /// Gets a competition by Id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>

		public CompetitionItem GetCompetition (string id)
		{		
			lock (locker) {
                using (database = new SQLiteConnection(path)) {
                    // The lambda is translated to SQL by SQLite-net: an exact match on ref_id.
                    return database.Table<CompetitionItem>().FirstOrDefault(x => x.ref_id == id);
                }
			}
		}
		
        /// <summary>
        /// Returns an alert from the database
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>

		public AlertItem GetAlert (int id)
		{	
			lock (locker) {
				using (database = new SQLiteConnection (path)) {
					return database.Table<AlertItem>().FirstOrDefault(x => x.id == id);
				}
			}
		}
		
        /// <summary>
        /// Upserts a competition into the database
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>

		public int SaveCompetitionItem (CompetitionItem item)
		{		
			lock (locker) {
				
				// An id of zero marks a new row; any other id is updated in place and returned
				// unchanged.
				if (item.id != 0) {
                    using (database = new SQLiteConnection(path)) {
						database.Update (item);
                    }
					return item.id;
				} else {
					using (database = new SQLiteConnection (path)) {
						// Insert returns the number of rows added; the new key is set on item by
						// SQLite-net, and that is returned.
						database.Insert (item);
						return item.id;
					}
				}
			}
		}

        /// <summary>
        /// Upserts an alert into the database
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>

		public int SaveAlertItem (AlertItem item)
		{		
			lock (locker) {
				
				if (item.id != 0) {
                    using (database = new SQLiteConnection(path)) {
						database.Update (item);
                    }
					return item.id;
				} else {
					using (database = new SQLiteConnection (path)) {
						database.Insert (item);
						return item.id;
					}
				}
			}
		}

        /// <summary>
        /// Deletes an item from the database
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>

		public  int DeleteItem (int id, int type)
		{			
			lock (locker) {
				int i = 0;
				// Type 1 deletes an alert, type 2 a competition; any other value deletes nothing
				// and returns 0.
				switch (type) {
				case 1:
                        using (database = new SQLiteConnection(path)) {
                            i = database.Delete<AlertItem>(id);
                        }
					break;
				case 2:
                        using (database =  new SQLiteConnection(path)) {
                            i = database.Delete<CompetitionItem>(id);
                        }
					break;
				}
				return i;
			}
		}

		#region Report Databasel
        /// <summary>
        /// Gets counts of Competition items
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>

        public Counts GetCounts(string db)
		{
			// Opens the given db file rather than path and takes no lock.
			try{
				using (var dbConn = new SQLiteConnection (db)) {
					var _sql = "SELECT \r\n" +
						"                                (SELECT count(DISTINCT country) FROM CompetitionItem) AS countries,\r\n" +
						"                                (SELECT count(DISTINCT place) FROM CompetitionItem) AS cities,\r\n" +
						"                                (SELECT count(DISTINCT name) FROM CompetitionItem) AS competitions\r\n" +
						"                    FROM CompetitionItem LIMIT 0, 1";
					// LIMIT 0, 1 returns one row holding the three counts; an empty table yields
					// no rows, so a zeroed Counts is returned.
					return dbConn.Query<Counts>(_sql).FirstOrDefault() ?? new Counts();
				}
			}
			catch(Exception){
			}
			return new Counts ();
		}
        #endregion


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
			var _result = false;
			// An empty refID or org_id of zero counts as never toasted, without opening the
			// database.
			if (string.IsNullOrEmpty(refID) || org_id == 0)
				return false;
			try{
				using(var dbConn = new SQLiteConnection(path))
				{
					var _t = (from i in dbConn.Table<AlertItem>().ToList() where 
						(string.Compare(i.ref_id.ToString(), refID) == 0 && 
							i.org_id == org_id) select i).ToList();

					 if(_t.Count > 0)
					{
						// Only the first matching row is consulted; toastNumber 2 reads toasted2,
						// any other number toasted1.
						return (toastNumber == 2 ? _t[0].toasted2 : _t[0].toasted1) == 1;
					}

					return false;
				}

			}
			catch(Exception){
			}
			 return _result;
	
		}

        /// <summary>
        /// Returns the estimate time of an alert by ref_id and org_id
        /// </summary>
        /// <param name="refID"></param>
        /// <param name="id"></param>
        /// <returns></returns>

		public string GetAlertEstimateTime(int refID, int id)
		{
			var _result = new List<AlertItem>();
			var _estimatetime = "";
			// Returns null for zero arguments, but an empty string when no row matches or the
			// query fails, so callers must check both.
			if (refID == 0 || id == 0)
				return null;
			try{
				var _sql = "SELECT * FROM AlertItem WHERE ref_id = ? AND org_id = ? LIMIT 0,1";
				using(var dbConn = new SQLiteConnection(path))
				{
					_result = dbConn.Query<AlertItem>(_sql, refID, id);

				}

				if (_result.Count > 0) {
					_estimatetime = _result [0].estimateTime;
				}

				return _estimatetime;

			}
			catch(Exception){
			}
			return _estimatetime;
		}

        /// <summary>
        /// Safe blocking update
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_t"></param>
		public void SafeUpdate<T>(T _t)
		{
			using(var dbConn = new SQLiteConnection(path))
			{ 
				// Only an exact AlertItem type is updated; any other type is silently ignored.
				if(_t.GetType() == typeof(AlertItem)){
				    AlertItem _cItem = (AlertItem)Convert.ChangeType(_t, typeof(AlertItem));

						try{
							var _sql = "UPDATE AlertItem SET estimateTime= ? where org_id = ? AND ref_id = ?";
							// Query is used to run the UPDATE; it returns no rows and the result
							// is discarded.
							dbConn.Query<AlertItem>(_sql, _cItem.estimateTime, _cItem.org_id, _cItem.ref_id);
						}
						catch(Exception){
							throw;
						}
				}
			}
		}

        /// <summary>
        /// Updates an alert as Toasted in the database
        /// </summary>
        /// <param name="alert"></param>

		public void UpdateToastedFlag(Alert alert)
		{
			if (alert == null)
				return;
			if (alert.ref_id == 0 || alert.org_id == 0)
				return;
			try{
				using(var dbConn = new SQLiteConnection(path))
				{ 
					var _sql = "UPDATE AlertItem SET toasted1= ? where org_id = ? AND ref_id = ?";
										// The update runs in a transaction so the write commits as
										// a single step.
										dbConn.RunInTransaction (() =>
						{
							dbConn.CreateCommand (_sql, alert.toasted1, alert.org_id, alert.ref_id).ExecuteNonQuery ();
						});
				}
			}
			catch(Exception e){
				var a = e.Message+ " " + e.StackTrace;
				throw;
			}
		}



		#endregion

        /// <summary>
        /// Safe blocking insert
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_t"></param>
        /// <param name="db_path"></param>

		public void SafeInsert<T>(T _t, string db_path)
		{
			using (var dbConn = new SQLiteConnection(db_path))
			{
						if(_t.GetType() == typeof(CompetitionItem)){
						CompetitionItem _cItem = (CompetitionItem)Convert.ChangeType(_t, typeof(CompetitionItem));
							// Skips the insert when any stored competition already has the same
							// org_id, so org_id acts as the uniqueness key.
							if ((from o in (dbConn.Table<CompetitionItem>().ToList()) where o.org_id == _cItem.org_id select o)
								.ToList().Count == 0) {
								dbConn.RunInTransaction(() =>
									{
										dbConn.Insert(_t);
									});
							}
						}
						if(_t.GetType() == typeof(AlertItem)){
						AlertItem _aItem = (AlertItem)Convert.ChangeType(_t, typeof(AlertItem));
						try{
							// Same org_id rule for alerts; the named "no elements" message is
							// ignored, and every other error reaches the caller.
							if ((from o in (dbConn.Table<AlertItem>().ToList()) where o.org_id == _aItem.org_id select o)
								.ToList().Count == 0) {
								dbConn.RunInTransaction(() =>
									{
										dbConn.Insert(_t);
									});
							}
						}
						catch(Exception e){
							if(e.Message.CompareTo("Sequence contains no elements") != 0){
							throw;
							}
						}

					}
			}
		}

	}



}
