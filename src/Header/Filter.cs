/*
 * Plain data holder for a date range, a comparison date range, their time-span settings, a scope
 * mode and a filter expression. It has no logic.
 */
using System;

namespace Gardatra.DataView.Header
{
    public class Filter
    {

        public DateTime From { get; set; }
        public DateTime To { get; set; }

        public DateTime FromCompare { get; set; }
        public DateTime ToCompare { get; set; }

        public TimeSpanSettings DateSpan;
        public TimeSpanSettings DateSpanCompare;

        public DataReceiver.ScopeMode Mode { get; set; }

        public string FilterExpression { get; set; }

        public Filter() { }

    }
}
