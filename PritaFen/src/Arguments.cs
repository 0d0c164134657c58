using System.Collections.Generic;

namespace PritaFen
{
    /// <summary>
    /// Named command-line values: "-usr name -dom DOMAIN -sid S-1-5-21-..." gives usr, dom and sid
    /// (a leading '-', "--" or '/' marks a name). A name with no value reads "true"; an absent name reads null.
    /// </summary>
    public class Arguments
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public Arguments(string[] args)
        {
            string name = null;
            foreach (string arg in args)
            {
                if (arg.StartsWith("-") || arg.StartsWith("/"))
                {
                    name = arg.TrimStart('-', '/');
                    _values[name] = "true";
                }
                else if (name != null)
                {
                    _values[name] = arg;
                    name = null;
                }
            }
        }

        public string this[string key]
        {
            get
            {
                string value;
                return _values.TryGetValue(key, out value) ? value : null;
            }
        }
    }
}
