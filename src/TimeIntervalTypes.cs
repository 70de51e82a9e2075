/*
 * Shared static settings for the time-interval choice list. TimeSpanMode decides which captions
 * DisplayItems returns, and two methods convert between list positions and IntervalTypes. In
 * MonthRange mode the free date entry is dropped, so the list is one entry shorter.
 */
namespace Gardatra.DataView
{
    internal static class TimeIntervalTypes
    {
        #region Properties
        private static bool _SupressFreeChoice = false;
        private static TimeSpanMode _TimeSpanMode;

        public static bool SupressFreeChoice
        {
            get { return TimeIntervalTypes._SupressFreeChoice; }
            set { TimeIntervalTypes._SupressFreeChoice = value; }
        }
        
        public static TimeSpanMode TimeSpanMode
        {
            get { return TimeIntervalTypes._TimeSpanMode; }
            set { TimeIntervalTypes._TimeSpanMode = value; }
        }
        #endregion // Properties

        /// <summary>
        /// Returns a new array on each call: month, quarter, year and all in MonthRange mode, with
        /// the date entry added as a fifth item otherwise.
        /// </summary>
        public static string[] DisplayItems
        {
            get 
            {
                switch (TimeSpanMode)
                {
                    case TimeSpanMode.MonthRange: return new string[] { Properties.Resources.Monat, Properties.Resources.Quartal, Properties.Resources.Jahr, Properties.Resources.Alle1 };
                    default: return new string[] { Properties.Resources.Monat, Properties.Resources.Quartal, Properties.Resources.Jahr, Properties.Resources.Alle1, Properties.Resources.Datum };
                }
            }
        }

        public static IntervalTypes FromIndex(int index)
        {
            return (IntervalTypes)index;
        }

        /// <summary>
        /// Only Free is shifted down by one, and only in MonthRange mode; FromIndex casts an index
        /// straight back with no mode check.
        /// </summary>
        public static int FromIntervalType(IntervalTypes type)
        {
            int idx = (int)type;
            if (TimeSpanMode == TimeSpanMode.MonthRange)
                if (idx == (int)IntervalTypes.Free)
                    idx--;

            return idx;
        }
    }
}
