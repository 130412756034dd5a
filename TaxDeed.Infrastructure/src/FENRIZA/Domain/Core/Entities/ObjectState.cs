namespace FENRIZA.Domain.Core.Entities {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Flags()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ObjectState", Namespace="http://schemas.datacontract.org/2004/07/FENRIZA.Domain.Core.Entities")]
    public enum ObjectState : int {
        #pragma warning disable 1591
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unchanged = 1,
        #pragma warning restore 1591
        #pragma warning disable 1591
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Added = 2,
        #pragma warning restore 1591
        #pragma warning disable 1591
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Modified = 4,
        #pragma warning restore 1591
        #pragma warning disable 1591
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Deleted = 8,
        #pragma warning restore 1591
    }
}
