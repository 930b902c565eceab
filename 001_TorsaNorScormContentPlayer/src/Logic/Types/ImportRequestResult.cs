using System;
using System.Collections.Generic;
using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.ScormContentPlayer.Logic.Types
{
    /// <summary>
    /// This class helps with the importLink feature in the ScormEngineService.asmx web service.
    /// 
    /// The session ticket of a user requesting the importLink method is used used for authentication and the AcessService (allowing external systems) for the code path.
    /// The request to importLink includes a redirectUrl that specifies the address the user should be redirected to after the import process. This class helps the deserialization
    /// of that redirectUrl and internal information for the redirect. The redirect URL only gets parsed in this code path.
    /// 
    /// </summary>
    public class ImportRequestResult
    {
        public ImportRequestResult()
        {
            HasError = false;
            IsUpdate = false;
        }

        public bool IsUpdate { get; set; }

        /// <summary>
        /// The results of the import process.
        /// </summary>
        public IList<ImportResult> Results { get; set; }

        private string _redirectUrl;

        IDictionary<string, string> urlParams = new Dictionary<string, string>();

        /// <summary>
        /// This method takes the wrapped class RedirectUrl and outputs it as a string that the importLink method expects to redirect to.
        /// </summary>
        public string RedirectUrl {
            get
            {
                // Without a redirect Url, the configured default location is used and an "info"
                // parameter is added to tell the caller to supply one.
                if (string.IsNullOrEmpty(_redirectUrl))
                {
                    string defaultImportRedirectLocation = Implementation.GetExternalConfigurationObject().Settings.DefaultImportRedirectLocation;
                    _redirectUrl = Implementation.GetScormEngineUrl(defaultImportRedirectLocation);
                    // urlParams is never cleared, so reading RedirectUrl twice adds keys again and
                    // the Dictionary throws ArgumentException.
                    urlParams.Add("info", "To prevent seeing this page supply a redirectUrl to handle the response when requesting an importLink");
                }
                // An error takes precedence over any results.
                if (HasError)
                {
                    return ErrorRedirect();
                }
                return GetRedirectUrl();
            }
            set { _redirectUrl = value; }
        }

        /// <summary>
        /// Returns true if there were any exceptions encountered.
        /// </summary>
        public bool HasError { get; set; }

        /// <summary>
        /// This method returns an exception to the caller in case some problem was encountered during the import process.
        /// </summary>
        public Exception Error { get; set; }

        private string GetRedirectUrl()
        {
            if (WasSuccessful())
            {
                // All results succeeded, so the first result supplies the title and message.
                ImportResult importResult = Results[0];//it was succesful whether we have more than 1 result or not
                urlParams.Add("success", "true");
                urlParams.Add("title", importResult.Title);
                urlParams.Add("message", importResult.Message);
                if (IsUpdate)
                {
                    urlParams.Add("updated", "true");
                }
                else
                {
                    urlParams.Add("imported", "true");
                }
                return CommonFunctions.MergeQueryStrings(_redirectUrl, UrlUtilities.MakeQueryString(urlParams));
            }

            // On failure, success=false is added only when there are results. With none, the Url
            // gets only what urlParams already holds.
            if (Results != null && Results.Count > 0)
            {
                ImportResult firstResult = Results[0];
                if (firstResult != null )
                {
                    if(firstResult.Message != null)
                    {
                        urlParams.Add("message", Results[0].Message);                        
                    }
                }
                urlParams.Add("success", "false");
            }

            return CommonFunctions.MergeQueryStrings(_redirectUrl, UrlUtilities.MakeQueryString(urlParams));
        }

        private string ErrorRedirect()
        {
            int systemErrorCode = 99;
            urlParams.Add("errCode", systemErrorCode.ToString());
            // Error must be set whenever HasError is true, because Error.Message is read without a
            // null check.
            urlParams.Add("msg", Error.Message);
            urlParams.Add("success", "false");
            return CommonFunctions.MergeQueryStrings(_redirectUrl, UrlUtilities.MakeQueryString(urlParams));
        }

        /// <summary>
        /// Checks whether all of the Results within our ImportRequestResults are successful.
        /// </summary>
        public bool WasSuccessful()
        {
            // A null or empty result list counts as not successful.
            if (Results == null || Results.Count == 0)
            {
                return false;
            }

            foreach (ImportResult importResult in Results)
            {
                if (!importResult.WasSuccessful)
                {
                    return false;
                }
            }
            return true;
        }

    }
}
