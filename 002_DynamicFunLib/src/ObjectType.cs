/*
 * Kind of item a storage node resolves to; `Unspecified` marks unresolved member segments.
 */
namespace DynamicFun.Lib
{
    public enum ObjectType
    {
        File,
        Directory,
        Unspecified
    }
}
