namespace Dalvonia
{
    /// <summary>
    /// Switches the restore wizard reads through Settings.Nodes.
    /// </summary>
    public class SettingsNodes
    {
        public bool EnableLanManualPath;
    }
}
