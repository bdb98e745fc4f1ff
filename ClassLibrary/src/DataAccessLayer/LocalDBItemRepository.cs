/*
 * Gives callers one entry point for reading, saving and deleting competitions, alerts and related
 * lookups in a local SQLite store. The constructor builds a CompetitionDatabase from the given
 * connection and path, and every method then forwards its arguments to that object and returns its
 * result unchanged. The db field is the only state the methods share.
 */
using ClassLibrary.Models;
using SQLite;
using System;
using System.Collections.Generic;

namespace ClassLibrary.DataAccessLayer
{
    public class LocalDBItemRepository
    {
        /// <summary>
        /// Public and assignable, so outside code can replace it; every method reads this field on
        /// each call.
        /// </summary>
        public CompetitionDatabase db;
        public LocalDBItemRepository(SQLiteConnection conn, String path)
        {
           // The connection and path go straight to CompetitionDatabase without any check here.
           db=new CompetitionDatabase(conn, path);
        }
        public CompetitionItem GetCompetition(string id)
        {
            return db.GetCompetition(id);
        }
        public IList<CompetitionItem> GetCompetitions()
        {
            return db.GetCompetitions();
        }

        public AlertItem GetAlert(int id)
        {
            return db.GetAlert(id);
        }
        public IEnumerable<AlertItem> GetAlerts()
        {
            return db.GetAlerts();
        }

        public int SaveCompetitionItem(CompetitionItem item)
        {
            return db.SaveCompetitionItem(item);
        }
        public int SaveAlertItem(AlertItem item)
        {
            return db.SaveAlertItem(item);
        }

        /// <summary>
        /// How type picks the kind of item to delete is decided inside CompetitionDatabase.
        /// </summary>
        public int DeleteItem(int id, int type)
        {
            return db.DeleteItem(id, type);
        }

        /// <summary>
        /// Takes its own path, separate from the one given to the constructor.
        /// </summary>
        public void SafeInsert<T>(T _t, String db_path)
        {
            db.SafeInsert(_t, db_path);
        }
        public Counts GetCounts(String db_path)
        {
            return db.GetCounts(db_path);
        }
        public IList<String> GetCountries()
        {
            return db.GetCountries();
        }

        public IList<String> GetCities(String country)
        {
            return db.GetCities(country);
        }
        
        public IList<CompetitionMenuItem> GetCompetitions(String country, String city)
        {
            return db.GetCompetitions(country, city);
        }
        /// <summary>
        /// A call with only two strings binds to the IList overload above, since C# prefers the
        /// candidate that needs no defaulted parameter.
        /// </summary>
        public List<CompetitionMenuItem> GetCompetitions(string lastSelectedCountry, string lastSelectedPlace, string tmpDate = "")
        {
            return db.GetCompetitions(lastSelectedCountry, lastSelectedPlace, tmpDate);
        }
        public Boolean GetToastedFlag(int toastNumber, int org_id, String refID)
        {
            return db.GetToastedFlag(toastNumber, org_id, refID);
        }
        public String GetAlertEstimateTime(int refID, int id)
        {
            return db.GetAlertEstimateTime(refID, id);
        }
        public void SafeUpdate<T>(T _t)
        {
            db.SafeUpdate(_t);
        }

        public void UpdateToastedFlag(Alert alert)
        {
            db.UpdateToastedFlag(alert);
        }
    }
}
