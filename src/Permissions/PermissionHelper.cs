/*
 * Rewrites a SQL SELECT so that column references the current user has no right to read become
 * Null. ConvertSQL stores the primary database permission controller and the database engine in
 * fields, splits the statement at its first FROM, and runs two regex replacements over the part
 * before it. Each match goes through CheckColumnRights, which relies on those fields being set.
 * The FROM part and everything after it pass through unchanged, and the engine and manager are
 * released in finally.
 */
using System;
using System.Text.RegularExpressions;
using Gardatra.APUtil;
using Gardatra.Common;
using Gardatra.Common.Permissions;
using Gardatra.Common.Permissions.Interfaces;

namespace Gardatra.DataView.Permissions
{
    internal class PermissionHelper
    {
        private IDatabasePermissionController DBPermController;
        private APDatabaseLib.IAPDatabaseEngine DBEngine;
        private APDatabaseManagerModuleLib.IAPDatabaseManager DBMan;

        public PermissionHelper()
        {
            
        }

        public string ConvertSQL(string sqlSelect)
        {
            // A null statement returns null before any permission or database object is fetched.
            if (sqlSelect == null) return null;

            try
            {
                //---- Laden der DBPermissions
                var permController = GardatraMain.Container.ResolveType<IPermissionController>();
                DBPermController = permController.GetPrimaryDatabasePermissionController();

                DBMan = APModules.GetModule(null, APModules.ModTYPE.APMOD_DATABASE_MANAGER)
                                as APDatabaseManagerModuleLib.IAPDatabaseManager;
                DBEngine = DBMan.GetDatabaseEngine();

                // Splits at the first word "FROM" outside [names] and 'strings', ignoring case;
                // without one the statement is returned as is.
                Match fromMatch = Regex.Match(sqlSelect, "\\[[^\\]]*]|'[^']*'|\\b(FROM)\\b", RegexOptions.IgnoreCase);
                while (fromMatch.Success && !fromMatch.Groups[1].Success)
                {
                    fromMatch = fromMatch.NextMatch();
                }
                int fromposition = fromMatch.Success ? fromMatch.Index : -1;

                if (fromposition != -1)
                {
                    string selectpart = sqlSelect.Substring(0, fromposition);
                    string frompart = sqlSelect.Substring(fromposition, sqlSelect.Length - fromposition);

                    Regex rxCase = new Regex(
                        "CASE \\[(.+?)]\\.\\[(.+?)] WHEN 1.17549435E-30 THEN NULL ELSE \\[(.+?)]\\.\\[(.+?)] END",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);

                    // The CASE pattern runs first so a whole CASE expression is replaced by one
                    // Null; its groups 1 and 2 are the column right after CASE, so only that
                    // column's right decides. A CASE left unchanged has its column references
                    // checked one by one by the field pass below.
                    selectpart = rxCase.Replace(selectpart, (match => CheckColumnRights(match, ReplacementCase.ReplaceCase)));

                    Regex rxField = new Regex("\\[([^\\]]+)]\\.\\[([^\\]]+)]",
                       RegexOptions.IgnoreCase | RegexOptions.Singleline);


                    // Example: with no right on Price, "SELECT [Orders].[Price] FROM Orders"
                    // becomes "SELECT  Null  " followed by "FROM Orders".
                    selectpart = rxField.Replace(selectpart, (match => CheckColumnRights(match, ReplacementCase.ReplaceField)));

                    return selectpart + frompart;

                }
                else
                {
                    return sqlSelect;
                }
            }
            catch (Exception ex)
            {
                GardatraMain.Logger.Error("Error Converting SQL-Permissionstring " + sqlSelect, ex);

                // The error is logged together with the statement and rethrown; the finally block
                // still releases the engine and manager.
                throw;
            }
            finally
            {
                APModules.SafeReleaseObject(DBEngine);
                APModules.SafeReleaseObject(DBMan);
            }


        }

        /// <summary>
        /// Returns the matched text unchanged unless table and field are both found in the engine's
        /// definitions and the controller reports ColumnRight.None for the field; any other right,
        /// or a missing table or field, keeps the reference. Every switch branch yields the same
        /// padded Null.
        /// </summary>
        private string CheckColumnRights(Match theMatch, ReplacementCase replacementCase)
        {
            string replacementString = theMatch.Value;

            string tablename = theMatch.Groups[1].Value.Trim();
            string fieldname = theMatch.Groups[2].Value.Trim();

            if (!string.IsNullOrEmpty(tablename) && !string.IsNullOrEmpty(fieldname))
            {
                //---- Now, we know the column we want to check.
                // So, we check the Rights.
                APDatabaseLib.IAPTableDef tabdef = DBEngine.TableDefinitions.GetTableDefByName("," + tablename);
                if (tabdef != null)
                {
                    APDatabaseLib.IAPFieldDef fielddef = tabdef.FieldDefinions.GetFieldDefByName("," + fieldname);
                    if (fielddef != null && DBPermController.GetColumnRight(fielddef.ID, tablename, false) == ColumnRight.None)
                    {
                        switch (replacementCase)
                        {
                            case ReplacementCase.ReplaceField:
                                replacementString = string.Format(" {0} ", "Null");
                                break;
                            case ReplacementCase.ReplaceCase:
                                replacementString = string.Format(" {0} ", "Null");
                                break;
                            default:
                                replacementString = string.Format(" {0} ", "Null");
                                break;
                        }
                    }
                    // Field and table definitions are released after each match, whether or not a
                    // replacement was made.
                    APModules.SafeReleaseObject(fielddef);
                }
                APModules.SafeReleaseObject(tabdef);
            }
            
            return replacementString;
        }


        private enum ReplacementCase
        {
            ReplaceField,
            ReplaceCase
        }

    }
}
