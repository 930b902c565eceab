/*
 * Imports a course without a web control: both ImportCourse overloads parse the manifest at the
 * given path, then hand it to the engine manager's CreatePackage together with the course's web
 * path, configuration and updating user.
 */
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.WebControls {
	
	/**
	 * Utility methods for importing courses without having to use one of the various WebControls.
	 */
	public class ImportUtils
	{
		/// <summary>
		/// Registers a new external package for the parsed manifest first, then creates the engine
		/// package under that new id.
		/// </summary>
		public static Logic.ImportResult ImportCourse(string manifestFilePath,
													  bool manifestFilePathIsRemote,
													  string webPathToCourse, string updateBy,
													  Logic.ExternalConfiguration externalConfig)
		{
			Logger.Debug("Importing package via direct call");
			Logic.Manifest manifest = Logic.Import.Implementation.ParseManifest(manifestFilePath,
																				externalConfig);
			
			Logic.ExternalPackageId externalPackage = Logic.Integration.Implementation
					.AddExternalPackage(manifest, webPathToCourse, externalConfig);
			
			Logic.ImportResult result = Logic.ScormEngineManager.Implementation
					.CreatePackage(externalPackage, manifest, webPathToCourse, 
							       externalConfig, updateBy);

			return result;
		}

		/// <summary>
		/// Reuses the caller's package id instead of registering one, and passes the manifest's
		/// default organization and an explicit false to CreatePackage.
		/// </summary>
		public static Logic.ImportResult ImportCourse(Logic.ExternalPackageId externalPackageId,
													  string manifestFilePath,
													  bool manifestFilePathIsRemote,
													  string webPathToCourse, string updateBy,
													  Logic.ExternalConfiguration externalConfig)
		{
			Logger.Debug("Importing package via direct call");
			Logic.Manifest manifest = Logic.Import.Implementation.ParseManifest(manifestFilePath,
																				externalConfig);
			
			Logic.ImportResult result = Logic.ScormEngineManager.Implementation
					.CreatePackage(externalPackageId, manifest,
						           manifest.DefaultOrganization, 
							       webPathToCourse, false, externalConfig, updateBy);

			return result;
		}

	    private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ImportUtils));
	}
}
