namespace Dalvonia
{
    public static class GetNodes
    {
        public static Settings GetSettings()
        {
            return Settings.GetInstance();
        }
    }
}
