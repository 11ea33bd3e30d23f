using System;

namespace MultiprojectTimer
{
    /// <summary>
    /// Library of static classes and functions
    /// </summary>
    public abstract class Lib
    {
        /// <summary>
        /// Converts minutes to a time string (h:mm)
        /// </summary>
        /// <param name="min"></param>
        /// <returns></returns>
        public static string MinutesToHM(int min)
        {
            TimeSpan ts = new TimeSpan(0,min,0);
            // TotalHours is floored so hours can pass 24: 1500 minutes gives "25:00" rather than
            // wrapping to "1:00".
            return (int)Math.Floor(ts.TotalHours) + ":" + ts.Minutes.ToString("D2");
        }

        /// <summary>
        /// converts a TimeSpan to HH:MM:SS format
        /// </summary>
        /// <param name="ts">ts</param>
        /// <returns>string</returns>
        public static string TimeSpanToHMS(TimeSpan ts)
        {
            return (int)Math.Floor(ts.TotalHours) + ":" + ts.Minutes.ToString("D2") + ":" + ts.Seconds.ToString("D2");
        }

        /// <summary>
        /// converts minutes to hours (2 digits)
        /// </summary>
        /// <param name="min"></param>
        /// <returns></returns>
        public static string MinutesToH(int min)
        {
            // Gives decimal hours to two places, e.g. 90 minutes gives "1.50" and 20 minutes gives
            // "0.33".
            return ((double)min / 60).ToString("F2");
        }
    }
}
