/*
 * Read-only PropertyDescriptor that exposes named values of an ISearchResultItem. Two pseudo-names
 * get special handling: "$suffix$" returns a small file-type icon for the item's suffix, and
 * "$identifier$" returns the item's Identifier. Every other name is passed to item.GetValue.
 * SetValue and ResetValue do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Gardatra.Common.DocumentManagement;
using System.Drawing;
using Gardatra.DataView.Properties;

namespace Gardatra.DataView.Helper
{
  /// <summary>
  /// Property Descriptor class to pass Properties thru DataView for PropertyGrid editing
  /// </summary>
  internal class DmsPropertyDescriptor : PropertyDescriptor
  {
  #region Private Variables

    private Type _Type;
    /// <summary>
    /// Static, so all descriptors share one icon per suffix. Entries are never removed.
    /// </summary>
    static Dictionary<string, Icon> AllIcons = new Dictionary<string, Icon>();

  #endregion //Private Variables

  #region Ctors

    internal DmsPropertyDescriptor(string name, Type type)
      : base(name, null)
    {
      _Type = type;
    }

  #endregion //Ctors

  #region Overrides

    public override bool CanResetValue(object component)
    {
      return false;
    }

    public override Type ComponentType
    {
      get
      {
        return typeof(ISearchResultItem);
      }
    }

    public override string DisplayName
    {
      get
      {
        if (Name == "$suffix$")
        {
          return Resources.ColTyp;
        }

        if (Name == "$identifier$")
        {
          return "XXXID";
        }

        return base.DisplayName;
      }
    }

    public override object GetValue(object component)
    {
      ISearchResultItem item = component as ISearchResultItem;
      if (Name == "$suffix$")
      {
        Icon icon = null;
        // The first request for a suffix loads the icon through Icons.IconFromExtension, and later
        // requests reuse the cached instance.
        if (!AllIcons.TryGetValue(item.Suffix, out icon))
        {
          icon = Icons.IconFromExtension(item.Suffix, Icons.SystemIconSize.Small);
          AllIcons.Add(item.Suffix, icon);
        }
        return icon;
      }

      if (Name == "$identifier$")
      {
        return item.Identifier;
      }

      return item.GetValue(Name);
    }

    /// <summary>
    /// DateTime.MinValue becomes an empty string. A value at exactly midnight shows only the short
    /// date, and any other value uses the full default format.
    /// </summary>
    private static string ConvertDateTime(DateTime dateTime)
    {
      if (dateTime == DateTime.MinValue)
      {
        return string.Empty;
      }

      if (dateTime.TimeOfDay.Ticks == 0)
      {
        return dateTime.ToShortDateString();
      }

      return dateTime.ToString();
    }

    public override bool IsReadOnly
    {
      get
      {
        return true;
      }
    }

    public override Type PropertyType
    {
      get
      {
        // Reports Icon for "$suffix$" to match the object GetValue returns for that name.
        return Name == "$suffix$" ? typeof(Icon) : _Type;
      }
    }

    public override void ResetValue(object component)
    {
    }

    public override void SetValue(object component, object value)
    {
    }

    /// <summary>
    /// Always true, so every value counts as serializable.
    /// </summary>
    public override bool ShouldSerializeValue(object component)
    {
      return true;
    }

  #endregion //Overrides
  }
}
