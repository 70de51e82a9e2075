/*
 * DisplayDescription holds the name, icon and caption of an entry stored as an XML file. It also
 * has generic XML Save and Load helpers, which record the file path on the object in _FileName.
 * ReadImage uses that path to find a picture in the same folder. Category adds the settings for an
 * external data source, such as the database kind, connection string, key field, date format and
 * timeout. Its own Save and Load call the helpers with typeof(Category).
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using Gardatra.Common;

namespace Gardatra.DataView.GroupsAndItems
{
    [System.Serializable]    
    public class DisplayDescription
    {
        // wird im Laden mit dem korrekten Dateinamen gesetzt: 
        public String _FileName;
        private string _Name;
        private string _Icon;
        private string _Caption;

        /// <summary>
        /// The image is not written to the XML or read from it, so it stays null after Load until
        /// something assigns it.
        /// </summary>
        [XmlIgnore]
        public System.Drawing.Image Image { get; set; }

        public string Icon
        {
            get { return _Icon; }
            set { _Icon = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Caption
        {
            get { return _Caption; }
            set { _Caption = value; }
        }
        public DisplayDescription()
        {
        }

        /// <summary>
        /// List controls show this caption, and it may be null if the XML had no caption.
        /// </summary>
        public override string ToString()
        {
            return _Caption;
        }

        /// <summary>
        /// _FileName must be set, by Load or Save, and must contain a slash or backslash. Otherwise
        /// the Substring call throws. Example: _FileName "C:\Data\Cat\Item.xml" with an empty Icon
        /// and Name "Item" gives "C:\Data\Cat\Item.png". With Icon "pic.jpg" it gives
        /// "C:\Data\Cat\pic.jpg". It returns null when the file does not exist.
        /// </summary>
        public System.Drawing.Image ReadImage()
        {
            string basedir = _FileName.Substring(0, _FileName.LastIndexOfAny(new[] { '\\', '/' })) + "\\";
            string filename;

            // Icon is a complete file name with its own extension, so no ".png" is added to it.
            if (_Icon == null || _Icon == "")
            {
                filename = basedir + _Name + ".png";
            }
            else
            {
                // aufgrund der variablen Extension muss am Ende einfach
                // auch _Icon überprüft werden!
                filename = basedir + _Icon;
            }

            if (!File.Exists(filename))
            {
                return null;
            }

            // Backslashes become the platform separator before loading. An image from
            // Image.FromFile keeps its file locked while the image exists.
            return System.Drawing.Image.FromFile(filename.Replace('\\', Path.DirectorySeparatorChar), true);
        }

        /// <summary>
        /// _FileName is updated only after the write succeeds. On any failure the writer is closed
        /// and the exception is rethrown to the caller, unlike Load.
        /// </summary>
        protected internal static void Save(string fileName, Type type, Object objectToSave)
        {
            TextWriter writer = null;
            try
            {
                XmlSerializer ser = new XmlSerializer(type);
                writer = new StreamWriter(fileName);
                ser.Serialize(writer, objectToSave);
                writer.Flush();
                writer.Close();
                if (objectToSave is DisplayDescription)
                    ((DisplayDescription)objectToSave)._FileName = fileName;
            }
            catch (Exception)
            {
                if (writer != null)
                    writer.Close();
                throw;
            }
        }

        /// <summary>
        /// Any failure, including a missing file or XML that does not match the type, is logged and
        /// returns null, so callers must check for null.
        /// </summary>
        protected internal static Object Load(string fileName, Type type)
        {
            TextReader reader = null;
            try
            {
                XmlSerializer deserializer = new XmlSerializer(type); ;
                reader = new StreamReader(fileName);
                Object obj = deserializer.Deserialize(reader);
                reader.Close();

                // The path is recorded so that ReadImage can find the icon next to this XML file.
                if (obj is DisplayDescription)
                {
                    ((DisplayDescription)obj)._FileName = fileName;
                }
                return obj;
            }
            catch (Exception ex)
            {
                if (reader != null)
                    reader.Close();
                GardatraMain.Logger.Error("object Load(string fileName, System.Type type)", ex);
                return null;
            }
        }
    }


    public class Category : DisplayDescription
    {
        public enum ExternalDatabaseType
        {
            Wawi,
            OleDb,
            SqlServer,
            gardatraDb,
            Erp,
            Dms,
            ExternalDataSource
        }

        private ExternalDatabaseType _DatabaseType;
        private string _ConnectionString;
        /// <summary>
        /// XmlSerializer creates the object with the parameterless constructor, so this default
        /// stays in place when the XML has no DateFormat element.
        /// </summary>
        private String _DateFormat = "yyyy-MM-dd";
        private string _WawiProgrammName;
        private String _AddressForeignKeyFieldName;
        private TimeSpanMode _DateSpanMode;
        private Int32 _TimeOut;

        public int TimeOut
        {
            get { return _TimeOut; }
            set { _TimeOut = value; }
        }
        public ExternalDatabaseType DatabaseType
        {
            get { return _DatabaseType; }
            set { _DatabaseType = value; }
        }

        public string WawiProgrammName
        {
            get { return _WawiProgrammName; }
            set { _WawiProgrammName = value; }
        }

        public string ConnectionString
        {
            get { return _ConnectionString; }
            set { _ConnectionString = value; }
        }

        public string AddressForeignKeyFieldName
        {
            get { return _AddressForeignKeyFieldName; }
            set { _AddressForeignKeyFieldName = value; }
        }

        public string DateFormat
        {
            get { return _DateFormat; }
            set { _DateFormat = value; }
        }

        public TimeSpanMode DateSpanMode
        {
            get { return _DateSpanMode; }
            set { _DateSpanMode = value; }
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to deserialize a Category.
        /// </summary>
        public Category()
        {
        }

        public Category(String wawiProgramName)
        {
            _DatabaseType = ExternalDatabaseType.Wawi;
            _WawiProgrammName = wawiProgramName;
        }

        /// <summary>
        /// Passing false for isSqlServer selects OleDb. The key field goes into
        /// AddressForeignKeyFieldName.
        /// </summary>
        public Category(Boolean isSqlServer, String connectionString, String keyField)
        {
            if (isSqlServer)
            {
                _DatabaseType = ExternalDatabaseType.SqlServer;
            }
            else
            {
                _DatabaseType = ExternalDatabaseType.OleDb;
            }
            _ConnectionString = connectionString;
            _AddressForeignKeyFieldName = keyField;
        }

        public void Save(String filename)
        {
            Save(filename, typeof(Category), this);
        }

        /// <summary>
        /// Returns null whenever the base Load fails.
        /// </summary>
        public static Category Load(String filename)
        {
            return Load(filename, typeof(Category)) as Category;
        }
    }

}
