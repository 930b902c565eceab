using System;
using System.Collections.Generic;
using System.Reflection;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.DataHelp
{
	///  <summary>Provides methods for dealing with implementations of IDataHelper</summary>
	public static class DataHelperTypes
	{
		///  <summary>Retrieves the type object or works out which one to retrieve if blank is given given
		///  the name of the type of data helper.</summary>
		///  <param name="persistenceEngine">name of the type of data helper</param>
		///  <returns>the Type object corresponding to that data helper</returns>
		///  <exception cref="System.ArgumentNullException">if persistenceEngine is null</exception>
		///  <exception cref="TorsaNor.ScormContentPlayer.DataHelp.DataHelpException">if persistenceEngine specified an invalid data helper</exception>
		public static Type GetDataHelperType(string persistenceEngine)
		{
			Type type;

			// A null name is rejected here, while an empty string falls through to the
			// unrecognized-engine exception below.
			if ((persistenceEngine == null)) {
				throw new ArgumentNullException("persistenceEngine");
			}
			// Lowercasing first makes the cache key case-insensitive, so "Oracle" and "ORACLE"
			// share one entry.
			persistenceEngine = persistenceEngine.ToLowerInvariant();

			// The lookup takes the same lock as the Add, so the two never overlap, and two threads
			// missing the cache together do not both load the type and both call Add, which would
			// throw on the duplicate key.
			lock (CachedTypes) {
				if (CachedTypes.TryGetValue(persistenceEngine, out type)) {
					return type;
				}

				switch (persistenceEngine.ToLowerInvariant()) {
					case "oracle":
					case "oracle-not_optimized":
					case "oracle-managed":
						type = typeof(ManagedOracleDataHelper);
						break;
					case "sqlserver":
					case "sqlserver-not_optimized":
						type = typeof(SqlDataHelper);
						break;
					case "postgres":
					case "postgresql":
						type = typeof(PostgresqlDataHelper);
						break;
					// "mysql" is served by a fixed plug-in assembly, while "plugin" reads the
					// assembly and class names from the base settings.
					case "mysql":
					case "plugin":
						string assemblyName, className;
						if (persistenceEngine.ToLowerInvariant() == "plugin") {
							var bc = ConfigurationManager.GetBaseSettings();
							assemblyName = bc.DataHelperAssemblyName;
							className = bc.DataHelperClassName;
						}
						else {
							assemblyName = "TorsaNor.Engine.DBPlugin";
							className = "TorsaNor.Engine.DBPlugin.MySqlDataHelper";
						}
						Assembly assembly = Assembly.Load(assemblyName);
						// Passing true makes a missing class throw instead of returning null, so a
						// null type is never cached.
						type = assembly.GetType(className, true);
						break;
					default:
						throw new DataHelpException("Unable to create an IDataHelper implementation because the persist engine '" + persistenceEngine + "' was not recognized.");
				}

				// Plain Add is safe here because the second lookup under the lock just found no
				// entry for this key.
				CachedTypes.Add(persistenceEngine, type);

				return type;
			}
		}

		/// <summary>
		/// Unlike GetDataHelperType, the name is not lowercased, so a name with capitals is never
		/// found by a lookup that lowercases its key, and an existing entry of the same name is
		/// overwritten.
		/// </summary>
		public static void RegisterPluginDataHelper(string name, string assemblyName, string className)
		{
			var assembly = Assembly.Load(assemblyName);
			var type = assembly.GetType(className, true);

			lock (CachedTypes) {
				CachedTypes[name] = type;
			}
		}

		private static readonly IDictionary<string, Type> CachedTypes = new Dictionary<string, Type>();
	}
}
