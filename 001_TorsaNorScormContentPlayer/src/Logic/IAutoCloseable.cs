namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// An interface for objects which can be cleaned up - similar java AutoCloseable
    /// </summary>
    public interface IAutoCloseable
    {
        /// <summary>
        /// This is lower-case to match the Java naming of AutoCloseable, so C# using blocks do not
        /// call it; callers must call it themselves.
        /// </summary>
        void close();
    }
}
