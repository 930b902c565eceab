/*
 * Binds the errors DataImportBase.GetErrors finds in the import staging table kept in session to
 * the repeater; without a staging table in session, nothing is bound.
 */
using System;
using System.Data;
using BrasaRa.DataObjects.DBImport;
using BrasaRa.WebComponents;

namespace BrasaRa {
    public partial class AdminDataImportErrorWindow : SS_BasePage {
        protected override void OnLoad( EventArgs e ) {
            base.OnLoad( e );
            var stagingTable = Session["ImportStagingData"] as DataTable;
            if ( stagingTable == null ) {
                return;
            }
            rptValidationErrors.DataSource = DataImportBase.GetErrors( stagingTable );
            rptValidationErrors.DataBind();
        }
    }
}
