/*
 * Declares an empty class with only a parameterless constructor and no state or behavior.
 */
using System.Collections.Concurrent;
 
using GetFilesAndFolders;
using Dalvonia.CommonTypes;
using ZetaLongPaths;
using ZlpIOHelper = ZetaLongPaths.ZlpIOHelper;


namespace Dalvonia
{
    class RestorePopulationManager
    {
        public RestorePopulationManager()
        {

        }

    }
}
