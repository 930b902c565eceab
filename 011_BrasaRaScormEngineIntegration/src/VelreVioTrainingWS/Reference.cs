namespace BrasaRa.VelreVioTrainingWS {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="TrainingSoap", Namespace="http://learning-portal.example/webservices/")]
    public partial class Training : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetVersionOperationCompleted;
        
        private System.Threading.SendOrPostCallback DoScheduledWorkOperationCompleted;
        
        private System.Threading.SendOrPostCallback DoScheduledWorkForHangfireOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateThirdPartySourcesOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateLearningPlanProgressForCourseCompletionOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendCourseCompletionNotificationsOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public Training() {
            this.Url = BrasaRa.Properties.Settings.Default.VelreVio_TrainingWS_Training;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event GetVersionCompletedEventHandler GetVersionCompleted;
        
        /// <remarks/>
        public event DoScheduledWorkCompletedEventHandler DoScheduledWorkCompleted;
        
        /// <remarks/>
        public event DoScheduledWorkForHangfireCompletedEventHandler DoScheduledWorkForHangfireCompleted;
        
        /// <remarks/>
        public event UpdateThirdPartySourcesCompletedEventHandler UpdateThirdPartySourcesCompleted;
        
        /// <remarks/>
        public event UpdateLearningPlanProgressForCourseCompletionCompletedEventHandler UpdateLearningPlanProgressForCourseCompletionCompleted;
        
        /// <remarks/>
        public event SendCourseCompletionNotificationsCompletedEventHandler SendCourseCompletionNotificationsCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://learning-portal.example/webservices/GetVersion", RequestNamespace="http://learning-portal.example/webservices/", ResponseNamespace="http://learning-portal.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetVersion() {
            object[] results = this.Invoke("GetVersion", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetVersionAsync() {
            this.GetVersionAsync(null);
        }
        
        /// <remarks/>
        public void GetVersionAsync(object userState) {
            if ((this.GetVersionOperationCompleted == null)) {
                this.GetVersionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetVersionOperationCompleted);
            }
            this.InvokeAsync("GetVersion", new object[0], this.GetVersionOperationCompleted, userState);
        }
        
        private void OnGetVersionOperationCompleted(object arg) {
            if ((this.GetVersionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetVersionCompleted(this, new GetVersionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://learning-portal.example/webservices/DoScheduledWork", RequestNamespace="http://learning-portal.example/webservices/", ResponseNamespace="http://learning-portal.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DoScheduledWork() {
            this.Invoke("DoScheduledWork", new object[0]);
        }
        
        /// <remarks/>
        public void DoScheduledWorkAsync() {
            this.DoScheduledWorkAsync(null);
        }
        
        /// <remarks/>
        public void DoScheduledWorkAsync(object userState) {
            if ((this.DoScheduledWorkOperationCompleted == null)) {
                this.DoScheduledWorkOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDoScheduledWorkOperationCompleted);
            }
            this.InvokeAsync("DoScheduledWork", new object[0], this.DoScheduledWorkOperationCompleted, userState);
        }
        
        private void OnDoScheduledWorkOperationCompleted(object arg) {
            if ((this.DoScheduledWorkCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DoScheduledWorkCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://learning-portal.example/webservices/DoScheduledWorkForHangfire", RequestNamespace="http://learning-portal.example/webservices/", ResponseNamespace="http://learning-portal.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DoScheduledWorkForHangfire() {
            this.Invoke("DoScheduledWorkForHangfire", new object[0]);
        }
        
        /// <remarks/>
        public void DoScheduledWorkForHangfireAsync() {
            this.DoScheduledWorkForHangfireAsync(null);
        }
        
        /// <remarks/>
        public void DoScheduledWorkForHangfireAsync(object userState) {
            if ((this.DoScheduledWorkForHangfireOperationCompleted == null)) {
                this.DoScheduledWorkForHangfireOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDoScheduledWorkForHangfireOperationCompleted);
            }
            this.InvokeAsync("DoScheduledWorkForHangfire", new object[0], this.DoScheduledWorkForHangfireOperationCompleted, userState);
        }
        
        private void OnDoScheduledWorkForHangfireOperationCompleted(object arg) {
            if ((this.DoScheduledWorkForHangfireCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DoScheduledWorkForHangfireCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://learning-portal.example/webservices/UpdateThirdPartySources", RequestNamespace="http://learning-portal.example/webservices/", ResponseNamespace="http://learning-portal.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateThirdPartySources() {
            this.Invoke("UpdateThirdPartySources", new object[0]);
        }
        
        /// <remarks/>
        public void UpdateThirdPartySourcesAsync() {
            this.UpdateThirdPartySourcesAsync(null);
        }
        
        /// <remarks/>
        public void UpdateThirdPartySourcesAsync(object userState) {
            if ((this.UpdateThirdPartySourcesOperationCompleted == null)) {
                this.UpdateThirdPartySourcesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateThirdPartySourcesOperationCompleted);
            }
            this.InvokeAsync("UpdateThirdPartySources", new object[0], this.UpdateThirdPartySourcesOperationCompleted, userState);
        }
        
        private void OnUpdateThirdPartySourcesOperationCompleted(object arg) {
            if ((this.UpdateThirdPartySourcesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateThirdPartySourcesCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://learning-portal.example/webservices/UpdateLearningPlanProgressForCourseComplet" +
            "ion", RequestNamespace="http://learning-portal.example/webservices/", ResponseNamespace="http://learning-portal.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateLearningPlanProgressForCourseCompletion(int trainingCourseID, int userID, System.DateTime completionDate) {
            this.Invoke("UpdateLearningPlanProgressForCourseCompletion", new object[] {
                        trainingCourseID,
                        userID,
                        completionDate});
        }
        
        /// <remarks/>
        public void UpdateLearningPlanProgressForCourseCompletionAsync(int trainingCourseID, int userID, System.DateTime completionDate) {
            this.UpdateLearningPlanProgressForCourseCompletionAsync(trainingCourseID, userID, completionDate, null);
        }
        
        /// <remarks/>
        public void UpdateLearningPlanProgressForCourseCompletionAsync(int trainingCourseID, int userID, System.DateTime completionDate, object userState) {
            if ((this.UpdateLearningPlanProgressForCourseCompletionOperationCompleted == null)) {
                this.UpdateLearningPlanProgressForCourseCompletionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateLearningPlanProgressForCourseCompletionOperationCompleted);
            }
            this.InvokeAsync("UpdateLearningPlanProgressForCourseCompletion", new object[] {
                        trainingCourseID,
                        userID,
                        completionDate}, this.UpdateLearningPlanProgressForCourseCompletionOperationCompleted, userState);
        }
        
        private void OnUpdateLearningPlanProgressForCourseCompletionOperationCompleted(object arg) {
            if ((this.UpdateLearningPlanProgressForCourseCompletionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateLearningPlanProgressForCourseCompletionCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://learning-portal.example/webservices/SendCourseCompletionNotifications", RequestNamespace="http://learning-portal.example/webservices/", ResponseNamespace="http://learning-portal.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SendCourseCompletionNotifications(int trainingCourseID, int userID, System.DateTime completionDateTime) {
            this.Invoke("SendCourseCompletionNotifications", new object[] {
                        trainingCourseID,
                        userID,
                        completionDateTime});
        }
        
        /// <remarks/>
        public void SendCourseCompletionNotificationsAsync(int trainingCourseID, int userID, System.DateTime completionDateTime) {
            this.SendCourseCompletionNotificationsAsync(trainingCourseID, userID, completionDateTime, null);
        }
        
        /// <remarks/>
        public void SendCourseCompletionNotificationsAsync(int trainingCourseID, int userID, System.DateTime completionDateTime, object userState) {
            if ((this.SendCourseCompletionNotificationsOperationCompleted == null)) {
                this.SendCourseCompletionNotificationsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendCourseCompletionNotificationsOperationCompleted);
            }
            this.InvokeAsync("SendCourseCompletionNotifications", new object[] {
                        trainingCourseID,
                        userID,
                        completionDateTime}, this.SendCourseCompletionNotificationsOperationCompleted, userState);
        }
        
        private void OnSendCourseCompletionNotificationsOperationCompleted(object arg) {
            if ((this.SendCourseCompletionNotificationsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendCourseCompletionNotificationsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetVersionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;

        internal GetVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}
