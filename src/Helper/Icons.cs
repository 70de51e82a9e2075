namespace Gardatra.DataView.Helper
{
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// The icons the system shows for files.
    /// </summary>
    internal static class Icons
    {
        internal enum SystemIconSize
        {
            Small,
            Large
        }

        /// <summary>
        /// The icon associated with files of the extension, taken from an empty file of that type.
        /// </summary>
        internal static Icon IconFromExtension(string extension, SystemIconSize size)
        {
            string file = Path.Combine(Path.GetTempPath(), "DataViewIcon." + extension.TrimStart('.'));
            if (!File.Exists(file))
            {
                File.WriteAllBytes(file, new byte[0]);
            }
            using (Icon icon = Icon.ExtractAssociatedIcon(file))
            {
                return new Icon(icon, size == SystemIconSize.Small ? SystemInformation.SmallIconSize : SystemInformation.IconSize);
            }
        }
    }
}
