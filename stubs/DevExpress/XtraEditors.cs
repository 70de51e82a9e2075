// Stand-in for DevExpress.XtraEditors (controls, repository items, editor buttons): plain controls built
// on System.Windows.Forms with only the members the pane calls.
namespace DevExpress.XtraEditors.Controls
{
    using System;
    using System.Collections.Generic;

    public enum BorderStyles
    {
        Default,
        NoBorder,
        Simple,
        Flat,
        Style3D
    }

    public enum ButtonPredefines
    {
        Ellipsis,
        Combo,
        DropDown,
        Glyph,
        OK,
        Close,
        Clear,
        Search
    }

    public enum TextEditStyles
    {
        Standard,
        DisableTextEditor,
        HideTextEditor
    }

    public class EditorButton
    {
        public EditorButton()
            : this(ButtonPredefines.Ellipsis)
        {
        }

        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
        }

        public ButtonPredefines Kind { get; set; }
    }

    public class EditorButtonCollection : List<EditorButton>
    {
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button)
        {
            Button = button;
        }

        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class OpenLinkEventArgs : EventArgs
    {
        public OpenLinkEventArgs(object editValue)
        {
            EditValue = editValue;
        }

        public object EditValue { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void OpenLinkEventHandler(object sender, OpenLinkEventArgs e);

    public class ImageComboBoxItem
    {
        public ImageComboBoxItem(string description, object value)
        {
            Description = description;
            Value = value;
        }

        public string Description { get; set; }
        public object Value { get; set; }

        public override string ToString()
        {
            return Description;
        }
    }

    /// <summary>
    /// The items of a combo box; the editors showing them follow every change.
    /// </summary>
    public class ComboBoxItemCollection : System.Collections.ObjectModel.Collection<object>
    {
        public event EventHandler CollectionChanged;

        public void AddRange(object[] items)
        {
            foreach (object item in items)
            {
                Items.Add(item);
            }
            OnChanged();
        }

        protected override void InsertItem(int index, object item)
        {
            base.InsertItem(index, item);
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnChanged();
        }

        protected override void SetItem(int index, object item)
        {
            base.SetItem(index, item);
            OnChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnChanged();
        }

        private void OnChanged()
        {
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using DevExpress.XtraEditors.Controls;

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
    }

    /// <summary>
    /// Colors and font of a control; set values are handed to the control at once.
    /// </summary>
    public class AppearanceObject
    {
        private readonly Action<AppearanceObject> _Apply;
        private Color _BackColor = Color.Empty;
        private Font _Font;

        public AppearanceObject(Action<AppearanceObject> apply)
        {
            _Apply = apply;
        }

        public AppearanceOptions Options { get; } = new AppearanceOptions();

        public Color BackColor
        {
            get { return _BackColor; }
            set
            {
                _BackColor = value;
                _Apply?.Invoke(this);
            }
        }

        public Font Font
        {
            get { return _Font; }
            set
            {
                _Font = value;
                _Apply?.Invoke(this);
            }
        }
    }

    public class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public bool AutoHeight { get; set; } = true;
        public BorderStyles BorderStyle { get; set; }
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public AppearanceObject Appearance { get; } = new AppearanceObject(null);

        public event EventHandler EditValueChanged;

        internal void RaiseEditValueChanged(object sender)
        {
            EditValueChanged?.Invoke(sender, EventArgs.Empty);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
    }

    public class RepositoryItemComboBox : RepositoryItem
    {
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
        public TextEditStyles TextEditStyle { get; set; }
        public int DropDownRows { get; set; } = 7;

        public event ButtonPressedEventHandler ButtonClick;

        internal void RaiseButtonClick(object sender, EditorButton button)
        {
            ButtonClick?.Invoke(sender, new ButtonPressedEventArgs(button));
        }
    }

    public class RepositoryItemImageComboBox : RepositoryItemComboBox
    {
    }

    public class RepositoryItemPopupContainerEdit : RepositoryItem
    {
    }

    public class RepositoryItemHyperLinkEdit : RepositoryItem
    {
        public bool SingleClick { get; set; }

        public event OpenLinkEventHandler OpenLink;

        internal bool RaiseOpenLink(object sender, object editValue)
        {
            OpenLinkEventArgs args = new OpenLinkEventArgs(editValue);
            OpenLink?.Invoke(sender, args);
            return args.Handled;
        }
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public string NullText { get; set; }
    }

    public class RepositoryItemMemoEdit : RepositoryItem
    {
    }

    public class RepositoryItemDateEdit : RepositoryItem
    {
        public RepositoryItem VistaTimeProperties { get; } = new RepositoryItem();
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        internal event EventHandler CaptionChanged;
        private string _Caption;

        public string Caption
        {
            get { return _Caption; }
            set
            {
                _Caption = value;
                CaptionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class RepositoryItemCollection : System.Collections.ObjectModel.Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items)
        {
            foreach (RepositoryItem item in items)
            {
                Add(item);
            }
        }
    }
}

namespace DevExpress.XtraEditors
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;

    public enum SplitPanelVisibility
    {
        Both,
        Panel1,
        Panel2
    }

    public enum SplitFixedPanel
    {
        None,
        Panel1,
        Panel2
    }

    public enum LineLocation
    {
        Default,
        Top,
        Center,
        Bottom
    }

    public class XtraUserControl : UserControl
    {
    }

    public class XtraForm : Form
    {
    }

    /// <summary>
    /// Each overload hands its arguments to the WinForms MessageBox, so the standard system dialog
    /// appears, where DevExpress shows its own skinned message form.
    /// </summary>
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(owner, text, caption, buttons);
        }
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
            Appearance = new AppearanceObject(a =>
            {
                if (a.Font != null)
                {
                    Font = a.Font;
                }
                if (!a.BackColor.IsEmpty)
                {
                    BackColor = a.BackColor;
                }
            });
        }

        public AppearanceObject Appearance { get; }
        public LineLocation LineLocation { get; set; }
        public bool LineVisible { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Only LineLocation.Top draws a line in this stub; DevExpress also draws the line at
            // its other locations, such as across the middle for Center.
            if (LineVisible && LineLocation == LineLocation.Top)
            {
                e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, Width, 0);
            }
        }
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            TextImageRelation = TextImageRelation.ImageBeforeText;
        }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles _BorderStyle;

        public new BorderStyles BorderStyle
        {
            get { return _BorderStyle; }
            set
            {
                _BorderStyle = value;
                // Every style but NoBorder maps to one single line, so Simple, Flat and Style3D
                // look alike here, unlike DevExpress, which draws each border style differently.
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class SplitGroupPanel : Panel
    {
        private readonly SplitContainerControl _Owner;
        private readonly bool _IsPanel1;

        internal SplitGroupPanel(SplitContainerControl owner, bool isPanel1)
        {
            _Owner = owner;
            _IsPanel1 = isPanel1;
        }

        public int MinSize { get; set; } = 10;

        /// <summary>
        /// Setting the width of the first panel moves the splitter.
        /// </summary>
        public new int Width
        {
            get { return base.Width; }
            set
            {
                if (_IsPanel1)
                {
                    _Owner.SplitterPosition = value;
                }
                else
                {
                    base.Width = value;
                }
            }
        }
    }

    /// <summary>
    /// Two panels side by side (Horizontal) or one above the other, with a splitter the user can
    /// drag; SplitterPosition is the size of the first panel.
    /// </summary>
    public class SplitContainerControl : Control, ISupportInitialize
    {
        private const int SplitterWidth = 5;
        private int _SplitterPosition = 100;
        private bool _Horizontal = true;
        private SplitPanelVisibility _PanelVisibility;
        private int _DragStart = -1;

        public SplitContainerControl()
        {
            Panel1 = new SplitGroupPanel(this, true);
            Panel2 = new SplitGroupPanel(this, false);
            Controls.Add(Panel1);
            Controls.Add(Panel2);
        }

        public SplitGroupPanel Panel1 { get; }
        public SplitGroupPanel Panel2 { get; }
        public SplitFixedPanel FixedPanel { get; set; } = SplitFixedPanel.Panel1;

        public event EventHandler SplitterMoved;

        public bool Horizontal
        {
            get { return _Horizontal; }
            set
            {
                _Horizontal = value;
                Cursor = value ? Cursors.VSplit : Cursors.HSplit;
                PerformLayout();
            }
        }

        public int SplitterPosition
        {
            get { return _SplitterPosition; }
            set
            {
                _SplitterPosition = Math.Max(value, 0);
                PerformLayout();
            }
        }

        public SplitPanelVisibility PanelVisibility
        {
            get { return _PanelVisibility; }
            set
            {
                _PanelVisibility = value;
                PerformLayout();
            }
        }

        /// <summary>
        /// Panels laid out while the container was hidden are laid out again when it is shown.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            PerformLayout();
        }

        /// <summary>
        /// FixedPanel is not read: Panel1 always keeps SplitterPosition and Panel2 takes whatever
        /// room is left, while DevExpress keeps the size of the panel that FixedPanel names when
        /// the container is resized.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            Rectangle area = ClientRectangle;
            Panel1.Visible = _PanelVisibility != SplitPanelVisibility.Panel2;
            Panel2.Visible = _PanelVisibility != SplitPanelVisibility.Panel1;
            if (_PanelVisibility != SplitPanelVisibility.Both)
            {
                (Panel1.Visible ? (Control)Panel1 : Panel2).Bounds = area;
                return;
            }
            int total = _Horizontal ? area.Width : area.Height;
            int position = Math.Max(Math.Min(_SplitterPosition, total - SplitterWidth), 0);
            if (_Horizontal)
            {
                Panel1.Bounds = new Rectangle(0, 0, position, area.Height);
                Panel2.Bounds = new Rectangle(position + SplitterWidth, 0, Math.Max(total - position - SplitterWidth, 0), area.Height);
            }
            else
            {
                Panel1.Bounds = new Rectangle(0, 0, area.Width, position);
                Panel2.Bounds = new Rectangle(0, position + SplitterWidth, area.Width, Math.Max(total - position - SplitterWidth, 0));
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _DragStart = _Horizontal ? e.X : e.Y;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_DragStart < 0)
            {
                return;
            }
            int delta = (_Horizontal ? e.X : e.Y) - _DragStart;
            _DragStart = -1;
            if (delta != 0)
            {
                // Only Panel1.MinSize bounds the new position; Panel2.MinSize is never checked in
                // this stub, whereas DevExpress keeps both panels at least at their MinSize.
                SplitterPosition = Math.Max(_SplitterPosition + delta, Panel1.MinSize);
                SplitterMoved?.Invoke(this, EventArgs.Empty);
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>
    /// Base of the editors: a control hosting one WinForms control that does the editing.
    /// </summary>
    public abstract class BaseEdit : Control
    {
        protected BaseEdit(Control editor)
        {
            Editor = editor;
            Editor.Dock = DockStyle.Fill;
            Controls.Add(Editor);
            Height = Editor.PreferredSize.Height;
        }

        internal Control Editor { get; }

        public event EventHandler EditValueChanged;

        public abstract object EditValue { get; set; }

        protected void OnEditValueChanged()
        {
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Editor.Enabled = Enabled;
        }
    }

    public class TextEdit : BaseEdit
    {
        public TextEdit()
            : base(new TextBox())
        {
            Editor.TextChanged += (s, e) => OnEditValueChanged();
        }

        public RepositoryItemTextEdit Properties { get; } = new RepositoryItemTextEdit();

        public override string Text
        {
            get { return Editor.Text; }
            set { Editor.Text = value; }
        }

        public override object EditValue
        {
            get { return Editor.Text; }
            set { Editor.Text = Convert.ToString(value); }
        }

        public new bool Focus()
        {
            return Editor.Focus();
        }
    }

    public class ComboBoxEdit : BaseEdit
    {
        private readonly ComboBox _Combo;
        private bool _Filling;

        public ComboBoxEdit()
            : this(new RepositoryItemComboBox())
        {
        }

        /// <summary>
        /// The inner combo box is always a drop-down list, so TextEditStyle is not read and no text
        /// can be typed. DevExpress's default Standard style accepts typed text. Properties.Buttons
        /// are not drawn here either.
        /// </summary>
        internal ComboBoxEdit(RepositoryItemComboBox properties)
            : base(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList })
        {
            _Combo = (ComboBox)Editor;
            Properties = properties;
            Properties.Items.CollectionChanged += (s, e) => FillItems();
            _Combo.SelectedIndexChanged += (s, e) =>
            {
                if (!_Filling)
                {
                    SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
                    OnEditValueChanged();
                }
            };
        }

        public RepositoryItemComboBox Properties { get; }

        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get { return _Combo.SelectedIndex; }
            set { _Combo.SelectedIndex = value < _Combo.Items.Count ? value : -1; }
        }

        public object SelectedItem
        {
            get { return _Combo.SelectedItem; }
            set { SelectedIndex = Properties.Items.IndexOf(value); }
        }

        public override object EditValue
        {
            get { return SelectedItem; }
            set { SelectedItem = value; }
        }

        public override string Text
        {
            get { return _Combo.Text; }
            set { _Combo.Text = value; }
        }

        /// <summary>
        /// Refilling keeps the selected position where the list still has it.
        /// </summary>
        private void FillItems()
        {
            _Filling = true;
            int selected = _Combo.SelectedIndex;
            _Combo.Items.Clear();
            _Combo.Items.AddRange(Properties.Items.ToArray());
            _Filling = false;
            if (selected >= 0 && selected < _Combo.Items.Count)
            {
                _Combo.SelectedIndex = selected;
            }
        }
    }

    public class ImageComboBoxEdit : ComboBoxEdit
    {
        public ImageComboBoxEdit()
            : base(new RepositoryItemImageComboBox())
        {
            SelectedIndexChanged += (s, e) => SelectedValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public new RepositoryItemImageComboBox Properties => (RepositoryItemImageComboBox)base.Properties;

        public event EventHandler SelectedValueChanged;

        public override object EditValue
        {
            get { return (SelectedItem as ImageComboBoxItem)?.Value; }
            set { SelectedItem = Properties.Items.OfType<ImageComboBoxItem>().FirstOrDefault(i => Equals(i.Value, value)); }
        }
    }

    public class DateEdit : BaseEdit
    {
        private readonly DateTimePicker _Picker;

        public DateEdit()
            : base(new DateTimePicker { Format = DateTimePickerFormat.Short })
        {
            _Picker = (DateTimePicker)Editor;
            _Picker.ValueChanged += (s, e) => OnEditValueChanged();
        }

        public RepositoryItemDateEdit Properties { get; } = new RepositoryItemDateEdit();

        public DateTime DateTime
        {
            get { return _Picker.Value; }
            set { _Picker.Value = value < _Picker.MinDate ? _Picker.MinDate : value > _Picker.MaxDate ? _Picker.MaxDate : value; }
        }

        public override object EditValue
        {
            get { return DateTime; }
            // A null value becomes the picker's earliest date here: Convert.ToDateTime(null) gives
            // DateTime.MinValue, which DateTime then raises to MinDate. DevExpress's DateEdit
            // accepts null and shows an empty editor instead.
            set { DateTime = Convert.ToDateTime(value); }
        }
    }

    public class CheckEdit : BaseEdit
    {
        private readonly CheckBox _Check;

        public CheckEdit()
            : base(new CheckBox())
        {
            _Check = (CheckBox)Editor;
            _Check.CheckedChanged += (s, e) => OnEditValueChanged();
            Properties.CaptionChanged += (s, e) => _Check.Text = Properties.Caption;
        }

        public RepositoryItemCheckEdit Properties { get; } = new RepositoryItemCheckEdit();

        public bool Checked
        {
            get { return _Check.Checked; }
            set { _Check.Checked = value; }
        }

        public override object EditValue
        {
            get { return Checked; }
            set { Checked = Convert.ToBoolean(value); }
        }
    }

    public class HyperLinkEdit : BaseEdit
    {
        private readonly LinkLabel _Link;

        public HyperLinkEdit()
            : base(new LinkLabel())
        {
            _Link = (LinkLabel)Editor;
            // A click only raises OpenLink, and the stub never opens the link, whatever a handler
            // sets in Handled; DevExpress starts the link itself unless a handler sets Handled.
            _Link.LinkClicked += (s, e) =>
            {
                if (Enabled)
                {
                    OpenLink?.Invoke(this, new OpenLinkEventArgs(Text));
                }
            };
            Properties.Appearance.Options.UseBackColor = false;
        }

        public RepositoryItemHyperLinkEdit Properties { get; } = new RepositoryItemHyperLinkEdit();

        public event OpenLinkEventHandler OpenLink;

        public override string Text
        {
            get { return _Link.Text; }
            set { _Link.Text = value; }
        }

        public override object EditValue
        {
            get { return Text; }
            set { Text = Convert.ToString(value); }
        }
    }

    /// <summary>
    /// A list box over a list data source; entries added to or removed from a binding list show.
    /// </summary>
    public class ListBoxControl : ListBox, ISupportInitialize
    {
        private IList _List;

        /// <summary>
        /// As the real control, the list follows its data source's changes only where the source
        /// tells them (IBindingList.ListChanged); a plain list is read when it is set.
        /// </summary>
        public new object DataSource
        {
            get { return _List; }
            set
            {
                if (_List is IBindingList)
                {
                    ((IBindingList)_List).ListChanged -= OnListChanged;
                }
                // Only IList sources are kept: a DataTable or another IListSource becomes null
                // here and the list shows nothing, where DevExpress binds such a source through
                // the list it provides.
                _List = value as IList;
                if (_List is IBindingList)
                {
                    ((IBindingList)_List).ListChanged += OnListChanged;
                }
                RefreshList();
            }
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            RefreshList();
        }

        public void RefreshList()
        {
            object selected = base.SelectedItem;
            BeginUpdate();
            Items.Clear();
            if (_List != null)
            {
                foreach (object item in _List)
                {
                    Items.Add(item);
                }
            }
            EndUpdate();
            if (selected != null && Items.Contains(selected))
            {
                base.SelectedItem = selected;
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class CheckedListBoxItem
    {
        private readonly CheckedListBoxControl _Owner;

        internal CheckedListBoxItem(CheckedListBoxControl owner, object value)
        {
            _Owner = owner;
            Value = value;
        }

        public object Value { get; }

        public CheckState CheckState
        {
            get { return _Owner.GetItemCheckState(_Owner.BaseItems.IndexOf(this)); }
            set { _Owner.SetItemCheckState(_Owner.BaseItems.IndexOf(this), value); }
        }

        public override string ToString()
        {
            return Convert.ToString(Value);
        }
    }

    public class CheckedListBoxItemCollection : IEnumerable<CheckedListBoxItem>
    {
        private readonly CheckedListBoxControl _Owner;

        internal CheckedListBoxItemCollection(CheckedListBoxControl owner)
        {
            _Owner = owner;
        }

        public int Count => _Owner.BaseItems.Count;

        public void Add(object value, bool isChecked)
        {
            _Owner.BaseItems.Add(new CheckedListBoxItem(_Owner, value), isChecked);
        }

        public IEnumerator<CheckedListBoxItem> GetEnumerator()
        {
            return _Owner.BaseItems.Cast<CheckedListBoxItem>().ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class CheckedListBoxControl : CheckedListBox, ISupportInitialize
    {
        public CheckedListBoxControl()
        {
            Items = new CheckedListBoxItemCollection(this);
        }

        public new CheckedListBoxItemCollection Items { get; }

        internal ObjectCollection BaseItems => base.Items;

        public void CheckAll()
        {
            SetAll(CheckState.Checked);
        }

        public void UnCheckAll()
        {
            SetAll(CheckState.Unchecked);
        }

        private void SetAll(CheckState state)
        {
            for (int i = 0; i < BaseItems.Count; i++)
            {
                SetItemCheckState(i, state);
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
