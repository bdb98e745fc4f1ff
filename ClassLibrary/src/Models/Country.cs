/*
 * Pairs a country name with its id, both kept as strings.
 */
namespace ClassLibrary.Models
{
    public class Country
    {
        public Country ()
        { }

        public string country { get; set; }
        public string id { get; set; }
    }
}
