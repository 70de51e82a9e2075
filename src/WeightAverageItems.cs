namespace Gardatra.DataView
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;

    internal class WeightAverageItems
    {
        private string _ValueField;
        private string _WeightField;

        internal WeightAverageItems(string v, string w)
        {
            ValueField = v;
            _WeightField = w;
        }

        public string ValueField
        {
            get
            {
                return _ValueField;
            }
            set
            {
                _ValueField = value;
            }
        }

        public string WeightField
        {
            get
            {
                return _WeightField;
            }
            set
            {
                _WeightField = value;
            }
        }

        /// <summary>
        /// Returns sum(weight * value) / sum(weight) over the given data rows (all when null), e.g.
        /// weights 2 and 3 with values 10 and 20 give (20 + 60) / 5 = 16.
        /// </summary>
        internal static object GetWeightedAverage(GridView view, string weightField, string valueField, IEnumerable<int> rowHandles)
        {
            if (view == null)
            {
                return 0.0M;
            }
            GridColumn column = view.Columns[weightField];
            GridColumn column2 = view.Columns[valueField];
            if ((column == null) || (column2 == null))
            {
                return 0.0M;
            }
            try
            {
                decimal num = 0M;
                decimal num2 = 0M;
                foreach (int i in rowHandles ?? Enumerable.Range(0, view.DataRowCount))
                {
                    // The new item row holds no committed data, so it is left out of both sums.
                    if (!view.IsNewItemRow(i))
                    {
                        object obj2 = view.GetRowCellValue(i, column);
                        // Null and DBNull count as 0, so a row with an empty weight adds nothing
                        // to either sum.
                        decimal num3 = (obj2 != null) && (obj2 != DBNull.Value) ? Convert.ToDecimal(obj2) : 0.0M;
                        obj2 = view.GetRowCellValue(i, column2);
                        decimal num4 = (obj2 != null) && (obj2 != DBNull.Value) ? Convert.ToDecimal(obj2) : 0.0M;
                        num += num3;
                        num2 += num3 * num4;
                    }
                }
                // All weights empty or summing to zero would divide by zero, so 0 is returned
                // instead.
                if (num == 0M)
                {
                    return 0.0M;
                }
                return (num2 / num);
            }
            catch
            {
                return 0.0M;
            }
        }
    }
}
