/*
 * Runs a background job that removes learner data. For each learner id it finds the learner's
 * registrations, collects each registration's xAPI actor, and deletes that registration's
 * statements and the registration itself. It removes the API learner record when the integration
 * is API-based, then deletes xAPI data for every collected actor. Job status is kept as
 * PIIDeletionResultSchema JSON in an expirable object store, under a key derived from JobId. Start
 * writes "running" and queues the job, DoRun sets "complete" or "error", and CheckResult reads the
 * status back.
 */
using System;
using System.Collections.Generic;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic {
    public class PIIDeletion : AbstractRunnable {
        private static ILogger logger = LoggingFacade.GetLogger(typeof(PIIDeletion));
        /// <summary>
        /// Used for the status JSON in the object store; agents from a request schema go through
        /// TinCanJsonConverter instead.
        /// </summary>
        private static JsonConverter jsonConverter = new JsonConverter();
        /// <summary>
        /// Each job holds the store for its own configuration; CheckResult looks up the store
        /// for the configuration it is given.
        /// </summary>
        private IExpirableObjectStore objStore;
        
        /// <summary>
        /// Read once at setup; decides whether DeleteLearners also removes API learner records.
        /// </summary>
        private bool isApiConfiguration;
        private string objKey;

        private IList<string> learnersToDelete;
        private IList<Actor> agentsToDelete;

        private ApiLearnerRepository learnerRepository;
        private TinCanStatementRepository statementRepository;
        private XApiDeleter xApiDeleter;

        private ExternalConfiguration extCfg;

        /// <summary>
        /// A new GUID per instance. It also forms the object store key, so each job has its own
        /// status entry.
        /// </summary>
        public string JobId { get; private set; }
        
        public PIIDeletion(ExternalConfiguration cfg, List<string> learnerIdsToRemove, List<Actor> agentsToRemove)
        {
            // SetupConfiguration runs first so the lists, repositories and key exist before the
            // arguments are applied.
            SetupConfiguration(cfg);

            // Null arguments leave the empty lists created by SetupConfiguration in place.
            if (learnerIdsToRemove != null)
            {
                learnersToDelete = learnerIdsToRemove;
            }

            if (agentsToRemove != null) {
                // The caller's list is kept as it is, so agents that DeleteLearners finds are
                // added to the list passed in as agentsToRemove.
                agentsToDelete = agentsToRemove;
            }
        }

        public PIIDeletion(ExternalConfiguration cfg, PIIDeletionRequestSchema schema) {
            SetupConfiguration(cfg);

            if (schema.LearnerIds != null)
            {
                learnersToDelete = schema.LearnerIds;
            }

            if (schema.Agents != null)
            {
                JsonConverter converter = TinCanJsonConverter.Instance;
                foreach (var agent in schema.Agents)
                {
                    // Each schema agent is serialized and read back with the TinCan converter to
                    // get an Actor. One that fails Validate stops construction with an
                    // InvalidArgumentException that carries its JSON.
                    string schemaAsJson = converter.SerializeToJSON(agent);
                    Actor agentActor =
                        (Actor) converter.DeserializeJSON(schemaAsJson, typeof (Actor));

                    try
                    {
                        agentActor.Validate();
                    }
                    catch (Exception e)
                    {
                        throw new InvalidArgumentException("Unable to validate Actor object derived from json `" + schemaAsJson + "`: ", e);
                    }

                    agentsToDelete.Add(agentActor);
                }
            }
        }

        private void SetupConfiguration(ExternalConfiguration cfg) {
            JobId = Guid.NewGuid().ToString();
            this.extCfg = cfg;

            learnersToDelete = new List<string>();
            agentsToDelete = new List<Actor>();

            learnerRepository = new ApiLearnerRepository(cfg);
            statementRepository = new TinCanStatementRepository(cfg);

            isApiConfiguration = Integration.Implementation.IsApiIntegration();
            xApiDeleter = new XApiDeleter(cfg);

            objStore = ExpirableObjectStoreFactory.GetScormObjectStore(cfg);

            // Derived from JobId, so it must come after the JobId assignment above.
            objKey = ScormObjectKeyMapper.PIIDeletionJobKey(JobId);
        }

        /// <summary>
        /// For each registration, the actor and statement ids are looked up before
        /// DeleteScormRegistration removes the registration. Actors are added only when Contains
        /// does not already find them. Their xAPI data is deleted only after every learner has been
        /// processed.
        /// </summary>
        public void DeleteLearners() {
            var registrationRepository = new RegistrationRepository(this.extCfg);
            foreach (string id in learnersToDelete) {
                var regIds = registrationRepository.GetRegistrationsForLearnerId(id);
                foreach (var regId in regIds) {
                    var erid = ExternalRegistrationId.LoadFromScormRegistrationId(regId, this.extCfg);
                    var agent = Integration.Implementation.TinCanGetActor(erid, this.extCfg);
                    if (!agentsToDelete.Contains(agent))
                    {
                        agentsToDelete.Add(agent);
                    }
                    
                    var statementIds = statementRepository.GetStatementIdsForRegistration(regId);

                    xApiDeleter.DeleteAndAddressStatements(statementIds);

                    Persist.Implementation.DeleteScormRegistration(regId, this.extCfg);
                }

                // Learner records themselves are removed only under an API integration.
                if (isApiConfiguration) {
                    learnerRepository.DeleteLearner(id);
                }
            }

            // Covers both the agents passed in and those collected from registrations above.
            foreach (var agent in agentsToDelete)
            {
                xApiDeleter.DeleteLearnerData(agent);
            }
        }

        public void Start() {
            var resultSchema = new PIIDeletionResultSchema();
            EnumUtilities.SetEnum(resultSchema, "JobStatus", "running");
            resultSchema.JobId = JobId;
            // The "running" status is written before the job is queued, so CheckResult finds it at
            // once and DoRun has an entry to update.
            objStore.set(objKey, jsonConverter.SerializeToJSON(resultSchema));

            ThreadUtil.ThreadPoolRun(this);
        }

        public override void DoRun() {
            // Any exception is caught and recorded as an "error" status, so nothing propagates out
            // of the pool thread.
            try {
                logger.DebugFormat("Starting process of removing PII with job id: {0}", JobId);
                DeleteLearners();

                // The stored entry is read back and changed in place, so the JobId written by
                // Start is kept.
                string rawResult = (string) objStore.get(objKey);
                PIIDeletionResultSchema result =
                    (PIIDeletionResultSchema) jsonConverter.DeserializeJSON(rawResult, typeof (PIIDeletionResultSchema));

                EnumUtilities.SetEnum(result, "JobStatus", "complete");
                objStore.set(objKey, jsonConverter.SerializeToJSON(result));
                logger.DebugFormat("Finished process of removing PII with job id: {0}", JobId);
            }
            catch (Exception e) {
                logger.Error("Unhandled exception in PII Deletion processor: ", e);
                string rawResult = (string) (objStore.get(objKey));

                // If the entry is gone, a new schema is written with the message and an "error"
                // status but no JobId.
                if (rawResult == null) {
                    var result = new PIIDeletionResultSchema();
                    result.Message = e.Message;
                    EnumUtilities.SetEnum(result, "JobStatus", "error");
                    objStore.set(objKey, jsonConverter.SerializeToJSON(result));
                }
                else {
                    PIIDeletionResultSchema result =
                        (PIIDeletionResultSchema) jsonConverter.DeserializeJSON(rawResult, typeof(PIIDeletionResultSchema));

                    EnumUtilities.SetEnum(result, "JobStatus", "error");
                    result.Message = e.Message;
                    objStore.set(objKey, jsonConverter.SerializeToJSON(result));
                }
            }
        }

        /// <summary>
        /// The lookup goes through the store for the given configuration.
        /// </summary>
        public static PIIDeletionResultSchema CheckResult(ExternalConfiguration config, string jobId) {
            // The key is derived in the same way as objKey in SetupConfiguration, so any caller
            // can look up a job by its id. A job id that was never started, or whose entry has
            // left the store, throws NotFoundException.
            string objKey = ScormObjectKeyMapper.PIIDeletionJobKey(jobId);
            string serialized = (string)ExpirableObjectStoreFactory.GetScormObjectStore(config).get(objKey);

            if (serialized == null) {
                throw new NotFoundException("Cannot check deletion status for job that was never submitted for deletion.");
            }
            return (PIIDeletionResultSchema)jsonConverter.DeserializeJSON(serialized, typeof(PIIDeletionResultSchema));
        }
    }
}
