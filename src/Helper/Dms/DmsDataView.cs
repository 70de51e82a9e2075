/*
 * A COM-visible data pane. Its parameterless constructor, which COM creation uses, binds it to the
 * DMS unless the running application is the ERP; the other constructor passes the flag to the
 * base.
 */
namespace Gardatra.DataView.Helper.Dms
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [ProgId("DataView.DmsDataView")]
    [Guid("A07A5E25-1AD2-40D3-B5F1-D126659BC059")]
    public class DmsDataView : DataPane
    {
        public DmsDataView(bool isBindToErp)
            : base(isBindToErp)
        {
        }

        public DmsDataView()
        {
            if (Common.GardatraMain.ApplicationType != Common.APApplicationType.Erp)
            {
                BindToDms();
            }
        }
    }
}
