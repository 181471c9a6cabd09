/*
 * Both overloads run the same loop: each element becomes its ToString text or the word null, and a
 * separator follows every element except the last. A null collection returns the word null and an
 * empty one returns an empty string, so the two cases stay distinct.
 */
using System.Collections.Generic;

namespace Lib.RapidSheetData.Examples
{
    public static class ExampleRSDUtils
    {
        /// <summary>
        /// Takes a list of type <typeparamref name="T"/> and converts it to a string.
        /// Adds ", " between every element in this list, but not after the last item.
        /// </summary>
        /// <typeparam name="T">Type of objects in the list.</typeparam>
        /// <param name="list">List object to which to convert to string.</param>
        /// <returns>The converted list to string.</returns>
        public static string ListToString<T>(List<T> list)
        {
            if (list != null)
            {
                string str = "";

                for (int i = 0; i < list.Count; i++)
                {
                    // For a list holding 1, null and 3 this builds "1, null, 3"; the check keeps
                    // ToString from being called on a missing entry.
                    str += (list[i] != null) ? list[i].ToString() : "null";

                    if (i < list.Count - 1)
                    {
                        str += ", ";
                    }
                }

                return str;
            }
            else
            {
                return "null";
            }
        }

        /// <summary>
        /// Same rules as the List overload, with the loop bounded by Length.
        /// </summary>
        public static string ListToString<T>(T[] list)
        {
            if (list != null)
            {
                string str = "";

                for (int i = 0; i < list.Length; i++)
                {
                    str += (list[i] != null) ? list[i].ToString() : "null";

                    if (i < list.Length - 1)
                    {
                        str += ", ";
                    }
                }

                return str;
            }
            else
            {
                return "null";
            }
        }
    }
}
