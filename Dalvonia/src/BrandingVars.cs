namespace Dalvonia
{
    /// <summary>
    /// Names a reseller's build shows instead of the maker's; unbranded by default.
    /// </summary>
    public class BrandingVars
    {
        public bool IsBranded;
        public string ResellerServiceURL = string.Empty;
        public string ProductName = "Dalvonia";
        public string CompanyName = "Zenmevio LTD";
        public string ProductExeName = "Dalvonia.exe";
        public string RestoreExeName = "QuavaNix.exe";
    }
}
