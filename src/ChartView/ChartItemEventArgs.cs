/*
 * Two event-argument types hand chart file descriptors to handlers. One carries a single new item.
 * The other carries a replacement data source plus the item to select in it. Only their internal
 * constructors fill them, since all setters are private.
 */
namespace Gardatra.DataView.ChartView
{
    using System;
    using System.Collections.Generic;
    using DevExpress.XtraCharts;

    internal class ChartItemEventArgs : EventArgs
    {
        internal ChartItemEventArgs(ChartFileDescriptor item)
        {
            this.NewItem = item;
        }

        public ChartFileDescriptor NewItem
        {
            get;
            private set;
        }
    }

    internal class ChartDataSourceChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The item to select is stored exactly as given; nothing here checks that it is part of
        /// newDataSource.
        /// </summary>
        internal ChartDataSourceChangedEventArgs(IEnumerable<ChartFileDescriptor> newDataSource, ChartFileDescriptor itemToSelect)
        {
            this.ItemToSelect = itemToSelect;
            this.DataSource = newDataSource;
        }

        public ChartFileDescriptor ItemToSelect
        {
            get;
            private set;
        }

        public IEnumerable<ChartFileDescriptor> DataSource
        {
            get;
            private set;
        }
    }
}
