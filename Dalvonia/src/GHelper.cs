using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GMessageBox;
using System.IO;
using ZetaLongPaths;
using Microsoft.Win32;
using Dalvonia.Theme;
using System.Diagnostics;

namespace Dalvonia
{
    /// <summary>
    /// Static helpers for formatting, validation, resource lookup and rebranding. Text resources
    /// come from DalvoniaResource and images from DalvoniaImageResource.
    /// </summary>
    public static class GHelper
    {
        //Constant variables
        private const UInt64 MB = 1048576; //1 MB
        /// <summary>
        /// MB and GB are binary units (1024^2 and 1024^3).
        /// </summary>
        private const UInt64 GB = 1073741824; //1 GB

        /// <summary>
        /// Normalises a list of masks separated by ';' or ','. Runs of a separator collapse to one,
        /// commas become ';', and leading and trailing ';' are removed. For example,
        /// ",,*.doc;;*.txt," gives "*.doc;*.txt". sOut is left untouched when the method returns
        /// false.
        /// </summary>
        public static bool VerifyExtensionsString(string sMask, ref string sOut)
        {
            string masks = sMask;

            // The check runs on the raw input, so a mask holding a path or drive character is
            // rejected before any cleanup.
            if (!IsValidWinName(masks))
            {
                return false;
            }

            // The loops repeat until no double separator is left, because a single Replace pass
            // can leave pairs behind, as with ";;;" becoming ";;". The ';' runs collapse after the
            // commas become ';', so a mixed run such as ",;" collapses too.
            for (; masks.IndexOf(",,") != -1; masks = masks.Replace(",,", ","));

            masks = masks.Replace(",", ";");

            while (masks.IndexOf(";;") != -1)
                masks = masks.Replace(";;", ";");

            masks = masks.TrimStart(';');
            masks = masks.TrimEnd(';');

            // The mask is rejected when only separators were given, such as ";,;".
            if (masks.Length == 0)
            {
                return false;
            }

            sOut = masks;
            return true;
        }

        /// <summary>
        /// Rejects backslash, '/', ':', '?', '&lt;', '&gt;' and '|'. Note that '*' and '"' are
        /// allowed, so wildcard masks pass. Throws on null.
        /// </summary>
        public static bool IsValidWinName(string str)
        {
            char[] anyOf = new char[] { '\u005C', '/', ':', '?', '<', '>', '|' };

            if (str.IndexOfAny(anyOf) != -1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns trimmed version of the specified path so its length equals to the specified size.
        /// </summary>
        /// <param name="sPath">Path being trimmed.</param>
        /// <param name="nMaxAllowedChars">The maximum allowed length.</param>
        /// <returns>Returns the reslut of trimming.</returns>
        public static string LimitPath(string sPath, int nMaxAllowedChars)
        {
            if (string.IsNullOrEmpty(sPath))
                return string.Empty;

            // A path exactly nMaxAllowedChars long still goes through trimming and gains the
            // "...".
            if (nMaxAllowedChars > sPath.Length)
                return sPath;

            // Fewer than 4 characters leaves no room for text around the 3-character ellipsis.
            if (nMaxAllowedChars < 4)
                return string.Empty;

            // Keeps (n-3)/2 characters from the start. For example, n = 10 keeps the first 3
            // characters.
            string sBeg = sPath.Substring(0, (nMaxAllowedChars - 3) / 2);
            string sEnd = string.Empty;

            try
            {
                // When n-3 is odd, nStart moves one further left, so the tail is one longer than
                // the head. For example, with n = 10 on a 20-character path, nStart is 20 - 3 - 1
                // = 16, which keeps 4 characters and gives 3 + 3 + 4 = 10 in total.
                int nStart = sPath.Length - (nMaxAllowedChars - 3) / 2 - (nMaxAllowedChars - 3) % 2;

                if (nStart >= sPath.Length)
                {
                    sEnd = string.Empty;
                }
                else
                {
                    sEnd = sPath.Substring
                           (
                               nStart,
                               sPath.Length - nStart
                           );
                }
            }
            catch (Exception)
            {
                sEnd = string.Empty;
            }

            return (sBeg + "..." + sEnd);
        }

        /// <summary>
        /// Get the font name depend on OS version
        /// </summary>
        /// <returns></returns>
        public static string GetFont()
        {
            try
            {
                string name = string.Empty;
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    name = GHelper.GetResourceString("SEVEN_FONT");
                    // The Font is created only as a validity probe and is never disposed.
                    Font font = new Font(name, 10, FontStyle.Regular, GraphicsUnit.Point);
                }
                else
                {
                    name = GHelper.GetResourceString("XP_FONT");
                    Font font = new Font(name, 10, FontStyle.Regular, GraphicsUnit.Point);
                }
                return name;
            }
            catch
            {
                return "Arial";
            }
        }

        /// <summary>
        /// Resize font size to fit the label
        /// </summary>
        /// <returns></returns>
        public static Font GetCorrectFont(Graphics graphic, string text, Size maxStringSize, Font labelFont)
        {
            if (maxStringSize.Width == 0)
                return labelFont;

            SizeF textSize = graphic.MeasureString(text, labelFont);
            Font correctFont = new Font(labelFont.Name, labelFont.Size);

            while (textSize.Width > maxStringSize.Width && correctFont.Size > 1)
            {
                float percent = maxStringSize.Width / textSize.Width;
                // The int cast truncates, so each pass shrinks by at least the ratio. For example,
                // 12pt text at 150px in a 100px box becomes (int)(12 * 0.667) = 8pt. The size
                // stops at 1pt, the smallest a Font takes, even when the text is still too wide.
                int newFontSize = Math.Max(1, (int)(correctFont.Size * percent));
                correctFont.Dispose();
                correctFont = new Font(labelFont.Name, newFontSize);
                textSize = graphic.MeasureString(text, correctFont);
            }

            return correctFont;
        }

        /// <summary>
        /// Change the value of speed output to K,M prefixes
        /// </summary>
        /// <param name="speed">value of speed</param>
        /// <returns>speed</returns>
        public static string SpeedFormat(ulong speed)
        {
            string strSpeed = "";

            //We must convert it to bits
            speed = speed * 8;

            if (speed >= MB)
            {
                strSpeed = string.Format("{0:0.##}", speed / (double)MB) + " " + GetResourceString("MEGABIT_PER_SECOND");
            }
            else if (speed >= 1024)
            {
                // Integer division floors the value. For example, 1536 bits gives "1".
                speed = speed / 1024;
                strSpeed = speed.ToString() + " " + GetResourceString("KILOBIT_PER_SECOND");
            }
            else
            {
                strSpeed = "1 " + GetResourceString("KILOBIT_PER_SECOND");
            }

            return strSpeed;
        }

        /// <summary>
        /// Truncates to whole MB. The int cast overflows above about 2 PB.
        /// </summary>
        public static int BytesToMegas(UInt64 bytes)
        {
            return (int)(bytes / MB);
        }

        public static UInt64 MegasToBytes(int megas)
        {
            return ((UInt64)megas * MB);
        }

        /// <summary>
        /// Change the value of file size output to K, M prefixes
        /// </summary>
        /// <param name="FileSize">value of size</param>
        /// <returns>file size</returns>
        public static string SizeFormat(UInt64 FileSize)
        {
            string strSize = "";

            // This "TB" is 1024^3 * 1000, a mix of binary GB and a decimal thousand, not 1024^4.
            const UInt64 TB1 = GB * 1000;


            if (FileSize != UInt64.MaxValue)
            {
                if (FileSize >= TB1)
                {
                    double _filesize = FileSize / (double)TB1;
                    UInt64 remain = FileSize % TB1;
                    if (remain > 0) //means this exist some giga byte fractional digit
                    {
                        FileSize = FileSize - remain;
                        _filesize = FileSize / (double)TB1;
                        // The remainder is turned into GB and then divided by 1000, so the
                        // fraction is scaled against TB1. For example, TB1 plus 500 GB gives 1 +
                        // 500/1000 = 1.5.
                        double fractional = (remain / (double)GB) / 1000.0;
                        _filesize = _filesize + fractional;
                    }
                    strSize = string.Format("{0:0.##}", _filesize) + " " + GetResourceString("TERA_BYTE");
                }
                else if (FileSize >= GB)
                {
                    double _filesize = FileSize / (double)GB;
                    UInt64 remain = FileSize % GB;
                    if (remain > 0) //means this exist some giga byte fractional digit
                    {
                        FileSize = FileSize - remain;
                        _filesize = FileSize / (double)GB;
                        // The fraction is remain in MB divided by 1024. For example, 1 GB plus
                        // 512 MB shows 1.5.
                        double fractional = (remain / (double)MB) / 1024.0;
                        _filesize = _filesize + fractional;
                    }
                    strSize = string.Format("{0:0.##}", _filesize) + " " + GetResourceString("GIGA_BYTE");
                }
                else if (FileSize >= MB)
                {
                    double _filesize = FileSize / (double)MB;
                    UInt64 remain = FileSize % MB;
                    if (remain > 0) //means this exist some mega byte fractional digit
                    {
                        FileSize = FileSize - remain;
                        _filesize = FileSize / (double)MB;
                        // The same 1024-based scaling applies: 1 MB plus 512 KB shows 1.5.
                        double fractional = (remain / 1024.0) / 1024.0;
                        _filesize = _filesize + fractional;
                    }
                    strSize = string.Format("{0:0.##}", _filesize) + " " + GetResourceString("MEGA_BYTE");
                }
                else if (FileSize >= 1024)
                {
                    // Kilobytes are floored to a whole number.
                    FileSize = FileSize / 1024;
                    strSize = FileSize.ToString() + " " + GetResourceString("KILO_BYTE");
                }
                else
                    strSize = FileSize.ToString() + " " + GetResourceString("BYTE");
            }

            return strSize;
        }

        public static string GetMaxFileSizeLimitText(UInt64 sizeInBytes)
        {
            if (sizeInBytes <= 0)
            {
                return "-";
            }

            // The division is integer before the result is converted to double, so the MB value is
            // floored. For example, 1,572,864 bytes gives 1MB. Values above 999 MB are divided by
            // 1000, not 1024.
            double size = sizeInBytes / MB;
            var unitText = "MB";

            if (size > 999)
            {
                unitText = "GB";
                size = size / 1000;
            }

            return size + unitText;
        }

        /// <summary>
        /// Values up to and including 60 are shown in minutes. Above 60, the whole hours are shown
        /// and the leftover minutes are dropped. For example, 61 shows 1 hour and 119 also shows 1
        /// hour.
        /// </summary>
        public static string TimeFormat(int TimeInMins)
        {
            string strTime = "";

            if (TimeInMins > 60)
            {
                strTime = (TimeInMins / 60).ToString() + " " + GetResourceString("HOURS");
            }
            else
            {
                strTime = TimeInMins.ToString() + " " + GetResourceString("MINS");
            }

            return strTime;
        }

        public static bool IsValidPath(string path)
        {
            // Accepts a drive letter or a leading backslash, followed by a lone backslash (a root
            // such as "C:\") or by segments that each start with a backslash. A new Regex is built
            // on every call. Throws on null.
            var regex = new Regex(@"^(([a-zA-Z]:)|(\\))(\\{1}|((\\{1})[^\\]([^/:*?<>""|]*))+)$");
            return regex.IsMatch(path);
        }

        /// <summary>
        /// returns path of folder hat contains the file or folder of this path
        /// </summary>
        /// <param name="stPath"></param>
        /// <returns></returns>
        public static string GetParentPath(string stPath)
        {
            // This check is just to be on the safe side, since the ZlpPathHelper will throw Exceptions in such cases..
            if (string.IsNullOrEmpty(stPath)) {
                return stPath;
            }
            string parent = ZlpPathHelper.GetParentPath(stPath);
            if (string.IsNullOrEmpty(parent))
                return stPath;
            else
                return AddBS(parent);
        }

        /// <summary>
        /// Validates the specified absolute path against the real file system casing.
        /// Correctly handles paths with directory symlinks in it (as long as it
        /// the final target part of the path is not a symlink), since those paths
        /// cannot be changed to casing of the physical path.
        /// In that case it returns the specified path with casing adjusted for each
        /// existing path part if it had different casing.
        /// If any part of the specified absolute path physically exists on the file system,
        /// it will always return an absolute path, which is the current text of
        /// the physical file system.
        /// Inspired by: https://stackoverflow.com/questions/325931/getting-actual-file-name-with-proper-casing-on-windows-with-net
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetFileSystemCasing(string path)
        {
            // A relative path returns an empty string, not an exception.
            if (ZlpPathHelper.IsAbsolutePath(path))
            {
                path = path.TrimEnd('\\');
                try {
                    string name = ZlpPathHelper.GetFileNameFromFilePath(path);

                    // An empty name means the drive root was reached, which ends the recursion.
                    // The drive letter is upper-cased, for example "c:" becomes "C:\".
                    if (name == "")
                        return path.ToUpper() + Path.DirectorySeparatorChar;

                    // The parent is resolved first, so every segment from the root down takes on
                    // its real casing.
                    string parent = GetFileSystemCasing(ZlpPathHelper.GetDirectoryPathNameFromFilePath(path));
                    ZlpDirectoryInfo dir = new ZlpDirectoryInfo(parent);
                    // Index 0 throws when the entry does not exist. That failure, like any other,
                    // is rethrown as ArgumentException and the inner exception is lost.
                    return dir.GetFileSystemInfos(name)[0].FullName;
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.Message);
                    throw new ArgumentException("Invalid path");
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Add backslash symbol at the end of the specified path if it does not already contain it
        /// </summary>
        /// <param name="stPath"></param>
        /// <returns></returns>
        public static string AddBS(string stPath)
        {
            // Null or empty input is returned unchanged, so no path is ever made up of a bare
            // backslash.
            if(string.IsNullOrEmpty(stPath))
            {
                return stPath;
            }
            if(!stPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                stPath += Path.DirectorySeparatorChar;
            }

            return stPath;
        }

        /// <summary>
        /// It provides a custom themed message box
        /// </summary>
        /// <param name="sText"></param>
        /// <param name="sCaption"></param>
        /// <param name="buttonType"></param>
        /// <param name="Icon"></param>
        /// <param name="defBut"></param>
        /// <returns></returns>
        public static DialogResult GMessageBox(string sText, string sCaption = null,
            MessageBoxButtons buttonType = MessageBoxButtons.OK, MessageBoxIcon Icon = MessageBoxIcon.None, MessageBoxDefaultButton defBut = MessageBoxDefaultButton.Button1)
        {
            // A null caption falls back to the product name stored in settings. An empty string is
            // kept as it is.
            if (sCaption == null)
            {
                sCaption = (string)Settings.GetInstance().GetValue("AppConfig:DataProductName", Settings.SettingsType.String);
            }
            return global::GMessageBox.MsgBoxCustom.Show(sText, sCaption, buttonType, Icon, ThemeLoader.GetColor(ColorIds.MessageBoxTextForecolor), ThemeLoader.GetColor(ColorIds.MessageBoxTextBackColor), defBut);

        }

        /// <summary>
        /// This function returns the value of an specified name in the Resource file.
        /// </summary>
        /// <param name="sStringName">The name od the string value</param>
        /// <returns>String value</returns>
        public static string GetResourceString(string sStringName, bool rebrand = true)
        {
            string sString = string.Empty;
            System.Resources.ResourceManager res = null;

            if (DalvoniaResource.GetResInstance(ref res))
            {
                try
                {
                    sString = res.GetString(sStringName);

                    // skip rebranding if sString is empty
                    if (rebrand && !string.IsNullOrEmpty(sString))
                    {
                        Settings settingsInstance = Settings.GetInstance();
                        if (settingsInstance._brandingVars.IsBranded)
                        {
                            if (sString.Contains("Zenmevio LTD"))
                            {
                                sString = sString.Replace("Zenmevio LTD", settingsInstance._brandingVars.CompanyName);
                            }
                            if (sString.Contains("Dalvonia"))
                            {
                                sString = sString.Replace("Dalvonia", settingsInstance._brandingVars.ProductName);
                            }
                            // The lookup calls itself with rebrand false, so the nested calls
                            // never rebrand and cannot recurse further.
                            if (sString.Contains(GetResourceString("COLD_STORAGE", false)))
                            {
                                sString = sString.Replace(GetResourceString("COLD_STORAGE", false), GetResourceString("IDS_CS_BRANDED", false));
                            }
                        }

                        //replace next tex with original product name
                        if (sString.Contains("$$ORGPRODNAME$$"))
                        {
                            sString = sString.Replace("$$ORGPRODNAME$$", "Dalvonia");
                        }
                    }
                }
                catch (Exception)
                {
                    sString = string.Empty;
                }
            }
            else
            {
                throw new Exception("Failed to load resource file");
            }

            return sString;
        }

        public static UnmanagedMemoryStream GetResourceStream(string sStringName)
        {
            System.Resources.ResourceManager res = null;

            if (DalvoniaResource.GetResInstance(ref res))
            {
                return res.GetStream(sStringName);
            }
            else
            {
                throw new Exception("Failed to load resource file");
            }
        }

        /// <summary>
        /// Branded files on disk take priority. Otherwise the image library is used, with a DPI
        /// suffix and a DARK_ prefix added only when a form is given.
        /// </summary>
        public static Object GetResourceImage(string sObjectName, Form form = null)
        {
            Settings settingsInstance = Settings.GetInstance();
            bool isDarkTheme = (!Policy.IsLightTheme());
            string darkThemePrefix = "DARK_";
            Object resourceImage = null;
            bool isBrandingImage = false;

            // Prio 1: Branding Image Resources
            if (settingsInstance._brandingVars.IsBranded)
            {
                string imagePath = ZlpPathHelper.Combine(settingsInstance.GetBrandImagesPath(), sObjectName);
                if (ZlpIOHelper.FileExists(imagePath))
                {
                    try
                    {
                        // The file is tried as an Icon first and then as an Image. Image.FromFile
                        // keeps the file locked while the image is alive.
                        resourceImage = new Icon(imagePath);
                    }
                    catch (Exception)
                    {
                        resourceImage = null;
                    }

                    if (resourceImage == null)
                    {
                        try
                        {
                            resourceImage = Image.FromFile(imagePath);
                        }
                        catch (Exception)
                        {
                            resourceImage = null;
                        }
                    }

                    if (resourceImage != null)
                    {
                        isBrandingImage = true;
                    }
                }
            }

            if (!isBrandingImage)
            {
                if (form != null)
                {
                    DpiChecker dpiChecker = DpiChecker.Instance(form);
                    // The suffix follows the horizontal DPI bands 97-120, 121-144, 145-168 and
                    // 169-192. At 96 DPI or below, or above 192, the base name is used.
                    if (dpiChecker.dpiHorizontalResolution > 96 && dpiChecker.dpiHorizontalResolution <= 120)//120 dpi scale
                    {
                        sObjectName = sObjectName + "_120";
                    }
                    else if (dpiChecker.dpiHorizontalResolution > 120 && dpiChecker.dpiHorizontalResolution <= 144)//144 dpi scale
                    {
                        sObjectName = sObjectName + "_144";
                    }
                    else if (dpiChecker.dpiHorizontalResolution > 144 && dpiChecker.dpiHorizontalResolution <= 168)//168 dpi scale
                    {
                        sObjectName = sObjectName + "_168";
                    }
                    else if (dpiChecker.dpiHorizontalResolution > 168 && dpiChecker.dpiHorizontalResolution <= 192)//192 dpi scale
                    {
                        sObjectName = sObjectName + "_192";
                    }

                    if (isDarkTheme)
                    {
                        sObjectName = darkThemePrefix + sObjectName;
                    }
                }

                System.Resources.ResourceManager res = null;

                if (DalvoniaImageResource.GetResInstance(ref res))
                {
                    //fallback if light object not exist in dark resource file
                    if (isDarkTheme && form != null && res.GetObject(sObjectName) == null)
                    {
                        sObjectName = sObjectName.Remove(0, darkThemePrefix.Length);
                    }

                    resourceImage = res.GetObject(sObjectName);
                }
                else
                {
                    throw new Exception("Failed to load resource file");
                }
            }

            return resourceImage;
        }

        /// <summary>
        /// Same priority as GetResourceImage, but without DPI or theme variants. Lookup falls back
        /// to the text resource library.
        /// </summary>
        public static Object GetResourceObject(string sObjectName)
        {
            Settings settingsInstance = Settings.GetInstance();
            Object resourceObject = null;
            bool isBrandingImage = false;

            // Prio 1: Branding Image Resources
            if (settingsInstance._brandingVars.IsBranded)
            {
                string imagePath = ZlpPathHelper.Combine(settingsInstance.GetBrandImagesPath(), sObjectName);
                if (ZlpIOHelper.FileExists(imagePath))
                {
                    try
                    {
                        resourceObject = new Icon(imagePath);
                    }
                    catch (Exception)
                    {
                        resourceObject = null;
                    }

                    if (resourceObject == null)
                    {
                        try
                        {
                            resourceObject = Image.FromFile(imagePath);
                        }
                        catch (Exception)
                        {
                            resourceObject = null;
                        }
                    }

                    if (resourceObject != null)
                    {
                        isBrandingImage = true;
                    }
                }
            }

            if (!isBrandingImage)
            {
                System.Resources.ResourceManager res = null;

                if (DalvoniaResource.GetResInstance(ref res))
                {
                    resourceObject = res.GetObject(sObjectName);
                }
                else
                {
                    throw new Exception("Failed to load resource file");
                }
            }

            return resourceObject;
        }

        /// <summary>
        /// Returns a Base64 SHA-256 digest of the ASCII bytes. Non-ASCII characters become '?'
        /// before hashing, so different inputs can share a hash.
        /// </summary>
        public static string GetSHA(string text)
        {
            try
            {
                var sha = System.Security.Cryptography.SHA256.Create();
                var asciiBytes = System.Text.ASCIIEncoding.ASCII.GetBytes(text);
                var hashedBytes = sha.ComputeHash(asciiBytes);
                return Convert.ToBase64String(hashedBytes);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static string ToBase64(this string text)
        {
            try
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
                return System.Convert.ToBase64String(bytes);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public static string FromBase64(this string text)
        {
            try
            {

                // Surrounding whitespace is trimmed before decoding. Invalid Base64 throws
                // FormatException.
                return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(text.Trim()));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Get directory size
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <param name="includeSub"></param>
        /// <returns></returns>
        public static long GetDirectorySize(string directoryPath, bool includeSub = true)
        {
            long size = 0;
            if (string.IsNullOrEmpty(directoryPath))
            {
                return size;
            }
            try
            {
                if (includeSub)
                {
                    var directories = ZlpIOHelper.GetDirectories(directoryPath, "*");
                    foreach (var dir in directories)
                    {
                        size += GetDirectorySize(dir.FullName);
                    }
                }

                var files = ZlpIOHelper.GetFiles(directoryPath, "*.*");
                foreach (var file in files)
                {
                    var f = new ZlpFileInfo(file);
                    size += f.Length;
                }
            }
            catch (Exception)
            {
            }

            return size;
        }

        /// <summary>
        /// Reads EnableLUA. The value "0" or a missing or unreadable value gives false, and any
        /// other value gives true.
        /// </summary>
        public static bool IsUACElevated()
        {
            try
            {
                var value = Policy.ReadRegistry(Registry.LocalMachine, 
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System",
                    "EnableLUA");
                if (value != null)
                {
                    return (value == "0") ? false : true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Form nudge for coco messages
        /// </summary>
        /// <param name="form"></param>
        /// <param name="direction"></param>
        public static void FormNudge(Form form, NudgeDirection direction = NudgeDirection.AllOver)
        {
            if (form == null)
            {
                return;
            }

            int baseLeft = form.Left;
            int baseTop = form.Top;
            var rand = new Random();
            for (int i = 0; i <= 500; i++)
            {
                if (direction == NudgeDirection.AllOver || direction == NudgeDirection.Horizontal)
                {
                    // Random.Next excludes the upper bound, so the offset is 1 to 14 pixels.
                    form.Left = rand.Next(baseLeft + 1, baseLeft + 15);
                }
                if (direction == NudgeDirection.AllOver || direction == NudgeDirection.Vertical)
                {
                    form.Top = rand.Next(baseTop + 1, baseTop + 15);
                }
            }
            form.Left = baseLeft;
            form.Top = baseTop;
        }

        public enum NudgeDirection
        {
            Horizontal,
            Vertical,
            AllOver
        }

        /// <summary>
        /// Email validator class for validation of E-Mail input
        /// </summary>
        public class EmailValidator
        {
            private bool invalid;

            /// <summary>
            /// Validate correctness for a name
            /// </summary>
            /// <param name="strIn"></param>
            /// <returns></returns>
            public bool IsValidName(string strIn)
            {
                if (String.IsNullOrEmpty(strIn)) return false;

                invalid = false;

                try
                {
                    // Rejects names containing any of the listed punctuation. Null or empty
                    // returns false.
                    return !Regex.IsMatch(strIn, "[{}|\":!@#%&\\\\?<>*/$()+]", RegexOptions.IgnoreCase);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>
            /// Validate correctness of an email
            /// </summary>
            /// <param name="strIn"></param>
            /// <returns></returns>
            public bool IsValidEmail(string strIn)
            {
                // Return true if strIn is in valid e-mail format.
                invalid = false;
                if (String.IsNullOrEmpty(strIn)) return false;

                // Use IdnMapping class to convert Unicode domain names.
                try
                {
                    // The domain after the first "@" is converted to ASCII punycode. A domain that
                    // cannot be mapped sets invalid instead of throwing.
                    strIn = Regex.Replace(
                          strIn,
                          @"(@)(.+)$",
                          this.DomainMapper,
                          RegexOptions.None);
                }
                catch (Exception)
                {
                    return false;
                }

                if (invalid) return false;

                // Return true if strIn is in valid e-mail format.
                try
                {
                    // The local part is either quoted or starts with an alphanumeric with no
                    // consecutive dots. The domain is either a bracketed IPv4 address or labels
                    // ending in a 2 to 17 character top-level domain.
                    return Regex.IsMatch(strIn,
                        @"^(?("")(""[^""]+?""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)@))" +
                        @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$",
                        RegexOptions.IgnoreCase);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            private string DomainMapper(Match match)
            {
                IdnMapping idnConvert = new IdnMapping();

                // Group 1 is "@" and group 2 is the domain, so rejoining them rebuilds the matched
                // tail.
                string domainName = match.Groups[2].Value;
                try
                {
                    domainName = idnConvert.GetAscii(domainName);
                }
                catch (ArgumentException)
                {
                    invalid = true;
                }
                return match.Groups[1].Value + domainName;
            }
        }
    }

    /// <summary>
    /// This class is used in singleton pattern to load the resource file
    /// </summary>
    public sealed class DalvoniaImageResource
    {
        private static volatile System.Resources.ResourceManager uniqueInstance;
        private static Object syncRoot = new Object();

        private DalvoniaImageResource()
        {
        }

        public static bool GetResInstance(ref System.Resources.ResourceManager Instance)
        {
            // This is double-checked locking. The volatile field keeps the unlocked first read
            // from seeing a partially built instance.
            if (uniqueInstance == null)
            {
                lock (syncRoot)
                {
                    if (uniqueInstance == null)
                    {
                        Settings settingsInstance = Settings.GetInstance();

                        // An empty root directory means settings were not loaded yet, so they are
                        // loaded before the root is used.
                        if (string.IsNullOrEmpty(settingsInstance._DalvoniaPaths.RootDirectory))
                        {
                            settingsInstance.LoadFeaturesXML();
                            settingsInstance.UpdatePaths();
                        }

                        string resFile = settingsInstance._DalvoniaPaths.RootDirectory + "ImageResources.dll";
                        // When the file is missing, nothing is cached, so every later call tries
                        // again and returns false.
                        if (ZlpIOHelper.FileExists(resFile))
                        {
                            System.Reflection.Assembly MyAssembly = System.Reflection.Assembly.LoadFile(resFile);
                            // Only the first manifest resource is used. Its base name is the
                            // resource name without ".resources".
                            string name = MyAssembly.GetManifestResourceNames()[0].Replace(".resources", string.Empty);

                            uniqueInstance = new System.Resources.ResourceManager(name, MyAssembly);
                        }
                    }
                }
            }

            Instance = uniqueInstance;

            if (Instance == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// This class is used in singleton pattern to load the resource file
    /// </summary>
    public sealed class DalvoniaResource
    {
        private static volatile System.Resources.ResourceManager uniqueInstance;
        private static Object syncRoot = new Object();

        private DalvoniaResource()
        {
        }

        public static bool GetResInstance(ref System.Resources.ResourceManager Instance)
        {
            if (uniqueInstance == null)
            {
                lock (syncRoot)
                {
                    if (uniqueInstance == null)
                    {
                        Settings settingsInstance = Settings.GetInstance();

                        if (string.IsNullOrEmpty(settingsInstance._DalvoniaPaths.RootDirectory))
                        {
                            settingsInstance.LoadFeaturesXML();
                            settingsInstance.UpdatePaths();
                        }

                        string resFile = settingsInstance._DalvoniaPaths.RootDirectory + "Rescources.dll";
                        if (ZlpIOHelper.FileExists(resFile))
                        {
                            System.Reflection.Assembly MyAssembly = System.Reflection.Assembly.LoadFile(resFile);
                            string name = MyAssembly.GetManifestResourceNames()[0].Replace(".resources", string.Empty);

                            uniqueInstance = new System.Resources.ResourceManager(name, MyAssembly);
                        }
                    }
                }
            }

            Instance = uniqueInstance;

            if (Instance == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
