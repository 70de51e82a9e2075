/*
 * Describes one chart file, or a caption-only placeholder, in a chart list. It keeps the file path
 * and a caption taken from the file name, builds a display label, and renames, copies or deletes
 * the file on disk. Copy targets come from the owning ChartManager's system or user directory.
 * File errors are logged and reported as false or null instead of being thrown. Instances sort
 * placeholders first, then user files, then system files.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Gardatra.DataView.ChartView
{
    class ChartFileDescriptor : IComparable<ChartFileDescriptor>
    {
        /// <summary>
        /// Null for caption-only placeholders, so CopyTo returns null and Delete returns false for
        /// them.
        /// </summary>
        private ChartManager _Manager;
        public string FileName { get; private set; }
        public string Caption { get; private set; }
        public bool IsSystem { get; private set; }

        /// <summary>
        /// Placeholders show the bare caption. File entries get a "System: " prefix, or the current
        /// user's long name for user files, e.g. "&lt;long name&gt;: report" for report.chart.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(FileName))
                return Caption;
            else
                if (IsSystem)
                return "System: " + Caption;
            else
                return Status.UserLongName + ": " + Caption;
        }



        internal ChartFileDescriptor(ChartManager manager, string fileName, bool isSystem)
        {
            _Manager = manager;
            SetFileName(fileName);
            IsSystem = isSystem;
        }

        /// <summary>
        /// Caption is the name without directory or extension, so C:\Charts\sales.chart gives
        /// "sales". Rename goes through here so that both values stay in step.
        /// </summary>
        private void SetFileName(string fileName)
        {
            Caption = Path.GetFileNameWithoutExtension(fileName);
            FileName = fileName;

        }

        /// <summary>
        /// Placeholder entry: the empty FileName marks it. IsSystem is true, but ToString and the
        /// sort key check the empty name first.
        /// </summary>
        internal ChartFileDescriptor(string caption)
        {
            Caption = caption;
            IsSystem = true;
            FileName = string.Empty;

        }

        /// <summary>
        /// Moves the file to newName + ".chart" in the same directory and only then updates
        /// FileName and Caption. A missing source, an existing target or any IO error is logged and
        /// yields false, with the descriptor left unchanged.
        /// </summary>
        internal bool Rename(string newName)
        {
            try
            {
                FileInfo fi = new FileInfo(this.FileName);
                if (!fi.Exists)
                    return false;
                string dir = Path.GetDirectoryName(this.FileName);
                string newFileName = Path.Combine(dir, newName + ".chart");
                fi.MoveTo(newFileName);
                SetFileName(newFileName);
                return true;
            }
            catch (Exception ex)
            {
                Gardatra.Common.GardatraMain.Logger.Warn("Error File.MoveTo", ex);
                return false;
            }
        }

        /// <summary>
        /// Copies the file into the manager's system or user directory as newName + ".chart" and
        /// returns a new descriptor for the copy; this one stays as it is. Without a manager or
        /// source file, or when the copy throws (e.g. the target already exists), it returns null.
        /// </summary>
        internal ChartFileDescriptor CopyTo(string newName, bool system)
        {
            try
            {
                if (_Manager == null)
                    return null;
                FileInfo fi = new FileInfo(this.FileName);
                if (!fi.Exists)
                    return null;
                string newFileName = Path.Combine(system ? _Manager.SystemDirectory : _Manager.UserDirectory, newName + ".chart");
                fi.CopyTo(newFileName);
                return new ChartFileDescriptor(_Manager, newFileName, system);
            }
            catch (Exception ex)
            {
                Gardatra.Common.GardatraMain.Logger.Warn("Error File.CopyTo", ex);
                return null;
            }
        }

        internal bool Delete()
        {
            try
            {
                if (_Manager == null)
                    return false;

                FileInfo fi = new FileInfo(this.FileName);
                if (!fi.Exists)
                    return false;
                fi.Delete();
                return true;
            }
            catch (Exception ex)
            {
                Gardatra.Common.GardatraMain.Logger.Warn("Error File.Delete", ex);
                return false;
            }
        }

        /// <summary>
        /// Sort key: "0" for placeholders, "1" + path for user files and "2" + path for system
        /// files. So a user file C:\b sorts before a system file C:\a.
        /// </summary>
        private string GetCompareString()
        {
            if (string.IsNullOrEmpty(FileName))
                return "0";

            return (IsSystem ? "2" : "1") + FileName;
        }

        #region IComparable<ChartFileDescriptor> Member

        public int CompareTo(ChartFileDescriptor other)
        {
            // A non-null instance sorts before null.
            if (other == null)
                return -1;

            // string.Compare is culture-sensitive, so the ordering of paths follows the current
            // culture.
            return string.Compare(GetCompareString(), other.GetCompareString());
        }

        #endregion
    }
}
