namespace SoftwareLock.AppRegistrationService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PartnerSignupData", Namespace="http://schemas.datacontract.org/2004/07/ZaldavexAppStore")]
    public partial class PartnerSignupData : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PartnerData", Namespace="http://schemas.datacontract.org/2004/07/ZaldavexAppStore")]
    public partial class PartnerData : object {
    }
}
