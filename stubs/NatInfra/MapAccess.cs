// Stand-in for NAT.INFRA.MapAccess: the access a view of a MemoryMappedFile asks for.
namespace NAT.INFRA
{
    public enum MapAccess
    {
        FileMapAllAccess
    }
}
