namespace Dalvaza.Domain.MainModule.Entitiesx {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SubmitPackageRequest", Namespace="http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public class SubmitPackageRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string AgentKeyField;
        
        private string AgentPasswordField;
        
        private string PriaPackageField;
        
        private string PriaVersionField;
        
        /// <summary>
        /// Gets or sets additional data.
        /// </summary>
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the Agent Key.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string AgentKey {
            get {
                return this.AgentKeyField;
            }
            set {
                this.AgentKeyField = value.ToString();
            }
        }
        
        /// <summary>
        /// Gets or sets the Agent Password.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string AgentPassword {
            get {
                return this.AgentPasswordField;
            }
            set {
                this.AgentPasswordField = value.ToString();
            }
        }
        
        /// <summary>
        /// Gets or sets the PRIA package as a string.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string PriaPackage {
            get {
                return this.PriaPackageField;
            }
            set {
                this.PriaPackageField = value.ToString();
            }
        }
        
        /// <summary>
        /// Gets or sets the PRIA version number of the package supplied in the PriaPackage field.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string PriaVersion {
            get {
                return this.PriaVersionField;
            }
            set {
                this.PriaVersionField = value.ToString();
            }
        }
    }
}
namespace Dalvaza.Domain.MainModule.Entitiesx {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetPackageRequest", Namespace="http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public class GetPackageRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string AgentKeyField;
        
        private string AgentPasswordField;
        
        private string PriaVersionField;
        
        private int TransactionIdField;
        
        /// <summary>
        /// Gets or sets additional data.
        /// </summary>
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the Agent Key
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string AgentKey {
            get {
                return this.AgentKeyField;
            }
            set {
                this.AgentKeyField = value.ToString();
            }
        }
        
        /// <summary>
        /// Gets or sets the Agent Password.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string AgentPassword {
            get {
                return this.AgentPasswordField;
            }
            set {
                this.AgentPasswordField = value.ToString();
            }
        }
        
        /// <summary>
        /// Gets or sets the PRIA version number the agent is expecting a response to be in.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string PriaVersion {
            get {
                return this.PriaVersionField;
            }
            set {
                this.PriaVersionField = value.ToString();
            }
        }
        
        /// <summary>
        /// Gets or sets the TransactionID identifying the package that the agent has retrieved.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int TransactionId {
            get {
                return this.TransactionIdField;
            }
            set {
                this.TransactionIdField = System.Convert.ToInt32(value);
            }
        }
    }
}
namespace Dalvaza.Domain.MainModule.Entitiesx {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetDocTypesResponse", Namespace="http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public class GetDocTypesResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private eRecordDocType[] DocTypesField;
        
        private string ErrorMessageField;
        
        /// <summary>
        /// Gets or sets additional data.
        /// </summary>
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// Gets or sets eRecord document types.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public eRecordDocType[] DocTypes {
            get {
                return this.DocTypesField;
            }
            set {
                this.DocTypesField = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ErrorMessage {
            get {
                return this.ErrorMessageField;
            }
            set {
                this.ErrorMessageField = value;
            }
        }
    }
}
namespace Dalvaza.Domain.MainModule.Entitiesx {
    
    /// <summary>
    /// Represents an eRecord document type.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="eRecordDocType", Namespace="http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public class eRecordDocType : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string BookTypeDescriptionField;
        
        private string BookTypeKeyField;
        
        private string DocTypeDescriptionField;
        
        private string DocTypeKeyField;
        
        private string ItemTypeField;
        
        private string PriaClassificationField;
        
        /// <summary>
        /// Gets or sets additional data.
        /// </summary>
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the name of the eRecord book type.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BookTypeDescription {
            get {
                return this.BookTypeDescriptionField;
            }
            set {
                this.BookTypeDescriptionField = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the key for the eRecord book type.  Book type keys never change.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BookTypeKey {
            get {
                return this.BookTypeKeyField;
            }
            set {
                this.BookTypeKeyField = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the name of the eRecord document type.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DocTypeDescription {
            get {
                return this.DocTypeDescriptionField;
            }
            set {
                this.DocTypeDescriptionField = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the key for the eRecord document type.  A document type key never changes.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DocTypeKey {
            get {
                return this.DocTypeKeyField;
            }
            set {
                this.DocTypeKeyField = value;
            }
        }
        
        /// <summary>
        /// Identifies whether the document type is a land or personal record type.  Can be one of LA or PR.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ItemType {
            get {
                return this.ItemTypeField;
            }
            set {
                this.ItemTypeField = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the PRIA classification for the document type.  The classification can help determine index field requirements.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PriaClassification {
            get {
                return this.PriaClassificationField;
            }
            set {
                this.PriaClassificationField = value;
            }
        }
    }
}
namespace Dalvaza.Domain.MainModule.Entitiesx {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetIndexFieldsRequest", Namespace="http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public class GetIndexFieldsRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string AgentKeyField;
        
        private string AgentPasswordField;
        
        private string DocTypeKeyField;
        
        /// <summary>
        /// Gets or sets additional data.
        /// </summary>
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the Agent Key.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string AgentKey {
            get {
                return this.AgentKeyField;
            }
            set {
                this.AgentKeyField = value.ToString();
            }
        }
        
        /// <summary>
        /// Gets or sets the Agent Password.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string AgentPassword {
            get {
                return this.AgentPasswordField;
            }
            set {
                this.AgentPasswordField = value.ToString();
            }
        }
        
        /// <summary>
        /// Gets or sets the Document Type key for which to return index fields.  A document type key can be determined using the GetDocTypes method.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string DocTypeKey {
            get {
                return this.DocTypeKeyField;
            }
            set {
                this.DocTypeKeyField = value.ToString();
            }
        }
    }
}
namespace Dalvaza.Domain.MainModule.Entitiesx {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetIndexFieldsResponse", Namespace="http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public class GetIndexFieldsResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ErrorMessageField;
        
        private eRecordIndexField[] IndexFieldsField;
        
        /// <summary>
        /// Gets or sets additional data.
        /// </summary>
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the error message.  This will be populated only if an error or warning occurs.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ErrorMessage {
            get {
                return this.ErrorMessageField;
            }
            set {
                this.ErrorMessageField = value;
            }
        }
        
        /// <summary>
        /// Gets or sets an array of eRecordIndexFields.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public eRecordIndexField[] IndexFields {
            get {
                return this.IndexFieldsField;
            }
            set {
                this.IndexFieldsField = value;
            }
        }
    }
}
namespace Dalvaza.Domain.MainModule.Entitiesx {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetQueueCodesResponse", Namespace="http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public class GetQueueCodesResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ErrorMessageField;
        
        private eRecordQueueFilterCode[] QueueCodesField;
        
        /// <summary>
        /// Gets or sets additional data.
        /// </summary>
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ErrorMessage {
            get {
                return this.ErrorMessageField;
            }
            set {
                this.ErrorMessageField = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the queue codes.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public eRecordQueueFilterCode[] QueueCodes {
            get {
                return this.QueueCodesField;
            }
            set {
                this.QueueCodesField = value;
            }
        }
    }
}
