/*
 * Stand-in for UnityGameFramework.Runtime's components that the project only fetches: data node,
 * debugger, file system, FSM, network and reference pool. They register and do nothing else.
 */
namespace UnityGameFramework.Runtime
{
    public sealed class DataNodeComponent : GameFrameworkComponent
    {
    }

    public sealed class DebuggerComponent : GameFrameworkComponent
    {
    }

    public sealed class FileSystemComponent : GameFrameworkComponent
    {
    }

    public sealed class FsmComponent : GameFrameworkComponent
    {
    }

    public sealed class NetworkComponent : GameFrameworkComponent
    {
    }

    public sealed class ReferencePoolComponent : GameFrameworkComponent
    {
    }
}
