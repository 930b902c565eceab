using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using System.Collections;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;

namespace TorsaNor.ScormContentPlayer.Logic.Utilities
{
    public static class XApiFileStoreHelper
    {
        /// <summary>
        /// Determines if xAPI table contain documents or statements by checking if either table is empty.
        /// If one is found to not be empty, the method returns true.
        /// </summary>
        /// <returns>True if XApi documents or statements found; false otherwise.</returns>
        public static bool HasXApiDocumentsOrStatements()
        {
            // Statements are checked first; the documents table is queried only if statements is
            // empty.
            return (!VerifyEmpty(TinCanConstants.STATEMENTS_TABLE) ||
                    !VerifyEmpty(TinCanConstants.DOCUMENTS_TABLE));
        }

        private static bool VerifyEmpty(string tableName)
        {
            SchemaUpgradeEnvironment env = UpgradeFacilities.Instance.Source.ForTable(tableName);
            // A missing table counts as empty, so this works before the xAPI tables exist.
            if (!env.CreateSchemaDiscoverer().DoesTableExist(tableName))
            {
                return true;
            }
            // The table name comes from TinCanConstants, not from user input; the schema prefix
            // comes from the environment configuration.
            string sql = "SELECT COUNT(*) FROM " + env.Config.SchemaPrefix + tableName;
            return (env.CreateDataHelper().ExecuteSQLReturnInt(sql, new ArrayList()) == 0);
        }
    }
}
