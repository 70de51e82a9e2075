/*
 * Holds a selected period (month, quarter, year, all or a free range) and turns it into from/to
 * bounds and a display string. Each setter raises TimeSpanChanged only when the value actually
 * changes. HasChanged is set only when a handler is attached. GetFromDate, GetToDate and ToString
 * all switch on SelectedType, so fields the current type does not use are kept but ignored.
 * IntervalTypes lists the same five names in the same order as SelectedType.
 */
using System;
using Gardatra.DataView.Properties;

namespace Gardatra.DataView
{
  internal enum IntervalTypes
  {
    Month = 0,
    Quarter,
    Year,
    All,
    Free
  }

  public class TimeSpanSettings
  {
    /// <summary>
    /// The defaults select the current calendar year, while the other fields start from today so
    /// that switching the type gives a sensible period.
    /// </summary>
    private int _Month = DateTime.Today.Month;
    private SelectedType _SelectedType = SelectedType.Year;
    private int _Year = DateTime.Today.Year;
    /// <summary>
    /// Quarter from month: May gives (5 - 1) / 3 + 1 = 2, and December gives 11 / 3 + 1 = 4.
    /// </summary>
    private int _Quarter = (DateTime.Today.Month - 1) / 3 + 1;
    /// <summary>
    /// The free range starts on January 1 of the previous year and ends three months after today.
    /// </summary>
    private DateTime _From = new DateTime(DateTime.Today.Year - 1, 1, 1);
    private DateTime _To = DateTime.Today.AddMonths(3);

    public event DateSpanEventArgs.TimeSpanChangedEventHandler TimeSpanChanged;

    #region Properties

    public int Month
    {
      get
      {
        return _Month;
      }
      set
      {
        if (_Month != value)
        {
          _Month = value;
          FireDateChanged();
        }
      }
    }

    public SelectedType SelectedType
    {
      get
      {
        return _SelectedType;
      }
      set
      {
        if (_SelectedType != value)
        {
          _SelectedType = value;
          FireDateChanged();
        }
      }
    }

    public int Year
    {
      get
      {
        return _Year;
      }
      set
      {
        if (_Year != value)
        {
          _Year = value;
          FireDateChanged();
        }
      }
    }

    public int Quarter
    {
      get
      {
        return _Quarter;
      }
      set
      {
        if (_Quarter != value)
        {
          _Quarter = value;
          FireDateChanged();
        }
      }
    }

    public DateTime From
    {
      get
      {
        return _From;
      }
      set
      {
        if (_From != value)
        {
          _From = value;
          FireDateChanged();
        }
      }
    }

    public DateTime To
    {
      get
      {
        return _To;
      }
      set
      {
        if (_To != value)
        {
          _To = value;
          FireDateChanged();
        }
      }
    }

    internal bool _HasChanged = false;
    /// <summary>
    /// Only FireDateChanged sets this to true, so a caller that has processed a change has to reset
    /// it to false.
    /// </summary>
    public bool HasChanged
    {
      get { return _HasChanged; }
      set
      {
        if (_HasChanged == value)
        {
          return;
        }
        _HasChanged = value;
      }
    }

    #endregion

    #region Constructors

    public TimeSpanSettings()
    {
    }

    #endregion


    private void FireDateChanged()
    {
      // Without a subscriber, the change is stored silently and HasChanged stays false.
      if (TimeSpanChanged != null)
      {
        HasChanged = true;
        TimeSpanChanged(this, new DateSpanEventArgs(this));
      }
    }

    public override string ToString()
    {
      switch (_SelectedType)
      {
        case SelectedType.Month:
          // The month name comes from the current culture, while the other labels are fixed German
          // texts, for example "2.Quartal" followed by the year.
          return GetFromDate().ToString("MMMM yyyy");

        case SelectedType.Quarter:
          return string.Format("{0}.Quartal {1}", _Quarter, _Year);

        case SelectedType.Year:
          return string.Format("Jahr {0}", _Year);

        case SelectedType.All:
          return "Alle";

        case SelectedType.Free:
          return string.Format("{0} - {1}", GetFromDate().ToShortDateString(), GetToDate().ToShortDateString());

        default:
          return base.ToString();
      }
    }

    public DateTime GetFromDate()
    {
      switch (_SelectedType)
      {
        case SelectedType.Month:
          return new DateTime(_Year, _Month, 1);

        case SelectedType.Quarter:
          // The start month is (Quarter - 1) * 3 + 1, so quarter 3 gives July. A quarter outside 1
          // to 4 makes the DateTime constructor throw.
          return new DateTime(_Year, ((_Quarter - 1) * 3) + 1, 1);

        case SelectedType.Year:
          return new DateTime(_Year, 1, 1);

        case SelectedType.All:
          return new DateTime(1950, 1, 1);

        case SelectedType.Free:
          return _From;

        default:
          return DateTime.MinValue;
      }
    }

    public DateTime GetToDate()
    {
      switch (_SelectedType)
      {
        case SelectedType.Month:
          // The last day of a month is the first of the next month minus one day, so February
          // resolves to the 28th or 29th as the year requires.
          DateTime firstOfMonth = new DateTime(_Year, _Month, 1);
          DateTime firstOfNextMonth = firstOfMonth.AddMonths(1);
          return firstOfNextMonth.AddDays(-1);

        case SelectedType.Quarter:
          // Quarter 4 starts on October 1. Adding three months gives January 1 of the next year,
          // and subtracting a day gives December 31.
          return (new DateTime(_Year, ((_Quarter - 1) * 3) + 1, 1)).AddMonths(3).AddDays(-1);

        case SelectedType.Year:
          return new DateTime(_Year, 12, 31);

        case SelectedType.All:
          // "All" uses fixed outer bounds instead of DateTime.MinValue or MaxValue. Those two are
          // used only in the default branches.
          return new DateTime(2049, 1, 1);

        case SelectedType.Free:
          return _To;

        default:
          return DateTime.MaxValue;
      }
    }
  }
}
