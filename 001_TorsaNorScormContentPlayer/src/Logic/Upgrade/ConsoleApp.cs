/*
 * Entry point for the database install and upgrade tool. Main runs DoInstall, which wraps
 * InternalDoInstall and exits the process with its return code. InternalDoInstall prints usage on
 * request, parses the arguments, loads an optional configuration file into a key-value store,
 * applies any -setting overrides and then runs the chosen upgrade type. Exit code 0 means success
 * or help; 1 means bad arguments, an upgrade that reported errors, or an unexpected exception,
 * which is logged as fatal unless the caller asked for it to be rethrown.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    public class ConsoleApp
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ConsoleApp));

        public static void Main(string[] args)
        {
            // Passing false means an unexpected exception is logged and turned into exit code 1
            // instead of propagating.
            DoInstall(args, false);
        }

        public static void DoInstall(string[] args, bool shouldThrow)
        {
            // This is a separate method because ScormEngineServiceTester wants to capture
            // this logging, etc., while still being able to differentiate between an error
            // that we cause and an error that the system cause.
            try
            {
                // Environment.Exit does not return, so the catch below only sees exceptions thrown
                // while InternalDoInstall is still running.
                System.Environment.Exit(InternalDoInstall(args));
            }
            catch (Exception e)
            {
                if (shouldThrow)
                {
                    // A bare throw keeps the original stack trace for a caller that handles the
                    // failure itself.
                    throw;
                }

                try
                {
                    // Logging can itself fail; the inner catch then writes both exceptions to the
                    // console so the original error still appears somewhere.
                    try
                    {
                        Logger.Fatal("Unhandled Exception", e);
                    }
                    catch (Exception e2)
                    {
                        Console.WriteLine("Exception writing to error log: " + e2);
                        Console.WriteLine("Failed to log Unhandled Exception: " +e);
                    }
                }
                finally
                {
                    // Placed in finally so the process ends with 1 whether or not the fatal log
                    // write succeeded.
                    Environment.Exit(1);   // indicate error
                }
            }
        }

        private static int InternalDoInstall(string[] args)
        {
            IList<string> arguments = new List<string>(args);
            // The help check comes before parsing, so -h or -help anywhere in the arguments prints
            // usage and returns 0, even if other arguments are invalid.
            if (arguments.Contains("-h") || arguments.Contains("-help"))
            {
                Console.WriteLine(
@"Usage:
Standard single-database install:
    EngineInstall (mysql | oracle | postgresql | sqlserver) <connectionString> [<schemaPrefix>] [ -noapi | -package <key_definition> -registration <key_definition> ]

System-only install for multi-database customers:
    EngineInstall (mysql | oracle | postgresql | sqlserver) <systemConnectionString> [schemaPrefix] -system[ -noapi | -package <key_definition> -registration <key_definition> ]

Tenant-only install for multi-tenant customers:
    EngineInstall (mysql | oracle | postgresql | sqlserver) <systemConnectionString> <tenantConnectionString> [schemaPrefix] <tenantName> -tenant[ -noapi | -package <key_definition> -registration <key_definition> ]

Customized Install:
    EngineInstall <configurationFile> -install [ -noapi ] [ -system | -tenant ]

Upgrade an existing database:
    EngineInstall <configurationFile> [-p1index | -p2onlinerowcopy | -p3offlineschema | -p4onlinedeferred ] [ -system | -install ]

Extra configuration settings can be specified as follows:
    -setting SettingName SettingValue

Providing settings in this manner allows you to omit the configuration file, if desired.

Arguments of the type key_definition should be provided to you by the Engine support team.
You will almost certainly need to quote these fields.

");
                return 0;
            }

            // Arguments are quoted and joined, so {"sqlserver", "cs"} is logged as 'sqlserver',
            // 'cs'.
            Logger.DebugFormat("Upgrade console app args: '{0}'", string.Join("', '", args));

            ConsoleAppArguments parsed;
            try
            {
                // ConsoleAppArguments.Parse reports unrecognized arguments with ArgumentException,
                // which is handled here with usage text and exit code 1 rather than by the fatal
                // handler in DoInstall.
                parsed = ConsoleAppArguments.Parse(arguments);
            }
            catch (ArgumentException e)
            {
                Console.WriteLine("Unexpected argument(s): " + e.Message);
                Console.WriteLine(
@"Usage:
Standard single-database install:
    EngineInstall (mysql | oracle | postgresql | sqlserver) <connectionString> [<schemaPrefix>] [ -noapi | -package <key_definition> -registration <key_definition> ]

System-only install for multi-database customers:
    EngineInstall (mysql | oracle | postgresql | sqlserver) <systemConnectionString> [schemaPrefix] -system[ -noapi | -package <key_definition> -registration <key_definition> ]

Tenant-only install for multi-tenant customers:
    EngineInstall (mysql | oracle | postgresql | sqlserver) <systemConnectionString> <tenantConnectionString> [schemaPrefix] <tenantName> -tenant[ -noapi | -package <key_definition> -registration <key_definition> ]

Customized Install:
    EngineInstall <configurationFile> -install [ -noapi ] [ -system | -tenant ]

Upgrade an existing database:
    EngineInstall <configurationFile> [-p1index | -p2onlinerowcopy | -p3offlineschema | -p4onlinedeferred ] [ -system | -install ]

Extra configuration settings can be specified as follows:
    -setting SettingName SettingValue

Providing settings in this manner allows you to omit the configuration file, if desired.

Arguments of the type key_definition should be provided to you by the Engine support team.
You will almost certainly need to quote these fields.

");
                return 1;   // indicate error
            }

            // The store starts empty; the configuration file is optional because every setting can
            // also come from -setting overrides.
            IWriteableKeyValueStore store = new SimpleKeyValueStore("Base");
            if (!string.IsNullOrEmpty(parsed.ConfigurationFile))
            {
                XmlDocument doc = XmlSafety.LoadUntrustedXml(parsed.ConfigurationFile);
                ConfigurationFile.ReadUpgradeConfigurationFileIntoStore(store, doc.DocumentElement);
            }

            // The using block disposes the upgrade manager after the run, including when
            // RunUpgrade throws. Overrides are applied after the file contents are already in the
            // store.
            using (EngineUpgradeManager upgradeManager = new EngineUpgradeManager(store))
            {
                foreach (string name in parsed.SettingOverrides.Keys)
                {
                    upgradeManager.SafeConfigurationSet(name, parsed.SettingOverrides[name]);
                }

                UpgradeStatus result = upgradeManager.RunUpgrade(parsed.UpgradeType);
                // Any error recorded in the upgrade status becomes exit code 1.
                return result.HasErrors ? 1 : 0;
            }
        }
    }
}
