namespace Dalvonia
{
    public sealed partial class Settings
    {
        /// <summary>
        /// Files whose extension is in ForcedVssExt are read through a volume snapshot when this is on.
        /// </summary>
        public bool EnableVSS()
        {
            return IsFeatureOn("AppConfig:EnableVSS");
        }
    }
}
