/*
 * Pairs a list-type label with its list of strings.
 */
using System.Collections.Generic;

namespace ClassLibrary.Models
{
    public class ListData
    {
        public string ListType { get; set; }
        public List<string> _list { get; set; }
    }
}
