// Stand-in for the CRM host's library Gardatra.Common (GardatraMain, its service container, the unit of
// work, users, permissions, database schema and the grid controller). The host is not rebuilt: these
// classes keep what the example or a test sets and answer from it.
namespace Gardatra.Common
{
    using System;
    using System.Collections.Generic;

    public enum APApplicationType
    {
        None,
        Unknown,
        Crm,
        Erp
    }

    public static class GardatraMain
    {
        public static log4net.ILog Logger { get; } = log4net.LogManager.GetLogger("Gardatra");

        public static ServiceContainer Container { get; } = new ServiceContainer();

        public static UnitOfWorkManagement.UnitOfWorkProvider UnitOfWorkProvider { get; } = new UnitOfWorkManagement.UnitOfWorkProvider();

        public static APApplicationType ApplicationType { get; set; }
    }

    /// <summary>
    /// The host's service container: services are registered by the host and resolved by type.
    /// </summary>
    public class ServiceContainer
    {
        private readonly Dictionary<Type, object> _Services = new Dictionary<Type, object>();

        public void Register<T>(T service)
        {
            _Services[typeof(T)] = service;
        }

        public T ResolveType<T>()
        {
            object service;
            if (!_Services.TryGetValue(typeof(T), out service))
            {
                throw new InvalidOperationException("No service registered for " + typeof(T).FullName);
            }
            return (T)service;
        }
    }
}

namespace Gardatra.Common.UnitOfWorkManagement
{
    using System;
    using System.Collections.Generic;
    using DevExpress.Xpo.Metadata;

    public class UnitOfWorkClosedEventArgs : EventArgs
    {
    }

    public class UnitOfWorkProvider
    {
        public GardatraUnitOfWork DefaultUnitOfWork { get; set; } = new GardatraUnitOfWork();

        public event EventHandler<UnitOfWorkClosedEventArgs> UnitOfWorkClosed;

        /// <summary>
        /// Closing the unit of work tells the listeners that cached database state is stale.
        /// </summary>
        public void CloseUnitOfWork()
        {
            UnitOfWorkClosed?.Invoke(this, new UnitOfWorkClosedEventArgs());
        }
    }

    public class GardatraUnitOfWork : DevExpress.Xpo.UnitOfWork
    {
        private readonly Dictionary<string, object> _Objects = new Dictionary<string, object>();

        public string DatabaseName { get; set; }
        public string ServerName { get; set; }
        public string SqlLogin { get; set; }
        public string UserShortName { get; set; }
        public List<string> UserGroupShortNames { get; set; } = new List<string>();
        public int CommitCount { get; private set; }

        public void AddObject(XPClassInfo classInfo, object key, object value)
        {
            _Objects[classInfo.TableName + "|" + key] = value;
        }

        public object GetObjectByKey(XPClassInfo classInfo, object key)
        {
            object value;
            _Objects.TryGetValue(classInfo.TableName + "|" + key, out value);
            return value;
        }

        public void CommitChanges()
        {
            CommitCount++;
        }
    }
}

namespace Gardatra.Common.UserManagement
{
    using System.Collections.Generic;

    public interface IPrincipal
    {
        string Shortname { get; }
    }

    public interface IUser : IPrincipal
    {
        IEnumerable<IPrincipal> Groups { get; }
    }

    public interface IUserManagement
    {
        IUser CurrentUser { get; }
    }

    public class Principal : IUser
    {
        public Principal(string shortname, params string[] groups)
        {
            Shortname = shortname;
            foreach (string group in groups)
            {
                GroupList.Add(new Principal(group));
            }
        }

        public string Shortname { get; set; }

        public List<IPrincipal> GroupList { get; } = new List<IPrincipal>();

        public IEnumerable<IPrincipal> Groups => GroupList;
    }

    public class UserManagement : IUserManagement
    {
        public IUser CurrentUser { get; set; }
    }
}

namespace Gardatra.Common.Permissions
{
    using System;
    using System.Collections.Generic;
    using Gardatra.Common.Permissions.Interfaces;

    [Flags]
    public enum ColumnRight
    {
        None = 0,
        CanRead = 1,
        CanWrite = 2,
        Full = CanRead | CanWrite
    }

    /// <summary>
    /// The host's permission service: the example or a test grants system permissions (qualifier
    /// bits) and column rights; anything not granted is refused.
    /// </summary>
    public class PermissionController : IPermissionController, IDatabasePermissionController
    {
        private readonly Dictionary<SysPermission, int> _Granted = new Dictionary<SysPermission, int>();
        private readonly Dictionary<int, ColumnRight> _ColumnRights = new Dictionary<int, ColumnRight>();

        public void Grant(SysPermission permission, int qualifierBits)
        {
            int bits;
            _Granted.TryGetValue(permission, out bits);
            _Granted[permission] = bits | qualifierBits;
        }

        public void Revoke(SysPermission permission, int qualifierBits)
        {
            int bits;
            _Granted.TryGetValue(permission, out bits);
            _Granted[permission] = bits & ~qualifierBits;
        }

        public void SetColumnRight(int fieldId, ColumnRight right)
        {
            _ColumnRights[fieldId] = right;
        }

        public bool HasPermission(SysPermission permission, int qualifier)
        {
            int bits;
            return qualifier != 0 && _Granted.TryGetValue(permission, out bits) && (bits & qualifier) == qualifier;
        }

        public IDatabasePermissionController GetPrimaryDatabasePermissionController()
        {
            return this;
        }

        /// <summary>
        /// Columns without an entry may be read and written.
        /// </summary>
        public ColumnRight GetColumnRight(int fieldId, string tableName, bool forceReload)
        {
            ColumnRight right;
            return _ColumnRights.TryGetValue(fieldId, out right) ? right : ColumnRight.Full;
        }
    }
}

namespace Gardatra.Common.Permissions.Interfaces
{
    using System;

    public enum SysPermission
    {
        Dataview,
        SideClicks,
        NewPrintLayout
    }

    [Flags]
    public enum QualifierBits
    {
        BitOne = 1,
        BitTwo = 2,
        BitThree = 4,
        BitFour = 8
    }

    public interface IPermissionController
    {
        bool HasPermission(SysPermission permission, int qualifier);

        IDatabasePermissionController GetPrimaryDatabasePermissionController();
    }

    public interface IDatabasePermissionController
    {
        Gardatra.Common.Permissions.ColumnRight GetColumnRight(int fieldId, string tableName, bool forceReload);
    }
}

namespace Gardatra.Common.GridControls.Interfaces
{
    using System.Collections.Generic;

    public interface IGridController
    {
        void ReloadTableDataSources(string tableName, bool keepPosition);
    }

    /// <summary>
    /// Records which of the host's grids were told to reload.
    /// </summary>
    public class GridController : IGridController
    {
        public List<string> ReloadedTables { get; } = new List<string>();

        public void ReloadTableDataSources(string tableName, bool keepPosition)
        {
            ReloadedTables.Add(tableName);
        }
    }
}

namespace Gardatra.Common.Utilities
{
    using DevExpress.Data.Filtering;

    public static class FilterCriteriaToSQLConverter
    {
        /// <summary>
        /// The grid's filter criteria are kept in a syntax that SQL reads the same way
        /// ([Column] = 'value' AND ...), so the SQL text is the criteria's own text.
        /// </summary>
        public static string GetSQLSyntax(CriteriaOperator criteria)
        {
            return ReferenceEquals(criteria, null) ? string.Empty : criteria.ToString();
        }
    }
}
