// Stand-in for UnityEngine.Networking.UnityWebRequestAsyncOperation: the AsyncOperation of one
// UnityWebRequest, done when the request has finished on the main thread.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal void Complete() => SetDone();
    }
}
