/*
 * Paints WinForms tool strip menus in theme colors using two layers. A ProfessionalColorTable
 * subclass feeds colors to the base professional renderer, and renderer overrides draw the border,
 * highlighted items, item text color, separators and image margin directly. Both layers read from
 * one ThemeColors object, handed by the renderer's constructor to the color table. Its properties
 * call ThemeLoader on every read, so colors are looked up at each paint rather than stored.
 */
using System.Drawing;
using System.Windows.Forms;
using Dalvonia.Theme;

namespace Dalvonia
{
    /// <summary>
    /// Custom renderer for context menus - shared across application
    /// </summary>
    public class CustomContextMenuRenderer : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// Same instance the color table holds, so the overrides and the base renderer's
        /// table-driven painting draw from one source.
        /// </summary>
        private readonly ThemeColors _colors;

        /// <summary>
        /// Default constructor using current theme
        /// </summary>
        public CustomContextMenuRenderer() : this(new ThemeColors())
        {
        }

        /// <summary>
        /// Constructor with custom theme colors
        /// </summary>
        public CustomContextMenuRenderer(ThemeColors colors) : base(new CustomColorTable(colors))
        {
            _colors = colors;
            // Square corners match the plain rectangle that OnRenderToolStripBorder draws, so no
            // rounded corner pixels are left outside the border.
            RoundedEdges = false;
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            using (var borderPen = new Pen(_colors.MenuBorderColor))
            {
                // DrawRectangle with a one-pixel pen covers width plus one pixels, so subtracting
                // one keeps the right and bottom edges inside the strip. For a 150 px wide strip
                // the lines fall at x = 0 and x = 149.
                var ownerRectangle = new Rectangle(0, 0, e.ToolStrip.Width - 1, e.ToolStrip.Height - 1);
                e.Graphics.DrawRectangle(borderPen, ownerRectangle);
            }
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            var item = e.Item;
            // Starts at 0,0 because item painting uses item-relative coordinates, so this covers
            // the whole item.
            var itemRectangle = new Rectangle(0, 0, item.Width, item.Height);

            // Items that are neither selected nor pressed get nothing drawn here, so the drop-down
            // background shows through.
            if (item.Selected || item.Pressed)
            {
                using (var brush = new SolidBrush(_colors.SelectedBackColor))
                {
                    e.Graphics.FillRectangle(brush, itemRectangle);
                }
            }
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Only menu items are recolored. Other item kinds keep the text color already set in
            // the event args.
            if (e.Item is ToolStripMenuItem)
            {
                e.TextColor = e.Item.Enabled ?
                    _colors.TextColor :
                    _colors.DisabledTextColor;
            }
            // The base call does the drawing and uses the TextColor chosen above.
            base.OnRenderItemText(e);
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            // Builds a line one pixel tall, inset two pixels on each side and centred vertically
            // in the item. With display left 0, width 100, content Y 0 and height 6, it spans x 2
            // to 97 at y 3.
            var separatorRect = new Rectangle(
                e.ToolStrip.DisplayRectangle.Left + 2,
                e.Item.ContentRectangle.Y + (e.Item.ContentRectangle.Height / 2),
                e.ToolStrip.DisplayRectangle.Width - 4,
                1);

            using (var brush = new SolidBrush(_colors.SeparatorColor))
            {
                e.Graphics.FillRectangle(brush, separatorRect);
            }
        }

        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
            // The margin is the area the strip sets aside for the item images.
            var imageMarginRect = e.AffectedBounds;

            using (var brush = new SolidBrush(_colors.ImageMarginBackColor))
            {
                e.Graphics.FillRectangle(brush, imageMarginRect);
            }
        }
    }

    /// <summary>
    /// Colors that match Dalvonia theme
    /// </summary>
    public class ThemeColors
    {
        /// <summary>
        /// Expression-bodied, so each access calls ThemeLoader again and no value is cached.
        /// </summary>
        public Color MenuBackColor => ThemeLoader.GetColor(ColorIds.Common_tool_strip_menu_backcolor);
        public Color MenuBorderColor => ThemeLoader.GetColor(ColorIds.Common_tool_strip_menu_bordercolor);
        public Color TextColor => ThemeLoader.GetColor(ColorIds.Common_tool_strip_menu_textcolor);
        public Color DisabledTextColor => ThemeLoader.GetColor(ColorIds.Common_tool_strip_menu_disabled_textcolor);
        public Color SelectedBackColor => ThemeLoader.GetColor(ColorIds.Common_tool_strip_menu_selected_backcolor);
        public Color HoverBackColor => ThemeLoader.GetColor(ColorIds.Common_tool_strip_menu_hover_backcolor);
        public Color SeparatorColor => ThemeLoader.GetColor(ColorIds.Common_tool_strip_menu_separator_color);
        public Color ImageMarginBackColor => ThemeLoader.GetColor(ColorIds.Common_tool_strip_menu_image_margin_backcolor);
    }

    /// <summary>
    /// Every gradient here has the same begin, middle and end color, so the selected, pressed,
    /// checked and image margin areas the base renderer paints come out solid.
    /// </summary>
    internal class CustomColorTable : ProfessionalColorTable
    {
        private readonly ThemeColors _colors;

        public CustomColorTable(ThemeColors colors)
        {
            _colors = colors;
        }

        public override Color MenuItemSelected => _colors.SelectedBackColor;
        public override Color MenuItemBorder => _colors.MenuBorderColor;
        public override Color MenuBorder => _colors.MenuBorderColor;
        public override Color MenuItemSelectedGradientBegin => _colors.SelectedBackColor;
        public override Color MenuItemSelectedGradientEnd => _colors.SelectedBackColor;
        public override Color MenuItemPressedGradientBegin => _colors.SelectedBackColor;
        public override Color MenuItemPressedGradientEnd => _colors.SelectedBackColor;
        public override Color ImageMarginGradientBegin => _colors.ImageMarginBackColor;
        public override Color ImageMarginGradientMiddle => _colors.ImageMarginBackColor;
        public override Color ImageMarginGradientEnd => _colors.ImageMarginBackColor;
        /// <summary>
        /// Also used for the content panel gradient below, so drop-down backgrounds and content
        /// panels share the menu back color.
        /// </summary>
        public override Color ToolStripDropDownBackground => _colors.MenuBackColor;
        public override Color ToolStripContentPanelGradientBegin => _colors.MenuBackColor;
        public override Color ToolStripContentPanelGradientEnd => _colors.MenuBackColor;
        /// <summary>
        /// Dark and light are the same, so any separator the base renderer draws is one flat color
        /// instead of a two-tone line.
        /// </summary>
        public override Color SeparatorDark => _colors.SeparatorColor;
        public override Color SeparatorLight => _colors.SeparatorColor;
        /// <summary>
        /// Check marks sit on the selection color whether or not the item is highlighted.
        /// </summary>
        public override Color CheckBackground => _colors.SelectedBackColor;
        public override Color CheckSelectedBackground => _colors.SelectedBackColor;
        public override Color ButtonSelectedGradientBegin => _colors.SelectedBackColor;
        public override Color ButtonSelectedGradientEnd => _colors.SelectedBackColor;
        public override Color ButtonSelectedGradientMiddle => _colors.SelectedBackColor;
        public override Color ButtonPressedGradientBegin => _colors.SelectedBackColor;
        public override Color ButtonPressedGradientEnd => _colors.SelectedBackColor;
        public override Color ButtonPressedGradientMiddle => _colors.SelectedBackColor;
        public override Color ButtonCheckedGradientBegin => _colors.SelectedBackColor;
        public override Color ButtonCheckedGradientEnd => _colors.SelectedBackColor;
        public override Color ButtonCheckedGradientMiddle => _colors.SelectedBackColor;
    }
}
