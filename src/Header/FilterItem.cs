/*
 * Wraps a database filter for display in a list. Its name, read once in the constructor, is the
 * display text. GetSqlFilter translates the filter's SQL through its parent table, and Dispose
 * releases the underlying object.
 */
namespace Gardatra.DataView.Header
{
    using System;
    using System.Runtime.InteropServices;
    using APDatabaseLib;
    using Gardatra.Common;
    using DevExpress.XtraPrinting;

    internal class FilterItem : IDisposable
    {
        private IAPFilter _Filter;
        private string _Caption;

        public FilterItem(IAPFilter filter)
        {
            this._Filter = filter;
            _Caption = filter.Name;
        }

        public override string ToString()
        {
            return _Caption;
        }

        public string GetSqlFilter()
        {
            return ((IAPTableDef)_Filter.ParentTable).TranslateSQL(_Filter.SQLStatement, true);
        }

        #region IDisposable Member

        /// <summary>
        /// After Dispose the field is null, so GetSqlFilter must only be called before it; a second
        /// Dispose releases nothing.
        /// </summary>
        public void Dispose()
        {
            if (this._Filter != null)
            {
                Gardatra.APUtil.APModules.SafeReleaseObject(this._Filter);
            }
            this._Filter = null;
        }

        #endregion
    }

}
