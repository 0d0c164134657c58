using System.Text.RegularExpressions;

namespace Dalvonia
{
    /// <summary>
    /// The folders of a mobile (or Google cloud) backup that the restore browser shows.
    /// </summary>
    public static class MobilePathPatterns
    {
        public static readonly Regex AllowedMobilePaths = new Regex(@"^(Photos|Videos|Music|Documents|Contacts|Calendar|Messages)([/\\]|$)", RegexOptions.IgnoreCase);
    }
}
