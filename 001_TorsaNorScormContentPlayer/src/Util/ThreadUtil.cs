using System.Threading;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// Runs AbstractRunnableBase jobs on threads of their own or on the thread pool.
    /// </summary>
    public static class ThreadUtil
    {
        public static Thread Create(AbstractRunnableBase runnable)
        {
            Thread thread = new Thread(runnable.Run);
            thread.IsBackground = true;
            thread.Name = runnable.GetType().Name;
            return thread;
        }

        /// <summary>
        /// A thread for the runnable; instance distinguishes several workers of one type in the name.
        /// </summary>
        public static Thread Create(AbstractRunnableBase runnable, int instance)
        {
            // A thread's name can be set only once, so this one is named here and not by Create(runnable).
            Thread thread = new Thread(runnable.Run);
            thread.IsBackground = true;
            thread.Name = runnable.GetType().Name + "-" + instance;
            return thread;
        }

        public static void ThreadPoolRun(AbstractRunnableBase runnable)
        {
            ThreadPool.QueueUserWorkItem(delegate { runnable.Run(); });
        }
    }
}
