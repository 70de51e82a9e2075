/*
 * Stores serializable print settings for a grid or chart: margins, paper, orientation, and a
 * header and footer, each with three text templates, font and alignment. ShowPreview expands the
 * bracketed placeholders in the templates into the current title, address, user and dates, builds
 * a DevExpress composite link for the component and opens the ribbon preview. After the dialog it
 * reads the user's edits back, turning shown values into placeholders again with BuildTemplate. It
 * stores them through setters that raise change flags, which HasChanged then reports.
 */
namespace Gardatra.DataView.GroupsAndItems
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Printing;
    using System.Windows.Forms;
    using Gardatra.DataView.Properties;
    using DevExpress.LookAndFeel;
    using DevExpress.XtraBars.Ribbon;
    using DevExpress.XtraCharts;
    using DevExpress.XtraCharts.Printing;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraPrinting;
    using DevExpress.XtraPrintingLinks;

    [Serializable]
    public class PrinterSettings
    {
        /// <summary>
        /// The footer is built with createFooter false, so it gets the user name, both time spans
        /// and the page text. The header comes from the parameterless constructor and starts with
        /// null texts and Far alignment.
        /// </summary>
        private HeaderFooter _Footer = new HeaderFooter(false);
        private HeaderFooter _Header = new HeaderFooter();
        /// <summary>
        /// Margins go unchanged into both the link and PrintingSystem.PageSettings in ShowPreview.
        /// The defaults are 100 for top and bottom and 50 for left and right.
        /// </summary>
        private int _BottomMargin = 100;
        private string _DocTitle;
        private string _Address;
        /// <summary>
        /// These dates and the two time spans are captured in ShowPreview and read by
        /// BuildXtraheader and BuildTemplate, so both methods work with the values of the most
        /// recent preview.
        /// </summary>
        private DateTime _TimeStart;
        private DateTime _TimeEnd;
        private DateTime _TimeVglStart;
        private DateTime _TimeVglEnd;
        private DateTime _PrintTime;
        private TimeSpanSettings _TimeSpan1;
        private TimeSpanSettings _TimeSpan2;
        
        private int _TopMargin = 100;
        private int _RightMargin = 50;
        private int _LeftMargin = 50;
        private PaperKind _PaperKind = PaperKind.Letter;
        private bool _Landscape;
        /// <summary>
        /// Covers only margins, paper and orientation of this object; the header and footer each
        /// keep their own flag, combined in HasChanged.
        /// </summary>
        private bool _HasChanged;

        public PrinterSettings()
        {
        }

        public HeaderFooter Header
        {
            get { return this._Header; }
            set { this._Header = value; }
        }

        public HeaderFooter Footer
        {
            get { return _Footer; }
            set { _Footer = value; }
        }

        public int BottomMargin
        {
            get { return this._BottomMargin; }
            set
            {
                // Assigning the value already held returns early, so the read-back in ShowPreview
                // raises the flag only when the user actually changed something; the other margin,
                // orientation and paper setters work the same way.
                if (this._BottomMargin == value)
                    return;
                this._BottomMargin = value;
                this._HasChanged = true;
            }
        }

        public int TopMargin
        {
            get { return this._TopMargin; }
            set
            {
                if (this._TopMargin == value)
                    return;
                this._TopMargin = value;
                this._HasChanged = true;
            }
        }

        public int RightMargin
        {
            get { return this._RightMargin; }
            set
            {
                if (this._RightMargin == value)
                    return;
                this._RightMargin = value;
                this._HasChanged = true;
            }
        }

        public int LeftMargin
        {
            get { return this._LeftMargin; }
            set
            {
                if (this._LeftMargin == value)
                    return;
                this._LeftMargin = value;
                this._HasChanged = true;
            }
        }

        public bool Landscape
        {
            get { return this._Landscape; }
            set
            {
                if (this._Landscape == value)
                    return;
                this._Landscape = value;
                this._HasChanged = true;
            }
        }

        public PaperKind PaperKind
        {
            get { return this._PaperKind; }
            set
            {
                if (this._PaperKind == value)
                    return;
                this._PaperKind = value;
                this._HasChanged = true;
            }
        }

        /// <summary>
        /// True when any margin, orientation, paper, header or footer value changed since the last
        /// ShowPreview reset the flags.
        /// </summary>
        public bool HasChanged()
        {
            if (this._HasChanged || this._Header._HasChanged || this._Footer._HasChanged)
                return true;
            return false;
        }

        public void ShowPreview(
            IPrintable component,
            string title, string address,
            TimeSpanSettings timespan1,
            TimeSpanSettings timespan2)
        {
            // Flags are cleared first; the read-back after the dialog sets them again through the
            // setters only if the user changed something.
            this._HasChanged = false;
            this._Header._HasChanged = false;
            this._Footer._HasChanged = false;
            // These values must be stored before any template is expanded, because BuildXtraheader
            // reads them.
            _DocTitle = title;
            _Address = address;
            _TimeSpan1 = timespan1;
            _TimeSpan2 = timespan2;
            // Both time spans are dereferenced here, so neither argument may be null.
            _TimeStart = timespan1.GetFromDate();
            _TimeEnd = timespan1.GetToDate();
            _TimeVglStart = timespan2.GetFromDate();
            _TimeVglEnd = timespan2.GetToDate();
            // The print time is taken once, so [Druckdatum] and [Druckzeitpunkt] show the same
            // moment in header and footer, and BuildTemplate can match that exact text later.
            _PrintTime = DateTime.Now;
            PrintingSystem printingSystem = new PrintingSystem();
            // The print options are set on the grid's own main view, so they remain set after the
            // preview closes.
            if (component is GridControl)
            {
                GridView view = (component as GridControl).MainView as GridView;
                view.OptionsPrint.AutoWidth = true;
                view.OptionsPrint.ExpandAllGroups = false;

                view.OptionsPrint.PrintFilterInfo = true;
                view.OptionsPrint.PrintFooter = true;
                view.OptionsPrint.PrintGroupFooter = true;
                view.OptionsPrint.PrintHeader = true;
               
            }
            // The chart's print size mode is set on the control itself before it is linked.
            if (component is ChartControl)
            {
                ChartControl chart = component as ChartControl;
                
                chart.OptionsPrint.SizeMode = PrintSizeMode.Stretch;
            }

            // The document name is a fixed text and does not use the title argument.
            printingSystem.Document.Name = "gardatra Datapane";
            CompositeLink compositeLink = new CompositeLink();
            compositeLink.PrintingSystem = printingSystem;
            PrintableComponentLink link = new PrintableComponentLink();
            compositeLink.Links.Add(link);
            link.Component = component;
            // Each chained assignment writes the same value to the page settings and the link
            // margins; the page settings are what gets read back after the dialog.
            compositeLink.Margins.Bottom = printingSystem.PageSettings.BottomMargin = _BottomMargin;
            compositeLink.Margins.Top = printingSystem.PageSettings.TopMargin = _TopMargin;
            compositeLink.Margins.Right = printingSystem.PageSettings.RightMargin = _RightMargin;
            compositeLink.Margins.Left = printingSystem.PageSettings.LeftMargin = _LeftMargin;
            compositeLink.Landscape = printingSystem.PageSettings.Landscape = _Landscape;
            printingSystem.PageSettings.PaperKind =  compositeLink.PaperKind = _PaperKind;
            // Existing content is cleared and exactly three texts are then added for left, middle
            // and right, so indices 0 to 2 match the three template slots.
            PageHeaderFooter phf = compositeLink.PageHeaderFooter as PageHeaderFooter;
            phf.Header.Content.Clear();
            phf.Footer.Content.Clear();
            // BuildXtraheader returns null for an empty template, so an unset slot becomes a null
            // entry.
            var headerTexts = new[] { BuildXtraheader(this._Header.LeftText), BuildXtraheader(this._Header.MiddleText), BuildXtraheader(this._Header.RightText) };
            phf.Header.Content.AddRange(headerTexts);
            var footerTexts = new[] { BuildXtraheader(this._Footer.LeftText), BuildXtraheader(this._Footer.MiddleText), BuildXtraheader(this._Footer.RightText) };
		    phf.Footer.Content.AddRange(footerTexts);
            phf.Footer.LineAlignment = _Footer.LineAlignment;
            phf.Header.LineAlignment = _Header.LineAlignment;
            // CreateFont returns null when no font name is stored; in that case the link's font is
            // left as it is. The fonts created here are disposed at the end of the method.
            var headerFont = this._Header.CreateFont();
            var footerFont = this._Footer.CreateFont();
            if (headerFont != null)
            {
                phf.Header.Font = headerFont;
            }
            if (footerFont != null)
            {
                phf.Footer.Font = footerFont;
            }
            
            // The document is built before the preview opens, and reading back starts only after
            // the dialog call returns.
            compositeLink.CreateDocument();
            printingSystem.PreviewRibbonFormEx.Ribbon.ApplicationIcon = Resources.printer;
            compositeLink.ShowRibbonPreviewDialog(DevExpress.LookAndFeel.UserLookAndFeel.Default);

            var phf2 = compositeLink.PageHeaderFooter as PageHeaderFooter;
            // Each slot is compared with the text put in before the dialog, and string != compares
            // values, so an untouched slot keeps its stored template. For example, "[Title]" is
            // expanded to "Sales". If the user leaves "Sales", "[Title]" stays. If the user types
            // "Sales 2", BuildTemplate stores "[Title] 2".
            if (footerTexts[0] != phf2.Footer.Content[0])
            {
                _Footer.LeftText = BuildTemplate(phf2.Footer.Content[0]);
            }
            if (footerTexts[1] != phf2.Footer.Content[1])
            {
                _Footer.MiddleText = BuildTemplate(phf2.Footer.Content[1]);
            }
            if (footerTexts[2] != phf2.Footer.Content[2])
            {
                _Footer.RightText = BuildTemplate(phf2.Footer.Content[2]);
            }

            // Font and alignment are always copied back; their setters raise the flag only if a
            // value differs.
            _Footer.SetFont(phf2.Footer.Font);
            _Footer.LineAlignment = phf2.Footer.LineAlignment;

            if (headerTexts[0] != phf2.Header.Content[0])
            {
                _Header.LeftText = BuildTemplate(phf2.Header.Content[0]);
            }
            if (headerTexts[1] != phf2.Header.Content[1])
            {
                _Header.MiddleText = BuildTemplate(phf2.Header.Content[1]);
            }
            if (headerTexts[2] != phf2.Header.Content[2])
            {
                _Header.RightText = BuildTemplate(phf2.Header.Content[2]);
            }
            _Header.SetFont(phf2.Header.Font);
            _Header.LineAlignment = phf2.Header.LineAlignment;
            // The page settings go through the public setters, so any changed margin, orientation
            // or paper sets _HasChanged.
            BottomMargin = printingSystem.PageSettings.BottomMargin;
            TopMargin = printingSystem.PageSettings.TopMargin;
            RightMargin = printingSystem.PageSettings.RightMargin;
            LeftMargin = printingSystem.PageSettings.LeftMargin;
            Landscape = printingSystem.PageSettings.Landscape;
            PaperKind = printingSystem.PageSettings.PaperKind;
            // The link and printing system are created for each call and disposed here, along with
            // the two fonts once the link no longer uses them.
            compositeLink.Dispose();
            printingSystem.Dispose();
            if (headerFont != null)
            {
                headerFont.Dispose();
            }
            if (footerFont != null)
            {
                footerFont.Dispose();
            }
        }

        /// <summary>
        /// Expands a template into display text. It replaces user name, title, address, the start
        /// and end dates of both time spans, their texts, and the print date and time, and turns
        /// {LF} into a line break. Null or empty input gives null. Matching is literal and case
        /// sensitive, and unknown tokens such as [Seite # von #] stay unchanged. A null title or
        /// address removes its placeholder, because String.Replace with a null new value deletes
        /// the match. Example: "[Title]{LF}[Druckdatum]" with title "Sales" becomes "Sales", a line
        /// break, then the short print date.
        /// </summary>
        internal string BuildXtraheader(string template)
        { 
            if(string.IsNullOrEmpty(template))
                return null;
            return template
                .Replace("[User Name]", Status.UserLongName)
                .Replace("[Benutzername]", Status.UserLongName)
                .Replace("[Title]", this._DocTitle)
                .Replace("[Kunde]", this._Address)
                .Replace("[ZeitStart]", this._TimeStart.ToShortDateString())
                .Replace("[ZeitEnd]", this._TimeEnd.ToShortDateString())
                .Replace("[ZeitVglStart]", this._TimeVglStart.ToShortDateString())
                .Replace("[ZeitVglEnd]", this._TimeVglEnd.ToShortDateString())
                .Replace("[Zeitraum]", this._TimeSpan1.ToString())
                .Replace("[ZeitraumVgl]", this._TimeSpan2.ToString())
                .Replace("[Druckdatum]", this._PrintTime.ToShortDateString())
                .Replace("[Druckzeitpunkt]", this._PrintTime.ToShortTimeString())
                .Replace("{LF}","\r\n");
        }

        /// <summary>
        /// Reverses BuildXtraheader on text edited in the preview; xtra must not be null. The
        /// replacements run in order, so the first matching value wins. The user name is turned
        /// into [User Name] before [Benutzername] is tried, so a template written with
        /// [Benutzername] comes back as [User Name]. Likewise, if a range starts and ends on the
        /// same day, that date text becomes [ZeitStart] and never [ZeitEnd].
        /// </summary>
        internal string BuildTemplate(string xtra)
        {
            // Any identical text in what the user typed, such as a date that equals the start
            // date, is also turned into a placeholder. An empty value (no current address, say)
            // replaces its own placeholder, which changes nothing.
            return xtra.Replace(string.IsNullOrEmpty(Status.UserLongName) ? "[User Name]" : Status.UserLongName, "[User Name]")
                .Replace(string.IsNullOrEmpty(Status.UserLongName) ? "[Benutzername]" : Status.UserLongName, "[Benutzername]")
                .Replace(string.IsNullOrEmpty(this._DocTitle) ? "[Title]" : this._DocTitle, "[Title]")
                .Replace(string.IsNullOrEmpty(this._Address) ? "[Kunde]" : this._Address, "[Kunde]")
                .Replace(this._TimeStart.ToShortDateString(), "[ZeitStart]")
                .Replace(this._TimeEnd.ToShortDateString(), "[ZeitEnd]")
                .Replace(this._TimeVglStart.ToShortDateString(), "[ZeitVglStart]")
                .Replace(this._TimeVglEnd.ToShortDateString(), "[ZeitVglEnd]")
                .Replace(this._TimeSpan1.ToString(), "[Zeitraum]")
                .Replace(this._TimeSpan2.ToString(), "[ZeitraumVgl]")
                .Replace(this._PrintTime.ToShortDateString(), "[Druckdatum]")
                .Replace(this._PrintTime.ToShortTimeString(), "[Druckzeitpunkt]")
                .Replace("\r\n", "{LF}");
        }

        #region class for Header / Footer Part
        /// <summary>
        /// Holds one header or footer part: three text templates, a line alignment, and the font
        /// kept as name, size and style. CreateFont builds a Font from those three values and
        /// SetFont splits one back. Every setter raises _HasChanged only when the new value
        /// differs.
        /// </summary>
        [Serializable]
        public class HeaderFooter
        {
            /// <summary>
            /// Internal so that PrinterSettings can read it in HasChanged and clear it in
            /// ShowPreview.
            /// </summary>
            internal bool _HasChanged;
            private string _LeftText;
            private string _MiddleText;
            private string _RightText;
            private BrickAlignment _LineAlignment = BrickAlignment.Far;
            private System.Drawing.FontStyle _FontStyle;
            private string _FontName = "Microsoft Sans Serif";
            private float _FontSize = 8.25f;

            public HeaderFooter()
            {
            }

            /// <summary>
            /// true gives address, title and print time with Near alignment. false gives the user
            /// name, both time spans on two lines and a page-count text with Far alignment.
            /// </summary>
            public HeaderFooter(bool createFooter)
            {
                if (createFooter)
                {
                    this._LeftText = "[Kunde]";
                    this._MiddleText = "[Title]";
                    this._RightText = "[Druckzeitpunkt]";
                    this._LineAlignment = BrickAlignment.Near;
                }
                else
                {
                    this._LeftText = "[User Name]";
                    this._MiddleText = "[Zeitraum]\r\n[ZeitraumVgl]";
                    this._RightText = "[Seite # von #]";
                    this._LineAlignment = BrickAlignment.Far;
                }
                this._HasChanged = false;
            }

            public string LeftText
            {
                get { return _LeftText; }
                set
                {
                    // string != compares contents, so assigning equal text again leaves the flag
                    // unchanged.
                    if (this._LeftText != value)
                    {
                        _LeftText = value;
                        this._HasChanged = true;
                    }
                }
            }

            public string MiddleText
            {
                get { return _MiddleText; }
                set
                {
                    if (this._MiddleText != value)
                    {
                        _MiddleText = value;
                        this._HasChanged = true;
                    }
                }
            }

            public string RightText
            {
                get { return _RightText; }
                set
                {
                    if (this._RightText != value)
                    {
                        _RightText = value;
                        this._HasChanged = true;
                    }
                }
            }

            public BrickAlignment LineAlignment
            {
                get { return _LineAlignment; }
                set
                {
                    if (this._LineAlignment != value)
                    {
                        _LineAlignment = value;
                        this._HasChanged = true;
                    }
                }
            }

            public System.Drawing.FontStyle FontStyle
            {
                get { return _FontStyle; }
                set
                {
                    if (this._FontStyle != value)
                    {
                        _FontStyle = value;
                        this._HasChanged = true;
                    }
                }
            }

            public string FontName
            {
                get { return _FontName; }
                set
                {
                    if (this._FontName != value)
                    {
                        _FontName = value;
                        this._HasChanged = true;
                    }
                }
            }

            public float FontSize
            {
                get { return _FontSize; }
                set
                {
                    // The float comparison is exact, so any difference at all in the size counts
                    // as a change.
                    if (this._FontSize != value)
                    {
                        _FontSize = value;
                        this._HasChanged = true;
                    }
                }
            }

            /// <summary>
            /// Copies style, name and size through the property setters, so a font equal to the
            /// stored values raises no flag. NewFont must not be null.
            /// </summary>
            public void SetFont(System.Drawing.Font NewFont)
            {
                FontStyle = NewFont.Style;
                FontName = NewFont.Name;
                FontSize = NewFont.Size;
            }

            /// <summary>
            /// Returns null when no font name is stored. Otherwise the caller owns the new Font and
            /// must dispose it, as ShowPreview does.
            /// </summary>
            public System.Drawing.Font CreateFont()
            {
                if (string.IsNullOrEmpty(_FontName))
                {
                    return null;
                }
                return new System.Drawing.Font(_FontName, _FontSize, _FontStyle);
            }
        }
        #endregion // Class for Header/Footer
    }
}
