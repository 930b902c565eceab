/*
 * Turns each remote operation into an ordinary synchronous method: the method packs its arguments
 * into an object array, hands it and the operation name to the inherited
 * SoapHttpClientProtocol.Invoke, and casts the first returned value to string. Invoke uses the
 * SOAP action and namespaces in the method's attribute to build a document-literal, wrapped
 * request. It posts the request to the instance's Url and blocks until the reply is read or
 * Timeout runs out. No method keeps state of its own, so the only thing the calls share is the
 * inherited connection settings. Every operation hands back a single string that callers must
 * parse themselves.
 */
namespace BrasaRa.VelreVioWS {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks>
    /// SOAP client of the site's own SharePointV2 service (WebServices/SharePointV2.asmx), used by the VelnoLia web parts.
    /// The callers set Url (Paths.VelreVioUrl() + "/WebServices/SharePointV2.asmx") and Timeout.
    /// </remarks>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SharePointV2Soap", Namespace="http://university.example/webservices/")]
    public partial class SharePointV2 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public SharePointV2() {
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetFeaturedCourses", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetFeaturedCourses(int numItems, string encryptedNetworkAlias) {
            // Invoke finds this method's metadata through the name string, so it must stay equal
            // to the C# method name; renaming one without the other breaks the call.
            object[] results = this.Invoke("GetFeaturedCourses", new object[] {
                        numItems,
                        encryptedNetworkAlias});
            // In the wrapped response the operation's single return value lands at index 0; the
            // cast restores the declared string type, and the text is handed back unparsed.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetNewCourses", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetNewCourses(int numItems, string encryptedNetworkAlias) {
            // numItems and the alias go out in signature order; the alias is sent exactly as the
            // caller gave it, since no encryption or checking happens in this class.
            object[] results = this.Invoke("GetNewCourses", new object[] {
                        numItems,
                        encryptedNetworkAlias});
            // If the service answers with a SOAP fault, Invoke throws a SoapException and this
            // line is never reached.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetMyTrainingCourses", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetMyTrainingCourses(int numItems, string tagIDs, bool allTags, bool includeCourseDescriptions, string searchText, int courseType, string encryptedNetworkAlias) {
            // Seven values are placed in the array by position to match the declared parameter
            // order; swapping two would send them under the wrong element names or fail on a type
            // mismatch.
            object[] results = this.Invoke("GetMyTrainingCourses", new object[] {
                        numItems,
                        tagIDs,
                        allTags,
                        includeCourseDescriptions,
                        searchText,
                        courseType,
                        encryptedNetworkAlias});
            // Tag, search and course-type filtering all happen on the service side; this method
            // only relays the returned string.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetMyToDoList", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetMyToDoList(string encryptedNetworkAlias) {
            // With no item count, the alias is the sole request element, so the array holds one
            // value.
            object[] results = this.Invoke("GetMyToDoList", new object[] {
                        encryptedNetworkAlias});
            // Whatever string the reply carries, an empty one included, is returned unchanged;
            // nothing is cached, so each call is a fresh round trip.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetImportantDeadlines", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetImportantDeadlines(int numItems, string encryptedNetworkAlias) {
            // numItems is not range-checked here, so zero or negative counts go to the service as
            // given, and what they do depends on the service.
            object[] results = this.Invoke("GetImportantDeadlines", new object[] {
                        numItems,
                        encryptedNetworkAlias});
            // The thread blocks for the whole round trip; if Timeout expires first, Invoke throws
            // a WebException instead of returning.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetFeaturedEvents", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetFeaturedEvents(int numItems, string encryptedNetworkAlias) {
            // Transport problems, such as a refused connection or an error response that is not
            // SOAP, also surface as exceptions from Invoke rather than as an empty string.
            object[] results = this.Invoke("GetFeaturedEvents", new object[] {
                        numItems,
                        encryptedNetworkAlias});
            // Same shape as the other count-plus-alias calls; only the operation name and SOAP
            // action differ.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetCurrentEvents", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetCurrentEvents(int numItems, string encryptedNetworkAlias) {
            object[] results = this.Invoke("GetCurrentEvents", new object[] {
                        numItems,
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetMyFutureTrainingEvents", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetMyFutureTrainingEvents(int numItems, string tagIDs, bool allTags, string searchText, int numberOfDays, bool includeEventDescriptions, bool includeOnlineClasses, string officeLocationIDs, bool includeFullClasses, string encryptedNetworkAlias) {
            // Ten arguments go out by position; numberOfDays stays an integer and the four flags
            // are written as XML booleans, true or false.
            object[] results = this.Invoke("GetMyFutureTrainingEvents", new object[] {
                        numItems,
                        tagIDs,
                        allTags,
                        searchText,
                        numberOfDays,
                        includeEventDescriptions,
                        includeOnlineClasses,
                        officeLocationIDs,
                        includeFullClasses,
                        encryptedNetworkAlias});
            // tagIDs and officeLocationIDs are single strings, so the caller must already have
            // joined any list of ids into the form the service expects.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetFeaturedPlans", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetFeaturedPlans(int numItems, string encryptedNetworkAlias) {
            // The SOAP action and request namespace come from the attribute above; the service
            // matches on them, so they must stay in step with its contract.
            object[] results = this.Invoke("GetFeaturedPlans", new object[] {
                        numItems,
                        encryptedNetworkAlias});
            // Nothing here checks the format of the returned text, so a change in what the service
            // sends reaches callers directly.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetNewPlans", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetNewPlans(int numItems, string encryptedNetworkAlias) {
            // The request goes to whatever Url the instance holds at call time, so changing Url
            // between calls redirects the later ones.
            object[] results = this.Invoke("GetNewPlans", new object[] {
                        numItems,
                        encryptedNetworkAlias});
            // results has one element for this operation, since the method declares one return
            // value and no out parameters.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetPlansInProgress", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetPlansInProgress(int numItems, string encryptedNetworkAlias) {
            // Each call builds a new argument array, and nothing from an earlier call is kept on
            // the instance.
            object[] results = this.Invoke("GetPlansInProgress", new object[] {
                        numItems,
                        encryptedNetworkAlias});
            // A null at results[0] would be returned as null, since casting null to string does
            // not throw.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetFeaturedVideos", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetFeaturedVideos(int numItems, string encryptedNetworkAlias) {
            // The video queries share the count-plus-alias request; only the operation name string
            // selects which list the service returns.
            object[] results = this.Invoke("GetFeaturedVideos", new object[] {
                        numItems,
                        encryptedNetworkAlias});
            // Callers get no typed objects from this class; every result, this one included, is
            // left as raw text to interpret.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetNewVideos", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetNewVideos(int numItems, string encryptedNetworkAlias) {
            // numItems is boxed into the object array, and Invoke writes it back out as an XML
            // integer using the parameter's declared int type.
            object[] results = this.Invoke("GetNewVideos", new object[] {
                        numItems,
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetBestRatedVideos", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetBestRatedVideos(int numItems, string encryptedNetworkAlias) {
            // Any ranking is done by the service; this method sends only the count and the alias.
            object[] results = this.Invoke("GetBestRatedVideos", new object[] {
                        numItems,
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetTrendingVideos", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTrendingVideos(int numItems, string encryptedNetworkAlias) {
            // The trending and best-rated requests differ only in the operation name string passed
            // here and the action in the attribute.
            object[] results = this.Invoke("GetTrendingVideos", new object[] {
                        numItems,
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetTrendingResources", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTrendingResources(int numItems, string encryptedNetworkAlias) {
            object[] results = this.Invoke("GetTrendingResources", new object[] {
                        numItems,
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetMyTrainingResourcesV2", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetMyTrainingResourcesV2(int numItems, string tagIDs, bool allTags, string searchText, bool includeCourseTitles, bool includeCoursesWithoutResources, bool includeELearningResources, bool includeFileResources, bool includeLinkResources, string encryptedNetworkAlias) {
            // Five boolean flags follow the search text, each sent as its own request element in
            // declared order; their effect is applied by the service.
            object[] results = this.Invoke("GetMyTrainingResourcesV2", new object[] {
                        numItems,
                        tagIDs,
                        allTags,
                        searchText,
                        includeCourseTitles,
                        includeCoursesWithoutResources,
                        includeELearningResources,
                        includeFileResources,
                        includeLinkResources,
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetLearningActivityFeed", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLearningActivityFeed(int numItems, string includePictures, string encryptedNetworkAlias) {
            // includePictures is declared as a string, not a bool, so its value goes out as text
            // exactly as given, unlike the boolean flags elsewhere.
            object[] results = this.Invoke("GetLearningActivityFeed", new object[] {
                        numItems,
                        includePictures,
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetLearningOpportunityFeed", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLearningOpportunityFeed(int numItems, string includePictures, string encryptedNetworkAlias) {
            // Same three-argument shape as the activity feed call, with includePictures again
            // passed through as text.
            object[] results = this.Invoke("GetLearningOpportunityFeed", new object[] {
                        numItems,
                        includePictures,
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetLearningActivity", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLearningActivity(int numItems, string tagIDs, bool allTags, bool includeEveryone, string activityTypeIDs, string includePictures, string encryptedNetworkAlias) {
            // activityTypeIDs is one string like tagIDs, and includeEveryone is a boolean sent
            // between allTags and activityTypeIDs in signature order.
            object[] results = this.Invoke("GetLearningActivity", new object[] {
                        numItems,
                        tagIDs,
                        allTags,
                        includeEveryone,
                        activityTypeIDs,
                        includePictures,
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetRecentActivityForUser", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetRecentActivityForUser(string networkAlias, int numItems, string activityTypeIDs, string includePictures, string encryptedNetworkAlias) {
            // This is the only operation in the class that takes a plain networkAlias as well as
            // the encrypted one; the plain one goes first and the encrypted one last.
            object[] results = this.Invoke("GetRecentActivityForUser", new object[] {
                        networkAlias,
                        numItems,
                        activityTypeIDs,
                        includePictures,
                        encryptedNetworkAlias});
            // Both alias values are relayed untouched; how the service uses either of them is not
            // decided here.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetAllTags", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAllTags(string encryptedNetworkAlias) {
            // The lookup calls from here on take only the alias and have no count argument to
            // limit what comes back.
            object[] results = this.Invoke("GetAllTags", new object[] {
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetTrainingCourseTags", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTrainingCourseTags(string encryptedNetworkAlias) {
            // Course tags and event tags are separate operations, each with its own SOAP action,
            // though their requests carry the same single value.
            object[] results = this.Invoke("GetTrainingCourseTags", new object[] {
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetTrainingEventTags", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTrainingEventTags(string encryptedNetworkAlias) {
            // In the wrapped style the request's outer element is named after the operation, so
            // this body differs from the course-tag one only in that wrapper name.
            object[] results = this.Invoke("GetTrainingEventTags", new object[] {
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetLearningActivityTypes", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLearningActivityTypes(string encryptedNetworkAlias) {
            // Learning, teaching and general activity types are three separate round trips, so a
            // caller that needs all of them pays for three requests.
            object[] results = this.Invoke("GetLearningActivityTypes", new object[] {
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetTeachingActivityTypes", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTeachingActivityTypes(string encryptedNetworkAlias) {
            object[] results = this.Invoke("GetTeachingActivityTypes", new object[] {
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetActivityTypes", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetActivityTypes(string encryptedNetworkAlias) {
            object[] results = this.Invoke("GetActivityTypes", new object[] {
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetOfficeLocations", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetOfficeLocations(string encryptedNetworkAlias) {
            // The office location list is fetched with the alias alone, and the caller is left to
            // parse the string it comes back as.
            object[] results = this.Invoke("GetOfficeLocations", new object[] {
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetPostMessageForMyActivityTypes", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetPostMessageForMyActivityTypes(string encryptedNetworkAlias) {
            // The four GetPostMessageFor calls share this one-argument shape and differ only in
            // operation name and action.
            object[] results = this.Invoke("GetPostMessageForMyActivityTypes", new object[] {
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetPostMessageForLearningActivityTypes", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetPostMessageForLearningActivityTypes(string encryptedNetworkAlias) {
            // Each of these calls makes its own round trip; nothing is batched between them.
            object[] results = this.Invoke("GetPostMessageForLearningActivityTypes", new object[] {
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetPostMessageForTags", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetPostMessageForTags(string encryptedNetworkAlias) {
            object[] results = this.Invoke("GetPostMessageForTags", new object[] {
                        encryptedNetworkAlias});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://university.example/webservices/GetPostMessageForOfficeLocations", RequestNamespace="http://university.example/webservices/", ResponseNamespace="http://university.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetPostMessageForOfficeLocations(string encryptedNetworkAlias) {
            // As with every call in this class, a fault or timeout here throws from Invoke rather
            // than returning a value, so callers need their own handling.
            object[] results = this.Invoke("GetPostMessageForOfficeLocations", new object[] {
                        encryptedNetworkAlias});
            // The string is returned as received; no per-call state is left on the instance, so it
            // can be reused for the next call.
            return ((string)(results[0]));
        }
    }
}
