/*
 * Caches the current user's short name, long name and user directory in static fields, fetched on
 * first access from the security module and the module manager. The long name is filled only as a
 * side effect of reading UserShortName, which is why UserLongName reads that property first.
 * CurrentUserDir appends the short name and a backslash to the module manager's user directory.
 * Within this class the cached values are never reset.
 */
using Gardatra.Security;
using Gardatra.APUtil;

namespace Gardatra.DataView
{
	internal class Status
	{
		private static string _UserShortName;

        public static string UserShortName
        {
            get
            {
                IAPSecNew security;

                if (_UserShortName == null)
                {
                    security = APModules.GetModule(null, APModules.ModTYPE.ModSEC) as IAPSecNew;
                    _UserShortName = security.CurrentUser.ShortName;
                    _UserLongName = security.CurrentUser.LongName;
                    APModules.SafeReleaseObject(security);
                }
                return _UserShortName;
            }
        }

		private static string _UserLongName;

        public static string UserLongName
        {
            get
            {
                if (_UserShortName == null)
                {
                    _ = Status.UserShortName;
                }
                return _UserLongName;
            }
        }

        private static string _CurrentUserDir;
        public static string CurrentUserDir
        {
            get
            {
                if (_CurrentUserDir == null)
                {
                    _CurrentUserDir = APModules.ModuleManager.UserDirectory;
                    _CurrentUserDir = _CurrentUserDir + UserShortName + "\\";
                }
                return _CurrentUserDir;
            }
        }
    }
}
