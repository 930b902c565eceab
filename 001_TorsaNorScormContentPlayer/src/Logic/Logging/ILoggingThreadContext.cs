/*
 * Declares a string-keyed, string-valued indexer and a Clear call that empties it.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Logging
{
	public interface ILoggingThreadContext
	{
		string this[string name] { get; set; }
		void Clear();
	}
}
