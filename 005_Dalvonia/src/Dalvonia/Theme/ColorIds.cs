namespace Dalvonia.Theme
{
    /// <summary>
    /// Values are implicit and numbered from 0 in declaration order, so inserting or reordering
    /// members changes the number of every member after it.
    /// </summary>
    public enum ColorIds
    {
        //------------------COMMON-----------------
        //Color common id value(Common_color) property name
        Common_background,
        Common_forecolor,
        Common_header_label_forecolor,
        Common_list_view_header_backcolor,
        Common_sql_title_forecolor,
        Common_sql_container_backcolor,
        Common_sql_inner_container_backcolor,
        Common_link_color,
        Common_visited_link_color,
        Common_text_box_backcolor,
        Common_text_box_forecolor,
        Common_main_text,
        Common_header,
        Common_footer,
        Common_header_text,
        Common_footer_text,
        Common_header_text_sub,
        Common_footer_text_sub,
        Common_header_button_hover,
        Common_footer_button_hover,
        Common_button,
        Common_button_hover,
        Common_button_click,
        Common_button_disabled,
        Common_button_text,
        Common_buy_button,
        Common_buy_button_hover,
        Common_buy_button_click,
        Common_buy_button_text,
        Common_selection_bar_me,
        Common_selection_bar_other,
        Common_selection_bar_current,
        Common_selection_bar_warning,
        Common_selection_bar_container,
        Common_progress_bar,
        Common_progress_bar_text,
        Common_progress_bar_container,
        Common_upgrade_button,
        Common_upgrade_button_hover,
        Common_upgrade_button_click,
        Common_upgrade_button_text,
        Common_upgrade_banner_red,
        Common_upgrade_banner_yellow,
        Common_check_box_backcolor,
        Common_check_box_forecolor,
        Common_helper_text_box_forecolor,
        Common_combo_box_backcolor,
        Common_combo_box_forecolor,
        Common_combo_box_selected_item_color,
        Common_combo_box_unselected_item_color,
        Common_tool_tip_backcolor,
        Common_tool_tip_forecolor,
        Common_tool_tip_bordercolor,
        Common_grid_view_backcolor,
        Common_grid_view_forecolor,
        Common_grid_view_header_backcolor,
        Common_grid_view_header_forecolor,
        Common_tool_strip_menu_backcolor,
        Common_tool_strip_menu_bordercolor,
        Common_tool_strip_menu_textcolor,
        Common_tool_strip_menu_disabled_textcolor,
        Common_tool_strip_menu_selected_backcolor,
        Common_tool_strip_menu_hover_backcolor,
        Common_tool_strip_menu_separator_color,
        Common_tool_strip_menu_image_margin_backcolor,
        Common_msg_box_backcolor,
        Common_msg_box_foreolor,
        Common_reminder_toast_box_backcolor,
        Common_reminder_toast_box_foreolor,
        Common_reminder_toast_box_header_warning_backcolor,
        Common_reminder_toast_box_header_error_backcolor,
        Common_reminder_toast_box_footer_backcolor,

        //-------------------DASHBOARD-----------------
        Dashboard_pause_button,
        Dashboard_pause_button_hover,
        Dashboard_pause_button_click,
        Dashboard_pause_button_text,
        Dashboard_protection_container,
        Dashboard_protected,
        Dashboard_semi_protected,
        Dashboard_not_protected,
        Dashboard_dimmed_protection,
        Dashboard_working,
        Dashboard_ds_button,
        Dashboard_settings_button,
        Dashboard_restore_button,
        Dashboard_ocr_button,
        Dashboard_sql_button,
        Dashboard_ds_button_hover,
        Dashboard_settings_button_hover,
        Dashboard_restore_button_hover,
        Dashboard_ocr_button_hover,
        Dashboard_sql_button_hover,
        Dashboard_ds_button_click,
        Dashboard_settings_button_click,
        Dashboard_restore_button_click,
        Dashboard_ocr_button_click,
        Dashboard_sql_button_click,
        Dashboard_ds_button_text,
        Dashboard_settings_button_text,
        Dashboard_restore_button_text,
        Dashboard_ocr_button_text,
        Dashboard_sql_button_text,
        Dashboard_ds_button_sub_text,
        Dashboard_settings_button_sub_text,
        Dashboard_restore_button_sub_text,
        Dashboard_ocr_button_sub_text,
        Dashboard_sql_button_sub_text,

        //----------------DATA SELECTION---------------
        DataSelection_accent,
        DataSelection_tab,
        DataSelection_tab_text,
        DataSelection_tab_hover,
        DataSelection_tab_inactive,
        DataSelection_ss_hover,

        //------------------------OCR------------------
        OCR_accent,
        OCR_button,
        OCR_button_text,
        OCR_button_hover,
        OCR_button_click,

        //---------------SIGN IN------------------------
        //signup configs has no particular color(it consist of the common colors)
        Signin_create_account_button,
        Signin_create_account_button_hover,
        Signin_create_account_button_click,
        Signin_create_account_button_text,
        Signin_create_account_button_border,
        Signin_create_link,

        //---------------CONGRATS-------------------------
        Congrats_accent,
        
        //---------------BACKUP SETTINGS
        BackupSettings_accent,
        
        //----------------RESTORE--------------------------
        Restore_accent,

        //-----------------SETTINGS
        Settings_accent,
        Settings_side_panel,
        Settings_side_panel_button_hover,
        Settings_side_panel_button_active,
        Settings_side_panel_text,
        Settings_side_panel_text_active,

        /// <summary>
        /// The Preferences entries follow the Settings entries with no header of their own, and
        /// still count up in sequence.
        /// </summary>
        Preferences_accent,
        Preferences_button_hover,
        Preferences_button_active,
        Preferences_button_inactive,
        Preferences_button_text,
        /// <summary>
        /// Last member; adding new colours here leaves the values of all existing members
        /// unchanged.
        /// </summary>
        Preferences_button_text_active
    }
}
