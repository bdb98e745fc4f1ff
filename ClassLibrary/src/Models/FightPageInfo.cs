/*
 * Holds the details of one fight as static values shared across the app, so setting them replaces
 * whatever fight was stored before. The helpers turn stored codes into display text. The winner
 * number becomes a side name, the end-type letter becomes a short tag, and the raw fight number
 * becomes its displayed form.
 */
using System;
using System.Collections.Generic;

namespace ClassLibrary.Models
{
    public static class FightPageInfo
    {
        public static string FightNumber { get; set; }

        public static string Result { get; set; }//1D00 + 0 - 0

        public static int Winner { get; set; }

        public static string Opgave { get; set; } // Fight end type

        #region Right player
        public static string LastName1 { get; set; }

        public static string Name1 { get; set; }

        public static string Team1 { get; set; }

        public static string Nationality1 { get; set; }
        #endregion

        #region Left player
        public static string LastName2 { get; set; }

        public static string Name2 { get; set; }

        public static string Team2 { get; set; }

        public static string Nationality2 { get; set; }
        #endregion

        public static int Round { get; set; }
        public static int Part { get; set; }

        public static string FightType { get; set; }

        public static string Note { get; set; }

        public static string PoolName { get; set; }

        public static string FightTime { get; set; }

        public static string EstimateTime { get; set; }

        // Check winner
        public static string WinnerToString(int w)
        {
            string ret = "N/A";

            // 0 gives "Tie" and 1 gives "Blue". Any other number, negatives included, gives "Red".
            if (w == 0)
                ret = ("Tie");
            else if (w == 1)
                ret = ("Blue");
            else
                ret = ("Red");

            return ret;
        }

        // Check end type
        public static string OpgaveToString(string op)
        {
            if (string.IsNullOrEmpty(op))
                return "";

            string ret = "";

            // Only the listed upper-case letters produce a tag; any other code, such as "k" or
            // "BB", returns "".
            switch (op)
            {
                case "":
                    ret = ("(PTF)");
                    break;
                case "B":
                    ret = ("(PUN)");
                    break;
                case "C":
                    ret = ("(RSC)");
                    break;
                case "G":
                    ret = ("(SDP)");
                    break;
                case "K":
                    ret = ("(KO)");
                    break;
                case "P":
                    ret = ("(PTG)");
                    break;
                case "S":
                    ret = ("(SUP)");
                    break;
                case "T":
                    ret = ("(WRD)");
                    break;
                case "X":
                    ret = ("(DSQ)");
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Removes the third character when it is a colon; otherwise that character becomes the
        /// part after a dot. One leading zero is dropped. Examples: "05:3" becomes "053" and then
        /// "53"; "014" keeps "4" as the suffix and gives "1.4".
        /// </summary>
        public static string ConstructFightNumber(string input)
        {
            string ret = "";
            // Input shorter than three characters throws on input[2]; the catch turns that into ""
            // as the result.
            try
            {
                if (String.IsNullOrEmpty(input))
                    return "";

                // Check if the third char is a colon
                if (input[2] == ':')
                {
                    // Remove colon
                    string withoutDot = input.Remove(2, 1);
                    // Remove 0 in front if any
                    if (input[0] == '0')
                        ret = withoutDot.Remove(0, 1);
                    else
                        ret = withoutDot;
                }
                else
                {
                    // Store x
                    string xValue = input[2].ToString();
                    // Remove x
                    string xRemoved = input.Remove(2, 1);
                    // Remove 0 in front if any
                    if (input[0] == '0')
                        xRemoved = xRemoved.Remove(0, 1);

                    ret = xRemoved + '.' + xValue;
                }
            }
            catch (Exception)
            {
            }

            return ret;
        }
    }
}
