/*
 * Declares a read view of request parameters: look up a value by name, or list every parameter
 * name.
 */
using System.Collections.Generic;


namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public interface ITCAPIParameters
    {
        string GetParamValue(string paramName);

        ICollection<string> GetParamKeys();
    }

}
