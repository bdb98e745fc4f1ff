/*
 * Two items match only when both are Header objects whose name and category join to the same text.
 * Any other pair, including nulls, never matches. Hashing uses Header's own name-based hash and
 * gives 0 for every other type.
 */
using System;
using System.Collections.Generic;


namespace ClassLibrary.Models
{
    public class CompareAlerts : IEqualityComparer<AlertListItem>
    {
        public bool Compare(AlertListItem i1, AlertListItem i2)
        {
            if (i1 == null || i2 == null)
                return false;

            if (i1.GetType() == typeof(Header) && i2.GetType() == typeof(Header))
            {
                // Get message type
                string one = i1.GetName() + " " + i1.GetCategory();
                string two = i2.GetName() + " " + i2.GetCategory();

                // Example: Header("Area 1","Mat") against Header("Area 1","Mat") compares "Area 1
                // Mat" with itself and matches.
                if (one.CompareTo(two) == 0)
                    return true;

                return false;
            }

            return false;
        }

        /// <summary>
        /// Answers by Compare, which holds the matching rule.
        /// </summary>
        public bool Equals(AlertListItem i1, AlertListItem i2)
        {
            return Compare(i1, i2);
        }

        public int GetHashCode(AlertListItem i1)
        {
            if (i1.GetType() == typeof(Header))
                return i1.GetHashCode();
            return 0;
        }
    }
}
