namespace GMessageBox
{
    /// <summary>
    /// Dark-mode values for FormBorderHelper.ApplyTheme: a light theme takes the dark border.
    /// </summary>
    public static class Dalvonia_Theme
    {
        public const int Dark_Border = 0;
        public const int Light_Border = 1;
    }
}
