namespace Rescources {
    internal partial class DalvoniaRes {

        internal static System.Drawing.Icon ICO_DALVONIA_ANIM9_144 {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_ANIM9_144", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_ANIM9_168 {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_ANIM9_168", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_ANIM9_192 {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_ANIM9_192", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_EXCL {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_EXCL", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_EXCL_120 {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_EXCL_120", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_EXCL_144 {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_EXCL_144", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_EXCL_168 {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_EXCL_168", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_EXCL_192 {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_EXCL_192", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_PAUSE {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_PAUSE", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_PAUSE_120 {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_PAUSE_120", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_PAUSE_144 {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_PAUSE_144", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_PAUSE_168 {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_PAUSE_168", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_PAUSE_192 {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_PAUSE_192", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_PROTECTED {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_PROTECTED", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_PROTECTED_120 {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_PROTECTED_120", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_PROTECTED_144 {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_PROTECTED_144", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_PROTECTED_168 {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_PROTECTED_168", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_DALVONIA_PROTECTED_192 {
            get {
                object obj = ResourceManager.GetObject("ICO_DALVONIA_PROTECTED_192", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_BACK_120 {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_144 {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_168 {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_192 {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_DISABLED {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_DISABLED", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_DISABLED_120 {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_DISABLED_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_DISABLED_144 {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_DISABLED_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_DISABLED_168 {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_DISABLED_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_DISABLED_192 {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_DISABLED_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_SMALL {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_SMALL", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_SMALL_120 {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_SMALL_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_SMALL_144 {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_SMALL_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_SMALL_168 {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_SMALL_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_SMALL_192 {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_SMALL_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_BACK_SMALL_DISABLED {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_SMALL_DISABLED", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_SMALL_DISABLED_120 {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_SMALL_DISABLED_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_SMALL_DISABLED_144 {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_SMALL_DISABLED_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_SMALL_DISABLED_168 {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_SMALL_DISABLED_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_BACK_SMALL_DISABLED_192 {
            get {
                object obj = ResourceManager.GetObject("IMG_BACK_SMALL_DISABLED_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_DONE_120 {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_144 {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_168 {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_192 {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_DISABLED {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_DISABLED", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_DISABLED_120 {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_DISABLED_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_DISABLED_144 {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_DISABLED_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_DISABLED_168 {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_DISABLED_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_DISABLED_192 {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_DISABLED_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_SMALL {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_SMALL", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_DONE_SMALL_120 {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_SMALL_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_SMALL_144 {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_SMALL_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_SMALL_168 {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_SMALL_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_SMALL_192 {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_SMALL_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_SMALL_DISABLED {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_SMALL_DISABLED", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_SMALL_DISABLED_120 {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_SMALL_DISABLED_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_SMALL_DISABLED_144 {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_SMALL_DISABLED_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_SMALL_DISABLED_168 {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_SMALL_DISABLED_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_DONE_SMALL_DISABLED_192 {
            get {
                object obj = ResourceManager.GetObject("IMG_DONE_SMALL_DISABLED_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_HELP {
            get {
                object obj = ResourceManager.GetObject("IMG_HELP", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_HELP_120 {
            get {
                object obj = ResourceManager.GetObject("IMG_HELP_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_HELP_144 {
            get {
                object obj = ResourceManager.GetObject("IMG_HELP_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_HELP_168 {
            get {
                object obj = ResourceManager.GetObject("IMG_HELP_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_HELP_192 {
            get {
                object obj = ResourceManager.GetObject("IMG_HELP_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_NEXT {
            get {
                object obj = ResourceManager.GetObject("IMG_NEXT", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_NEXT_120 {
            get {
                object obj = ResourceManager.GetObject("IMG_NEXT_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_NEXT_144 {
            get {
                object obj = ResourceManager.GetObject("IMG_NEXT_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_NEXT_168 {
            get {
                object obj = ResourceManager.GetObject("IMG_NEXT_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_NEXT_192 {
            get {
                object obj = ResourceManager.GetObject("IMG_NEXT_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_NEXT_DISABLED {
            get {
                object obj = ResourceManager.GetObject("IMG_NEXT_DISABLED", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_NEXT_DISABLED_120 {
            get {
                object obj = ResourceManager.GetObject("IMG_NEXT_DISABLED_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_NEXT_DISABLED_144 {
            get {
                object obj = ResourceManager.GetObject("IMG_NEXT_DISABLED_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_NEXT_DISABLED_168 {
            get {
                object obj = ResourceManager.GetObject("IMG_NEXT_DISABLED_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_NEXT_DISABLED_192 {
            get {
                object obj = ResourceManager.GetObject("IMG_NEXT_DISABLED_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_REFRESH {
            get {
                object obj = ResourceManager.GetObject("IMG_REFRESH", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_REFRESH_120 {
            get {
                object obj = ResourceManager.GetObject("IMG_REFRESH_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_REFRESH_144 {
            get {
                object obj = ResourceManager.GetObject("IMG_REFRESH_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_REFRESH_168 {
            get {
                object obj = ResourceManager.GetObject("IMG_REFRESH_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IMG_REFRESH_192 {
            get {
                object obj = ResourceManager.GetObject("IMG_REFRESH_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap MOB_APPS {
            get {
                object obj = ResourceManager.GetObject("MOB_APPS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MOB_APPS_120 {
            get {
                object obj = ResourceManager.GetObject("MOB_APPS_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MOB_APPS_144 {
            get {
                object obj = ResourceManager.GetObject("MOB_APPS_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MOB_APPS_168 {
            get {
                object obj = ResourceManager.GetObject("MOB_APPS_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MOB_APPS_192 {
            get {
                object obj = ResourceManager.GetObject("MOB_APPS_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap MOBILE_SETTINGS_ICON {
            get {
                object obj = ResourceManager.GetObject("MOBILE_SETTINGS_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MOBILE_SETTINGS_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("MOBILE_SETTINGS_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MOBILE_SETTINGS_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("MOBILE_SETTINGS_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MOBILE_SETTINGS_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("MOBILE_SETTINGS_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MOBILE_SETTINGS_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("MOBILE_SETTINGS_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MUSIC_ICO_LIST {
            get {
                object obj = ResourceManager.GetObject("MUSIC_ICO_LIST", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MUSIC_ICO_LIST_120 {
            get {
                object obj = ResourceManager.GetObject("MUSIC_ICO_LIST_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MUSIC_ICO_LIST_144 {
            get {
                object obj = ResourceManager.GetObject("MUSIC_ICO_LIST_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MUSIC_ICO_LIST_168 {
            get {
                object obj = ResourceManager.GetObject("MUSIC_ICO_LIST_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MUSIC_ICO_LIST_192 {
            get {
                object obj = ResourceManager.GetObject("MUSIC_ICO_LIST_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap NET_ICO_LIST {
            get {
                object obj = ResourceManager.GetObject("NET_ICO_LIST", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap NET_ICO_LIST_120 {
            get {
                object obj = ResourceManager.GetObject("NET_ICO_LIST_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap NET_ICO_LIST_144 {
            get {
                object obj = ResourceManager.GetObject("NET_ICO_LIST_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap NET_ICO_LIST_168 {
            get {
                object obj = ResourceManager.GetObject("NET_ICO_LIST_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap NET_ICO_LIST_192 {
            get {
                object obj = ResourceManager.GetObject("NET_ICO_LIST_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap OCR_BLUE_ICON {
            get {
                object obj = ResourceManager.GetObject("OCR_BLUE_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OCR_BLUE_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("OCR_BLUE_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OCR_BLUE_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("OCR_BLUE_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OCR_BLUE_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("OCR_BLUE_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OCR_BLUE_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("OCR_BLUE_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap OCR_ICON {
            get {
                object obj = ResourceManager.GetObject("OCR_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OCR_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("OCR_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OCR_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("OCR_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OCR_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("OCR_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OCR_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("OCR_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap OS_DRIVE {
            get {
                object obj = ResourceManager.GetObject("OS_DRIVE", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OS_DRIVE_120 {
            get {
                object obj = ResourceManager.GetObject("OS_DRIVE_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OS_DRIVE_144 {
            get {
                object obj = ResourceManager.GetObject("OS_DRIVE_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OS_DRIVE_168 {
            get {
                object obj = ResourceManager.GetObject("OS_DRIVE_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OS_DRIVE_192 {
            get {
                object obj = ResourceManager.GetObject("OS_DRIVE_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap PAGE_TITLE_DATABASE_ICON {
            get {
                object obj = ResourceManager.GetObject("PAGE_TITLE_DATABASE_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PAGE_TITLE_DATABASE_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("PAGE_TITLE_DATABASE_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PAGE_TITLE_DATABASE_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("PAGE_TITLE_DATABASE_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PAGE_TITLE_DATABASE_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("PAGE_TITLE_DATABASE_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PAGE_TITLE_DATABASE_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("PAGE_TITLE_DATABASE_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap PERFORMANCE_SETTINGS_ICON {
            get {
                object obj = ResourceManager.GetObject("PERFORMANCE_SETTINGS_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PERFORMANCE_SETTINGS_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("PERFORMANCE_SETTINGS_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PERFORMANCE_SETTINGS_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("PERFORMANCE_SETTINGS_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PERFORMANCE_SETTINGS_ICON_168 {
            get {
                object obj = ResourceManager.GetObject("PERFORMANCE_SETTINGS_ICON_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PERFORMANCE_SETTINGS_ICON_192 {
            get {
                object obj = ResourceManager.GetObject("PERFORMANCE_SETTINGS_ICON_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap PIC_ICO_LIST {
            get {
                object obj = ResourceManager.GetObject("PIC_ICO_LIST", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PIC_ICO_LIST_120 {
            get {
                object obj = ResourceManager.GetObject("PIC_ICO_LIST_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PIC_ICO_LIST_144 {
            get {
                object obj = ResourceManager.GetObject("PIC_ICO_LIST_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PIC_ICO_LIST_168 {
            get {
                object obj = ResourceManager.GetObject("PIC_ICO_LIST_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PIC_ICO_LIST_192 {
            get {
                object obj = ResourceManager.GetObject("PIC_ICO_LIST_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap POPUP_ERROR {
            get {
                object obj = ResourceManager.GetObject("POPUP_ERROR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap POPUP_ERROR_120 {
            get {
                object obj = ResourceManager.GetObject("POPUP_ERROR_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap POPUP_ERROR_144 {
            get {
                object obj = ResourceManager.GetObject("POPUP_ERROR_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap POPUP_ERROR_168 {
            get {
                object obj = ResourceManager.GetObject("POPUP_ERROR_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap POPUP_ERROR_192 {
            get {
                object obj = ResourceManager.GetObject("POPUP_ERROR_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap POPUP_WARNING {
            get {
                object obj = ResourceManager.GetObject("POPUP_WARNING", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap POPUP_WARNING_120 {
            get {
                object obj = ResourceManager.GetObject("POPUP_WARNING_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap POPUP_WARNING_144 {
            get {
                object obj = ResourceManager.GetObject("POPUP_WARNING_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap POPUP_WARNING_168 {
            get {
                object obj = ResourceManager.GetObject("POPUP_WARNING_168", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap POPUP_WARNING_192 {
            get {
                object obj = ResourceManager.GetObject("POPUP_WARNING_192", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap PREF_ICON {
            get {
                object obj = ResourceManager.GetObject("PREF_ICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PREF_ICON_120 {
            get {
                object obj = ResourceManager.GetObject("PREF_ICON_120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PREF_ICON_144 {
            get {
                object obj = ResourceManager.GetObject("PREF_ICON_144", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
