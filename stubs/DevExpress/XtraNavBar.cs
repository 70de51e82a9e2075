// Stand-in for DevExpress.XtraNavBar: a navigation bar drawn on a WinForms control, showing its groups
// (click on a header opens or closes it) and their links (click selects and raises LinkClicked).
namespace DevExpress.XtraNavBar
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.Utils;

    public enum NavBarGroupStyle
    {
        Default,
        LargeIconsText,
        SmallIconsText
    }

    public class NavBarItem : Component
    {
        public string Caption { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public bool CanDrag { get; set; }
        public int SmallImageIndex { get; set; } = -1;
    }

    public class NavBarItemLink
    {
        internal NavBarItemLink(NavBarGroup group, NavBarItem item)
        {
            Group = group;
            Item = item;
        }

        public NavBarItem Item { get; }
        public NavBarGroup Group { get; }
        public bool Visible { get; set; } = true;
        public string Caption => Item.Caption;
    }

    public class NavLinkCollection : List<NavBarItemLink>
    {
        private readonly NavBarGroup _Group;

        internal NavLinkCollection(NavBarGroup group)
        {
            _Group = group;
        }

        public NavBarItemLink Add(NavBarItem item)
        {
            NavBarItemLink link = new NavBarItemLink(_Group, item);
            Add(link);
            _Group.NavBar?.Invalidate();
            return link;
        }
    }

    public class NavBarGroup : Component
    {
        private bool _Expanded;

        public NavBarGroup()
        {
            ItemLinks = new NavLinkCollection(this);
        }

        public string Caption { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public int LargeImageIndex { get; set; } = -1;
        /// <summary>
        /// GroupStyle is stored but never read, so every group is painted the same way, with a
        /// large image in its header and small images on its links, whereas DevExpress uses the
        /// style to choose how a group lays out its links.
        /// </summary>
        public NavBarGroupStyle GroupStyle { get; set; }
        public NavLinkCollection ItemLinks { get; }
        internal NavBarControl NavBar { get; set; }

        public bool Expanded
        {
            get { return _Expanded; }
            set
            {
                _Expanded = value;
                NavBar?.UpdateLayout();
            }
        }

        public NavBarItemLink SelectedLink
        {
            get { return NavBar != null && NavBar.SelectedLink != null && NavBar.SelectedLink.Group == this ? NavBar.SelectedLink : null; }
            set
            {
                if (NavBar != null)
                {
                    NavBar.SelectedLink = value;
                }
            }
        }

        public int SelectedLinkIndex
        {
            get { return ItemLinks.IndexOf(SelectedLink); }
            set { SelectedLink = ItemLinks[value]; }
        }
    }

    public class NavGroupCollection : List<NavBarGroup>
    {
        private readonly NavBarControl _NavBar;

        internal NavGroupCollection(NavBarControl navBar)
        {
            _NavBar = navBar;
        }

        public new void Add(NavBarGroup group)
        {
            base.Add(group);
            group.NavBar = _NavBar;
            _NavBar.UpdateLayout();
        }

        public new void Clear()
        {
            base.Clear();
            _NavBar.SelectedLink = null;
            _NavBar.UpdateLayout();
        }
    }

    public class NavItemCollection : List<NavBarItem>
    {
    }

    public class NavBarLinkEventArgs : EventArgs
    {
        public NavBarLinkEventArgs(NavBarItemLink link)
        {
            Link = link;
        }

        public NavBarItemLink Link { get; }
    }

    public delegate void NavBarLinkEventHandler(object sender, NavBarLinkEventArgs e);

    public class NavBarHitInfo
    {
        public NavBarGroup Group { get; internal set; }
        public NavBarItemLink Link { get; internal set; }
        public bool InLink => Link != null;
        public bool InGroupCaption => Group != null && Link == null;
    }

    public class OptionsNavPane
    {
        public int ExpandedWidth { get; set; }
    }

    public class NavBarControl : ScrollableControl, ISupportInitialize
    {
        private const int GroupHeight = 26;
        private const int LinkHeight = 22;
        private NavBarItemLink _SelectedLink;

        public NavBarControl()
        {
            Groups = new NavGroupCollection(this);
            AutoScroll = true;
            BackColor = SystemColors.Window;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        public NavGroupCollection Groups { get; }
        public NavItemCollection Items { get; } = new NavItemCollection();
        public ImageCollection LargeImages { get; set; }
        public ImageCollection SmallImages { get; set; }
        public OptionsNavPane OptionsNavPane { get; } = new OptionsNavPane();
        /// <summary>
        /// ActiveGroup is only stored, and nothing here reads it, so setting it changes neither
        /// layout nor painting, unlike DevExpress, where it picks the group the active view shows.
        /// </summary>
        public NavBarGroup ActiveGroup { get; set; }
        /// <summary>
        /// AllowSelectedLink is ignored in this stub: a left click on a link always becomes
        /// SelectedLink and is highlighted, whereas DevExpress keeps a selected link only when
        /// AllowSelectedLink is true.
        /// </summary>
        public bool AllowSelectedLink { get; set; }
        public string ContentButtonHint { get; set; }

        public event NavBarLinkEventHandler LinkClicked;

        public NavBarItemLink SelectedLink
        {
            get { return _SelectedLink; }
            set
            {
                _SelectedLink = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The rows shown from top to bottom: each group's header and, when open, its links.
        /// </summary>
        private IEnumerable<KeyValuePair<Rectangle, object>> GetRows()
        {
            int top = AutoScrollPosition.Y;
            int width = ClientSize.Width;
            foreach (NavBarGroup group in Groups)
            {
                yield return new KeyValuePair<Rectangle, object>(new Rectangle(0, top, width, GroupHeight), group);
                top += GroupHeight;
                if (!group.Expanded)
                {
                    continue;
                }
                foreach (NavBarItemLink link in group.ItemLinks.Where(l => l.Visible))
                {
                    yield return new KeyValuePair<Rectangle, object>(new Rectangle(0, top, width, LinkHeight), link);
                    top += LinkHeight;
                }
            }
        }

        internal void UpdateLayout()
        {
            AutoScrollMinSize = new Size(0, GetRows().Sum(r => r.Key.Height));
            Invalidate();
        }

        public NavBarHitInfo CalcHitInfo(Point point)
        {
            NavBarHitInfo info = new NavBarHitInfo();
            foreach (KeyValuePair<Rectangle, object> row in GetRows().Where(r => r.Key.Contains(point)))
            {
                info.Link = row.Value as NavBarItemLink;
                info.Group = row.Value as NavBarGroup ?? info.Link.Group;
            }
            return info;
        }

        private void RaiseLinkClicked(NavBarItemLink link)
        {
            LinkClicked?.Invoke(this, new NavBarLinkEventArgs(link));
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            NavBarHitInfo hit = CalcHitInfo(e.Location);
            if (hit.InLink)
            {
                SelectedLink = hit.Link;
                RaiseLinkClicked(hit.Link);
            }
            else if (hit.InGroupCaption)
            {
                hit.Group.Expanded = !hit.Group.Expanded;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            foreach (KeyValuePair<Rectangle, object> row in GetRows())
            {
                Rectangle r = row.Key;
                NavBarGroup group = row.Value as NavBarGroup;
                if (group != null)
                {
                    g.FillRectangle(SystemBrushes.ControlLight, r);
                    g.DrawLine(SystemPens.ControlDark, r.Left, r.Bottom - 1, r.Right, r.Bottom - 1);
                    DrawImage(g, LargeImages, group.LargeImageIndex, r);
                    using (Font bold = new Font(Font, FontStyle.Bold))
                    {
                        g.DrawString((group.Expanded ? "- " : "+ ") + group.Caption, bold, SystemBrushes.ControlText, r.Left + 24, r.Top + 6);
                    }
                    continue;
                }
                NavBarItemLink link = (NavBarItemLink)row.Value;
                bool selected = link == _SelectedLink;
                if (selected)
                {
                    g.FillRectangle(SystemBrushes.Highlight, r);
                }
                DrawImage(g, SmallImages, link.Item.SmallImageIndex, new Rectangle(r.Left + 8, r.Top, r.Width, r.Height));
                g.DrawString(link.Caption, Font, selected ? SystemBrushes.HighlightText : SystemBrushes.ControlText, r.Left + 30, r.Top + 4);
            }
        }

        private static void DrawImage(Graphics g, ImageCollection images, int index, Rectangle row)
        {
            Image image = images == null ? null : images.Images[index];
            if (image != null)
            {
                g.DrawImage(image, row.Left + 4, row.Top + (row.Height - 16) / 2, 16, 16);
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
