namespace SoftwareLock.ZaldavexAppStore {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CloudServiceInfo", Namespace="http://schemas.datacontract.org/2004/07/ZaldavexAppStore")]
    public partial class CloudServiceInfo : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResourceGroupEntry", Namespace="http://schemas.datacontract.org/2004/07/ZaldavexAppStore")]
    public partial class ResourceGroupEntry : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FirewallEntry", Namespace="http://schemas.datacontract.org/2004/07/ZaldavexAppStore")]
    public partial class FirewallEntry : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AppOwnerEntry", Namespace="http://schemas.datacontract.org/2004/07/ZaldavexAppStore")]
    public partial class AppOwnerEntry : object {
    }
}
