/*
 * Keeps a pair of column names, one for values and one for weights, and computes their weighted
 * average over grid rows. GetWeightedAverage is static and takes the view, both field names and an
 * optional set of row handles. It returns a boxed decimal and falls back to 0 for every failure.
 */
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

        internal WeightAverageItems(string valueField, string weightField)
        {
            ValueField = valueField;
            _WeightField = weightField;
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
            // A missing view or column returns 0, the same as a zero total weight, so callers
            // cannot tell these cases apart.
            if (view == null)
            {
                return 0.0M;
            }
            GridColumn weightColumn = view.Columns[weightField];
            GridColumn valueColumn = view.Columns[valueField];
            if ((weightColumn == null) || (valueColumn == null))
            {
                return 0.0M;
            }
            try
            {
                decimal weightSum = 0M;
                decimal weightedValueSum = 0M;
                // Null rowHandles means every data row, handles 0 to DataRowCount - 1; the
                // new-item row is skipped either way.
                foreach (int i in rowHandles ?? Enumerable.Range(0, view.DataRowCount))
                {
                    if (!view.IsNewItemRow(i))
                    {
                        object cellValue = view.GetRowCellValue(i, weightColumn);
                        // Null or DBNull cells count as 0. A row without a weight adds nothing,
                        // while a row without a value still adds its weight to the divisor. For
                        // example, weights 2 and 3 with values 10 and empty give 20 / 5 = 4.
                        decimal weight = (cellValue != null) && (cellValue != DBNull.Value) ? Convert.ToDecimal(cellValue) : 0.0M;
                        cellValue = view.GetRowCellValue(i, valueColumn);
                        decimal value = (cellValue != null) && (cellValue != DBNull.Value) ? Convert.ToDecimal(cellValue) : 0.0M;
                        weightSum += weight;
                        weightedValueSum += weight * value;
                    }
                }
                // A zero total weight, including weights that cancel out, returns 0 instead of
                // dividing by zero.
                if (weightSum == 0M)
                {
                    return 0.0M;
                }
                return (weightedValueSum / weightSum);
            }
            catch
            {
                return 0.0M;
            }
        }
    }
}
