/*
 * Builds SQL select fragments for the CONTACTS table and caches each in a static field after its
 * first call. The free-column list keeps only the columns the permission controller lets the user
 * read, and the contact-type CASE maps short names to names from the contact module. Both of these
 * register a handler that clears their caches when a unit of work closes, so the next call builds
 * them again. The time and cost fragment depends only on resource captions and is never cleared.
 */
using System;
using System.Text;
using System.Linq;
using Gardatra.APUtil;
using Gardatra.Common;
using Gardatra.Common.Permissions;
using Gardatra.Common.Permissions.Interfaces;
using Gardatra.Common.UnitOfWorkManagement;
using Gardatra.DataView.Properties;
using APDatabaseLib;
using APContactModuleLib;

namespace Gardatra.DataView
{
	public static class ContactsSqlBuilder
	{
		#region Private Members

		/// <summary>
		/// Cached fragments; null or empty means the next call rebuilds the fragment.
		/// </summary>
		private static string 	_ContactArt;
		private static string 	_ContactFree;
		private static string 	_ContactTime;

		#endregion
		#region Public Methods

		/// <summary>
		/// Lists the readable free columns A to D as "[CONTACTS].[logical] as [user name]", joined
		/// by commas. A closing bracket in a display name is doubled so the alias stays valid. Each
		/// field definition is released inside the loop, and the shared definitions are released
		/// afterwards.
		/// </summary>
		public static string GetSqlForContactFree()
		{
			if(String.IsNullOrEmpty(_ContactFree))
			{
				SubscribeCloseEvent();

				bool columnAdded = false;
				StringBuilder sqlBuilder = new StringBuilder();
				IPermissionController permissionController = GardatraMain.Container.ResolveType<IPermissionController>();
				IDatabasePermissionController databasePermissionController = permissionController.GetPrimaryDatabasePermissionController();
				APDatabaseManagerModuleLib.IAPDatabaseManager dbManager = APModules.GetModule(null, APModules.ModTYPE.APSTDMOD_ModDatabaseManager) as APDatabaseManagerModuleLib.IAPDatabaseManager;
				IAPDatabaseEngine dbEngine = dbManager.GetDatabaseEngine();
				IAPTableDef contactTableDef = dbEngine.TableDefinitions.GetTableDefByName(",CONTACTS");

				// The condition cColumn < 'E' stops after 'D', so at most four columns are
				// checked.
				for (char cColumn = 'A'; cColumn < 'E'; cColumn++)
				{
					IAPFieldDef free = contactTableDef.FieldDefinions.GetFieldDefByName(",CONTACTFREE" + cColumn);
					ColumnRight right = databasePermissionController.GetColumnRight(free.ID, "CONTACTS",false);
					if((right&ColumnRight.CanRead) == ColumnRight.CanRead)
					{
						if (columnAdded)
							sqlBuilder.Append(",");

						sqlBuilder.AppendFormat("[CONTACTS].[{0}] as [{1}]", free.LogicalName, (free.UserLevelName ?? string.Empty).Replace("]", "]]"));
						columnAdded = true;

					}

					APModules.SafeReleaseObject(free);
				}
				APModules.SafeReleaseObject(contactTableDef);
				APModules.SafeReleaseObject(dbEngine);
				APModules.SafeReleaseObject(dbManager);

				_ContactFree = sqlBuilder.ToString();
				if (String.IsNullOrEmpty(_ContactFree))
				{
					// When no column is readable, a single placeholder column keeps the select
					// list non-empty.
					_ContactFree = "'' AS [ ]";
				}
			}
			return _ContactFree;
		}

		/// <summary>
		/// The CASE rounds each time up to the next multiple of 60 before dividing. Example: 125
		/// gives (60 - 5 + 125) / 60 = 3, while 120 divides evenly to 2. Costs are cast to
		/// decimal(10,2) and summed into a total column.
		/// </summary>
		public static string GetSqlForContactTime()
		{
			if (String.IsNullOrEmpty(_ContactTime))
			{
				_ContactTime = 
					string.Format("CASE WHEN ([CONTACTS].[PHONETIME] % 60)=0 THEN [CONTACTS].[PHONETIME]/60 ELSE (60-([CONTACTS].[PHONETIME] % 60) + [CONTACTS].[PHONETIME]) /60 END AS [{0}] ,\r\n\t   CAST ([CONTACTS].[PHONECOSTS0] AS decimal (10,2)) AS [{1}],\r\n\t   CASE WHEN ([CONTACTS].[WORKTIME] % 60)=0 THEN [CONTACTS].[WORKTIME]/60 ELSE (60-([CONTACTS].[WORKTIME] % 60) + [CONTACTS].[WORKTIME]) /60 END AS [{2}] ,\r\n\t   CAST ([CONTACTS].[WORKCOSTS0] AS decimal (10,2)) AS [{3}],\r\n\t   CAST ([CONTACTS].[FIXCOSTS0] AS decimal (10,2)) AS [{4}],\r\n\t   CAST ([CONTACTS].[PHONECOSTS0] AS decimal (10,2)) + CAST ([CONTACTS].[WORKCOSTS0] AS decimal (10,2)) + CAST ([CONTACTS].[FIXCOSTS0] AS decimal (10,2)) AS [{5}]",
						Resources.ColPhoneTime, Resources.ColPhoneCost, Resources.ColWorkTime, Resources.ColWorkCost, Resources.ColFixCosts, Resources.ColCosts);
			}
			return _ContactTime;
		}

		public static string GetSqlForContactArt()
		{
			if (String.IsNullOrEmpty(_ContactArt))
			{
				SubscribeCloseEvent();

				StringBuilder contactArtSelect = new StringBuilder("CASE [CONTACTS].[ART] \r\n");
				IAPContactManager contactManager = new APContactManagerClass();
				IAPContactTypes apContactTypes = contactManager.ContactTypes;
				IAPContactType apContactType = null;
				try
				{
					int count = apContactTypes.Count;
					// The contact-type collection is indexed from 1, hence i + 1. Each type is
					// released at once and the variable is nulled so the finally block does not
					// release it twice.
					for (int i = 0; i < count; i++)
					{
						apContactType = apContactTypes[i + 1];
						// Single quotes are doubled so names containing apostrophes stay valid SQL
						// literals.
						contactArtSelect.AppendFormat("  WHEN '{0}' THEN '{1}'\r\n", 
						                              (apContactType.ShortName ?? string.Empty).Replace("'", "''"), 
						                              apContactType.Name.Replace("'", "''"));
						APModules.SafeReleaseObject(apContactType);
						apContactType = null;
					}

					contactArtSelect.AppendFormat("ELSE [CONTACTS].[ART]  END AS [{0}] ", Properties.Resources.ContactType);
					_ContactArt = contactArtSelect.ToString();
				}
				catch (Exception e)
				{
					GardatraMain.Logger.Error("GetSqlForContactArt", e);
					// On failure the raw ART column is used instead, and this fallback is cached
					// like a normal result.
					_ContactArt = "[CONTACTS].[ART] AS ART";
				}
				finally
				{
					// A type the loop stopped at is released here too.
					APModules.SafeReleaseObject(apContactType);
					APModules.SafeReleaseObject(apContactTypes);
					APModules.SafeReleaseObject(contactManager);
				}
			}
			return _ContactArt;			
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Removing before adding keeps at most one registration, even though both builders call
		/// this.
		/// </summary>
		private static void SubscribeCloseEvent()
		{
			GardatraMain.UnitOfWorkProvider.UnitOfWorkClosed -= UnitOfWorkProvider_UnitOfWorkClosed;
			GardatraMain.UnitOfWorkProvider.UnitOfWorkClosed += UnitOfWorkProvider_UnitOfWorkClosed;
		}
		/// <summary>
		/// Clears the permission- and module-dependent caches and unsubscribes; the next build call
		/// subscribes again.
		/// </summary>
		static void UnitOfWorkProvider_UnitOfWorkClosed(object sender, UnitOfWorkClosedEventArgs e)
		{
			_ContactArt = null;
			_ContactFree = null;
			GardatraMain.UnitOfWorkProvider.UnitOfWorkClosed -= UnitOfWorkProvider_UnitOfWorkClosed;
		}
		#endregion
	}
}
