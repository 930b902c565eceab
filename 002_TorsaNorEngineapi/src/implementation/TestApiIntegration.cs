/*
 * Test variant of ApiIntegration that turns a missing learner into a placeholder learner instead
 * of an error, and always allows a missing registration to be created. Exceptions other than
 * NotFoundException from the base lookup still propagate.
 */
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.Engine.api.implementation
{
    public class TestApiIntegration : ApiIntegration
    {
        #region Data Access Helpers

        public override Learner GetLearnerInformation( ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig )
        {
            try
            {
                return base.GetLearnerInformation( externalReg, externalConfig );
            }
            catch ( NotFoundException )
            {
                // create a mock learner
                var integrationReg = (ApiExternalRegistrationId)externalReg;

                // The placeholder learner's id is the API registration id. For example,
                // registration "r1" gives Id "r1" and LastName "r1_lastname".
                var learner = new Learner { Id = integrationReg.ApiRegistrationId };

                learner.FirstName = "Provide learner info when creating registration";

                learner.LastName = learner.Id + "_lastname";

                return learner;
            }
        }

        #endregion // Data Access Helpers

        #region Configuration Management

        public override bool GetCreateRegistrationIfMissing(
            ExternalConfiguration externalConfig, ExternalRegistrationId externalReg )
        {
            // Returning true skips both the base rule and the exact-registration existence check
            // that ApiIntegration applies.
            return true;
        }

        #endregion // Configuration Management
    }
}
