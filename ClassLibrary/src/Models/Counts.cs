/*
 * Holds totals of countries, cities and competitions. The three-argument constructor takes them in
 * that order; the empty one sets all three to zero.
 */
namespace ClassLibrary.Models
{
    public class Counts
    {
        public Counts ()
        {
            countries = 0;
            cities = 0;
            competitions = 0;
        }
        public Counts ( int c, int p, int com )
        {
            countries = c;
            cities = p;
            competitions = com;
        }
        public int cities { get; set; }
        public int competitions { get; set; }
        public int countries { get; set; }

    }
}
