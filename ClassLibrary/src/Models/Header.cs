/*
 * Group heading in the alert list, shown as "Name : Category" through DisplayText. CompareAlerts
 * matches headers by name and category.
 */
namespace ClassLibrary.Models
{
    public class Header : AlertListItem
    {
        public Header()
        {
        }

        public Header(string n, string c)
        {
            Name = n;
            Category = c;
            toasted = false;
        }

        public override string ToString()
        {
            return Name + " : " + Category;
        }

        public override string GetName()
        {
            return Name;
        }

        public override string GetCategory()
        {
            return Category;
        }

        public string Name { get; set; }
        public string Category { get; set; }
        public bool toasted { get; set; }
        public override string DisplayText
        {
            get { return ToString(); }
            set { }
        }


        /// <summary>
        /// Hashes by Name only, so headers that share a name but not a category share a hash, while
        /// CompareAlerts still keeps them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
