using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.TinCan;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// General handler for TorsaNor.TinCan xAPI / CMI5 calls that need to be handled with
    /// external configuration context (in other words, they require authentication and configuration lookup based
    /// on request)
    /// </summary>
    public class TCAPIHandler : AbstractTCAPIHandler
    {
	    /// <summary>
	    /// A new processor is created each time the base class asks for one, rather than shared.
	    /// </summary>
	    protected override TCAPIProcessor GetNewProcessor()
	    {
		    return new TCAPIProcessor();
	    }

	    /// <summary>
	    /// Label identifying this handler to the base class; it does not affect request processing.
	    /// </summary>
	    protected override string HandlerName => "General";
    }
}
