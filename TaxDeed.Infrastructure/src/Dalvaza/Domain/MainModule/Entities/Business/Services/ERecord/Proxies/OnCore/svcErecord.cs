#pragma warning disable 1591

namespace Dalvaza.Domain.MainModule.Entities.Business.Services.ERecord.Proxies.OnCore {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using System.Data;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="svcErecordSoap", Namespace="http://aptitudesolutions.com")]
    public class svcErecord : System.Web.Services.Protocols.SoapHttpClientProtocol {

        private System.Threading.SendOrPostCallback VersionOperationCompleted;

        private System.Threading.SendOrPostCallback Update_WSErecordOperationCompleted;

        private System.Threading.SendOrPostCallback Update_Agent_CertificateOperationCompleted;

        private System.Threading.SendOrPostCallback Get_County_CertificateOperationCompleted;

        private System.Threading.SendOrPostCallback Get_DoctypesOperationCompleted;

        private System.Threading.SendOrPostCallback Get_Deed_And_Mortgage_Doc_TypesOperationCompleted;

        private System.Threading.SendOrPostCallback Get_Other_Required_Documents_For_Doc_TypesOperationCompleted;

        private System.Threading.SendOrPostCallback Get_RecordableFieldsOperationCompleted;

        private System.Threading.SendOrPostCallback Get_RequiredRecordableFieldsOperationCompleted;

        private System.Threading.SendOrPostCallback Get_Transaction_StatusOperationCompleted;

        private System.Threading.SendOrPostCallback Get_PRIA_Package_No_ImagesOperationCompleted;

        private System.Threading.SendOrPostCallback Get_PRIA_BlobOperationCompleted;

        private System.Threading.SendOrPostCallback Get_Sent_PRIA_PackageOperationCompleted;

        private System.Threading.SendOrPostCallback Get_PRIA_PackageOperationCompleted;

        private System.Threading.SendOrPostCallback Send_PRIA_Package_Via_EMailOperationCompleted;

        private System.Threading.SendOrPostCallback Return_PRIA_PackageOperationCompleted;

        private System.Threading.SendOrPostCallback Submit_PRIA_PackageOperationCompleted;

        private System.Threading.SendOrPostCallback Get_Transaction_FeesOperationCompleted;

        private System.Threading.SendOrPostCallback Verify_TransactionOperationCompleted;

        private System.Threading.SendOrPostCallback Agent_Document_RequestOperationCompleted;

        public svcErecord(string endPoint) {
            this.Url = endPoint;
        }
        
        public event VersionCompletedEventHandler VersionCompleted;
        
        public event Update_WSErecordCompletedEventHandler Update_WSErecordCompleted;
        
        public event Update_Agent_CertificateCompletedEventHandler Update_Agent_CertificateCompleted;
        
        public event Get_County_CertificateCompletedEventHandler Get_County_CertificateCompleted;
        
        public event Get_DoctypesCompletedEventHandler Get_DoctypesCompleted;
        
        public event Get_Deed_And_Mortgage_Doc_TypesCompletedEventHandler Get_Deed_And_Mortgage_Doc_TypesCompleted;
        
        public event Get_Other_Required_Documents_For_Doc_TypesCompletedEventHandler Get_Other_Required_Documents_For_Doc_TypesCompleted;
        
        public event Get_RecordableFieldsCompletedEventHandler Get_RecordableFieldsCompleted;
        
        public event Get_RequiredRecordableFieldsCompletedEventHandler Get_RequiredRecordableFieldsCompleted;
        
        public event Get_Transaction_StatusCompletedEventHandler Get_Transaction_StatusCompleted;
        
        public event Get_PRIA_Package_No_ImagesCompletedEventHandler Get_PRIA_Package_No_ImagesCompleted;
        
        public event Get_PRIA_BlobCompletedEventHandler Get_PRIA_BlobCompleted;
        
        public event Get_Sent_PRIA_PackageCompletedEventHandler Get_Sent_PRIA_PackageCompleted;
        
        public event Get_PRIA_PackageCompletedEventHandler Get_PRIA_PackageCompleted;
        
        public event Send_PRIA_Package_Via_EMailCompletedEventHandler Send_PRIA_Package_Via_EMailCompleted;
        
        public event Return_PRIA_PackageCompletedEventHandler Return_PRIA_PackageCompleted;
        
        public event Submit_PRIA_PackageCompletedEventHandler Submit_PRIA_PackageCompleted;
        
        public event Get_Transaction_FeesCompletedEventHandler Get_Transaction_FeesCompleted;
        
        public event Verify_TransactionCompletedEventHandler Verify_TransactionCompleted;
        
        public event Agent_Document_RequestCompletedEventHandler Agent_Document_RequestCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Version", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Version() {
            object[] results = this.Invoke("Version", new object[0]);
            return System.Convert.ToString(results[0]);
        }
        
        public System.IAsyncResult BeginVersion(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Version", new object[0], callback, asyncState);
        }
        
        public string EndVersion(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return System.Convert.ToString(results[0]);
        }
        
        public void VersionAsync() {
            this.VersionAsync(null);
        }
        
        public void VersionAsync(object userState) {
            if ((this.VersionOperationCompleted == null)) {
                this.VersionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVersionOperationCompleted);
            }
            this.InvokeAsync("Version", new object[0], this.VersionOperationCompleted, userState);
        }
        
        private void OnVersionOperationCompleted(object arg) {
            if ((this.VersionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VersionCompleted(this, new VersionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Update_WSErecord", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Update_WSErecord(byte[] Signature, System.DateTime Today, ref int SubmissionIndex, string FileName, byte[] FileData, ref string Errors) {
            object[] results = this.Invoke("Update_WSErecord", new object[] {
                        Signature,
                        Today,
                        SubmissionIndex,
                        FileName,
                        FileData});
            SubmissionIndex = System.Convert.ToInt32(results[1]);
            Errors = System.Convert.ToString(results[2]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginUpdate_WSErecord(byte[] Signature, System.DateTime Today, int SubmissionIndex, string FileName, byte[] FileData, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Update_WSErecord", new object[] {
                        Signature,
                        Today,
                        SubmissionIndex,
                        FileName,
                        FileData}, callback, asyncState);
        }
        
        public bool EndUpdate_WSErecord(System.IAsyncResult asyncResult, ref int SubmissionIndex, ref string Errors) {
            object[] results = this.EndInvoke(asyncResult);
            SubmissionIndex = System.Convert.ToInt32(results[1]);
            Errors = System.Convert.ToString(results[2]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Update_WSErecordAsync(byte[] Signature, System.DateTime Today, int SubmissionIndex, string FileName, byte[] FileData) {
            this.Update_WSErecordAsync(Signature, Today, SubmissionIndex, FileName, FileData, null);
        }
        
        public void Update_WSErecordAsync(byte[] Signature, System.DateTime Today, int SubmissionIndex, string FileName, byte[] FileData, object userState) {
            if ((this.Update_WSErecordOperationCompleted == null)) {
                this.Update_WSErecordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdate_WSErecordOperationCompleted);
            }
            this.InvokeAsync("Update_WSErecord", new object[] {
                        Signature,
                        Today,
                        SubmissionIndex,
                        FileName,
                        FileData}, this.Update_WSErecordOperationCompleted, userState);
        }
        
        private void OnUpdate_WSErecordOperationCompleted(object arg) {
            if ((this.Update_WSErecordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Update_WSErecordCompleted(this, new Update_WSErecordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Update_Agent_Certificate", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Update_Agent_Certificate(string AgentKey, string AgentPassword, byte[] AgentCertificate, ref string Errors) {
            object[] results = this.Invoke("Update_Agent_Certificate", new object[] {
                        AgentKey,
                        AgentPassword,
                        AgentCertificate});
            Errors = System.Convert.ToString(results[1]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginUpdate_Agent_Certificate(string AgentKey, string AgentPassword, byte[] AgentCertificate, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Update_Agent_Certificate", new object[] {
                        AgentKey,
                        AgentPassword,
                        AgentCertificate}, callback, asyncState);
        }
        
        public bool EndUpdate_Agent_Certificate(System.IAsyncResult asyncResult, ref string Errors) {
            object[] results = this.EndInvoke(asyncResult);
            Errors = System.Convert.ToString(results[1]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Update_Agent_CertificateAsync(string AgentKey, string AgentPassword, byte[] AgentCertificate) {
            this.Update_Agent_CertificateAsync(AgentKey, AgentPassword, AgentCertificate, null);
        }
        
        public void Update_Agent_CertificateAsync(string AgentKey, string AgentPassword, byte[] AgentCertificate, object userState) {
            if ((this.Update_Agent_CertificateOperationCompleted == null)) {
                this.Update_Agent_CertificateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdate_Agent_CertificateOperationCompleted);
            }
            this.InvokeAsync("Update_Agent_Certificate", new object[] {
                        AgentKey,
                        AgentPassword,
                        AgentCertificate}, this.Update_Agent_CertificateOperationCompleted, userState);
        }
        
        private void OnUpdate_Agent_CertificateOperationCompleted(object arg) {
            if ((this.Update_Agent_CertificateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Update_Agent_CertificateCompleted(this, new Update_Agent_CertificateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Get_County_Certificate", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Get_County_Certificate(string AgentKey, string AgentPassword, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] ref byte[] CountyCertificate, ref string Errors) {
            object[] results = this.Invoke("Get_County_Certificate", new object[] {
                        AgentKey,
                        AgentPassword});
            CountyCertificate = ((byte[])(results[1]));
            Errors = System.Convert.ToString(results[2]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginGet_County_Certificate(string AgentKey, string AgentPassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Get_County_Certificate", new object[] {
                        AgentKey,
                        AgentPassword}, callback, asyncState);
        }
        
        public bool EndGet_County_Certificate(System.IAsyncResult asyncResult, ref byte[] CountyCertificate, ref string Errors) {
            object[] results = this.EndInvoke(asyncResult);
            CountyCertificate = ((byte[])(results[1]));
            Errors = System.Convert.ToString(results[2]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Get_County_CertificateAsync(string AgentKey, string AgentPassword) {
            this.Get_County_CertificateAsync(AgentKey, AgentPassword, null);
        }
        
        public void Get_County_CertificateAsync(string AgentKey, string AgentPassword, object userState) {
            if ((this.Get_County_CertificateOperationCompleted == null)) {
                this.Get_County_CertificateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGet_County_CertificateOperationCompleted);
            }
            this.InvokeAsync("Get_County_Certificate", new object[] {
                        AgentKey,
                        AgentPassword}, this.Get_County_CertificateOperationCompleted, userState);
        }
        
        private void OnGet_County_CertificateOperationCompleted(object arg) {
            if ((this.Get_County_CertificateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Get_County_CertificateCompleted(this, new Get_County_CertificateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Get_Doctypes", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Get_Doctypes(string AgentKey, string AgentPassword, ref string LastModifiedDate, ref string DocTypes, ref string Errors) {
            object[] results = this.Invoke("Get_Doctypes", new object[] {
                        AgentKey,
                        AgentPassword});
            LastModifiedDate = System.Convert.ToString(results[1]);
            DocTypes = System.Convert.ToString(results[2]);
            Errors = System.Convert.ToString(results[3]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginGet_Doctypes(string AgentKey, string AgentPassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Get_Doctypes", new object[] {
                        AgentKey,
                        AgentPassword}, callback, asyncState);
        }
        
        public bool EndGet_Doctypes(System.IAsyncResult asyncResult, ref string LastModifiedDate, ref string DocTypes, ref string Errors) {
            object[] results = this.EndInvoke(asyncResult);
            LastModifiedDate = System.Convert.ToString(results[1]);
            DocTypes = System.Convert.ToString(results[2]);
            Errors = System.Convert.ToString(results[3]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Get_DoctypesAsync(string AgentKey, string AgentPassword) {
            this.Get_DoctypesAsync(AgentKey, AgentPassword, null);
        }
        
        public void Get_DoctypesAsync(string AgentKey, string AgentPassword, object userState) {
            if ((this.Get_DoctypesOperationCompleted == null)) {
                this.Get_DoctypesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGet_DoctypesOperationCompleted);
            }
            this.InvokeAsync("Get_Doctypes", new object[] {
                        AgentKey,
                        AgentPassword}, this.Get_DoctypesOperationCompleted, userState);
        }
        
        private void OnGet_DoctypesOperationCompleted(object arg) {
            if ((this.Get_DoctypesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Get_DoctypesCompleted(this, new Get_DoctypesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Get_Deed_And_Mortgage_Doc_Types", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Get_Deed_And_Mortgage_Doc_Types(string AgentKey, string AgentPassword, ref string DocTypes, ref string Errors) {
            object[] results = this.Invoke("Get_Deed_And_Mortgage_Doc_Types", new object[] {
                        AgentKey,
                        AgentPassword});
            DocTypes = System.Convert.ToString(results[1]);
            Errors = System.Convert.ToString(results[2]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginGet_Deed_And_Mortgage_Doc_Types(string AgentKey, string AgentPassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Get_Deed_And_Mortgage_Doc_Types", new object[] {
                        AgentKey,
                        AgentPassword}, callback, asyncState);
        }
        
        public bool EndGet_Deed_And_Mortgage_Doc_Types(System.IAsyncResult asyncResult, ref string DocTypes, ref string Errors) {
            object[] results = this.EndInvoke(asyncResult);
            DocTypes = System.Convert.ToString(results[1]);
            Errors = System.Convert.ToString(results[2]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Get_Deed_And_Mortgage_Doc_TypesAsync(string AgentKey, string AgentPassword) {
            this.Get_Deed_And_Mortgage_Doc_TypesAsync(AgentKey, AgentPassword, null);
        }
        
        public void Get_Deed_And_Mortgage_Doc_TypesAsync(string AgentKey, string AgentPassword, object userState) {
            if ((this.Get_Deed_And_Mortgage_Doc_TypesOperationCompleted == null)) {
                this.Get_Deed_And_Mortgage_Doc_TypesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGet_Deed_And_Mortgage_Doc_TypesOperationCompleted);
            }
            this.InvokeAsync("Get_Deed_And_Mortgage_Doc_Types", new object[] {
                        AgentKey,
                        AgentPassword}, this.Get_Deed_And_Mortgage_Doc_TypesOperationCompleted, userState);
        }
        
        private void OnGet_Deed_And_Mortgage_Doc_TypesOperationCompleted(object arg) {
            if ((this.Get_Deed_And_Mortgage_Doc_TypesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Get_Deed_And_Mortgage_Doc_TypesCompleted(this, new Get_Deed_And_Mortgage_Doc_TypesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Get_Other_Required_Documents_For_Doc_Types", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Get_Other_Required_Documents_For_Doc_Types(string AgentKey, string AgentPassword, ref string LastModifiedDate, ref string DocTypes, ref string Errors) {
            object[] results = this.Invoke("Get_Other_Required_Documents_For_Doc_Types", new object[] {
                        AgentKey,
                        AgentPassword});
            LastModifiedDate = System.Convert.ToString(results[1]);
            DocTypes = System.Convert.ToString(results[2]);
            Errors = System.Convert.ToString(results[3]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginGet_Other_Required_Documents_For_Doc_Types(string AgentKey, string AgentPassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Get_Other_Required_Documents_For_Doc_Types", new object[] {
                        AgentKey,
                        AgentPassword}, callback, asyncState);
        }
        
        public bool EndGet_Other_Required_Documents_For_Doc_Types(System.IAsyncResult asyncResult, ref string LastModifiedDate, ref string DocTypes, ref string Errors) {
            object[] results = this.EndInvoke(asyncResult);
            LastModifiedDate = System.Convert.ToString(results[1]);
            DocTypes = System.Convert.ToString(results[2]);
            Errors = System.Convert.ToString(results[3]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Get_Other_Required_Documents_For_Doc_TypesAsync(string AgentKey, string AgentPassword) {
            this.Get_Other_Required_Documents_For_Doc_TypesAsync(AgentKey, AgentPassword, null);
        }
        
        public void Get_Other_Required_Documents_For_Doc_TypesAsync(string AgentKey, string AgentPassword, object userState) {
            if ((this.Get_Other_Required_Documents_For_Doc_TypesOperationCompleted == null)) {
                this.Get_Other_Required_Documents_For_Doc_TypesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGet_Other_Required_Documents_For_Doc_TypesOperationCompleted);
            }
            this.InvokeAsync("Get_Other_Required_Documents_For_Doc_Types", new object[] {
                        AgentKey,
                        AgentPassword}, this.Get_Other_Required_Documents_For_Doc_TypesOperationCompleted, userState);
        }
        
        private void OnGet_Other_Required_Documents_For_Doc_TypesOperationCompleted(object arg) {
            if ((this.Get_Other_Required_Documents_For_Doc_TypesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Get_Other_Required_Documents_For_Doc_TypesCompleted(this, new Get_Other_Required_Documents_For_Doc_TypesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Get_RecordableFields", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Get_RecordableFields(string AgentKey, string AgentPassword, string DocumentTypeCode, ref string RecordableFields, ref string Errors) {
            object[] results = this.Invoke("Get_RecordableFields", new object[] {
                        AgentKey,
                        AgentPassword,
                        DocumentTypeCode});
            RecordableFields = System.Convert.ToString(results[1]);
            Errors = System.Convert.ToString(results[2]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginGet_RecordableFields(string AgentKey, string AgentPassword, string DocumentTypeCode, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Get_RecordableFields", new object[] {
                        AgentKey,
                        AgentPassword,
                        DocumentTypeCode}, callback, asyncState);
        }
        
        public bool EndGet_RecordableFields(System.IAsyncResult asyncResult, ref string RecordableFields, ref string Errors) {
            object[] results = this.EndInvoke(asyncResult);
            RecordableFields = System.Convert.ToString(results[1]);
            Errors = System.Convert.ToString(results[2]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Get_RecordableFieldsAsync(string AgentKey, string AgentPassword, string DocumentTypeCode) {
            this.Get_RecordableFieldsAsync(AgentKey, AgentPassword, DocumentTypeCode, null);
        }
        
        public void Get_RecordableFieldsAsync(string AgentKey, string AgentPassword, string DocumentTypeCode, object userState) {
            if ((this.Get_RecordableFieldsOperationCompleted == null)) {
                this.Get_RecordableFieldsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGet_RecordableFieldsOperationCompleted);
            }
            this.InvokeAsync("Get_RecordableFields", new object[] {
                        AgentKey,
                        AgentPassword,
                        DocumentTypeCode}, this.Get_RecordableFieldsOperationCompleted, userState);
        }
        
        private void OnGet_RecordableFieldsOperationCompleted(object arg) {
            if ((this.Get_RecordableFieldsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Get_RecordableFieldsCompleted(this, new Get_RecordableFieldsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Get_RequiredRecordableFields", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet Get_RequiredRecordableFields(string AgentKey, string AgentPassword, string DocumentTypeCode, ref string Errors) {
            object[] results = this.Invoke("Get_RequiredRecordableFields", new object[] {
                        AgentKey,
                        AgentPassword,
                        DocumentTypeCode});
            Errors = System.Convert.ToString(results[1]);
            return ((System.Data.DataSet)(results[0]));
        }
        
        public System.IAsyncResult BeginGet_RequiredRecordableFields(string AgentKey, string AgentPassword, string DocumentTypeCode, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Get_RequiredRecordableFields", new object[] {
                        AgentKey,
                        AgentPassword,
                        DocumentTypeCode}, callback, asyncState);
        }
        
        public System.Data.DataSet EndGet_RequiredRecordableFields(System.IAsyncResult asyncResult, ref string Errors) {
            object[] results = this.EndInvoke(asyncResult);
            Errors = System.Convert.ToString(results[1]);
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void Get_RequiredRecordableFieldsAsync(string AgentKey, string AgentPassword, string DocumentTypeCode) {
            this.Get_RequiredRecordableFieldsAsync(AgentKey, AgentPassword, DocumentTypeCode, null);
        }
        
        public void Get_RequiredRecordableFieldsAsync(string AgentKey, string AgentPassword, string DocumentTypeCode, object userState) {
            if ((this.Get_RequiredRecordableFieldsOperationCompleted == null)) {
                this.Get_RequiredRecordableFieldsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGet_RequiredRecordableFieldsOperationCompleted);
            }
            this.InvokeAsync("Get_RequiredRecordableFields", new object[] {
                        AgentKey,
                        AgentPassword,
                        DocumentTypeCode}, this.Get_RequiredRecordableFieldsOperationCompleted, userState);
        }
        
        private void OnGet_RequiredRecordableFieldsOperationCompleted(object arg) {
            if ((this.Get_RequiredRecordableFieldsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Get_RequiredRecordableFieldsCompleted(this, new Get_RequiredRecordableFieldsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Get_Transaction_Status", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Get_Transaction_Status(string AgentKey, string AgentPassword, int piClerksTransactionNumber, ref enTransactionStatus TransactionStatus, ref string Errors) {
            object[] results = this.Invoke("Get_Transaction_Status", new object[] {
                        AgentKey,
                        AgentPassword,
                        piClerksTransactionNumber});
            TransactionStatus = ((enTransactionStatus)(results[1]));
            Errors = System.Convert.ToString(results[2]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginGet_Transaction_Status(string AgentKey, string AgentPassword, int piClerksTransactionNumber, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Get_Transaction_Status", new object[] {
                        AgentKey,
                        AgentPassword,
                        piClerksTransactionNumber}, callback, asyncState);
        }
        
        public bool EndGet_Transaction_Status(System.IAsyncResult asyncResult, ref enTransactionStatus TransactionStatus, ref string Errors) {
            object[] results = this.EndInvoke(asyncResult);
            TransactionStatus = ((enTransactionStatus)(results[1]));
            Errors = System.Convert.ToString(results[2]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Get_Transaction_StatusAsync(string AgentKey, string AgentPassword, int piClerksTransactionNumber) {
            this.Get_Transaction_StatusAsync(AgentKey, AgentPassword, piClerksTransactionNumber, null);
        }
        
        public void Get_Transaction_StatusAsync(string AgentKey, string AgentPassword, int piClerksTransactionNumber, object userState) {
            if ((this.Get_Transaction_StatusOperationCompleted == null)) {
                this.Get_Transaction_StatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGet_Transaction_StatusOperationCompleted);
            }
            this.InvokeAsync("Get_Transaction_Status", new object[] {
                        AgentKey,
                        AgentPassword,
                        piClerksTransactionNumber}, this.Get_Transaction_StatusOperationCompleted, userState);
        }
        
        private void OnGet_Transaction_StatusOperationCompleted(object arg) {
            if ((this.Get_Transaction_StatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Get_Transaction_StatusCompleted(this, new Get_Transaction_StatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Get_PRIA_Package_No_Images", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Get_PRIA_Package_No_Images(string AgentKey, string AgentPassword, int ClerksTransactionNumber, ref System.Xml.XmlNode PriaPackage, ref bool DigitallySigned, ref enTransactionStatus TransactionStatus, ref string Errors) {
            object[] results = this.Invoke("Get_PRIA_Package_No_Images", new object[] {
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber});
            PriaPackage = ((System.Xml.XmlNode)(results[1]));
            DigitallySigned = System.Convert.ToBoolean(results[2]);
            TransactionStatus = ((enTransactionStatus)(results[3]));
            Errors = System.Convert.ToString(results[4]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginGet_PRIA_Package_No_Images(string AgentKey, string AgentPassword, int ClerksTransactionNumber, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Get_PRIA_Package_No_Images", new object[] {
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber}, callback, asyncState);
        }
        
        public bool EndGet_PRIA_Package_No_Images(System.IAsyncResult asyncResult, ref System.Xml.XmlNode PriaPackage, ref bool DigitallySigned, ref enTransactionStatus TransactionStatus, ref string Errors) {
            object[] results = this.EndInvoke(asyncResult);
            PriaPackage = ((System.Xml.XmlNode)(results[1]));
            DigitallySigned = System.Convert.ToBoolean(results[2]);
            TransactionStatus = ((enTransactionStatus)(results[3]));
            Errors = System.Convert.ToString(results[4]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Get_PRIA_Package_No_ImagesAsync(string AgentKey, string AgentPassword, int ClerksTransactionNumber) {
            this.Get_PRIA_Package_No_ImagesAsync(AgentKey, AgentPassword, ClerksTransactionNumber, null);
        }
        
        public void Get_PRIA_Package_No_ImagesAsync(string AgentKey, string AgentPassword, int ClerksTransactionNumber, object userState) {
            if ((this.Get_PRIA_Package_No_ImagesOperationCompleted == null)) {
                this.Get_PRIA_Package_No_ImagesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGet_PRIA_Package_No_ImagesOperationCompleted);
            }
            this.InvokeAsync("Get_PRIA_Package_No_Images", new object[] {
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber}, this.Get_PRIA_Package_No_ImagesOperationCompleted, userState);
        }
        
        private void OnGet_PRIA_Package_No_ImagesOperationCompleted(object arg) {
            if ((this.Get_PRIA_Package_No_ImagesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Get_PRIA_Package_No_ImagesCompleted(this, new Get_PRIA_Package_No_ImagesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Get_PRIA_Blob", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Get_PRIA_Blob(string Password, int ClerksTransactionNumber, ref string Errors, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] ref byte[] PriaBlob) {
            object[] results = this.Invoke("Get_PRIA_Blob", new object[] {
                        Password,
                        ClerksTransactionNumber,
                        Errors});
            Errors = System.Convert.ToString(results[1]);
            PriaBlob = ((byte[])(results[2]));
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginGet_PRIA_Blob(string Password, int ClerksTransactionNumber, string Errors, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Get_PRIA_Blob", new object[] {
                        Password,
                        ClerksTransactionNumber,
                        Errors}, callback, asyncState);
        }
        
        public bool EndGet_PRIA_Blob(System.IAsyncResult asyncResult, ref string Errors, ref byte[] PriaBlob) {
            object[] results = this.EndInvoke(asyncResult);
            Errors = System.Convert.ToString(results[1]);
            PriaBlob = ((byte[])(results[2]));
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Get_PRIA_BlobAsync(string Password, int ClerksTransactionNumber, string Errors) {
            this.Get_PRIA_BlobAsync(Password, ClerksTransactionNumber, Errors, null);
        }
        
        public void Get_PRIA_BlobAsync(string Password, int ClerksTransactionNumber, string Errors, object userState) {
            if ((this.Get_PRIA_BlobOperationCompleted == null)) {
                this.Get_PRIA_BlobOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGet_PRIA_BlobOperationCompleted);
            }
            this.InvokeAsync("Get_PRIA_Blob", new object[] {
                        Password,
                        ClerksTransactionNumber,
                        Errors}, this.Get_PRIA_BlobOperationCompleted, userState);
        }
        
        private void OnGet_PRIA_BlobOperationCompleted(object arg) {
            if ((this.Get_PRIA_BlobCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Get_PRIA_BlobCompleted(this, new Get_PRIA_BlobCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Get_Sent_PRIA_Package", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Get_Sent_PRIA_Package(string AgentKey, string AgentPassword, int ClerksTransactionNumber, ref string Errors, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] ref byte[] PriaBlob) {
            object[] results = this.Invoke("Get_Sent_PRIA_Package", new object[] {
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber,
                        Errors});
            Errors = System.Convert.ToString(results[1]);
            PriaBlob = ((byte[])(results[2]));
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginGet_Sent_PRIA_Package(string AgentKey, string AgentPassword, int ClerksTransactionNumber, string Errors, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Get_Sent_PRIA_Package", new object[] {
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber,
                        Errors}, callback, asyncState);
        }
        
        public bool EndGet_Sent_PRIA_Package(System.IAsyncResult asyncResult, ref string Errors, ref byte[] PriaBlob) {
            object[] results = this.EndInvoke(asyncResult);
            Errors = System.Convert.ToString(results[1]);
            PriaBlob = ((byte[])(results[2]));
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Get_Sent_PRIA_PackageAsync(string AgentKey, string AgentPassword, int ClerksTransactionNumber, string Errors) {
            this.Get_Sent_PRIA_PackageAsync(AgentKey, AgentPassword, ClerksTransactionNumber, Errors, null);
        }
        
        public void Get_Sent_PRIA_PackageAsync(string AgentKey, string AgentPassword, int ClerksTransactionNumber, string Errors, object userState) {
            if ((this.Get_Sent_PRIA_PackageOperationCompleted == null)) {
                this.Get_Sent_PRIA_PackageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGet_Sent_PRIA_PackageOperationCompleted);
            }
            this.InvokeAsync("Get_Sent_PRIA_Package", new object[] {
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber,
                        Errors}, this.Get_Sent_PRIA_PackageOperationCompleted, userState);
        }
        
        private void OnGet_Sent_PRIA_PackageOperationCompleted(object arg) {
            if ((this.Get_Sent_PRIA_PackageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Get_Sent_PRIA_PackageCompleted(this, new Get_Sent_PRIA_PackageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Get_PRIA_Package", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Get_PRIA_Package(string AgentKey, string AgentPassword, int ClerksTransactionNumber, ref System.Xml.XmlNode PriaPackage, ref bool DigitallySigned, ref enTransactionStatus TransactionStatus, ref string Errors) {
            object[] results = this.Invoke("Get_PRIA_Package", new object[] {
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber});
            PriaPackage = ((System.Xml.XmlNode)(results[1]));
            DigitallySigned = System.Convert.ToBoolean(results[2]);
            TransactionStatus = ((enTransactionStatus)(results[3]));
            Errors = System.Convert.ToString(results[4]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginGet_PRIA_Package(string AgentKey, string AgentPassword, int ClerksTransactionNumber, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Get_PRIA_Package", new object[] {
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber}, callback, asyncState);
        }
        
        public bool EndGet_PRIA_Package(System.IAsyncResult asyncResult, ref System.Xml.XmlNode PriaPackage, ref bool DigitallySigned, ref enTransactionStatus TransactionStatus, ref string Errors) {
            object[] results = this.EndInvoke(asyncResult);
            PriaPackage = ((System.Xml.XmlNode)(results[1]));
            DigitallySigned = System.Convert.ToBoolean(results[2]);
            TransactionStatus = ((enTransactionStatus)(results[3]));
            Errors = System.Convert.ToString(results[4]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Get_PRIA_PackageAsync(string AgentKey, string AgentPassword, int ClerksTransactionNumber) {
            this.Get_PRIA_PackageAsync(AgentKey, AgentPassword, ClerksTransactionNumber, null);
        }
        
        public void Get_PRIA_PackageAsync(string AgentKey, string AgentPassword, int ClerksTransactionNumber, object userState) {
            if ((this.Get_PRIA_PackageOperationCompleted == null)) {
                this.Get_PRIA_PackageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGet_PRIA_PackageOperationCompleted);
            }
            this.InvokeAsync("Get_PRIA_Package", new object[] {
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber}, this.Get_PRIA_PackageOperationCompleted, userState);
        }
        
        private void OnGet_PRIA_PackageOperationCompleted(object arg) {
            if ((this.Get_PRIA_PackageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Get_PRIA_PackageCompleted(this, new Get_PRIA_PackageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Send_PRIA_Package_Via_EMail", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Send_PRIA_Package_Via_EMail(string AgentKey, string AgentPassword, int ClerksTransactionNumber, ref enTransactionStatus TransactionStatus, ref string Errors) {
            object[] results = this.Invoke("Send_PRIA_Package_Via_EMail", new object[] {
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber});
            TransactionStatus = ((enTransactionStatus)(results[1]));
            Errors = System.Convert.ToString(results[2]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginSend_PRIA_Package_Via_EMail(string AgentKey, string AgentPassword, int ClerksTransactionNumber, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Send_PRIA_Package_Via_EMail", new object[] {
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber}, callback, asyncState);
        }
        
        public bool EndSend_PRIA_Package_Via_EMail(System.IAsyncResult asyncResult, ref enTransactionStatus TransactionStatus, ref string Errors) {
            object[] results = this.EndInvoke(asyncResult);
            TransactionStatus = ((enTransactionStatus)(results[1]));
            Errors = System.Convert.ToString(results[2]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Send_PRIA_Package_Via_EMailAsync(string AgentKey, string AgentPassword, int ClerksTransactionNumber) {
            this.Send_PRIA_Package_Via_EMailAsync(AgentKey, AgentPassword, ClerksTransactionNumber, null);
        }
        
        public void Send_PRIA_Package_Via_EMailAsync(string AgentKey, string AgentPassword, int ClerksTransactionNumber, object userState) {
            if ((this.Send_PRIA_Package_Via_EMailOperationCompleted == null)) {
                this.Send_PRIA_Package_Via_EMailOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSend_PRIA_Package_Via_EMailOperationCompleted);
            }
            this.InvokeAsync("Send_PRIA_Package_Via_EMail", new object[] {
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber}, this.Send_PRIA_Package_Via_EMailOperationCompleted, userState);
        }
        
        private void OnSend_PRIA_Package_Via_EMailOperationCompleted(object arg) {
            if ((this.Send_PRIA_Package_Via_EMailCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Send_PRIA_Package_Via_EMailCompleted(this, new Send_PRIA_Package_Via_EMailCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Return_PRIA_Package", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Return_PRIA_Package(System.Xml.XmlNode PriaPackage, string AgentKey, string AgentPassword, int ClerksTransactionNumber, bool DigitallySigned, enTransactionStatus TransactionStatus, string Errors) {
            object[] results = this.Invoke("Return_PRIA_Package", new object[] {
                        PriaPackage,
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber,
                        DigitallySigned,
                        TransactionStatus,
                        Errors});
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginReturn_PRIA_Package(System.Xml.XmlNode PriaPackage, string AgentKey, string AgentPassword, int ClerksTransactionNumber, bool DigitallySigned, enTransactionStatus TransactionStatus, string Errors, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Return_PRIA_Package", new object[] {
                        PriaPackage,
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber,
                        DigitallySigned,
                        TransactionStatus,
                        Errors}, callback, asyncState);
        }
        
        public bool EndReturn_PRIA_Package(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Return_PRIA_PackageAsync(System.Xml.XmlNode PriaPackage, string AgentKey, string AgentPassword, int ClerksTransactionNumber, bool DigitallySigned, enTransactionStatus TransactionStatus, string Errors) {
            this.Return_PRIA_PackageAsync(PriaPackage, AgentKey, AgentPassword, ClerksTransactionNumber, DigitallySigned, TransactionStatus, Errors, null);
        }
        
        public void Return_PRIA_PackageAsync(System.Xml.XmlNode PriaPackage, string AgentKey, string AgentPassword, int ClerksTransactionNumber, bool DigitallySigned, enTransactionStatus TransactionStatus, string Errors, object userState) {
            if ((this.Return_PRIA_PackageOperationCompleted == null)) {
                this.Return_PRIA_PackageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReturn_PRIA_PackageOperationCompleted);
            }
            this.InvokeAsync("Return_PRIA_Package", new object[] {
                        PriaPackage,
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber,
                        DigitallySigned,
                        TransactionStatus,
                        Errors}, this.Return_PRIA_PackageOperationCompleted, userState);
        }
        
        private void OnReturn_PRIA_PackageOperationCompleted(object arg) {
            if ((this.Return_PRIA_PackageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Return_PRIA_PackageCompleted(this, new Return_PRIA_PackageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Submit_PRIA_Package", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Submit_PRIA_Package(ref System.Xml.XmlNode PriaPackage, string AgentKey, string AgentPassword, bool DoNotWait, ref int ClerksTransactionNumber, ref bool DigitallySigned, ref enTransactionStatus TransactionStatus, ref string Errors) {
            object[] results = this.Invoke("Submit_PRIA_Package", new object[] {
                        PriaPackage,
                        AgentKey,
                        AgentPassword,
                        DoNotWait});
            PriaPackage = ((System.Xml.XmlNode)(results[1]));
            ClerksTransactionNumber = System.Convert.ToInt32(results[2]);
            DigitallySigned = System.Convert.ToBoolean(results[3]);
            TransactionStatus = ((enTransactionStatus)(results[4]));
            Errors = System.Convert.ToString(results[5]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginSubmit_PRIA_Package(System.Xml.XmlNode PriaPackage, string AgentKey, string AgentPassword, bool DoNotWait, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Submit_PRIA_Package", new object[] {
                        PriaPackage,
                        AgentKey,
                        AgentPassword,
                        DoNotWait}, callback, asyncState);
        }
        
        public bool EndSubmit_PRIA_Package(System.IAsyncResult asyncResult, ref System.Xml.XmlNode PriaPackage, ref int ClerksTransactionNumber, ref bool DigitallySigned, ref enTransactionStatus TransactionStatus, ref string Errors) {
            object[] results = this.EndInvoke(asyncResult);
            PriaPackage = ((System.Xml.XmlNode)(results[1]));
            ClerksTransactionNumber = System.Convert.ToInt32(results[2]);
            DigitallySigned = System.Convert.ToBoolean(results[3]);
            TransactionStatus = ((enTransactionStatus)(results[4]));
            Errors = System.Convert.ToString(results[5]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Submit_PRIA_PackageAsync(System.Xml.XmlNode PriaPackage, string AgentKey, string AgentPassword, bool DoNotWait) {
            this.Submit_PRIA_PackageAsync(PriaPackage, AgentKey, AgentPassword, DoNotWait, null);
        }
        
        public void Submit_PRIA_PackageAsync(System.Xml.XmlNode PriaPackage, string AgentKey, string AgentPassword, bool DoNotWait, object userState) {
            if ((this.Submit_PRIA_PackageOperationCompleted == null)) {
                this.Submit_PRIA_PackageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubmit_PRIA_PackageOperationCompleted);
            }
            this.InvokeAsync("Submit_PRIA_Package", new object[] {
                        PriaPackage,
                        AgentKey,
                        AgentPassword,
                        DoNotWait}, this.Submit_PRIA_PackageOperationCompleted, userState);
        }
        
        private void OnSubmit_PRIA_PackageOperationCompleted(object arg) {
            if ((this.Submit_PRIA_PackageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Submit_PRIA_PackageCompleted(this, new Submit_PRIA_PackageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Get_Transaction_Fees", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Get_Transaction_Fees(System.Xml.XmlNode PriaPackage, string AgentKey, string AgentPassword, ref string sTransactionFees, ref string Errors) {
            object[] results = this.Invoke("Get_Transaction_Fees", new object[] {
                        PriaPackage,
                        AgentKey,
                        AgentPassword});
            sTransactionFees = System.Convert.ToString(results[1]);
            Errors = System.Convert.ToString(results[2]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginGet_Transaction_Fees(System.Xml.XmlNode PriaPackage, string AgentKey, string AgentPassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Get_Transaction_Fees", new object[] {
                        PriaPackage,
                        AgentKey,
                        AgentPassword}, callback, asyncState);
        }
        
        public bool EndGet_Transaction_Fees(System.IAsyncResult asyncResult, ref string sTransactionFees, ref string Errors) {
            object[] results = this.EndInvoke(asyncResult);
            sTransactionFees = System.Convert.ToString(results[1]);
            Errors = System.Convert.ToString(results[2]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Get_Transaction_FeesAsync(System.Xml.XmlNode PriaPackage, string AgentKey, string AgentPassword) {
            this.Get_Transaction_FeesAsync(PriaPackage, AgentKey, AgentPassword, null);
        }
        
        public void Get_Transaction_FeesAsync(System.Xml.XmlNode PriaPackage, string AgentKey, string AgentPassword, object userState) {
            if ((this.Get_Transaction_FeesOperationCompleted == null)) {
                this.Get_Transaction_FeesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGet_Transaction_FeesOperationCompleted);
            }
            this.InvokeAsync("Get_Transaction_Fees", new object[] {
                        PriaPackage,
                        AgentKey,
                        AgentPassword}, this.Get_Transaction_FeesOperationCompleted, userState);
        }
        
        private void OnGet_Transaction_FeesOperationCompleted(object arg) {
            if ((this.Get_Transaction_FeesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Get_Transaction_FeesCompleted(this, new Get_Transaction_FeesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Verify_Transaction", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Verify_Transaction(string AgentKey, string AgentPassword, string ReferenceNumber, ref string TransactionInfo, ref string Errors) {
            object[] results = this.Invoke("Verify_Transaction", new object[] {
                        AgentKey,
                        AgentPassword,
                        ReferenceNumber});
            TransactionInfo = System.Convert.ToString(results[1]);
            Errors = System.Convert.ToString(results[2]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginVerify_Transaction(string AgentKey, string AgentPassword, string ReferenceNumber, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Verify_Transaction", new object[] {
                        AgentKey,
                        AgentPassword,
                        ReferenceNumber}, callback, asyncState);
        }
        
        public bool EndVerify_Transaction(System.IAsyncResult asyncResult, ref string TransactionInfo, ref string Errors) {
            object[] results = this.EndInvoke(asyncResult);
            TransactionInfo = System.Convert.ToString(results[1]);
            Errors = System.Convert.ToString(results[2]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Verify_TransactionAsync(string AgentKey, string AgentPassword, string ReferenceNumber) {
            this.Verify_TransactionAsync(AgentKey, AgentPassword, ReferenceNumber, null);
        }
        
        public void Verify_TransactionAsync(string AgentKey, string AgentPassword, string ReferenceNumber, object userState) {
            if ((this.Verify_TransactionOperationCompleted == null)) {
                this.Verify_TransactionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerify_TransactionOperationCompleted);
            }
            this.InvokeAsync("Verify_Transaction", new object[] {
                        AgentKey,
                        AgentPassword,
                        ReferenceNumber}, this.Verify_TransactionOperationCompleted, userState);
        }
        
        private void OnVerify_TransactionOperationCompleted(object arg) {
            if ((this.Verify_TransactionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Verify_TransactionCompleted(this, new Verify_TransactionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://aptitudesolutions.com/Agent_Document_Request", RequestNamespace="http://aptitudesolutions.com", ResponseNamespace="http://aptitudesolutions.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Agent_Document_Request(string AgentKey, string AgentPassword, string ClerksTransactionNumber, string BookNumber, string PageNumber, ref System.Xml.XmlNode PriaPackage, ref bool DigitallySigned, ref string Errors) {
            object[] results = this.Invoke("Agent_Document_Request", new object[] {
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber,
                        BookNumber,
                        PageNumber});
            PriaPackage = ((System.Xml.XmlNode)(results[1]));
            DigitallySigned = System.Convert.ToBoolean(results[2]);
            Errors = System.Convert.ToString(results[3]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public System.IAsyncResult BeginAgent_Document_Request(string AgentKey, string AgentPassword, string ClerksTransactionNumber, string BookNumber, string PageNumber, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Agent_Document_Request", new object[] {
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber,
                        BookNumber,
                        PageNumber}, callback, asyncState);
        }
        
        public bool EndAgent_Document_Request(System.IAsyncResult asyncResult, ref System.Xml.XmlNode PriaPackage, ref bool DigitallySigned, ref string Errors) {
            object[] results = this.EndInvoke(asyncResult);
            PriaPackage = ((System.Xml.XmlNode)(results[1]));
            DigitallySigned = System.Convert.ToBoolean(results[2]);
            Errors = System.Convert.ToString(results[3]);
            return System.Convert.ToBoolean(results[0]);
        }
        
        public void Agent_Document_RequestAsync(string AgentKey, string AgentPassword, string ClerksTransactionNumber, string BookNumber, string PageNumber) {
            this.Agent_Document_RequestAsync(AgentKey, AgentPassword, ClerksTransactionNumber, BookNumber, PageNumber, null);
        }
        
        public void Agent_Document_RequestAsync(string AgentKey, string AgentPassword, string ClerksTransactionNumber, string BookNumber, string PageNumber, object userState) {
            if ((this.Agent_Document_RequestOperationCompleted == null)) {
                this.Agent_Document_RequestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAgent_Document_RequestOperationCompleted);
            }
            this.InvokeAsync("Agent_Document_Request", new object[] {
                        AgentKey,
                        AgentPassword,
                        ClerksTransactionNumber,
                        BookNumber,
                        PageNumber}, this.Agent_Document_RequestOperationCompleted, userState);
        }
        
        private void OnAgent_Document_RequestOperationCompleted(object arg) {
            if ((this.Agent_Document_RequestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Agent_Document_RequestCompleted(this, new Agent_Document_RequestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}

#pragma warning restore 1591
