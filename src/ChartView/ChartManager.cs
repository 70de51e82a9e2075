/*
 * Finds the *.chart format files for one Item in two folders: a system folder next to the item's
 * file and a user folder under the current user directory. The constructor resolves both folders
 * and then picks a fallback descriptor. That fallback is the system format whose caption matches
 * the item's configured default name, or a descriptor built from a resource name if none matches.
 * A Default.txt in either folder holds the caption of the chosen standard format.
 * SetStandardFormat writes it to the user folder, and GetStandardFormat reads the user folder,
 * then the system folder, then falls back. Folder listings are read again on every call and
 * nothing is cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardatra.Common;
using System.IO;
using Gardatra.DataView.GroupsAndItems;
using Gardatra.DataView.Properties;

namespace Gardatra.DataView.ChartView
{
  internal class ChartManager
  {
    private Item _Item;

    public string SystemDirectory { get; private set; }
    public string UserDirectory { get; private set; }

    /// <summary>
    /// Never null once the constructor finishes, so GetStandardFormat and GetAllFormats can always
    /// return it.
    /// </summary>
    internal ChartFileDescriptor _DefaultChart;

    internal ChartManager(Item item)
    {
      _Item = item;
      // Both folders must be set before the default lookup below, because GetSystemFormats lists
      // SystemDirectory.
      SystemDirectory = GetChartFolder(true);
      UserDirectory = GetChartFolder(false);

      _DefaultChart = null;

      if (!string.IsNullOrEmpty(_Item.ChartInfo.DefaultChartName))
      {
        // If several system files share the caption, the first one in directory listing order
        // wins.
        _DefaultChart = GetSystemFormats().Where(chartf => chartf.Caption == _Item.ChartInfo.DefaultChartName).FirstOrDefault();
      }

      if(_DefaultChart == null)
      {
        _DefaultChart = new ChartFileDescriptor(Resources.DefaultChartName);
      }
    }

    public IEnumerable<ChartFileDescriptor> GetUserFormats()
    {
      return GetFormats(false);
    }

    public IEnumerable<ChartFileDescriptor> GetSystemFormats()
    {
      return GetFormats(true);
    }

    public IEnumerable<ChartFileDescriptor> GetAllFormats()
    {
      List<ChartFileDescriptor> ret = new List<ChartFileDescriptor>();
      // The fallback comes first, then user formats, then system formats, with no removal of
      // duplicate captions.
      ret.Add(_DefaultChart);
      ret.AddRange(GetUserFormats());
      ret.AddRange(GetSystemFormats());
      return ret;
    }

    public void SetStandardFormat(ChartFileDescriptor file)
    {
      string standardFile = Path.Combine(UserDirectory, "Default.txt");
      try
      {
        // The old file is deleted before the null check, so passing null or a descriptor without a
        // FileName clears the user choice and GetStandardFormat then uses the system one.
        if (File.Exists(standardFile))
        {
          File.Delete(standardFile);
        }

        if (file == null || string.IsNullOrEmpty(file.FileName))
        {
          return;
        }

        // Only the caption is stored, and GetStandardFormatInternal matches it back against
        // descriptor captions. Any IO error is logged and not rethrown.
        StreamWriter writer = File.CreateText(standardFile);
        writer.WriteLine(file.Caption);
        writer.Close();
        writer.Dispose();
      }
      catch(Exception ex)
      {
        GardatraMain.Logger.Error("SetStandardFormat", ex);
      }
    }

    public ChartFileDescriptor GetStandardFormat(bool ignoreUser)
    {
      ChartFileDescriptor ret = null;

      // With ignoreUser set, only the system Default.txt is consulted before falling back to
      // _DefaultChart.
      if(!ignoreUser)
      {
        ret = GetStandardFormatInternal(false);
        if(ret != null)
        {
          return ret;
        }
      }

      ret = GetStandardFormatInternal(true);
      if (ret != null)
      {
        return ret;
      }

      return _DefaultChart;
    }

    private ChartFileDescriptor GetStandardFormatInternal(bool useSystem)
    {
      // Only the first line of Default.txt is read, as the caption of the chosen format.
      string standardFile = Path.Combine(useSystem ? SystemDirectory : UserDirectory, "Default.txt");
      if (File.Exists(standardFile))
      {
        StreamReader reader = File.OpenText(standardFile);
        string defaultFormat = reader.ReadLine();
        reader.Close();
        reader.Dispose();

        string file = Path.Combine(useSystem ? SystemDirectory : UserDirectory, defaultFormat + ".chart");
        // For a user lookup the .chart file may sit in either folder. The search below lists user
        // formats before system ones, so a user format with the same caption wins.
        if (File.Exists(file) || File.Exists(Path.Combine(SystemDirectory, defaultFormat + ".chart")))
        {
          var formats = useSystem ? GetSystemFormats() : GetUserFormats().Concat(GetSystemFormats());
          foreach (ChartFileDescriptor desc in formats)
          {
            if (defaultFormat == desc.Caption)
            {
              return desc;
            }
          }
        }
      }

      return null;
    }

    internal ChartFileDescriptor CreateNewFormat(string name, bool isSystem)
    {
      // Returns null instead of overwriting when a file with that name already exists. The file
      // itself is not created here.
      string target = Path.Combine(isSystem ? SystemDirectory : UserDirectory, name + ".chart");
      if (File.Exists(target))
      {
        return null;
      }

      return new ChartFileDescriptor(this, target, isSystem);
    }

    IEnumerable<ChartFileDescriptor> GetFormats(bool systemFormats)
    {
      List<ChartFileDescriptor> ret = new List<ChartFileDescriptor>();

      try
      {
        // When GetChartFolder failed the folder path is empty, the listing throws, and the error
        // is logged, so an empty list is returned.
        string[] files = Directory.GetFiles(systemFormats ? SystemDirectory : UserDirectory, "*.chart");

        foreach (string file in files)
        {
          ret.Add(new ChartFileDescriptor(this, file, systemFormats));
        }
      }
      catch (Exception excDir)
      {
        GardatraMain.Logger.Warn("Error reading *.chat Formats in Directory " + (systemFormats ? SystemDirectory : UserDirectory), excDir);
      }

      return ret;
    }

    string GetChartFolder(bool systemPath)
    {
      try
      {
        // At least three path parts are needed because the user folder uses the last three (owner,
        // manager, file).
        string[] pathParts = _Item.GetFullFileName().Split('\\', '/');
        if (pathParts.Length < 3)
          return "";

        string path = "";

        if (systemPath)
        {
          // Example: an item file ending in Owner\Mgr\Sales.xml yields a system folder ending in
          // Owner\Mgr\Sales. The last four characters, an extension with its dot, are dropped.
          path = _Item.GetFullFileName().Substring(0, _Item.GetFullFileName().LastIndexOfAny(new[] { '\\', '/' }));
          string file = pathParts[pathParts.Length - 1];
          string filename = file.Substring(0, file.Length - 4);
          path = path + "\\" + filename;
        }
        else
        {
          // No separator is inserted after Status.CurrentUserDir, so the result is CurrentUserDir
          // + "Navpane\Owner\Mgr\Sales" as written.
          path = Status.CurrentUserDir;
          string fn = pathParts[pathParts.Length - 1];
          string manager = pathParts[pathParts.Length - 2];
          string owner = pathParts[pathParts.Length - 3];
          string name = fn.Substring(0, fn.Length - 4);

          path += "Navpane\\";
          path += owner + "\\";
          path += manager + "\\";
          path += name;
        }

        // A missing folder is created. If creation fails an empty path is returned, which later
        // makes GetFormats log a warning and return nothing.
        if (!Directory.Exists(path))
        {
          try
          {
            Directory.CreateDirectory(path);
          }
          catch
          {
            GardatraMain.Logger.Error("Can't create directory: " + path);
            return string.Empty;
          }
        }
        return path;
      }
      catch (Exception exc)
      {
        GardatraMain.Logger.Error("GetChartFolder", exc);
        return "";
      }
    }
  }
}
