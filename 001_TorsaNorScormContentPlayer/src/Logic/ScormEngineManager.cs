/*
 * Keeps one process-wide package and registration implementation in a static field, starting with
 * the default one. The setter rejects null with an ArgumentException. ClearImplementation still
 * empties the field, so Implementation returns null from then on until a new one is assigned.
 */
using System;


using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic
{

/// <summary>
/// Holds the package and registration API implementation (moved here from ScormContentPlayer.cs,
/// whose older IScormEngineManagerImplementation/DefaultScormEngineManagerImplementation stay left out).
/// </summary>
public static class ScormEngineManager
{

    private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ScormEngineManager));

    private static IScormEngineManagerImplementation _implementation = new DefaultScormEngineManagerImplementation();

    public static IScormEngineManagerImplementation Implementation
    {
        get { return _implementation; }
        set
        {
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
