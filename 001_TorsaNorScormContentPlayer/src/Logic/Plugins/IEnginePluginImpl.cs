/*
 * Declares the base shared by all plugin implementations: a flag saying whether global
 * configuration is allowed.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.Plugins
{
    public interface IEnginePluginImpl
    {

        Boolean IsGlobalConfigAllowed { get; }

    }
}
