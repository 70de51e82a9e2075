// Stand-in for DevExpress's shared namespaces (DevExpress.Utils, DevExpress.Utils.Menu, DevExpress.Data,
// DevExpress.Data.Filtering, DevExpress.LookAndFeel, DevExpress.UserSkins), built on System.Windows.Forms
// with only the members the pane calls.
namespace DevExpress.Utils
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;

    public enum FormatType
    {
        None,
        Numeric,
        DateTime,
        Custom
    }

    /// <summary>
    /// How a value is shown: FormatString is either a .NET format ("n2") or a composite one ("{0:n2}").
    /// </summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }

        public string FormatString { get; set; } = string.Empty;

        public void Reset()
        {
            FormatType = FormatType.None;
            FormatString = string.Empty;
        }

        public string GetDisplayText(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(FormatString) || FormatType == FormatType.None)
            {
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            return Format(FormatString, value);
        }

        internal static string Format(string format, object value)
        {
            if (format.Contains("{"))
            {
                return string.Format(CultureInfo.CurrentCulture, format, value);
            }
            IFormattable formattable = value as IFormattable;
            return formattable == null ? Convert.ToString(value) : formattable.ToString(format, CultureInfo.CurrentCulture);
        }
    }

    public class BaseToolTipItem
    {
        public string Text { get; set; }
    }

    public class ToolTipItem : BaseToolTipItem
    {
        public int LeftIndent { get; set; }
    }

    public class ToolTipTitleItem : BaseToolTipItem
    {
    }

    public class SuperToolTip
    {
        public List<BaseToolTipItem> Items { get; } = new List<BaseToolTipItem>();

        public override string ToString()
        {
            return string.Join(Environment.NewLine, Items.ConvertAll(i => i.Text).FindAll(t => !string.IsNullOrEmpty(t)));
        }
    }

    /// <summary>
    /// Serialized images of an ImageCollection as the designer stores them; the pane's art is not
    /// shipped, so a stored stream holds no images.
    /// </summary>
    [TypeConverter(typeof(ImageCollectionStreamerConverter))]
    public class ImageCollectionStreamer
    {
        public List<Image> Images { get; } = new List<Image>();
    }

    public class ImageCollectionStreamerConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return value is string ? new ImageCollectionStreamer() : base.ConvertFrom(context, culture, value);
        }
    }

    public class ImageCollection : Component, ISupportInitialize
    {
        public ImageCollection()
        {
        }

        public ImageCollection(IContainer container)
        {
            container.Add(this);
        }

        public ImageList Images { get; } = new ImageList();

        public ImageCollectionStreamer ImageStream
        {
            get
            {
                ImageCollectionStreamer streamer = new ImageCollectionStreamer();
                streamer.Images.AddRange(Images.List);
                return streamer;
            }
            set
            {
                Images.List.Clear();
                if (value != null)
                {
                    Images.List.AddRange(value.Images);
                }
            }
        }

        public void AddImage(Image image)
        {
            Images.List.Add(image);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public class ImageList
        {
            internal List<Image> List { get; } = new List<Image>();
            private readonly Dictionary<int, string> _Keys = new Dictionary<int, string>();

            public int Count => List.Count;

            public Image this[int index] => index >= 0 && index < List.Count ? List[index] : null;

            public void SetKeyName(int index, string name)
            {
                _Keys[index] = name;
            }
        }
    }
}

namespace DevExpress.Utils.Menu
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    public class DXMenuItem
    {
        public DXMenuItem()
            : this(string.Empty)
        {
        }

        public DXMenuItem(string caption)
            : this(caption, null)
        {
        }

        public DXMenuItem(string caption, EventHandler click)
            : this(caption, click, null)
        {
        }

        public DXMenuItem(string caption, EventHandler click, Image image)
            : this(caption, click, image, null)
        {
        }

        public DXMenuItem(string caption, EventHandler click, Image image, Image imageDisabled)
        {
            Caption = caption;
            Image = image;
            ImageDisabled = imageDisabled;
            if (click != null)
            {
                Click += click;
            }
        }

        public string Caption { get; set; }
        public Image Image { get; set; }
        public Image ImageDisabled { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public bool BeginGroup { get; set; }
        public object Tag { get; set; }

        public event EventHandler Click;

        public void PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }

        internal virtual ToolStripItem CreateToolStripItem()
        {
            ToolStripMenuItem item = new ToolStripMenuItem(Caption, Image) { Enabled = Enabled, Tag = this };
            item.Click += (s, e) => PerformClick();
            return item;
        }
    }

    public class DXMenuItemCollection : List<DXMenuItem>
    {
    }

    public class DXSubMenuItem : DXMenuItem
    {
        public DXSubMenuItem()
        {
        }

        public DXSubMenuItem(string caption)
            : base(caption)
        {
        }

        public DXMenuItemCollection Items { get; } = new DXMenuItemCollection();

        internal override ToolStripItem CreateToolStripItem()
        {
            ToolStripMenuItem item = (ToolStripMenuItem)base.CreateToolStripItem();
            DXPopupMenu.Fill(item.DropDownItems, Items);
            return item;
        }
    }

    public class DXPopupMenu : DXSubMenuItem
    {
        internal static void Fill(ToolStripItemCollection target, IEnumerable<DXMenuItem> items)
        {
            foreach (DXMenuItem item in items)
            {
                if (!item.Visible)
                {
                    continue;
                }
                if (item.BeginGroup && target.Count > 0)
                {
                    target.Add(new ToolStripSeparator());
                }
                target.Add(item.CreateToolStripItem());
            }
        }

        public ContextMenuStrip CreateContextMenu()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            Fill(menu.Items, Items);
            return menu;
        }

        public void ShowPopup(Control control, Point position)
        {
            CreateContextMenu().Show(control, position);
        }
    }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
    }
}

namespace DevExpress.UserSkins
{
    public static class BonusSkins
    {
        /// <summary>
        /// The stand-in draws with the system's look, so there are no skins to register.
        /// </summary>
        public static void Register()
        {
        }
    }
}

namespace DevExpress.Data
{
    using System;

    public enum SummaryItemType
    {
        Sum,
        Min,
        Max,
        Count,
        Average,
        Custom,
        None
    }

    public enum CustomSummaryProcess
    {
        Start,
        Calculate,
        Finalize
    }

    public class CustomSummaryEventArgs : EventArgs
    {
        public object Item { get; internal set; }
        public bool IsTotalSummary { get; internal set; }
        public CustomSummaryProcess SummaryProcess { get; internal set; }
        public int RowHandle { get; internal set; }
        public object FieldValue { get; internal set; }
        public object TotalValue { get; set; }
    }

    public delegate void CustomSummaryEventHandler(object sender, CustomSummaryEventArgs e);
}

namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// A filter condition kept as its text, e.g. "[Ort] = 'Berlin' AND [Umsatz] > 100".
    /// </summary>
    public class CriteriaOperator
    {
        private readonly string _Text;

        private CriteriaOperator(string text)
        {
            _Text = text;
        }

        public static CriteriaOperator Parse(string text)
        {
            // A non-blank text is only trimmed and kept, with no syntax check, so malformed
            // criteria are accepted here, whereas DevExpress parses the text and throws on
            // criteria it cannot read.
            return string.IsNullOrWhiteSpace(text) ? null : new CriteriaOperator(text.Trim());
        }

        public override string ToString()
        {
            // This returns the stored text exactly as it was passed in, after trimming; DevExpress
            // rebuilds the text from the parsed criteria, so spacing and quoting can differ there.
            return _Text;
        }
    }
}
