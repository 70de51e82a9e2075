/*
 * Describes one navigation item: its SQL text, type, grid format and chart settings, sub-query
 * keys, and the users and groups allowed to open it. All of its file locations are derived from
 * _FileName, read as category\group\item. User copies of those locations live under
 * Status.CurrentUserDir + "Navpane\<category>\<group>", and system copies live beside the item
 * file. The item can sign its SqlSelect with a salted hash from CryptHash and check it again
 * later. It also raises chart events for listeners. Path helpers log errors and return an empty
 * string instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.IO;
using DevExpress.XtraCharts;
using Gardatra.DataView.ChartView;
using Gardatra.Common;
using Gardatra.Common.UserManagement;

namespace Gardatra.DataView.GroupsAndItems
{
    [Serializable]
    [XmlInclude(typeof(FormatInfo.ColumnFormat))]
    [XmlInclude(typeof(ChartInfo.SerieInfo))]
    [XmlInclude(typeof(ChartInfo.AxeInfo))]
    [XmlInclude(typeof(ChartInfo))]
    [XmlInclude(typeof(FormatInfo))]
    public class Item : DisplayDescription
    {
        private string _HeadLine;
        /// <summary>
        /// Starts as an empty FormatInfo, so Format is non-null unless it is set to null.
        /// _ChartInfo has no such default.
        /// </summary>
        private FormatInfo _Format = new FormatInfo();
        private ChartInfo _ChartInfo;
        private string _SqlSelect;
        private ItemTypes _Type;

        private string _SubSqlSelect;
        private string _SubSqlSelectAccess;
        private string _SubKey;
        private string _SubKey1;
        private string _SubKey2;
        private string _SubKey3;
        private string _SubKey4;

        private bool _SupportsPermission;

        public ChartInfo ChartInfo
        {
            get { return _ChartInfo; }
            set { _ChartInfo = value; }
        }


        public FormatInfo Format
        {
            get { return _Format; }
            set { _Format = value; }
        }


        public string SqlSelect
        {
            get { return _SqlSelect; }
            set { _SqlSelect = value; }
        }

        /// <summary>
        /// Set by Sign to a Base64 string made of the 16-byte hash of SqlSelect followed by 4 to 7
        /// random salt bytes.
        /// </summary>
        public string Signature { get; set; }

        /// <summary>
        /// Users and Groups restrict access only when one of them has entries. Null or empty lists
        /// in both leave the item open to everyone (see HasUserPermission).
        /// </summary>
        public List<string> Users { get; set; }
        public List<string> Groups { get; set; }

        public ItemTypes Type
        {
            get { return _Type; }
            set { _Type = value; }
        }




        public string HeadLine
        {
            get { return _HeadLine; }
            set { _HeadLine = value; }
        }

        public string HeadLineCurrentAddress { get; set; }
        public string HeadLineQueryAddresses { get; set; }
        public string HeadLineHierarchie { get; set; }
        public string HeadLineAllAddresses { get; set; }

        public string SubSqlSelect
        {
            get { return _SubSqlSelect; }
            set { _SubSqlSelect = value; }
        }


        public string SubSqlSelectAccess
        {
            get { return _SubSqlSelectAccess; }
            set { _SubSqlSelectAccess = value; }
        }


        public string SubKey
        {
            get { return _SubKey; }
            set { _SubKey = value; }
        }

        public string SubKey1
        {
            get { return _SubKey1; }
            set { _SubKey1 = value; }
        }



        public string SubKey2
        {
            get { return _SubKey2; }
            set { _SubKey2 = value; }
        }

        public string SubKey3
        {
            get { return _SubKey3; }
            set { _SubKey3 = value; }
        }

        public string SubKey4
        {
            get { return _SubKey4; }
            set { _SubKey4 = value; }
        }

        public bool SupportsPermission
        {
            get { return _SupportsPermission; }
            set { _SupportsPermission = value; }
        }

        public enum ItemTypes
        {
            Grid,
            SimpleQuery,
            Chart,
        }

        public Item()
            : base()
        {
        }

        public Item(string name, string caption, string icon)
        {
            Name = name;
            Caption = caption;
            Icon = icon;
        }

        public Item(string name, ItemTypes type)
        {
            Name = name;
            _Type = type;
        }

        internal event EventHandler<ChartItemEventArgs> ChartItemChanged;
        /// <summary>
        /// Raises ChartItemChanged only when it has subscribers. The two raisers below follow the
        /// same pattern.
        /// </summary>
        internal virtual void OnChartItemChanged(ChartItemEventArgs args)
        {
            if (ChartItemChanged != null)
            {
                ChartItemChanged(this, args);
            }
        }

        internal event EventHandler<ChartItemEventArgs> ChangeCurrentChart;
        internal virtual void OnChangeCurrentChart(ChartItemEventArgs args)
        {
            if (ChangeCurrentChart != null)
            {
                ChangeCurrentChart(this, args);
            }
        }

        internal event EventHandler<ChartDataSourceChangedEventArgs> ChartDataSourceChanged;

        internal virtual void OnChangeChartDataSouce(ChartDataSourceChangedEventArgs args)
        {
            if (ChartDataSourceChanged != null)
            {
                ChartDataSourceChanged(this, args);
            }
        }



        /// <summary>
        /// Returns the user's copy of the item's group folder. For _FileName
        /// "X\Reports\Sales\Item1", the category is "Reports" and the group is "Sales", giving
        /// CurrentUserDir + "Navpane\Reports\Sales".
        /// </summary>
        public string GetUserGroupDir(bool CreateIfNotExsists)
        {
            string Dir;
            Dir = Status.CurrentUserDir;

            try
            {
                string[] FileNameParts = _FileName.Split('\\', '/');

                // Fewer than three path parts (e.g. "Sales\Item1") leave no category to map, so
                // the result is empty.
                if (FileNameParts.Length < 3)
                {
                    return "";
                }

                string SubCat = FileNameParts[FileNameParts.Length - 3];
                string groupFolder = FileNameParts[FileNameParts.Length - 2];

                Dir += "Navpane\\";
                Dir = Dir + SubCat + "\\" + groupFolder;

                // The folder is created only on request. A creation failure returns an empty
                // string rather than a path that does not exist.
                if (CreateIfNotExsists && !Directory.Exists(Dir))
                {
                    try
                    {
                        Directory.CreateDirectory(Dir);
                    }
                    catch
                    {
                        return "";
                    }
                }

                return Dir;
            }
            catch (Exception e)
            {
                GardatraMain.Logger.Error("GetUserGroupDir", e);
                return "";
            }
        }


        /// <summary>
        /// Text after the last slash or backslash, so "X\Reports\Sales\Item1" gives "Item1". A name
        /// without separators is returned whole.
        /// </summary>
        public string GetFileName()
        {
            if (_FileName.IndexOfAny(new[] { '\\', '/' }) >= 0)
            {
                //entferne alles bis zum letztenmal enthaltenem "\" (alles vorher)
                return _FileName.Substring(_FileName.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            }
            else
            {
                return _FileName;
            }

        }



        public string GetFullFileName()
        {
            return _FileName;
        }

        /// <summary>
        /// Everything before the last separator, so "X\Reports\Sales\Item1" gives
        /// "X\Reports\Sales".
        /// </summary>
        public string GetSystemGroupDir()
        {
            //Pfad ohne Dateiname holen:

            if (_FileName.IndexOfAny(new[] { '\\', '/' }) >= 0)
            {
                //entferne alles hinter dem letztenmal enthaltenem "\" (Dateiname)
                return _FileName.Substring(0, _FileName.LastIndexOfAny(new[] { '\\', '/' }));
            }
            else
            {
                return _FileName;
            }
        }

        /// <summary>
        /// Strips two levels: the group directory "X\Reports\Sales" becomes the category directory
        /// "X\Reports".
        /// </summary>
        public string GetSystemCategoryDir()
        {
            if (_FileName.IndexOfAny(new[] { '\\', '/' }) >= 0)
            {
                //entferne alles hinter dem letztenmal enthaltenem "\" (Dateiname)
                return GetSystemGroupDir().Substring(0, GetSystemGroupDir().LastIndexOfAny(new[] { '\\', '/' }));
            }
            else
            {
                return _FileName;
            }
        }

        /// <summary>
        /// Same mapping as GetUserGroupDir but one level higher: "X\Reports\Sales\Item1" gives
        /// CurrentUserDir + "Navpane\Reports".
        /// </summary>
        public string GetUserCategoryDir(bool CreateIfNotExsists)
        {
            string Dir;
            Dir = Status.CurrentUserDir;

            try
            {
                string[] FileNameParts = _FileName.Split('\\', '/');

                if (FileNameParts.Length < 3)
                {
                    return "";
                }

                string SubCat = FileNameParts[FileNameParts.Length - 3];


                Dir += "Navpane\\";
                Dir += SubCat;

                if (CreateIfNotExsists && !Directory.Exists(Dir))
                {
                    try
                    {
                        Directory.CreateDirectory(Dir);
                    }
                    catch
                    {
                        return "";
                    }
                }

                return Dir;
            }
            catch (Exception e)
            {
                GardatraMain.Logger.Error("GetUserCategoryDir", e);
                return "";
            }


        }

        /// <summary>
        /// System layout stored in the category directory, e.g. "X\Reports\Item1.Layout". It
        /// returns an empty string when that file does not exist.
        /// </summary>
        public string GetSystemSettingsFileName()
        {
            string FileName = string.Format("{0}\\{1}.Layout", GetSystemCategoryDir(), GetFileName());

            if (!File.Exists(FileName))
                FileName = string.Empty;

            return FileName;
        }

        public string GetSubSystemSettingsFileName()
        {
            string FileName = string.Format("{0}\\{1}.Sub.Layout", GetSystemCategoryDir(), GetFileName());

            if (!File.Exists(FileName))
                FileName = string.Empty;

            return FileName;
        }

        /// <summary>
        /// With forSave it always returns the user layout path, e.g. CurrentUserDir +
        /// "Navpane\Reports\Sales\Item1.Layout", creating the group folder first. For loading it
        /// prefers that user file and falls back to _FileName + ".Layout" beside the item, else an
        /// empty string.
        /// </summary>
        public string GetSettingsFileName(bool forSave)
        {
            string Dir;
            Dir = Status.CurrentUserDir;

            try
            {
                string[] FileNameParts = _FileName.Split('\\', '/');

                if (FileNameParts.Length < 3)
                {
                    return "";
                }

                string layoutFile = FileNameParts[FileNameParts.Length - 1] + ".Layout";
                string groupFolder = FileNameParts[FileNameParts.Length - 2];
                string SubCat = FileNameParts[FileNameParts.Length - 3];

                Dir += "Navpane\\";
                Dir = Dir + SubCat + "\\";
                Dir += groupFolder;
                if (forSave && !Directory.Exists(Dir))
                {
                    try
                    {
                        Directory.CreateDirectory(Dir);
                    }
                    catch
                    {
                        return "";
                    }
                }

                // The directory is created before the file name is appended, so only the folder
                // part is ever created here.
                Dir += "\\";
                Dir += layoutFile;


                if (forSave)
                {
                    return Dir;
                }
                else
                {
                    if (System.IO.File.Exists(Dir))
                    {
                        return Dir;
                    }
                    else
                    {
                        // This fallback sits next to the item file, not in the category directory
                        // that GetSystemSettingsFileName checks.
                        if (System.IO.File.Exists(_FileName + ".Layout"))
                        {
                            return _FileName + ".Layout";
                        }
                        else
                        {
                            return "";
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GardatraMain.Logger.Error("GetSettingsFileName", e);
                return "";
            }

        }

        /// <summary>
        /// Same lookup as GetSettingsFileName but for the ".Sub.Layout" companion file.
        /// </summary>
        public string GetSubSettingsFileName(bool forSave)
        {
            string Dir;
            Dir = Status.CurrentUserDir;

            try
            {
                string[] FileNameParts = _FileName.Split('\\', '/');

                if (FileNameParts.Length < 3)
                {
                    return "";
                }

                string layoutFile = FileNameParts[FileNameParts.Length - 1] + ".Sub.Layout";
                string groupFolder = FileNameParts[FileNameParts.Length - 2];
                string SubCat = FileNameParts[FileNameParts.Length - 3];

                Dir += "Navpane\\";
                Dir = Dir + SubCat + "\\";
                Dir += groupFolder;
                if (forSave && !Directory.Exists(Dir))
                {
                    try
                    {
                        Directory.CreateDirectory(Dir);
                    }
                    catch
                    {
                        return "";
                    }
                }

                Dir += "\\";
                Dir += layoutFile;


                if (forSave)
                {
                    return Dir;
                }
                else
                {
                    if (System.IO.File.Exists(Dir))
                    {
                        return Dir;
                    }
                    else
                    {
                        if (System.IO.File.Exists(_FileName + ".Sub.Layout"))
                        {
                            return _FileName + ".Sub.Layout";
                        }
                        else
                        {
                            return "";
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GardatraMain.Logger.Error("GetSubSettings", e);
                return "";
            }
        }


        /// <summary>
        /// Folder named after the item file minus its last four characters, e.g. "Item1.itm"
        /// becomes "Item1". The system variant puts it beside the item file; the user variant puts
        /// it under CurrentUserDir + "Navpane\&lt;category&gt;\&lt;group&gt;".
        /// </summary>
        public string GetLayoutPrintDir(bool CreateIfNotExsists, bool systemDir)
        {
            try
            {
                string[] FileNameParts = _FileName.Split('\\', '/');

                if (FileNameParts.Length < 3)
                {
                    return "";
                }

                string Dir = "";

                if (systemDir)
                {
                    Dir = _FileName.Substring(0, _FileName.LastIndexOfAny(new[] { '\\', '/' }));
                    string itemFile = FileNameParts[FileNameParts.Length - 1];
                    // An item file name shorter than four characters makes Substring throw. That
                    // is caught below and yields an empty string.
                    string itemBaseName = itemFile.Substring(0, itemFile.Length - 4);
                    Dir = Dir + "\\" + itemBaseName;
                }
                else
                {
                    Dir = Status.CurrentUserDir;

                    string itemFile = FileNameParts[FileNameParts.Length - 1];
                    string groupFolder = FileNameParts[FileNameParts.Length - 2];
                    string SubCat = FileNameParts[FileNameParts.Length - 3];
                    string itemBaseName = itemFile.Substring(0, itemFile.Length - 4);
                    Dir += "Navpane\\";
                    Dir = Dir + SubCat + "\\";
                    Dir = Dir + groupFolder + "\\";
                    Dir += itemBaseName;
                }

                if (CreateIfNotExsists && !Directory.Exists(Dir))
                {
                    try
                    {
                        Directory.CreateDirectory(Dir);
                    }
                    catch
                    {
                        return "";
                    }
                }

                return Dir;
            }
            catch (Exception e)
            {
                GardatraMain.Logger.Error("GetLayoutPrintDir", e);
                return "";
            }
        }
        /// <summary>
        /// Kept out of XML serialization.
        /// </summary>
        [XmlIgnore]
        internal Gardatra.Common.DocumentManagement.SearchItem DmsSearchItem { get; set; }

        /// <summary>
        /// Passes typeof(Item) so the base class saves with this type's serialization settings.
        /// </summary>
        public void Save(string filename)
        {
            Save(filename, typeof(Item), this);
        }

        public static Item Load(string filename)
        {
            // Yields null when the loaded object is not an Item.
            return Load(filename, typeof(Item)) as Item;
        }

        /// <summary>
        /// Each call draws a new random salt, so signing the same SQL twice gives different
        /// Signature strings. Both still verify.
        /// </summary>
        public void Sign()
        {
            // Compute hash value of our plain text.
            this.Signature = CryptHash.ComputeHash(this.SqlSelect);

        }

        /// <summary>
        /// Reads the salt back out of Signature and rehashes the current SqlSelect with it. Any
        /// later change to SqlSelect makes the signature invalid.
        /// </summary>
        public bool IsSignatureValid()
        {
            return CryptHash.VerifyHash(this.SqlSelect, this.Signature);
        }


        internal bool HasUserPermission()
        {
            if ((Users == null || Users.Count == 0) && (Groups == null || Groups.Count == 0))
            {
                return true;
            }

            // The user management service is resolved only after the item is known to have
            // restrictions.
            IUserManagement uman = GardatraMain.Container.ResolveType<IUserManagement>();


            // User and group short names are matched case-insensitively. A listed user is enough
            // to allow access; otherwise any one of the current user's groups in Groups allows it.
            if (Users != null && Users.Contains(uman.CurrentUser.Shortname, StringComparer.OrdinalIgnoreCase))
            {
                return true;
            }

            if (Groups != null)
            {
                foreach (IPrincipal group in uman.CurrentUser.Groups)
                {
                    if (Groups.Contains(group.Shortname, StringComparer.OrdinalIgnoreCase))
                        return true;
                }
            }
            return false;
        }
    }
}
