// Stand-in for DevExpress.XtraBars (bar manager, bars, bar items, popup menus and popup containers):
// a bar shows its items as a WinForms tool strip, a popup menu as a context menu strip.
namespace DevExpress.XtraBars.Ribbon
{
    using System.Drawing;
    using System.Windows.Forms;

    public class RibbonControl
    {
        public Image ApplicationIcon { get; set; }
    }

    public class RibbonForm : Form
    {
        public RibbonControl Ribbon { get; } = new RibbonControl();
    }
}

namespace DevExpress.XtraBars
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.Utils;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;

    public enum BarLinkUserDefines
    {
        None,
        PaintStyle,
        Width
    }

    public enum BarItemPaintStyle
    {
        Standard,
        Caption,
        CaptionInMenu,
        CaptionGlyph
    }

    public enum BarItemVisibility
    {
        Always,
        Never,
        OnlyInCustomizing,
        OnlyInRuntime
    }

    public enum BarButtonStyle
    {
        Default,
        Check,
        DropDown,
        CheckDropDown
    }

    public enum BarDockStyle
    {
        None,
        Left,
        Top,
        Right,
        Bottom,
        Standalone
    }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item)
            : this(item, false)
        {
        }

        public LinkPersistInfo(BarItem item, bool beginGroup)
        {
            Item = item;
            BeginGroup = beginGroup;
        }

        /// <summary>
        /// The userDefines and paintStyle arguments are dropped, and the link keeps only the item
        /// and no group start; DevExpress keeps them on the link.
        /// </summary>
        public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, BarItemPaintStyle paintStyle)
            : this(item, false)
        {
        }

        /// <summary>
        /// Only the item, beginGroup and width are kept; keyTip, visible and mostRecentlyUsed are
        /// ignored, so a link passed as not visible is still shown; DevExpress applies them to the
        /// link.
        /// </summary>
        public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, string keyTip, bool beginGroup, bool visible, bool mostRecentlyUsed, int width)
            : this(item, beginGroup)
        {
            Width = width;
        }

        public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, string keyTip, bool beginGroup, bool visible, bool mostRecentlyUsed, int width, object imageIndex, BarItemPaintStyle paintStyle)
            : this(userDefines, item, keyTip, beginGroup, visible, mostRecentlyUsed, width)
        {
        }

        public BarItem Item { get; }
        public bool BeginGroup { get; }
        public int Width { get; }
    }

    public class LinksInfo : List<LinkPersistInfo>
    {
    }

    /// <summary>
    /// The links of a bar or popup menu: an item with the flag that starts a new group.
    /// </summary>
    public class BarItemLinkCollection : List<LinkPersistInfo>
    {
        internal event EventHandler Changed;

        public void Add(BarItem item)
        {
            Add(item, false);
        }

        public void Add(BarItem item, bool beginGroup)
        {
            Add(new LinkPersistInfo(item, beginGroup));
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public new void Clear()
        {
            base.Clear();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        internal void RemoveItem(BarItem item)
        {
            if (RemoveAll(l => l.Item == item) > 0)
            {
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class BarItem : Component
    {
        private string _Caption = string.Empty;
        private Image _Glyph;
        private BarItemVisibility _Visibility;
        private bool _Enabled = true;
        private SuperToolTip _SuperTip;
        internal readonly List<ToolStripItem> _Shown = new List<ToolStripItem>();

        internal event EventHandler LayoutChanged;

        public int Id { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public int ImageIndex { get; set; } = -1;
        public BarManager Manager { get; set; }

        public event ItemClickEventHandler ItemClick;

        public string Caption
        {
            get { return _Caption; }
            set
            {
                _Caption = value;
                UpdateShown();
            }
        }

        public Image Glyph
        {
            get { return _Glyph; }
            set
            {
                _Glyph = value;
                UpdateShown();
            }
        }

        public BarItemVisibility Visibility
        {
            get { return _Visibility; }
            set
            {
                _Visibility = value;
                UpdateShown();
            }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;
                UpdateShown();
            }
        }

        public SuperToolTip SuperTip
        {
            get { return _SuperTip; }
            set
            {
                _SuperTip = value;
                UpdateShown();
            }
        }

        public virtual void PerformClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }

        protected void OnLayoutChanged()
        {
            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Builds what a bar shows for this item.
        /// </summary>
        internal virtual IEnumerable<ToolStripItem> CreateBarItems(int width)
        {
            ToolStripButton button = new ToolStripButton();
            button.Click += (s, e) => PerformClick();
            return new ToolStripItem[] { button };
        }

        /// <summary>
        /// Builds what a popup menu shows for this item.
        /// </summary>
        internal virtual ToolStripItem CreateMenuItem()
        {
            ToolStripMenuItem item = new ToolStripMenuItem(Caption, Glyph) { Enabled = Enabled, Tag = this };
            item.Click += (s, e) => PerformClick();
            return item;
        }

        internal void Show(IEnumerable<ToolStripItem> items)
        {
            _Shown.AddRange(items);
            UpdateShown();
        }

        internal virtual void UpdateShown()
        {
            foreach (ToolStripItem item in _Shown)
            {
                // Only Never hides the tool strip item here, so OnlyInCustomizing items stay
                // visible at run time; DevExpress shows those only while the bars are being
                // customized.
                item.Visible = _Visibility != BarItemVisibility.Never;
                item.Enabled = _Enabled;
                item.ToolTipText = _SuperTip == null ? _Caption : _SuperTip.ToString();
                if ((item is ToolStripButton || item is ToolStripDropDownItem) && !(item.Tag is EditorButton))
                {
                    item.Text = _Caption;
                    item.Image = _Glyph;
                    item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                }
            }
        }

        internal void RemoveShown()
        {
            foreach (ToolStripItem item in _Shown)
            {
                item.Owner?.Items.Remove(item);
            }
            _Shown.Clear();
        }
    }

    public class BarButtonItem : BarItem
    {
        private BarButtonStyle _ButtonStyle;

        public bool ActAsDropDown { get; set; }
        public object DropDownControl { get; set; }

        public BarButtonStyle ButtonStyle
        {
            get { return _ButtonStyle; }
            set
            {
                if (_ButtonStyle != value)
                {
                    _ButtonStyle = value;
                    OnLayoutChanged();
                }
            }
        }

        /// <summary>
        /// A drop-down button with a popup shows it on its arrow, or on the whole button when it
        /// acts as a drop-down only. A popup menu is filled as the arrow opens: Mono opens no empty
        /// drop-down.
        /// </summary>
        internal override IEnumerable<ToolStripItem> CreateBarItems(int width)
        {
            if (_ButtonStyle != BarButtonStyle.DropDown || DropDownControl == null)
            {
                return base.CreateBarItems(width);
            }
            ToolStripDropDown dropDown = DropDownControl is PopupMenu
                ? (ToolStripDropDown)((PopupMenu)DropDownControl).Menu
                : ((PopupControlContainer)DropDownControl).DropDown;
            if (ActAsDropDown)
            {
                return new ToolStripItem[] { new ToolStripDropDownButton { DropDown = dropDown } };
            }
            ToolStripSplitButton split = new ToolStripSplitButton { DropDown = dropDown };
            split.ButtonClick += (s, e) => PerformClick();
            split.DropDownOpening += (s, e) => (DropDownControl as PopupMenu)?.Fill();
            return new ToolStripItem[] { split };
        }
    }

    public class BarCheckItem : BarItem
    {
        private bool _Checked;

        public BarCheckItem()
        {
        }

        public BarCheckItem(BarManager manager)
        {
            Manager = manager;
            manager.Items.Add(this);
        }

        public event ItemClickEventHandler CheckedChanged;

        public bool Checked
        {
            get { return _Checked; }
            set
            {
                if (_Checked == value)
                {
                    return;
                }
                _Checked = value;
                UpdateShown();
                CheckedChanged?.Invoke(this, new ItemClickEventArgs(this));
            }
        }

        public override void PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
        }

        internal override ToolStripItem CreateMenuItem()
        {
            ToolStripMenuItem item = (ToolStripMenuItem)base.CreateMenuItem();
            item.Checked = _Checked;
            return item;
        }

        internal override void UpdateShown()
        {
            base.UpdateShown();
            foreach (ToolStripButton button in _Shown.OfType<ToolStripButton>())
            {
                button.Checked = _Checked;
            }
        }
    }

    /// <summary>
    /// An editor on a bar; a combo box item shows its caption, its list and a button for each
    /// extra editor button. A value that is not one of the items shows as the item of its text.
    /// </summary>
    public class BarEditItem : BarItem
    {
        private object _EditValue;
        private bool _Updating;

        public RepositoryItem Edit { get; set; }

        public int Width { get; set; } = 170;

        public event EventHandler EditValueChanged;

        public object EditValue
        {
            get { return _EditValue; }
            set
            {
                if (Equals(_EditValue, value))
                {
                    return;
                }
                _EditValue = value;
                UpdateShown();
                EditValueChanged?.Invoke(this, EventArgs.Empty);
                Edit?.RaiseEditValueChanged(this);
            }
        }

        internal override IEnumerable<ToolStripItem> CreateBarItems(int width)
        {
            List<ToolStripItem> items = new List<ToolStripItem> { new ToolStripLabel() };
            RepositoryItemComboBox combo = Edit as RepositoryItemComboBox;
            // Any editor other than a combo box shows only its caption label on the bar in this
            // stub; DevExpress hosts the editor of the repository item itself.
            if (combo == null)
            {
                return items;
            }
            ToolStripComboBox box = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = width > 0 ? width : Width };
            box.SelectedIndexChanged += (s, e) =>
            {
                if (!_Updating)
                {
                    EditValue = box.SelectedItem;
                }
            };
            combo.Items.CollectionChanged += (s, e) => UpdateShown();
            items.Add(box);
            // Only buttons of the Ellipsis kind get a tool strip button, each captioned "..."
            // whatever its own caption or image; DevExpress shows every button of the editor as
            // the editor defines it.
            foreach (EditorButton button in combo.Buttons.Where(b => b.Kind == ButtonPredefines.Ellipsis))
            {
                ToolStripButton extra = new ToolStripButton("...") { Tag = button };
                extra.Click += (s, e) => combo.RaiseButtonClick(this, button);
                items.Add(extra);
            }
            return items;
        }

        internal override void UpdateShown()
        {
            base.UpdateShown();
            _Updating = true;
            foreach (ToolStripItem item in _Shown)
            {
                if (item is ToolStripLabel)
                {
                    item.Text = Caption;
                }
                ToolStripComboBox box = item as ToolStripComboBox;
                RepositoryItemComboBox combo = Edit as RepositoryItemComboBox;
                if (box != null && combo != null)
                {
                    box.Items.Clear();
                    box.Items.AddRange(combo.Items.ToArray());
                    box.SelectedItem = _EditValue;
                    if (box.SelectedIndex < 0 && _EditValue != null)
                    {
                        box.SelectedIndex = box.FindStringExact(_EditValue.ToString());
                    }
                }
            }
            _Updating = false;
        }
    }

    public class BarDockControl : Control
    {
    }

    public class OptionsBar
    {
        public bool AllowQuickCustomization { get; set; }
        public bool DisableClose { get; set; }
        public bool DisableCustomization { get; set; }
        public bool DrawDragBorder { get; set; }
        public bool UseWholeRow { get; set; }
    }

    public class Bar
    {
        private bool _Visible = true;

        public Bar()
        {
            ItemLinks.Changed += (s, e) => Rebuild();
        }

        public string BarName { get; set; }
        public string Text { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get; set; }
        public Point FloatLocation { get; set; }
        public OptionsBar OptionsBar { get; } = new OptionsBar();
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public BarManager Manager { get; internal set; }
        /// <summary>
        /// DockStyle, DockRow, DockCol and FloatLocation are never read, so every bar's strip docks
        /// at the top in link order; DevExpress places and floats each bar by those settings.
        /// </summary>
        internal ToolStrip ToolStrip { get; } = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = System.Windows.Forms.DockStyle.Top };

        public BarItemLinkCollection LinksPersistInfo => ItemLinks;

        public bool Visible
        {
            get { return _Visible; }
            set
            {
                _Visible = value;
                ToolStrip.Visible = value;
            }
        }

        /// <summary>
        /// Shows the links again, for example after an item changed its button style.
        /// </summary>
        internal void Rebuild()
        {
            foreach (LinkPersistInfo link in ItemLinks)
            {
                link.Item.RemoveShown();
                link.Item.LayoutChanged -= OnItemLayoutChanged;
            }
            ToolStrip.Items.Clear();
            foreach (LinkPersistInfo link in ItemLinks)
            {
                List<ToolStripItem> items = link.Item.CreateBarItems(link.Width).ToList();
                if (link.BeginGroup && ToolStrip.Items.Count > 0)
                {
                    items.Insert(0, new ToolStripSeparator());
                }
                ToolStrip.Items.AddRange(items.ToArray());
                link.Item.Show(items);
                link.Item.LayoutChanged += OnItemLayoutChanged;
            }
        }

        private void OnItemLayoutChanged(object sender, EventArgs e)
        {
            Rebuild();
        }
    }

    public class BarCollection : List<Bar>
    {
    }

    public class BarItems : List<BarItem>
    {
        private readonly BarManager _Manager;

        internal BarItems(BarManager manager)
        {
            _Manager = manager;
        }

        public new void Add(BarItem item)
        {
            if (!Contains(item))
            {
                base.Add(item);
                item.Manager = _Manager;
            }
        }

        public new void AddRange(IEnumerable<BarItem> items)
        {
            foreach (BarItem item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// An item taken from the manager also leaves every bar and popup showing it.
        /// </summary>
        public new void Remove(BarItem item)
        {
            base.Remove(item);
            _Manager.Unlink(item);
        }

        public new void RemoveAt(int index)
        {
            Remove(this[index]);
        }
    }

    public class BarManager : Component, ISupportInitialize
    {
        private Control _Form;

        public BarManager()
        {
            Items = new BarItems(this);
        }

        public BarManager(IContainer container)
            : this()
        {
            container.Add(this);
        }

        public BarCollection Bars { get; } = new BarCollection();
        public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();
        public BarItems Items { get; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        internal List<PopupMenu> PopupMenus { get; } = new List<PopupMenu>();
        public int MaxItemId { get; set; }
        public bool AllowCustomization { get; set; }
        public bool AllowMoveBarOnToolbar { get; set; }
        public bool AllowQuickCustomization { get; set; }
        public bool AllowShowToolbarsPopup { get; set; }
        public bool CloseButtonAffectAllTabs { get; set; }

        public Control Form
        {
            get { return _Form; }
            set { _Form = value; }
        }

        internal void Unlink(BarItem item)
        {
            foreach (Bar bar in Bars)
            {
                bar.ItemLinks.RemoveItem(item);
            }
            foreach (PopupMenu menu in PopupMenus)
            {
                menu.ItemLinks.RemoveItem(item);
            }
            item.RemoveShown();
        }

        public void BeginInit()
        {
        }

        /// <summary>
        /// Puts each bar into the top dock control of the form, or onto the form itself.
        /// </summary>
        public void EndInit()
        {
            if (_Form == null)
            {
                return;
            }
            Control host = DockControls.FirstOrDefault(d => d.Dock == DockStyle.Top) ?? _Form;
            foreach (Bar bar in Bars)
            {
                bar.Manager = this;
                bar.Rebuild();
                if (bar.ToolStrip.Parent == null)
                {
                    host.Controls.Add(bar.ToolStrip);
                }
            }
            if (host is BarDockControl && Bars.Count > 0)
            {
                host.Height = Bars.Max(b => b.ToolStrip.PreferredSize.Height);
            }
        }
    }

    /// <summary>
    /// A popup menu of bar items; it is filled from its links each time it opens.
    /// </summary>
    public class PopupMenu : Component, ISupportInitialize
    {
        private BarManager _Manager;

        public PopupMenu()
        {
            Menu.Opening += (s, e) => Fill();
        }

        public PopupMenu(IContainer container)
            : this()
        {
            container.Add(this);
        }

        public string Name { get; set; }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public BarItemLinkCollection LinksPersistInfo => ItemLinks;
        internal ContextMenuStrip Menu { get; } = new ContextMenuStrip();

        public BarManager Manager
        {
            get { return _Manager; }
            set
            {
                _Manager = value;
                _Manager?.PopupMenus.Add(this);
            }
        }

        internal void Fill()
        {
            Menu.Items.Clear();
            foreach (LinkPersistInfo link in ItemLinks.Where(l => l.Item.Visibility != BarItemVisibility.Never))
            {
                if (link.BeginGroup && Menu.Items.Count > 0)
                {
                    Menu.Items.Add(new ToolStripSeparator());
                }
                Menu.Items.Add(link.Item.CreateMenuItem());
            }
            if (Menu.Items.Count == 0)
            {
                Menu.Items.Add(new ToolStripMenuItem(string.Empty) { Enabled = false });
            }
        }

        public void ShowPopup(Point screenPosition)
        {
            Menu.Show(screenPosition);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>
    /// A panel shown as the drop-down of a bar button.
    /// </summary>
    public class PopupControlContainer : Panel, ISupportInitialize
    {
        private ToolStripDropDown _DropDown;

        public PopupControlContainer()
        {
            Visible = false;
        }

        public PopupControlContainer(IContainer container)
            : this()
        {
            container.Add(this);
        }

        public BarManager Manager { get; set; }
        public bool CloseOnOuterMouseClick { get; set; }
        public new BorderStyles BorderStyle { get; set; }

        internal ToolStripDropDown DropDown
        {
            get
            {
                if (_DropDown == null)
                {
                    Size size = Size;
                    Parent?.Controls.Remove(this);
                    Visible = true;
                    _DropDown = new ToolStripDropDown();
                    _DropDown.Items.Add(new ToolStripControlHost(this) { AutoSize = false, Size = size });
                }
                return _DropDown;
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
