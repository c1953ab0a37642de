/*
 * Gives the machine's current local time through one shared property.
 */
using System;
namespace Globals
{
    public static class Globals
    {
        public static DateTime LocalTime
        {
            get { return DateTime.Now; }
        }
    }
}
