// Stand-in for the host's document management (Gardatra.Common.DocumentManagement): the provider,
// its settings with search items, the search and the add-in. The DMS itself is a host program; this
// stand-in searches the files of the folder it is given and returns them as search results.
namespace Gardatra.Common.DocumentManagement
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;

    [Flags]
    public enum SearchOptions
    {
        None = 0,
        WithAddress = 1,
        CommandByDate = 2,
        UseDates = 4,
        UseSearchScope = 8
    }

    [Flags]
    public enum Supports
    {
        None = 0,
        PreviewStatistics = 1
    }

    public enum AdressScope
    {
        NoAddress,
        Undefined,
        Eager,
        Hierarchie,
        QueryAddresses
    }

    public class SearchItem
    {
        public string Caption { get; set; }
        public bool Enabled { get; set; } = true;
        public SearchOptions Options { get; set; }
    }

    public class SearchItemCollection
    {
        public List<SearchItem> SearchItems { get; } = new List<SearchItem>();
    }

    public class MenuItem
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public string Tooltip { get; set; }
        public Image Image { get; set; }
        public bool BeginSeperator { get; set; }
    }

    public interface ISearchResultItem
    {
        string Identifier { get; }
        string Suffix { get; }
        object GetValue(string name);
    }

    public interface IQueryResult
    {
        IList<ISearchResultItem> Items { get; }

        /// <summary>
        /// The result's columns with their value types, in the provider's order.
        /// </summary>
        IList<KeyValuePair<string, Type>> Columns { get; }

        IList<string> DefaultVisibleColumnNames { get; }
    }

    public class FileSearchResultItem : ISearchResultItem
    {
        private readonly FileInfo _File;

        public FileSearchResultItem(FileInfo file)
        {
            _File = file;
        }

        public string Identifier => _File.FullName;

        public string Suffix => _File.Extension.TrimStart('.').ToLowerInvariant();

        public object GetValue(string name)
        {
            switch (name)
            {
                case Interfaces.FolderDms.ColName: return _File.Name;
                case Interfaces.FolderDms.ColFolder: return _File.Directory.Name;
                case Interfaces.FolderDms.ColCreated: return _File.CreationTime;
                case Interfaces.FolderDms.ColChanged: return _File.LastWriteTime;
                default: return null;
            }
        }
    }

    public class QueryResult : IQueryResult
    {
        public IList<ISearchResultItem> Items { get; } = new List<ISearchResultItem>();
        public IList<KeyValuePair<string, Type>> Columns { get; } = new List<KeyValuePair<string, Type>>();
        public IList<string> DefaultVisibleColumnNames { get; } = new List<string>();
    }
}

namespace Gardatra.Common.DocumentManagement.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Gardatra.Common.Database.Data;
    using Gardatra.Common.Database.Interfaces;

    public interface IDmsProvider
    {
        string Name { get; }
        string Caption { get; }
        Supports Supports { get; }
    }

    public interface IDmsProviderController
    {
        bool IsDmsActive { get; }
        IDmsProvider ActiveDmsProvider { get; }
    }

    public interface IDmsSettings
    {
        SearchItemCollection SearchItemCollection { get; }
    }

    public interface IDmsController
    {
        IDmsSettings GetSettings();
        IDmsSearch GetActiveSearch();
    }

    public interface IDmsSearch
    {
        IEnumerable<MenuItem> ToolbarItems { get; }
        IQueryResult Query(SearchItem searchItem, AdressScope scope, DateTime from, DateTime to, ICurrentViewData currentView, IEnumerable<Address> addresses);
        IQueryResult Query(SearchItem searchItem, AdressScope scope, ICurrentViewData currentView, IEnumerable<Address> addresses);
        IEnumerable<MenuItem> GetContextMenu(ISearchResultItem item);
        void ExecuteMenuItem(string name, ISearchResultItem item);
    }

    public interface IDmsAddIn
    {
        string Name { get; }
        void OpenDocument(string identifier);
    }

    /// <summary>
    /// A document store over a folder: every file below DocumentFolder is a document; a file in a
    /// sub folder named by an address ID belongs to that address. Commands and opened documents
    /// are recorded.
    /// </summary>
    public class FolderDms : IDmsProviderController, IDmsProvider, IDmsController, IDmsSettings, IDmsSearch, IDmsAddIn
    {
        internal const string ColName = "Name";
        internal const string ColFolder = "Ordner";
        internal const string ColCreated = "Erstellt";
        internal const string ColChanged = "Geändert";

        public string DocumentFolder { get; set; }

        public string Name { get; set; } = "Dateiablage";

        public string Caption { get; set; } = "Dateiablage";

        public Supports Supports { get; set; } = Supports.PreviewStatistics;

        public bool IsDmsActive => !string.IsNullOrEmpty(DocumentFolder) && Directory.Exists(DocumentFolder);

        public IDmsProvider ActiveDmsProvider => this;

        public SearchItemCollection SearchItemCollection { get; } = new SearchItemCollection();

        public List<MenuItem> Toolbar { get; } = new List<MenuItem>();

        public List<MenuItem> ContextMenu { get; } = new List<MenuItem>();

        public List<string> ExecutedCommands { get; } = new List<string>();

        public List<string> OpenedDocuments { get; } = new List<string>();

        public IEnumerable<MenuItem> ToolbarItems => Toolbar;

        public IDmsSettings GetSettings()
        {
            return this;
        }

        public IDmsSearch GetActiveSearch()
        {
            return IsDmsActive ? this : null;
        }

        public IQueryResult Query(SearchItem searchItem, AdressScope scope, DateTime from, DateTime to, ICurrentViewData currentView, IEnumerable<Address> addresses)
        {
            return Search(scope, currentView, addresses, f => f.LastWriteTime.Date >= from.Date && f.LastWriteTime.Date <= to.Date);
        }

        public IQueryResult Query(SearchItem searchItem, AdressScope scope, ICurrentViewData currentView, IEnumerable<Address> addresses)
        {
            return Search(scope, currentView, addresses, f => true);
        }

        private IQueryResult Search(AdressScope scope, ICurrentViewData currentView, IEnumerable<Address> addresses, Func<FileInfo, bool> inPeriod)
        {
            List<string> folders = new List<string>();
            if (scope == AdressScope.Eager)
            {
                Address current = currentView == null ? null : currentView.Current as Address;
                folders.Add(current == null ? "-" : current.ID.ToString());
            }
            else if (scope == AdressScope.Hierarchie || scope == AdressScope.QueryAddresses)
            {
                folders.AddRange((addresses ?? new Address[0]).Select(a => a.ID.ToString()));
            }
            bool byAddress = scope == AdressScope.Eager || scope == AdressScope.Hierarchie || scope == AdressScope.QueryAddresses;

            QueryResult result = new QueryResult();
            result.Columns.Add(new KeyValuePair<string, Type>(ColName, typeof(string)));
            result.Columns.Add(new KeyValuePair<string, Type>(ColFolder, typeof(string)));
            result.Columns.Add(new KeyValuePair<string, Type>(ColCreated, typeof(DateTime)));
            result.Columns.Add(new KeyValuePair<string, Type>(ColChanged, typeof(DateTime)));
            result.DefaultVisibleColumnNames.Add(ColName);
            result.DefaultVisibleColumnNames.Add(ColChanged);

            foreach (string file in Directory.GetFiles(DocumentFolder, "*", SearchOption.AllDirectories).OrderBy(f => f))
            {
                FileInfo info = new FileInfo(file);
                if (byAddress && !folders.Contains(info.Directory.Name))
                {
                    continue;
                }
                if (inPeriod(info))
                {
                    result.Items.Add(new FileSearchResultItem(info));
                }
            }
            return result;
        }

        public IEnumerable<MenuItem> GetContextMenu(ISearchResultItem item)
        {
            return ContextMenu;
        }

        public void ExecuteMenuItem(string name, ISearchResultItem item)
        {
            ExecutedCommands.Add(name + ":" + item.Identifier);
        }

        public void OpenDocument(string identifier)
        {
            OpenedDocuments.Add(identifier);
        }
    }
}
