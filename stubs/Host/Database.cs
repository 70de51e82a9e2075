// Stand-in for the CRM host's database layer in Gardatra.Common (schema, address data, view data and
// the record dialog of extension tables). The host is not rebuilt: these classes keep the tables,
// addresses and answers that the example or a test sets.
namespace Gardatra.Common.Database.Schema
{
    using DevExpress.Xpo.Metadata;

    public enum TableType
    {
        Standard,
        DynamicExtension
    }

    public class TableInfo
    {
        public static TableInfo Addresses { get; } = new TableInfo("ADDRESSES", TableType.Standard);

        private readonly XPClassInfo _ClassInfo;

        public TableInfo(string logicalName, TableType tableType)
        {
            LogicalName = logicalName;
            GetTableType = tableType;
            _ClassInfo = new XPClassInfo(logicalName);
        }

        public string LogicalName { get; }

        public TableType GetTableType { get; }

        public XPClassInfo GetXPClassInfo()
        {
            return _ClassInfo;
        }
    }
}

namespace Gardatra.Common.Database.Data
{
    public class Address
    {
        /// <summary>
        /// The SQL expression the host uses to show an address in one column.
        /// </summary>
        public static string DisplaySql { get; set; } = "ADDRESSES.NAME";

        public static string GetAddressDisplaySql()
        {
            return DisplaySql;
        }

        public int ID { get; set; }

        public string Name { get; set; }
    }
}

namespace Gardatra.Common.Database.BusinessObjects.Schema
{
    /// <summary>
    /// A record of a table the user added to the database (extension table).
    /// </summary>
    public class DynamicClass
    {
        public int ID { get; set; }
    }
}

namespace Gardatra.Common.Database.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Gardatra.Common.Database.Data;
    using Gardatra.Common.Database.Schema;

    public enum AddressScope
    {
        Hierarchie,
        QueryAddresses
    }

    public interface IDatabaseSchema
    {
        TableInfo GetTableByName(string name);
    }

    public interface ICurrentViewData : IDisposable
    {
        object Current { get; }
    }

    public interface IDataSourceProvider
    {
        ICurrentViewData GetXpoCurrentViewData(object dataObject);

        ICurrentViewData GetViewData(TableInfo table);

        IEnumerable<Address> GetAddressDataSource(AddressScope scope);
    }

    /// <summary>
    /// The tables the host knows; names are given with or without the leading comma.
    /// </summary>
    public class DatabaseSchema : IDatabaseSchema
    {
        public List<TableInfo> Tables { get; } = new List<TableInfo> { TableInfo.Addresses };

        public TableInfo GetTableByName(string name)
        {
            string logicalName = (name ?? string.Empty).TrimStart(',');
            return Tables.FirstOrDefault(t => string.Compare(t.LogicalName, logicalName, true) == 0);
        }
    }

    public class CurrentViewData : ICurrentViewData
    {
        public CurrentViewData(object current)
        {
            Current = current;
        }

        public object Current { get; }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    /// <summary>
    /// Answers the current address and the address lists of the host's scopes as set by the
    /// example or a test.
    /// </summary>
    public class DataSourceProvider : IDataSourceProvider
    {
        public Address CurrentAddress { get; set; }

        public Dictionary<AddressScope, List<Address>> Scopes { get; } = new Dictionary<AddressScope, List<Address>>();

        public ICurrentViewData GetXpoCurrentViewData(object dataObject)
        {
            return new CurrentViewData(dataObject);
        }

        public ICurrentViewData GetViewData(TableInfo table)
        {
            return new CurrentViewData(CurrentAddress);
        }

        public IEnumerable<Address> GetAddressDataSource(AddressScope scope)
        {
            List<Address> addresses;
            return Scopes.TryGetValue(scope, out addresses) ? addresses : new List<Address>();
        }
    }
}

namespace Gardatra.Common.TableTemplates
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Gardatra.Common.Database.Interfaces;

    public interface ITableTemplateControllerUI
    {
        DialogResult ShowRecordDialog(ref ICurrentViewData data, bool readOnly, bool newRecord);
    }

    /// <summary>
    /// The host's record dialog: records the records it was asked to show and answers the result
    /// the example or a test set.
    /// </summary>
    public class TableTemplateControllerUI : ITableTemplateControllerUI
    {
        public DialogResult Result { get; set; } = DialogResult.Cancel;

        public List<object> ShownRecords { get; } = new List<object>();

        public DialogResult ShowRecordDialog(ref ICurrentViewData data, bool readOnly, bool newRecord)
        {
            ShownRecords.Add(data.Current);
            return Result;
        }
    }
}
