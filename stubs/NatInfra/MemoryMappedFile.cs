// Stand-in for NAT.INFRA.MemoryMappedFile (a named section made with CreateFileMapping), over the
// BCL's System.IO.MemoryMappedFiles. Under Mono a named section is seen only inside its process.
using System;

namespace NAT.INFRA
{
    public class MemoryMappedFile : IDisposable
    {
        private readonly System.IO.MemoryMappedFiles.MemoryMappedFile _map;

        /// <summary>
        /// A section of maxSize bytes backed by the paging file (fileName empty), created or opened by name.
        /// </summary>
        public MemoryMappedFile(string fileName, MapProtection protection, MapAccess access, long maxSize, string name)
        {
            _map = System.IO.MemoryMappedFiles.MemoryMappedFile.CreateOrOpen(name, maxSize);
        }

        public MapViewStream MapView(MapAccess access, long offset, int size, string path)
        {
            return new MapViewStream(_map.CreateViewStream(offset, size));
        }

        public void Dispose()
        {
            _map.Dispose();
        }
    }
}
