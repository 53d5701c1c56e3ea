// Stand-in for TaskEx of the .NET 4.0 async pack, which no registry here serves.
// It has only the members that AutographApi calls and hands them on to Task.Run.
namespace System.Threading.Tasks
{
    public static class TaskEx
    {
        public static Task Run(Action action)
        {
            return Task.Run(action);
        }

        public static Task<TResult> Run<TResult>(Func<TResult> function)
        {
            return Task.Run(function);
        }
    }
}
