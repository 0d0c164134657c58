// Stand-in for NAT.INFRA.MapProtection: the page protection of a MemoryMappedFile.
namespace NAT.INFRA
{
    public enum MapProtection
    {
        PageReadWrite
    }
}
