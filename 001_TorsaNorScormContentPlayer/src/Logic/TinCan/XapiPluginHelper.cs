/*
 * Takes a batch of xAPI statements, assigns each one to an external registration, runs the
 * tenant's statement-filter plugins over them, and groups the remaining ones by registration into
 * a StatementBatchDisposition. Registrations that do not exist yet are created along the way,
 * after first creating an ad hoc TINCAN package when needed and setting the learner details. Links
 * between statements and registrations that the statement's own xAPI registration id does not
 * already imply are written in a single batched insert. Filter plugin instances are loaded once
 * per engine tenant and kept in a static cache that ClearCache empties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Caching;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.Utilities;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
	public class XapiPluginHelper
	{
		/// <summary>
		/// Written as the update_by value on created registrations and on statement mapping rows.
		/// </summary>
		private const String updateBy = "Plugin.Xapi";

		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(XapiPluginHelper));

	    /// <summary>
	    /// There is one cache entry per engine tenant, kept until the cache resets or ClearCache
	    /// is called.
	    /// </summary>
	    private static SizeTriggeredResetCache<string, IList<IStatementFilter>> statementFilterCache;
        
        static XapiPluginHelper()
	    {
            ISystemSettings settings = ConfigurationManager.GetSystemSettings();
            // Built once per process from system settings; the second argument is
            // ConfigurationCacheSeconds converted to milliseconds.
            statementFilterCache = new SizeTriggeredResetCache<string, IList<IStatementFilter>>(1, settings.ConfigurationCacheSeconds * 1000);
        }

	    public static void ClearCache()
	    {
            statementFilterCache.Clear();
        }

		public static StatementBatchDisposition FilterAndSortStatements(TCAPIContext ctx, System.Collections.ArrayList statements)
		{
			Logger.Debug("AssignStatementsToRegistrations called with " + statements.Count + " statements, cumulative DB stats: " + LoggingDataHelperWrapper.GetQueryTimeTotalsForLogging());

			IList<IStatementFilter> filters = GetFilters(ctx.ExternalConfiguration);

			IDictionary<string, ExternalRegistrationId> statementMappings = new Dictionary<string, ExternalRegistrationId>();

			ICollection<StatementDisposition> dispositions = new List<StatementDisposition>();

			foreach (V10_Statement statement in statements)
			{
				StatementDisposition disposition = new StatementDisposition(statement);
				// Each statement starts with the registration that its own xAPI registration id
				// maps to for this configuration.
				disposition.Registration = Retrieve.Implementation.GetExtRegistrationIdFromTinCanRegId(disposition.Statement.GetXapiRegistrationId(), ctx.ExternalConfiguration);
				Logger.DebugFormat("Registration {0} based on tin can reg: {1}", disposition.Registration, disposition.Statement.GetXapiRegistrationId());
				
				// When the context is bound to one registration, a statement that maps elsewhere
				// is left without a registration, though a filter may still set one.
				if(ctx.ExternalRegistrationId != null && ! ctx.ExternalRegistrationId.Equals(disposition.Registration))
				{
					Logger.DebugFormat("Cleared registration {0} because it doesn't match context registration: {1}", disposition.Registration, ctx.ExternalRegistrationId);
					disposition.Registration = null;
				}

				dispositions.Add(disposition);
			}

			// Filters run in the configured order, each one receiving a fresh list that holds the
			// previous filter's output, and whatever it returns replaces the working set.
			foreach (IStatementFilter filter in filters)
			{
				dispositions = filter.FilterStatements(ctx, CloneDispositionList(dispositions));
			}

			StatementBatchDisposition batch = new StatementBatchDisposition();

		    foreach (StatementDisposition disposition in dispositions)
			{
				// Dispositions left without a registration are not added to the batch and get no
				// mapping.
				if (disposition.Registration != null)
				{
					// The batch is keyed by the registration's persisted string, so statements for
					// the same registration share one StatementDispositionsForReg.
					String regKey = disposition.Registration.PersistToString(false);
					String tincanRegId = disposition.Statement.GetXapiRegistrationId();

					StatementDispositionsForReg sdfr = null;
					ExternalRegistrationId currentAssociatedRegId = null;
					// The lookup is repeated because filters may have changed the registration; a
					// statement with no xAPI registration id has no associated registration.
					if (tincanRegId != null)
					{
						currentAssociatedRegId =
							Retrieve.Implementation.GetExtRegistrationIdFromTinCanRegId(tincanRegId, ctx.ExternalConfiguration);
					}

					if (batch.ContainsKey(regKey))
					{
						sdfr = batch[regKey];
					}
					else
					{
						sdfr = new StatementDispositionsForReg();
						batch[regKey] = sdfr;
					}

					sdfr.Dispositions.Add(disposition);

					// Creating a registration reads PackageInfo and Learner, so the filters must
					// have set them on the disposition; a null PackageInfo throws.
					if (!Logic.Integration.Implementation.DoesRegistrationExist(disposition.Registration, ctx.ExternalConfiguration))
					{
						bool foundAssociatedRegistration = currentAssociatedRegId != null;
						// If the xAPI id already maps to a different registration, a new Guid
						// names the new one; otherwise the xAPI id itself is used as its name.
						string regName = foundAssociatedRegistration ? Guid.NewGuid().ToString() : tincanRegId;
						// This can happen if statements are stored before the engine is initialized with registrations
						// Add the package
						EnsurePackageExists(disposition.PackageInfo, ctx.ExternalConfiguration);

						// Add the Learner
						Integration.Implementation.SetLearnerInformation(disposition.Learner, disposition.Registration, ctx.ExternalConfiguration);
						
						Logger.DebugFormat("Creating registration {0}", disposition.Registration.PersistToString(false));
						ScormEngineManager.Implementation.CreateRegistration(true, disposition.Registration, regName, disposition.PackageInfo.ExternalId, ctx.ExternalConfiguration, updateBy);
                        sdfr.RegistrationToBeCreated = true;
					}

					// A mapping row is needed only when the xAPI registration id does not already
					// lead to this registration; because rows are keyed by statement id, a
					// repeated id keeps the last registration.
					if (currentAssociatedRegId == null || !currentAssociatedRegId.Equals(disposition.Registration))
					{
						// Now it's safe to associate the statement
						statementMappings[disposition.Statement.Id] = disposition.Registration;
					}
				}
			}

			// All mapping rows are inserted after the loop, once the registrations they point to
			// exist.
			AddStatementMappings(statementMappings, ctx.ExternalConfiguration);

            Logger.Debug("Leaving AssignStatementsToRegistrations, cumulative DB stats: " + LoggingDataHelperWrapper.GetQueryTimeTotalsForLogging());

            return batch;
		}
        private static void EnsurePackageExists(StatementDispositionPackageInfo pkgInfo, ExternalConfiguration cfg)
    	{
    		ExternalPackageId packageId = pkgInfo.ExternalId;

    		Logger.DebugFormat("EnsurePackageExists {0}", packageId);
            if (!Logic.Integration.Implementation.DoesPackageExist(packageId, cfg))
    		{
                var request = new Engine.api.v2.Models.ImportAdHocReferenceRequestSchema();
                request.LearningStandard = LearningStandardValue.TINCAN.ToString();
                request.XapiActivityId = pkgInfo.ActivityId;
                request.Title = pkgInfo.Title;

    			Manifest manifest = ManifestFactory.CreateManifest(request, new Dictionary<string, string>(), "", cfg);

    			ImportResult import = ScormEngineManager.Implementation.CreatePackage(packageId, manifest, "", cfg);

                // A failed import throws only when the package is still missing afterwards, so a
                // package that exists by then counts as success.
                if(!import.WasSuccessful && !Logic.Integration.Implementation.DoesPackageExist(packageId, cfg))
                {
        		    // Still didn't create .... throw exception
                    throw new Exception(String.Format("Failed to create package: {0} for xAPI activity ID: {1}", packageId, pkgInfo.ActivityId));
                }
            }
		}

        private static void AddStatementMappings(IDictionary<string, ExternalRegistrationId> mappings, ExternalConfiguration cfg)
    	{
    		// With no rows there is no database access.
    		if(mappings.Count == 0)
    		{
    			return;
    		}

    		IList<ArrayList> parameters = new List<ArrayList>();

    		foreach(string statementId in mappings.Keys)
    		{
    		    ExternalRegistrationId externalRegId = mappings[statementId];

                // An uninitialized registration gets the highest instance id; this sets the
                // property on the same object that the dispositions and the batch hold.
                if (!externalRegId.IsInstanceInitialized)
    			{
                    externalRegId.InstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(externalRegId, cfg);
    			}

                String scormRegId = Logic.Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(externalRegId, cfg);

                IList<SPParam> values = new List<SPParam>();
    			values.Add(new EngineSPParam("@engine_tenant_id", cfg.EngineTenant.Id));
    			values.Add(new EngineSPParam("@scorm_registration_id", scormRegId));
    			values.Add(new EngineSPParam("@statement_id", statementId));
    			values.Add(new EngineSPParam("@update_by", updateBy));

                Logger.DebugFormat("mapping {0} to {1}", statementId, externalRegId);

   			    parameters.Add(CommonFunctions.ToArrayList(values));
            }
    		
			IDataHelper dataHelper = cfg.DataHelperFactory.CreateDataHelper();
			// The insert is built from the first row's parameters, which fits every row because
			// each row has the same four names in the same order.
			String sql = SqlUtilities.BuildSqlInsert("", "ScormRegistrationStatementMap", parameters[0]);
			dataHelper.ExecuteSQLNonQueryBatch(sql, parameters);
		}

	    private static ICollection<StatementDisposition> CloneDispositionList(ICollection<StatementDisposition> dispositions)
	    {
	       // Shallow copy: each filter gets its own list, but the StatementDisposition objects are
	       // shared, so property changes made by a filter are seen everywhere.
	       ICollection<StatementDisposition> clone = new List<StatementDisposition>();
	        foreach (StatementDisposition disp in dispositions)
	        {
	            clone.Add(disp);
	        }
            return clone;
	    }

        private static IList<IStatementFilter> GetFilters(ExternalConfiguration cfg)
		{
		    string tenantEntry = cfg.EngineTenant.Id.ToString();
            // Double-checked lookup: the unlocked read serves the common case, and the second read
            // under the lock keeps two threads from both building the same tenant's list.
            var filters = statementFilterCache[tenantEntry];
            if(filters == null)
            {
                lock (statementFilterCache)
                {
                    filters = statementFilterCache[tenantEntry];
                    if (filters == null)
                    {
                        // Plugin instances are created in the order their configurations are
                        // returned; an empty list is cached too, so a tenant without filters is
                        // not looked up again until the cache resets.
                        filters = new List<IStatementFilter>();
                        PluginConfigurationRepository repo = new PluginConfigurationRepository(cfg);

                        foreach (PluginConfiguration config in repo.GetPluginConfigurationList(typeof(IStatementFilter)))
                        {
                            IStatementFilter filter =
                                EnginePluginManager.GetPluginInstance<IStatementFilter>(typeof(IStatementFilter), repo,
                                    config.ConfigurationId, cfg);
                            filters.Add(filter);
                        }

                        statementFilterCache[tenantEntry] = filters;
                    }
                }
            }
            
		    return filters;
		}

	}
}
