// Stand-in for TaskEx of Microsoft.Bcl.Async, which is not served here: hands on to Task.Run.
namespace System.Threading.Tasks
{
    public static class TaskEx
    {
        public static Task Run(Action action)
        {
            return Task.Run(action);
        }
    }
}
