// Stand-in for UnityEngine.Assertions: src only imports the namespace and calls none of its members.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
