namespace Rescources {
    internal partial class DalvoniaRes {

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap PREF_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("PREF_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap PREF_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("PREF_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RES_OPT_ICON {
            get {
                object obj = ResourceManager.GetObject("RES_OPT_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RES_OPT_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("RES_OPT_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RES_OPT_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("RES_OPT_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RES_OPT_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("RES_OPT_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RES_OPT_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("RES_OPT_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_BUTTON {
            get {
                object obj = ResourceManager.GetObject("RESTORE_BUTTON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_BUTTON_120 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_BUTTON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_BUTTON_144 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_BUTTON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_BUTTON_168 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_BUTTON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_BUTTON_192 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_BUTTON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_BUTTON_DISABLED {
            get {
                object obj = ResourceManager.GetObject("RESTORE_BUTTON_DISABLED", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_BUTTON_DISABLED_120 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_BUTTON_DISABLED_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_BUTTON_DISABLED_144 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_BUTTON_DISABLED_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_BUTTON_DISABLED_168 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_BUTTON_DISABLED_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_BUTTON_DISABLED_192 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_BUTTON_DISABLED_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_FILES_ICON {
            get {
                object obj = ResourceManager.GetObject("RESTORE_FILES_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_FILES_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_FILES_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_FILES_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_FILES_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_FILES_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_FILES_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_FILES_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_FILES_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_ICON {
            get {
                object obj = ResourceManager.GetObject("RESTORE_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_LOADER {
            get {
                object obj = ResourceManager.GetObject("RESTORE_LOADER", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_LOADER_120 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_LOADER_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_LOADER_144 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_LOADER_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_LOADER_168 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_LOADER_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_LOADER_192 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_LOADER_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_SQL_ICON {
            get {
                object obj = ResourceManager.GetObject("RESTORE_SQL_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_SQL_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_SQL_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_SQL_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_SQL_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_SQL_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_SQL_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RESTORE_SQL_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("RESTORE_SQL_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap rLeft {
            get {
                object obj = ResourceManager.GetObject("rLeft", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap rLeft_120 {
            get {
                object obj = ResourceManager.GetObject("rLeft_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap rLeft_144 {
            get {
                object obj = ResourceManager.GetObject("rLeft_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap rLeft_168 {
            get {
                object obj = ResourceManager.GetObject("rLeft_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap rLeft_192 {
            get {
                object obj = ResourceManager.GetObject("rLeft_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap rRight {
            get {
                object obj = ResourceManager.GetObject("rRight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap rRight_120 {
            get {
                object obj = ResourceManager.GetObject("rRight_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap rRight_144 {
            get {
                object obj = ResourceManager.GetObject("rRight_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap rRight_168 {
            get {
                object obj = ResourceManager.GetObject("rRight_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap rRight_192 {
            get {
                object obj = ResourceManager.GetObject("rRight_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SCHEDULE_ICON {
            get {
                object obj = ResourceManager.GetObject("SCHEDULE_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SCHEDULE_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("SCHEDULE_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SCHEDULE_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("SCHEDULE_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SCHEDULE_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("SCHEDULE_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SCHEDULE_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("SCHEDULE_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SCHEDULE_SETTINGS_ICON {
            get {
                object obj = ResourceManager.GetObject("SCHEDULE_SETTINGS_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SCHEDULE_SETTINGS_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("SCHEDULE_SETTINGS_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SCHEDULE_SETTINGS_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("SCHEDULE_SETTINGS_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SCHEDULE_SETTINGS_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("SCHEDULE_SETTINGS_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SCHEDULE_SETTINGS_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("SCHEDULE_SETTINGS_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SECURITY_ICON {
            get {
                object obj = ResourceManager.GetObject("SECURITY_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SECURITY_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("SECURITY_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SECURITY_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("SECURITY_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SECURITY_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("SECURITY_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SECURITY_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("SECURITY_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SERVER_NAME_ICON {
            get {
                object obj = ResourceManager.GetObject("SERVER_NAME_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SERVER_NAME_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("SERVER_NAME_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SERVER_NAME_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("SERVER_NAME_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SERVER_NAME_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("SERVER_NAME_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SERVER_NAME_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("SERVER_NAME_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SETTINGS_BLUE_ICON {
            get {
                object obj = ResourceManager.GetObject("SETTINGS_BLUE_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SETTINGS_BLUE_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("SETTINGS_BLUE_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SETTINGS_BLUE_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("SETTINGS_BLUE_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SETTINGS_BLUE_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("SETTINGS_BLUE_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SETTINGS_BLUE_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("SETTINGS_BLUE_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SETTINGS_ICON {
            get {
                object obj = ResourceManager.GetObject("SETTINGS_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SETTINGS_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("SETTINGS_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SETTINGS_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("SETTINGS_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SETTINGS_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("SETTINGS_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SETTINGS_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("SETTINGS_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIGNIN_FORGOT_PASS {
            get {
                object obj = ResourceManager.GetObject("SIGNIN_FORGOT_PASS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIGNIN_FORGOT_PASS_120 {
            get {
                object obj = ResourceManager.GetObject("SIGNIN_FORGOT_PASS_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIGNIN_FORGOT_PASS_144 {
            get {
                object obj = ResourceManager.GetObject("SIGNIN_FORGOT_PASS_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIGNIN_FORGOT_PASS_168 {
            get {
                object obj = ResourceManager.GetObject("SIGNIN_FORGOT_PASS_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIGNIN_FORGOT_PASS_192 {
            get {
                object obj = ResourceManager.GetObject("SIGNIN_FORGOT_PASS_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIGNIN_MINI_LOADER {
            get {
                object obj = ResourceManager.GetObject("SIGNIN_MINI_LOADER", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIGNIN_MINI_LOADER_120 {
            get {
                object obj = ResourceManager.GetObject("SIGNIN_MINI_LOADER_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIGNIN_MINI_LOADER_144 {
            get {
                object obj = ResourceManager.GetObject("SIGNIN_MINI_LOADER_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIGNIN_MINI_LOADER_168 {
            get {
                object obj = ResourceManager.GetObject("SIGNIN_MINI_LOADER_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIGNIN_MINI_LOADER_192 {
            get {
                object obj = ResourceManager.GetObject("SIGNIN_MINI_LOADER_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIGNUP_GEAR {
            get {
                object obj = ResourceManager.GetObject("SIGNUP_GEAR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIGNUP_GEAR_120 {
            get {
                object obj = ResourceManager.GetObject("SIGNUP_GEAR_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIGNUP_GEAR_144 {
            get {
                object obj = ResourceManager.GetObject("SIGNUP_GEAR_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIGNUP_GEAR_168 {
            get {
                object obj = ResourceManager.GetObject("SIGNUP_GEAR_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIGNUP_GEAR_192 {
            get {
                object obj = ResourceManager.GetObject("SIGNUP_GEAR_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIZE_BAR_COLD_ICON {
            get {
                object obj = ResourceManager.GetObject("SIZE_BAR_COLD_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIZE_BAR_COLD_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("SIZE_BAR_COLD_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIZE_BAR_COLD_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("SIZE_BAR_COLD_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIZE_BAR_COLD_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("SIZE_BAR_COLD_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIZE_BAR_COLD_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("SIZE_BAR_COLD_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIZE_BAR_ICON {
            get {
                object obj = ResourceManager.GetObject("SIZE_BAR_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIZE_BAR_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("SIZE_BAR_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIZE_BAR_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("SIZE_BAR_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIZE_BAR_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("SIZE_BAR_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SIZE_BAR_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("SIZE_BAR_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SMART_SELECTIONG_BACK_DISABLED {
            get {
                object obj = ResourceManager.GetObject("SMART_SELECTIONG_BACK_DISABLED", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SMART_SELECTIONG_BACK_DISABLED_120 {
            get {
                object obj = ResourceManager.GetObject("SMART_SELECTIONG_BACK_DISABLED_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SMART_SELECTIONG_BACK_DISABLED_144 {
            get {
                object obj = ResourceManager.GetObject("SMART_SELECTIONG_BACK_DISABLED_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SMART_SELECTIONG_BACK_DISABLED_168 {
            get {
                object obj = ResourceManager.GetObject("SMART_SELECTIONG_BACK_DISABLED_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SMART_SELECTIONG_BACK_DISABLED_192 {
            get {
                object obj = ResourceManager.GetObject("SMART_SELECTIONG_BACK_DISABLED_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SQL_DASHBOARD_BLUE_ICON {
            get {
                object obj = ResourceManager.GetObject("SQL_DASHBOARD_BLUE_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SQL_DASHBOARD_BLUE_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("SQL_DASHBOARD_BLUE_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SQL_DASHBOARD_BLUE_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("SQL_DASHBOARD_BLUE_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SQL_DASHBOARD_BLUE_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("SQL_DASHBOARD_BLUE_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SQL_DASHBOARD_BLUE_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("SQL_DASHBOARD_BLUE_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SQL_DASHBOARD_ICON {
            get {
                object obj = ResourceManager.GetObject("SQL_DASHBOARD_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SQL_DASHBOARD_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("SQL_DASHBOARD_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SQL_DASHBOARD_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("SQL_DASHBOARD_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SQL_DASHBOARD_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("SQL_DASHBOARD_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SQL_DASHBOARD_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("SQL_DASHBOARD_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_BOOKMARKS {
            get {
                object obj = ResourceManager.GetObject("SS_BOOKMARKS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_BOOKMARKS_120 {
            get {
                object obj = ResourceManager.GetObject("SS_BOOKMARKS_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_BOOKMARKS_144 {
            get {
                object obj = ResourceManager.GetObject("SS_BOOKMARKS_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_BOOKMARKS_168 {
            get {
                object obj = ResourceManager.GetObject("SS_BOOKMARKS_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_BOOKMARKS_192 {
            get {
                object obj = ResourceManager.GetObject("SS_BOOKMARKS_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_DESKTOP {
            get {
                object obj = ResourceManager.GetObject("SS_DESKTOP", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_DESKTOP_120 {
            get {
                object obj = ResourceManager.GetObject("SS_DESKTOP_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_DESKTOP_144 {
            get {
                object obj = ResourceManager.GetObject("SS_DESKTOP_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_DESKTOP_168 {
            get {
                object obj = ResourceManager.GetObject("SS_DESKTOP_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_DESKTOP_192 {
            get {
                object obj = ResourceManager.GetObject("SS_DESKTOP_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_DOCUMENTS {
            get {
                object obj = ResourceManager.GetObject("SS_DOCUMENTS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_DOCUMENTS_120 {
            get {
                object obj = ResourceManager.GetObject("SS_DOCUMENTS_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_DOCUMENTS_144 {
            get {
                object obj = ResourceManager.GetObject("SS_DOCUMENTS_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_DOCUMENTS_168 {
            get {
                object obj = ResourceManager.GetObject("SS_DOCUMENTS_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_DOCUMENTS_192 {
            get {
                object obj = ResourceManager.GetObject("SS_DOCUMENTS_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_EBOOKS {
            get {
                object obj = ResourceManager.GetObject("SS_EBOOKS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_EBOOKS_120 {
            get {
                object obj = ResourceManager.GetObject("SS_EBOOKS_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_EBOOKS_144 {
            get {
                object obj = ResourceManager.GetObject("SS_EBOOKS_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_EBOOKS_168 {
            get {
                object obj = ResourceManager.GetObject("SS_EBOOKS_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_EBOOKS_192 {
            get {
                object obj = ResourceManager.GetObject("SS_EBOOKS_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_FINC {
            get {
                object obj = ResourceManager.GetObject("SS_FINC", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_FINC_120 {
            get {
                object obj = ResourceManager.GetObject("SS_FINC_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_FINC_144 {
            get {
                object obj = ResourceManager.GetObject("SS_FINC_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SS_FINC_168 {
            get {
                object obj = ResourceManager.GetObject("SS_FINC_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
