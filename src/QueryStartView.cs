/*
 * A user control that shows two counts from DataPane.QueryInfo and otherwise implements
 * IDataController with members that do nothing or return empty values. The counts are refreshed
 * and written to the labels when LoadLayout is called and after the button click.
 */
#region

using System;
using DevExpress.XtraEditors;

#endregion

namespace Gardatra.DataView
{
    public partial class QueryStartView : XtraUserControl, IDataController
    {
        public QueryStartView()
        {
            this.InitializeComponent();
        }

        private void QueryStartView_Load(object sender, EventArgs e)
        {
        }

        private void labelControl1_Click(object sender, EventArgs e)
        {
        }

        #region IDisplayable Members

        public void SaveLayout()
        {
        }

        /// <summary>
        /// The arguments are ignored; each call refreshes QueryInfo before its counts are read.
        /// </summary>
        public void LoadLayout(Gardatra.DataView.GroupsAndItems.Item item, ConnectionManager connectionManager, string key, Gardatra.DataView.Header.Filter filter)
        {
            DataPane.QueryInfo.Refresh();
            this.DisplayQueryValues();
        }

        public void Show(bool Enable)
        {
            this.Visible = Enable;
        }

        #endregion
        #region IDataController Members

        public void OnKeyChanged(string key)
        {
        }

        public void AddToQuery()
        {
        }

        /// <summary>
        /// The labels show the counts as plain ToString output, with no formatting.
        /// </summary>
        private void DisplayQueryValues()
        {
            this.lblWawiCount.Text = DataPane.QueryInfo.QueryWawiCount.ToString();
            this.lblQueryCount.Text = DataPane.QueryInfo.QueryCount.ToString();
        }


        /// <summary>
        /// The view offers no header settings, print layouts or filter table: this returns
        /// HeaderInfo.None, HasPrintLayouts is false and GetFilterTableName returns null.
        /// </summary>
        public HeaderInfo GetHeaderDisplaySettings(Gardatra.DataView.GroupsAndItems.Item item, Gardatra.DataView.ConnectionManager
         connectionManager)
        {
            return HeaderInfo.None;
        }

        public bool HasPrintLayouts
        {
            get { return false; }
        }

        private void simpleButton1_Click(object sender, EventArgs e)
        {

            uint WM_COMMAND = 0x111;
            UIntPtr WParam = new UIntPtr(45729);

            // SendMessage blocks until the main window has handled the WM_COMMAND, so the refresh
            // below reads the counts after that command has run.
            SendMessage((IntPtr)Gardatra.APUtil.APModules.MainWindow.Handle.ToInt32(), WM_COMMAND, WParam, new IntPtr(0));

            DataPane.QueryInfo.Refresh();
            this.DisplayQueryValues();
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
        extern static bool SendMessage(IntPtr handleToWindow, uint Message, UIntPtr wParam, IntPtr lParam);

        
        #endregion

        #region IDataController Members


        public void FilterChanged(Gardatra.DataView.Header.Filter newFilter)
        {
        }

        #endregion
        #region IDataController Members


        public void ResetSettings()
        {
        }

        #endregion        

        #region IDataController Members

        public void Export()
        {
        }

        public void SimplePrint()
        {
        }

        public void LayoutPrint(string layout)
        {
        }

        public void ChartFormat()
        {
        }

        public void ReloadData()
        {
        }

        public string GetFilterTableName()
        {
            return null;
        }



        public void LayoutPrintDelete()
        {
        }

        public void ShowPreview(bool onOff)
        {
            //NoOp.
        }


        #endregion
    }
}
