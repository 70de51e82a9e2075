namespace Gardatra.DataView.Helper
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using Gardatra.Common.DocumentManagement;

    /// <summary>
    /// The documents of a DMS query as the grid's rows: one row per search result, one column for
    /// the suffix icon, one for the identifier and one for each column of the result.
    /// </summary>
    internal class DmsDataSource : List<ISearchResultItem>, ITypedList
    {
        internal DmsDataSource(IQueryResult query)
            : base(query.Items)
        {
            Query = query;
        }

        public IQueryResult Query { get; private set; }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            List<PropertyDescriptor> properties = new List<PropertyDescriptor>
            {
                new DmsPropertyDescriptor("$suffix$", typeof(Icon)),
                new DmsPropertyDescriptor("$identifier$", typeof(string))
            };
            properties.AddRange(Query.Columns.Select(c => new DmsPropertyDescriptor(c.Key, c.Value)));
            return new PropertyDescriptorCollection(properties.ToArray());
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return string.Empty;
        }
    }
}
