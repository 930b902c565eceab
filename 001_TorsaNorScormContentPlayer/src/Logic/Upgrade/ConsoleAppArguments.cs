/*
 * Turns the install tool's command-line tokens into an upgrade type, an optional configuration
 * file path and a case-insensitive map of setting overrides. Parse makes one pass over the tokens
 * and sorts them into three groups: options that take values, switches (lower-cased) and
 * positional arguments. It then picks a mode by positional count: zero or one means a
 * configuration-file run whose phase comes from a switch, and two or more means a direct install
 * built from engine, connection strings, schema and tenant. Each recognised switch is removed from
 * the list as it is applied, and any switch still left at the end is rejected. Settings given with
 * -setting are merged into the overrides last.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    public class ConsoleAppArguments
    {
        #region Public Properties

        /// <summary>
        /// Defaults to FullUpgrade in configuration-file mode and is forced to Install when two or
        /// more positional arguments are given.
        /// </summary>
        public UpgradeFactory.UpgradeType UpgradeType { get; set; }

        /// <summary>
        /// Set only when exactly one positional argument is given; stays null in install mode and
        /// when the run is driven only by -setting pairs.
        /// </summary>
        public string ConfigurationFile { get; set; }

        /// <summary>
        /// Keys compare ignoring case and entries are added with Add, so a second entry for the
        /// same key throws ArgumentException. This is how a -setting that repeats a key Parse
        /// already filled, such as DatabaseSchema from a positional schema, fails.
        /// </summary>
        public IDictionary<string, string> SettingOverrides { get; private set; }

        #endregion

        #region Private Constructor

        /// <summary>
        /// Private, so instances come only from Parse; the overrides map starts empty.
        /// </summary>
        private ConsoleAppArguments()
        {
            SettingOverrides = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Adds both table flags. Calling this together with SetTenantOnly would hit a duplicate
        /// key, which Parse prevents by rejecting -system together with -tenant.
        /// </summary>
        private void SetSystemOnly()
        {
            SettingOverrides.Add("UpgradeSystemTables", "true");
            SettingOverrides.Add("UpgradeTenantTables", "false");
        }
        /// <summary>
        /// Same two keys as SetSystemOnly with the values swapped.
        /// </summary>
        private void SetTenantOnly()
        {
            SettingOverrides.Add("UpgradeSystemTables", "false");
            SettingOverrides.Add("UpgradeTenantTables", "true");
        }

        #endregion

        #region Public Methods

        public static ConsoleAppArguments Parse(IEnumerable<string> args)
        {
            IList<string> positionalArguments = new List<string>();
            IList<string> switches = new List<string>();
            string packageKeyColumns = null;
            string registrationKeyColumns = null;
            IDictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // The enumerator is advanced by hand so that an option can consume the tokens that
            // follow it.
            IEnumerator<string> enumerator = args.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var arg = enumerator.Current;
                switch(arg)
                {
                    // The option cases compare the raw token, so only this exact lower-case
                    // spelling matches; any other casing falls to the default branch as an
                    // ordinary switch. The next token must exist and must not begin with '-'.
                    case PackageColumns:
                        if (! enumerator.MoveNext() || enumerator.Current.StartsWith("-"))
                            throw new ArgumentException("Didn't get package columns after -package");
                        packageKeyColumns = enumerator.Current;
                        break;
                    case RegistrationColumns:
                        if (!enumerator.MoveNext() || enumerator.Current.StartsWith("-"))
                            throw new ArgumentException("Didn't get registration columns after -registration");
                        registrationKeyColumns = enumerator.Current;
                        break;
                    // Consumes two tokens, name then value, and neither may start with '-', so a
                    // value such as -1 is rejected. A repeated name throws from settings.Add, and
                    // names differing only in case count as repeats.
                    case SettingArgument:
                        if (! enumerator.MoveNext() || enumerator.Current.StartsWith("-"))
                            throw new ArgumentException("Didn't get setting name after -setting");
                        var name = enumerator.Current;
                        if (! enumerator.MoveNext() || enumerator.Current.StartsWith("-"))
                            throw new ArgumentException("Didn't get setting value after -setting");
                        var value = enumerator.Current;
                        settings.Add(name, value);
                        break;
                    default:
                        // Switches are lower-cased here so -SYSTEM and -system are treated alike;
                        // any other token, including a connection string or file path, is
                        // positional.
                        if (arg.StartsWith("-"))
                            switches.Add(arg.ToLowerInvariant());
                        else
                            positionalArguments.Add(arg);
                        break;
                }
            }
            // A run needs either a positional argument or at least one -setting pair; settings
            // alone allow the configuration file to be omitted.
            if (positionalArguments.Count == 0 && settings.Count == 0)
                throw new ArgumentException("no positional arguments");
            if (switches.Contains(SystemOnlyMode) && switches.Contains(TenantOnlyMode))
                throw new ArgumentException("got both -system and -tenant");

            var arguments = new ConsoleAppArguments();
            // Configuration-file mode: zero or one positional argument.
            if (positionalArguments.Count <= 1)
            {
                if (positionalArguments.Count == 1) arguments.ConfigurationFile = positionalArguments[0];
                // Key columns are accepted only in install mode; here they must come from the
                // configuration file.
                if (packageKeyColumns != null || registrationKeyColumns != null)
                    throw new ArgumentException("must provide package/registration columns inside configuration file if it is used");
                // At most one of these can succeed, since having both was rejected above; removing
                // the switch marks it as consumed for the final leftover check.
                if (switches.Remove(SystemOnlyMode)) arguments.SetSystemOnly();
                else if (switches.Remove(TenantOnlyMode)) arguments.SetTenantOnly();
                arguments.UpgradeType = UpgradeFactory.UpgradeType.FullUpgrade;
                // Phases is scanned in declared order and only the first matching switch is
                // applied; a second phase switch stays in the list and triggers the leftover
                // error. For example, "cfg -p1index -p3offlineschema" sets IndexUpgrade and then
                // fails with ArgumentException("-p3offlineschema").
                foreach (var phase in Phases)
                {
                    if (switches.Remove(phase))
                    {
                        arguments.UpgradeType = GetUpgradePhase(phase);
                        break;
                    }
                }
            }
            else if (positionalArguments.Count > 1)
            {
                // Install mode, reached with more than one positional argument; positions 0 and 1
                // are always the engine name and the system connection string.
                arguments.UpgradeType = UpgradeFactory.UpgradeType.Install;
                arguments.SettingOverrides.Add("DataPersistenceEngine", positionalArguments[0]);
                arguments.SettingOverrides.Add("SystemDatabaseConnectionString", positionalArguments[1]);
                string systemSchema = null, tenantConnectionString = null, targetTenant = null;
                // With two or three positional arguments the third, if present, is the schema
                // prefix and only -system may be applied. A -tenant switch here stays unconsumed
                // and fails the final check.
                if (positionalArguments.Count < 4)
                {
                    if (positionalArguments.Count == 3) systemSchema = positionalArguments[2];
                    if (switches.Remove(SystemOnlyMode)) arguments.SetSystemOnly();
                }
                else
                {
                    // Four or five positional arguments are valid only with -tenant. Four means
                    // engine, system connection, tenant connection and tenant name; five inserts
                    // the schema prefix before the tenant name. For example, "oracle sysConn
                    // tenConn pfx t1 -tenant" yields DatabaseSchema=pfx,
                    // TenantDatabaseConnectionString=tenConn and TargetTenant=t1.
                    if (! switches.Remove(TenantOnlyMode))
                        throw new ArgumentException("too many arguments for install tool");
                    arguments.SetTenantOnly();
                    tenantConnectionString = positionalArguments[2];
                    if (positionalArguments.Count == 4) targetTenant = positionalArguments[3];
                    else if (positionalArguments.Count == 5)
                    {
                        systemSchema = positionalArguments[3];
                        targetTenant = positionalArguments[4];
                    }
                    else
                        throw new ArgumentException("Too many positional arguments");
                }
                if (systemSchema != null) arguments.SettingOverrides.Add("DatabaseSchema", systemSchema);
                // targetTenant is always set whenever tenantConnectionString is, since both come
                // from the four- or five-argument branch.
                if (tenantConnectionString != null)
                {
                    arguments.SettingOverrides.Add("TenantDatabaseConnectionString", tenantConnectionString);
                    arguments.SettingOverrides.Add("TargetTenant", targetTenant);
                }
                // Package and registration columns must come together. They go into settings
                // rather than SettingOverrides, so a -setting using either key collides here in
                // settings.Add, and the pair is merged with the other settings at the end.
                if (packageKeyColumns != null)
                {
                    if (registrationKeyColumns == null)
                        throw new ArgumentException("got package columns without registration columns");
                    settings.Add("ExternalPackageKeyColumns", packageKeyColumns);
                    settings.Add("ExternalRegistrationKeyColumns", registrationKeyColumns);
                }
                else if (registrationKeyColumns != null)
                {
                    throw new ArgumentException("got registration columns without package columns");
                }
            }
            // -noapi is consumed only when the type is Install, whether reached through install
            // mode or the -install phase switch; for any other type it stays in the list and is
            // rejected below.
            if (arguments.UpgradeType == UpgradeFactory.UpgradeType.Install)
            {
                if (switches.Remove(ExcludeApi))
                    arguments.SettingOverrides.Add("IncludeApiIntegration", "false");
            }
            
            // The exception message is the first unconsumed switch in lower case, for example
            // "-foo".
            if (switches.Count > 0)
                throw new ArgumentException(switches[0]);
            // Merged last, so a key already placed by positional handling or a mode switch makes
            // Add throw.
            foreach (var setting in settings.Keys)
                arguments.SettingOverrides.Add(setting, settings[setting]);
            return arguments;
        }

        /// <summary>
        /// Order matters: Parse applies the first entry here that appears among the switches.
        /// </summary>
        private static readonly string[] Phases = new[]
        {
            InstallMode, CompleteUpgrade,
            IndexPhase1, RowCopyPhase2, SchemaPhase3, DeferredPhase4
        };

        /// <summary>
        /// Convenience overload; the array is copied into a list and handed to the enumerable
        /// overload.
        /// </summary>
        public static ConsoleAppArguments Parse(params string[] args)
        {
            return Parse(new List<string>(args));
        }

        /// <summary>
        /// Parse calls this only with members of Phases, each of which has a case, so the default
        /// branch is not reached from Parse.
        /// </summary>
        private static UpgradeFactory.UpgradeType GetUpgradePhase(string phase)
        {
            switch (phase)
            {
                case InstallMode:
                    return UpgradeFactory.UpgradeType.Install;
                case CompleteUpgrade:
                    return UpgradeFactory.UpgradeType.FullUpgrade;
                case IndexPhase1:
                    return UpgradeFactory.UpgradeType.IndexUpgrade;
                case RowCopyPhase2:
                    return UpgradeFactory.UpgradeType.RowCopyUpgrade;
                case SchemaPhase3:
                    return UpgradeFactory.UpgradeType.FinalizeSchemaUpgrade;
                case DeferredPhase4:
                    return UpgradeFactory.UpgradeType.DeferredUpgrade;
                default:
                    throw new ArgumentOutOfRangeException("phase", phase, "unrecognized option");
            }
        }

        #endregion

        #region Constants

        /// <summary>
        /// All switch constants are lower case because Parse lower-cases switch tokens before
        /// comparing them.
        /// </summary>
        private const string SystemOnlyMode = "-system";
        private const string TenantOnlyMode = "-tenant";

        private const string InstallMode = "-install";
        private const string IndexPhase1 = "-p1index";
        private const string RowCopyPhase2 = "-p2onlinerowcopy";
        private const string SchemaPhase3 = "-p3offlineschema";
        private const string DeferredPhase4 = "-p4onlinedeferred";
        private const string CompleteUpgrade = "-complete";
        private const string SettingArgument = "-setting";
        private const string ExcludeApi = "-noapi";
        private const string PackageColumns = "-package";
        private const string RegistrationColumns = "-registration";
        /// <summary>
        /// Shared fragment of the usage text listing the options that install mode accepts.
        /// </summary>
        private const string ExcludeApiOrExplicitColumns = "[ -noapi | -package <key_definition> -registration <key_definition> ]";

        /// <summary>
        /// Built by concatenating the constants above, so renaming a switch constant also changes
        /// the help text.
        /// </summary>
        public const string UsageHelp = "Usage:\n" +
                                        "Standard single-database install:\n" +
                                        "    EngineInstall (mysql | oracle | postgresql | sqlserver) <connectionString> [<schemaPrefix>] " + ExcludeApiOrExplicitColumns + "\n\n" +
                                        "System-only install for multi-database customers:\n" +
                                        "    EngineInstall (mysql | oracle | postgresql | sqlserver) <systemConnectionString> [schemaPrefix] " + SystemOnlyMode +
                                            ExcludeApiOrExplicitColumns + "\n\n" +
                                        "Tenant-only install for multi-tenant customers:\n" +
                                        "    EngineInstall (mysql | oracle | postgresql | sqlserver) <systemConnectionString> <tenantConnectionString> [schemaPrefix] <tenantName> " +
                                            TenantOnlyMode + ExcludeApiOrExplicitColumns + "\n\n" +
                                        "Customized Install:\n" +
                                        "    EngineInstall <configurationFile> " + InstallMode + " [ " + ExcludeApi + " ] [ " + SystemOnlyMode + " | " + TenantOnlyMode + " ]\n\n" +
                                        "Upgrade an existing database:\n" +
                                        "    EngineInstall <configurationFile> [" +
                                            IndexPhase1 + " | " + RowCopyPhase2 + " | " + SchemaPhase3 + " | " + DeferredPhase4 + " ]" + " [ " + SystemOnlyMode + " | " + InstallMode + " ]\n\n" +
                                        "Extra configuration settings can be specified as follows:\n" +
                                        "    " + SettingArgument + " SettingName SettingValue\n\n" +
                                        "Providing settings in this manner allows you to omit the configuration file, if desired.\n\n" +
                                        "Arguments of the type key_definition should be provided to you by the Engine support team.\n" +
                                        "You will almost certainly need to quote these fields.\n\n";

        #endregion
    }
}
