namespace SoftwareLock.AppPolicyInfoService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AppInfo", Namespace="http://schemas.datacontract.org/2004/07/ZaldavexAppStore")]
    public partial class AppInfo : object {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AppGuid { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AppID { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AppName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Rent { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SoftwareLock.AppPolicyInfoService.NativeLock[] NativeLocks { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="NativeLock", Namespace="http://schemas.datacontract.org/2004/07/ZaldavexAppStore")]
    public partial class NativeLock : object {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LockID { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LockName { get; set; }
    }
}
