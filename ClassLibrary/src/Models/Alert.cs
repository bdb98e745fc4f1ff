/*
 * Alert is an alarm row for a fight on an area, shown in the alert list through its ToString text.
 * AlertItem is the SQLite table row holding similar data. The two differ in types: AlertItem keeps
 * ref_id as a string and the toasted flags as ints, where Alert uses an int and bools. Alert
 * returns null for name and category, so CompareAlerts never treats two alerts as equal.
 */
using SQLite;


namespace ClassLibrary.Models
{
    public class Alert : AlertListItem
    {
        public Alert() { }
        /// <summary>
        /// Arguments map in order to area, fightNumber, estimateTime, alertTime, org_id, ref_id and
        /// the two toasted flags.
        /// </summary>
        public Alert ( int a, string fn, string et, string at, int o, int r, bool t1, bool t2 )
        {
            area = a;
            fightNumber = fn;
            estimateTime = et;
            alertTime = at;
            org_id = o;
            ref_id = r;
            toasted1 = t1;
            toasted2 = t2;
        }
        public override string ToString ()
        {
            // Example: area 2, fight "12.3", est "10:15" and alarm "10:05" give "- Area: 2 | FN:
            // 12.3 | est: 10:15 | Alarm: 10:05 ".
            return "- Area: " + area + " | FN: " + fightNumber + " | est: " + estimateTime + " | Alarm: " + alertTime + " ";
        }

        /// <summary>
        /// Always the ToString text; any assigned value is discarded.
        /// </summary>
        public override string DisplayText { get { return ToString(); } set { } }

        public int area {
            get;
            set;
        }
        public string fightNumber {
            get;
            set;
        }
        public string estimateTime {
            get;
            set;
        }
        public string alertTime {
            get;
            set;
        }
        public int org_id {
            get;
            set;
        }
        public int ref_id {
            get;
            set;
        }
        public bool toasted1 {
            get;
            set;
        }
        public bool toasted2 {
            get;
            set;
        }

        public override string GetCategory ()
        {
            return null;
        }

        public override string GetName ()
        {
            return null;
        }
    }

    public class AlertItem
    {
        /// <summary>
        /// The constructor leaves id at 0 so that SQLite assigns the key on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string ref_id { get; set; }
        public string fightNumber { get; set; }
        public string estimateTime { get; set; }
        public int org_id { get; set; }
        public int area { get; set; }
        public int toasted1 { get; set; }
        public int toasted2 { get; set; }

        public AlertItem()
        {
            id = 0;
            ref_id = "";
            fightNumber = "";
            estimateTime = "";
            org_id = 0;
            area = 0;
            toasted1 = 0;
            toasted2 = 0;
        }
    }
}
