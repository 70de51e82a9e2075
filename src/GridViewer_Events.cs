using System;
using System.Windows.Forms;

using Gardatra.APUtil;
using APDatabaseManagerModuleLib;

using DevExpress.Utils;

using Gardatra.Common;

using Gardatra.DataView.Helper;

namespace Gardatra.DataView
{
    public partial class GridViewer
    {
        /// <summary>
        /// Triggers the GridViewer control to change the focus on the non (or new) selected grid line. 
        /// The Gardatra.DataView.GridViewer.OnBindSubData method will be called
        /// </summary>
        private void gridView1_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            // Focus events raised during LoadLayout or AddToQuery are ignored to avoid binding
            // twice.
            if (_LoadLayoutRunning)
                return;

            if (_Item == null || _ConManager == null || e.FocusedRowHandle == int.MinValue || string.IsNullOrEmpty(_Item.SubKey) || gridView1.FocusedRowHandle < 0) 
            {
                OnBindSubData(false);
            }
            else
            {
                // The detail layout is saved before the rebind and restored after it, so column
                // changes carry over from one row to the next.
                SaveSubLayout();
                OnBindSubData(false);
                RefreshSubLayout();
            }
        }

        #region GridView Event
        /// <summary>
        /// After group event we must expand all grid groups
        /// otherwise only small parts of the rows will be visible (see FormatInfo data)
        /// </summary>
        private void gridView1_EndGrouping(object sender, EventArgs e)
        {
            // Expects _Item to be set. The item's GroupingExpand decides whether groups open or
            // close after each regrouping.
            if (_Item.Format.GroupingExpand == true)
                (sender as DevExpress.XtraGrid.Views.Grid.GridView).ExpandAllGroups();
            else 
                (sender as DevExpress.XtraGrid.Views.Grid.GridView).CollapseAllGroups();
        }

        /// <summary>
        /// If grid view gets focus we have to release the current single record
        /// and need to reload new data 
        /// otherwise the new address records old material will lost
        /// </summary>
        private void gridView1_GotFocus(object sender, EventArgs e)
        {
            if (_Item == null)
                return;

            if (_Item.Format.SaveDataOnSetFocus)
            {
               IAPDatabaseManager _DBManager = APModules.GetModule(null, APModules.ModTYPE.APDatabaseManagerModule) as IAPDatabaseManager;
               IAPSingleRecord _ASingleRec = _DBManager.GetCurrentSingleRecordByName(",ADDRESSES");

               // Required input checks are switched off only while the changed address is saved,
               // so a partly filled record can still be committed.
               if (_ASingleRec.AnyFieldChanged == true)
               {
                   _DBManager.GetRecordSet(_DBManager.GetTableIndex(",ADDRESSES")).IgnoreRequireInputFields = true;
                   try
                   {
                       _ASingleRec.SaveDataEx(APDatabaseLib.APUpdateFlags.Commit | APDatabaseLib.APUpdateFlags.PostProcess, APSingleRecordUpdateFlags.FireGridReset);
                   }
                   finally
                   {
                       _DBManager.GetRecordSet(_DBManager.GetTableIndex(",ADDRESSES")).IgnoreRequireInputFields = false;
                   }
               }
            
            }

            if (_Item.Format.ReLoadOnSetFocus == true)
            {
                ReloadData();
            }
        }
        #endregion

        internal void ButtonPressed(string name)
        {
            object dataRow = gridView1.GetRow(gridView1.FocusedRowHandle);

            if(null != _Item.DmsSearchItem &&
               dataRow is Common.DocumentManagement.ISearchResultItem)
            {
                DmsHelper.ExecuteCommand(dataRow as Common.DocumentManagement.ISearchResultItem, name);
            }
        }
    }
}
