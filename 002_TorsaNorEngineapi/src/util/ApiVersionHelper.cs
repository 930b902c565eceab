/*
 * Returns the product name stored in the file version resource of the executing assembly, read
 * through the assembly's location on disk.
 */
using System.Reflection;
using System.Diagnostics;

namespace TorsaNor.Engine.api.util
{
	public class ApiVersionHelper
	{
        public static string GetDistribution()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(asm.Location);
            return fvi.ProductName;
        }
	}
}
