using System;
using System.Security.Cryptography;


using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic
{
/// <summary>
/// Chooses how a package's serialized form is produced for the player; ScormEngineManager holds the
/// single active implementation.
/// </summary>
public interface IScormEngineManagerImplementation
{
    /// <summary>
    /// Return a value that can be passed to a <see cref="System.Web.HttpContext.Cache"/> object as a dependency, or null for no
    /// dependency.
    /// </summary>
    /// <param name="packageId"></param>
    /// <returns></returns>
    string Load(string packageId);

    void Update(Package pkg);

    void	Remove (string packageId);
}



/// <summary>
///  Default ScormEngineManager interface, which doesn't provide a caching mechanism
/// </summary>
class DefaultScormEngineManagerImplementation : IScormEngineManagerImplementation
{
    #region Static Private Members

    private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(DefaultScormEngineManagerImplementation));

    /// <summary>
    /// Read once when the type initializes, so later changes to the configured content path are not
    /// seen by this class.
    /// </summary>
    private static string ENGINE_DATA_ROOT = ExternalConfiguration.GetDefaultConfiguration().Settings.ContentBasePath;

    #endregion

    #region Private Methods

    private static Manifest ParseManifestFile(string packageId)
    {
        Logger.Debug("Parsing manifest for package: " + packageId);

        // Path is built by plain concatenation, so packageId is used as given and the manifest
        // must sit at <content root>/<packageId>/imsmanifest.xml.
        string manifestFilename = ENGINE_DATA_ROOT + "/" + packageId + "/imsmanifest.xml";

        Logger.Debug("Manifest filename: " + manifestFilename);

        return Manifest.ReadFromFile(manifestFilename, ExternalConfiguration.GetDefaultConfiguration());
    }

    private string GetSerializedManifest(string packageId)
    {
        Manifest manifest = ParseManifestFile(packageId);

        Package pkg = new Package(manifest);

        // Properties from the manifest are replaced here by fixed defaults: start timeout 5,
        // handshake on, handshake timeout 0.
        pkg.Id = packageId;
        pkg.Properties = new PackageProperties();
        pkg.Properties.PlayerStartTimeout = 5;
        pkg.Properties.PlayerStartupHandshake = true;
        pkg.Properties.PlayerStartupHandshakeTimeout = 0;

        // We don't want to store the WebPath in the serialization, since it is
        // "synthetic"
        pkg.WebPath = null;

        return pkg.ToJavaScriptObject("");
    }

    #endregion


    #region Public Methods

    /// <summary>
    /// Return a string serialization to pass to HttpContext.Cache.Insert.
    /// </summary>
    /// <param name="packageId"></param>
    /// <returns></returns>
    public string Load(string packageId)
    {
        Logger.Debug("looking for package .. " + packageId);

        string packageSerialization = GetSerializedManifest(packageId);

        Logger.Debug("loaded " + packageSerialization);


        return packageSerialization;
    }


    /// <summary>
    /// Has no effect; this implementation keeps no store to update.
    /// </summary>
    public void Update(Package pkg)
    {
    }


    public void	Remove (string packageId)
    {
        throw new NotSupportedException();
    }
    #endregion
}

public static class ScormEngineManager
{

    private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ScormEngineManager));

    private static IScormEngineManagerImplementation _implementation = new DefaultScormEngineManagerImplementation();

    public static IScormEngineManagerImplementation Implementation
    {
        get { return _implementation; }
        set
        {
            // Null is refused here, but ClearImplementation can still set the field to null, after
            // which Implementation returns null.
            if (value == null)
            {
                throw new ArgumentException("value");
            }
            _implementation = value;
        }
    }

    public static void ClearImplementation()
    {
        Logger.Debug("Clearing the currently selected Cyririo Engine Manager implementation.");
        _implementation = null;
    }
}

}// end ScormContentPlayer.Logic
