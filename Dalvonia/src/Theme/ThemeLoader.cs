/*
 * Maps each ColorIds member to a color read from an XML theme file, and applies those colors to
 * WinForms controls. The single instance is created lazily under a lock, and its constructor fills
 * the whole color map at once, so the first GetColor call does the file load. ReloadTheme swaps in
 * a freshly loaded instance and then raises ThemeChanged. ChangeControlColors reads colors through
 * GetColor while walking a control tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using ZetaLongPaths;

namespace Dalvonia.Theme
{
    // Singleton
    public class ThemeLoader
    {
        private ThemeLoader()
        {
            LoadTheme();
        }

        private static ThemeLoader _instanceThemeLoader = null;
        private static readonly object syncLock = new object();

        /// <summary>
        /// Get current theme instance
        /// </summary>
        private static ThemeLoader Instance()
        {
            // Creation happens inside the lock, so concurrent first callers cannot build two
            // instances; each caller then gets whichever instance is current.
            lock (syncLock)
            {
                if(_instanceThemeLoader == null)
                {
                    _instanceThemeLoader = new ThemeLoader();
                }
                return _instanceThemeLoader;
            }
        }

        /// <summary>
        /// Get requested color
        /// </summary>
        /// <param name="id">color coresponds to requested UI-element</param>
        public static Color GetColor(ColorIds id)
        {
            // Every declared ColorIds member is filled by LoadTheme, so lookups only fail for a
            // value that is not a declared member.
            return Instance()._colors[id];
        }

        Dictionary<ColorIds, Color> _colors = new Dictionary<ColorIds, Color>();
        private void LoadTheme()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Falls back to theme.xml whenever the OS is in light mode or no dark file sits beside
            // the executable.
            String path = ZlpPathHelper.Combine(AppDomain.CurrentDomain.BaseDirectory, "theme.xml");
            
            // load dark theme based on operating system settings
            bool isLightTheme = IsLightTheme();
            if (!isLightTheme)
            {
                if(ZlpIOHelper.FileExists(ZlpPathHelper.Combine(AppDomain.CurrentDomain.BaseDirectory, "theme_Dark.xml")))
                {
                    path = ZlpPathHelper.Combine(AppDomain.CurrentDomain.BaseDirectory, "theme_Dark.xml");
                }
            }

            // A missing or malformed file makes Load throw, and the exception leaves the
            // constructor, so no instance is stored.
            xmlDoc.Load(path);
            // Fields in declaration order: an alias shares its Group_name member's value and is skipped.
            foreach (FieldInfo field in typeof(ColorIds).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                ColorIds id = (ColorIds)field.GetValue(null);
                if (_colors.ContainsKey(id))
                    continue;
                string fieldName = field.Name;
                // Every member name must contain an underscore: IndexOf would return -1, and
                // Substring(0, -1) throws.
                var underscoreIndex = fieldName.IndexOf('_');
                var primaryPath = fieldName.Substring(0, underscoreIndex);
                var secondaryPath = fieldName.Substring(underscoreIndex + 1);

                // Splits only at the first underscore, e.g. Common_link_color becomes
                // /colors/common/link_color.
                string nodePath = String.Format("/colors/{0}/{1}", primaryPath.ToLower(), secondaryPath.ToLower());
                _colors.Add(id, buildColor(xmlDoc.SelectSingleNode(nodePath)));
            }
        }

        /// <summary>
        /// Occurs when the theme is changed
        /// </summary>
        public static event EventHandler ThemeChanged;

        /// <summary>
        /// Manually reload the theme
        /// </summary>
        public static void ReloadTheme()
        {
            lock (syncLock)
            {
                // Loading runs while the lock is held, so GetColor callers wait for the new colors
                // rather than reading a half-filled map.
                _instanceThemeLoader = new ThemeLoader();
            }
            // Raised after the lock is released, with a null sender because the event is static.
            OnThemeChanged();
        }

        private static void OnThemeChanged()
        {
            // The null check covers the case where nothing has subscribed.
            if(ThemeChanged != null)
            {
                ThemeChanged.Invoke(null, EventArgs.Empty);
            }
        }

        private Color buildColor(XmlNode colorNode)
        {
            Color result;
            // A node missing from the file, or one with fewer than three attributes, yields red
            // instead of failing the load.
            if (colorNode == null || colorNode.Attributes == null || colorNode.Attributes.Count < 3)
                result = Color.Red;
            else
                try
                {
                    // A missing r/g/b attribute, non-numeric text, or a component outside 0–255
                    // throws here or in FromArgb and lands in the red fallback; r="30" g="30"
                    // b="30" gives a dark gray.
                    int r = Convert.ToInt32(colorNode.Attributes["r"].Value);
                    int g = Convert.ToInt32(colorNode.Attributes["g"].Value);
                    int b = Convert.ToInt32(colorNode.Attributes["b"].Value);
                    result = Color.FromArgb(r, g, b);
                }
                catch (Exception)
                {
                    result = Color.Red;
                }
            return result;
        }

        public static bool IsLightTheme()
        {
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize"))
                {
                    if (key != null)
                    {
                        // Windows stores 0 here for dark app mode and 1 for light.
                        object value = key.GetValue("AppsUseLightTheme");
                        if (value != null)
                        {
                            // A non-int value makes this cast throw, which the catch below turns
                            // into the light default.
                            return (int)value > 0;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignore the exception and return default light theme
            }
            // Reached when the key or value is absent or reading failed, so the light theme is the
            // default.
            return true;
        }

        public static void ChangeControlColors(Control control)
        {
            if (control is LinkLabel)
            {
                var linkLabel = control as LinkLabel;
                // These two link labels keep their own link colors.
                if (linkLabel.Name != "lnkFilters" && linkLabel.Name != "lnkAutoExclude")
                {
                    linkLabel.LinkColor = GetColor(ColorIds.Common_link_color);
                    linkLabel.VisitedLinkColor = GetColor(ColorIds.Common_visited_link_color);
                }
            }
            else if (control is TextBox)
            {
                var textBox = control as TextBox;
                textBox.BackColor = GetColor(ColorIds.Common_text_box_backcolor);
                textBox.ForeColor = GetColor(ColorIds.Common_text_box_forecolor);
            }
            else if (control is CheckBox)
            {
                var checkBox = control as CheckBox;
                checkBox.BackColor = GetColor(ColorIds.Common_check_box_backcolor);
                checkBox.ForeColor = GetColor(ColorIds.Common_check_box_forecolor);
                checkBox.FlatStyle = FlatStyle.Standard;
            }
            else if (control is RadioButton)
            {
                var rbButton = control as RadioButton;
                // Radio buttons share the check box color entries.
                rbButton.BackColor = GetColor(ColorIds.Common_check_box_backcolor);
                rbButton.ForeColor = GetColor(ColorIds.Common_check_box_forecolor);
                rbButton.FlatStyle = FlatStyle.Standard;
            }

            // Children are visited for every control, including types the branches above leave
            // unchanged, so containers such as panels still have their contents recolored.
            foreach (Control childControl in control.Controls)
            {
                ChangeControlColors(childControl);
            }
        }
    }
}
