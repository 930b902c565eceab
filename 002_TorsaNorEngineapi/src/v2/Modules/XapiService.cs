/*
 * Declares the v2 xAPI management operations for two resources, statement pipes and xAPI
 * credentials, each with create, get-one, list, set and delete. Every method takes the engine's
 * ExternalConfiguration first. The create methods return a StringResultSchema built from a post
 * schema, and the set methods take the id separately along with a put schema.
 */
using System;
using Newtonsoft.Json;
using TorsaNor.Engine.api.v2.Models;
using Logic = TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.v2.Modules
{
    #region Service Interface

    public interface XapiService
    {
        StringResultSchema CreateStatementPipe(Logic.ExternalConfiguration configuration,
            XapiStatementPipePostSchema xapiStatementPipe);
        StringResultSchema CreateXapiCredential(Logic.ExternalConfiguration configuration,
            XapiCredentialPostSchema xapiCredential);
        void DeleteStatementPipe(Logic.ExternalConfiguration configuration,
            String statementPipeId);
        void DeleteXapiCredential(Logic.ExternalConfiguration configuration,
            String xapiCredentialId);
        XapiStatementPipeSchema GetStatementPipe(Logic.ExternalConfiguration configuration,
            String statementPipeId);
        /// <summary>
        /// Unlike GetXapiCredentials, this takes no more argument, so the pipe list has only the
        /// configuration as input.
        /// </summary>
        XapiStatementPipeListSchema GetStatementPipes(Logic.ExternalConfiguration configuration);
        XapiCredentialSchema GetXapiCredential(Logic.ExternalConfiguration configuration,
            String xapiCredentialId);
        XapiCredentialsListSchema GetXapiCredentials(Logic.ExternalConfiguration configuration,
            String more);
        void SetStatementPipe(Logic.ExternalConfiguration configuration,
            String statementPipeId, XapiStatementPipePutSchema xapiStatementPipe);
        void SetXapiCredential(Logic.ExternalConfiguration configuration,
            String xapiCredentialId, XapiCredentialPutSchema xapiCredential);
    }

    #endregion

}
