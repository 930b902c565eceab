/*
 * Assembles an xAPI service for one version: a facilities object built by a factory the system
 * settings choose, a ComponentImplementation over it, a TimingDecorator around that as the
 * storage, and a 0.95 or 1.0 controller on top. The overloads that take no version use
 * TinCanVersionHelper.GetLatestVersion.
 */
using System;
using System.Reflection;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V095.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10.Implementation;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// Builds the LRS chain for a version: facilities (from the facilities factory the system
    /// settings name), the storage component behind a timing decorator, and the version's
    /// controller. Nothing is cached; each call builds a new chain.
    /// </summary>
    public static class TCAPI
    {
        public static ITCAPI CreateImplementation(ExternalConfiguration cfg)
        {
            return CreateImplementation(TinCanVersionHelper.GetLatestVersion(), cfg);
        }

        public static ITCAPI CreateImplementation(TinCanVersion version, ExternalConfiguration cfg)
        {
            var facilities = CreateTinCanFacilities(version, cfg);
            var component = new ComponentImplementation(facilities, cfg);
            ITCAPIStorage storage = new TimingDecorator(component);
            // Only versions of the 0.95 family get the 0.95 controller; a version of any other
            // family gets the 1.0 controller.
            if (TinCanVersionHelper.GetVersionFamily(version) == TinCanVersionFamily.V0_95)
            {
                return new V095_ControllerImplementation(storage);
            }
            return new V10_ControllerImplementation(storage);
        }

        public static TinCanFacilities CreateTinCanFacilities(ExternalConfiguration cfg)
        {
            return CreateTinCanFacilities(TinCanVersionHelper.GetLatestVersion(), cfg);
        }

        public static TinCanFacilities CreateTinCanFacilities(TinCanVersion version, ExternalConfiguration cfg)
        {
            return new TinCanFacilities(version, cfg, CreateFacilitiesFactory());
        }

        private static ITinCanFacilitiesFactory CreateFacilitiesFactory()
        {
            // The settings are read on each call, so a changed factory setting applies to the next
            // chain built.
            var settings = ConfigurationManager.GetSystemSettings();
            var className = settings.XapiFacilitiesFactoryClassName;
            var assemblyName = settings.XapiFacilitiesFactoryAssemblyName;
            // An empty class name, or the default factory's full name, gives the default factory
            // without any reflection.
            if (string.IsNullOrEmpty(className) || className == typeof(DefaultTinCanFacilitiesFactory).FullName)
            {
                return new DefaultTinCanFacilitiesFactory();
            }
            // With no assembly name the type is looked up in this assembly. GetType is called with
            // throwOnError true, so an unknown class name throws instead of returning null. The
            // type needs a public parameterless constructor for Activator, and it must implement
            // ITinCanFacilitiesFactory or the cast fails.
            var assembly = string.IsNullOrEmpty(assemblyName) ? typeof(TCAPI).Assembly : Assembly.Load(assemblyName);
            return (ITinCanFacilitiesFactory)Activator.CreateInstance(assembly.GetType(className, true));
        }
    }
}
