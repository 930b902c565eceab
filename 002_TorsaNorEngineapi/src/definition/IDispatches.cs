/*
 * Declares the dispatch operations of API v1, keyed by dispatch id. Each one takes the tenant's
 * ExternalConfiguration first and exchanges the v1 model's schema types.
 */
using System;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.definition
{
    /// <summary>
    /// API v1 contract of DispatchesImplementation (the v1 model's schemas).
    /// </summary>
    public interface IDispatches
    {
        DispatchListSchema getDispatches(ExternalConfiguration configuration, ExternalPackageId courseId, string more, string since);

        void postDispatches(ExternalConfiguration configuration, DispatchListSchema entity);

        void deleteDispatches(ExternalConfiguration configuration, string id);

        DispatchSchema getDispatch(ExternalConfiguration configuration, string dispatchId);

        void putDispatch(ExternalConfiguration configuration, string dispatchId, DispatchSchema entity);

        void deleteDispatch(ExternalConfiguration configuration, string dispatchId);

        /// <summary>
        /// The enabled flag is read and written as a bare bool. The registration count below comes
        /// as a RegistrationCountSchema, unlike the destination contract's int.
        /// </summary>
        bool getDispatchEnabled(ExternalConfiguration configuration, string dispatchId);

        void putDispatchEnabled(ExternalConfiguration configuration, string dispatchId, bool entity);

        RegistrationCountSchema getDispatchRegistrationCount(ExternalConfiguration configuration, string dispatchId);

        void deleteDispatchRegistrationCount(ExternalConfiguration configuration, string dispatchId);

        LtiInfoSchema getDispatchLti(ExternalConfiguration configuration, string dispatchId);

        /// <summary>
        /// Every launch-page input, including the learner's names and id, the urls and the
        /// registration id, is a separate string argument.
        /// </summary>
        LaunchPageResponseSchema getDispatchLaunchPage(ExternalConfiguration configuration, string dispatchId, string dispatchtype, string fname, string learnerid, string lname, string pipeurl, string redirecturl, string regid);
    }
}
