namespace SoftwareLock.ZaldavexAppStore {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ZaldavexAppStore.IResourceGroupManager")]
    public interface IResourceGroupManager {
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/CreateConfirmCodeForEmail", ReplyAction="http://tempuri.org/IResourceGroupManager/CreateConfirmCodeForEmailResponse")]
        ResponseToConfirmCodeForEmail CreateConfirmCodeForEmail(string email);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/GetSQLCloudVersions", ReplyAction="http://tempuri.org/IResourceGroupManager/GetSQLCloudVersionsResponse")]
        CloudServiceInfo[] GetSQLCloudVersions();
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/GetResourceDataGroups", ReplyAction="http://tempuri.org/IResourceGroupManager/GetResourceDataGroupsResponse")]
        ResourceGroupEntry[] GetResourceDataGroups(string apiID, string userName, string password);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/GetAppOwnerResourceDataGroups", ReplyAction="http://tempuri.org/IResourceGroupManager/GetAppOwnerResourceDataGroupsResponse")]
        ResourceGroupEntry[] GetAppOwnerResourceDataGroups(string appiID, string appOwnerAccountID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/GetLoginAppOwnerResourceDataGroups", ReplyAction="http://tempuri.org/IResourceGroupManager/GetLoginAppOwnerResourceDataGroupsResponse")]
        ResourceGroupEntry[] GetLoginAppOwnerResourceDataGroups(System.Guid credentialID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/CreateResourceDataGroup", ReplyAction="http://tempuri.org/IResourceGroupManager/CreateResourceDataGroupResponse")]
        void CreateResourceDataGroup(string apiID, string userName, string password, string resourceGroupName);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/SetResourceDataGroup", ReplyAction="http://tempuri.org/IResourceGroupManager/SetResourceDataGroupResponse")]
        void SetResourceDataGroup(string appiID, string ID, string resourceGroupName, string sqlServer, string user, string password, System.DateTime expirationDate);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/AddFirewallexception", ReplyAction="http://tempuri.org/IResourceGroupManager/AddFirewallexceptionResponse")]
        string AddFirewallexception(string appiID, string ID, FirewallEntry firewallEntry);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/RemoveFirewallexception", ReplyAction="http://tempuri.org/IResourceGroupManager/RemoveFirewallexceptionResponse")]
        void RemoveFirewallexception(string appiID, string ID, FirewallEntry firewallEntry);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/GetMyPublicIPAddress", ReplyAction="http://tempuri.org/IResourceGroupManager/GetMyPublicIPAddressResponse")]
        string GetMyPublicIPAddress(string appiID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/Login", ReplyAction="http://tempuri.org/IResourceGroupManager/LoginResponse")]
        System.Guid Login(string userName, string password);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/RegisterUser", ReplyAction="http://tempuri.org/IResourceGroupManager/RegisterUserResponse")]
        System.Guid RegisterUser(string ownerEmail, string password, string organization, string vat, string address);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/UserExist", ReplyAction="http://tempuri.org/IResourceGroupManager/UserExistResponse")]
        bool UserExist(string ownerEmail);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/AddFirewallexceptionToAppOwner", ReplyAction="http://tempuri.org/IResourceGroupManager/AddFirewallexceptionToAppOwnerResponse")]
        string AddFirewallexceptionToAppOwner(System.Guid credentialID, FirewallEntry firewallEntry, string ID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/RemoveFirewallexceptionToAppOwner", ReplyAction="http://tempuri.org/IResourceGroupManager/RemoveFirewallexceptionToAppOwnerResponse")]
        void RemoveFirewallexceptionToAppOwner(System.Guid credentialID, FirewallEntry firewallEntry, string ID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/GetAppOwnerData", ReplyAction="http://tempuri.org/IResourceGroupManager/GetAppOwnerDataResponse")]
        AppOwnerEntry GetAppOwnerData(System.Guid credentialID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/AddCloudServiceEntry", ReplyAction="http://tempuri.org/IResourceGroupManager/AddCloudServiceEntryResponse")]
        ResourceGroupEntry AddCloudServiceEntry(System.Guid credentialID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/GetDeviceAppOwner", ReplyAction="http://tempuri.org/IResourceGroupManager/GetDeviceAppOwnerResponse")]
        AppOwnerEntry GetDeviceAppOwner(string serialNumber, string deviceID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/SetDeviceAppOwner", ReplyAction="http://tempuri.org/IResourceGroupManager/SetDeviceAppOwnerResponse")]
        void SetDeviceAppOwner(string serialNumber, string deviceID, string appID, System.Guid credentialID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/GetDeviceAppSupportExpiryDate", ReplyAction="http://tempuri.org/IResourceGroupManager/GetDeviceAppSupportExpiryDateResponse")]
        System.DateTime GetDeviceAppSupportExpiryDate(string serialNumber, string deviceID, System.Guid productID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/GetAppOwnerExparyDate", ReplyAction="http://tempuri.org/IResourceGroupManager/GetAppOwnerExparyDateResponse")]
        System.DateTime GetAppOwnerExparyDate(System.Guid credentialID, System.Guid productID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/GetAppOwnerDemoResourceGroup", ReplyAction="http://tempuri.org/IResourceGroupManager/GetAppOwnerDemoResourceGroupResponse")]
        ResourceGroupEntry GetAppOwnerDemoResourceGroup(System.Guid credentialID, System.Guid productIDID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/GetDemoResourceGroup", ReplyAction="http://tempuri.org/IResourceGroupManager/GetDemoResourceGroupResponse")]
        ResourceGroupEntry GetDemoResourceGroup(string serialNumber, string deviceID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/GetResourceGroups", ReplyAction="http://tempuri.org/IResourceGroupManager/GetResourceGroupsResponse")]
        ResourceGroupEntry[] GetResourceGroups(string serialNumber, string deviceID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/GetAssignedResourceGroups", ReplyAction="http://tempuri.org/IResourceGroupManager/GetAssignedResourceGroupsResponse")]
        ResourceGroupEntry GetAssignedResourceGroups(string serialNumber, string deviceID, string applicationID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/OpenResourceGroupAccess", ReplyAction="http://tempuri.org/IResourceGroupManager/OpenResourceGroupAccessResponse")]
        ResourceGroupAccess OpenResourceGroupAccess(string serialNumber, string deviceID, string applicationID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IResourceGroupManager/OpenSecureResourceGroupAccess", ReplyAction="http://tempuri.org/IResourceGroupManager/OpenSecureResourceGroupAccessResponse")]
        ResourceGroupAccess OpenSecureResourceGroupAccess(System.Guid credentialID, string serialNumber, string deviceID, string applicationID);
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseToConfirmCodeForEmail", Namespace="http://schemas.datacontract.org/2004/07/ZaldavexAppStore")]
    public enum ResponseToConfirmCodeForEmail {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ConfirmCodeSended,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EmailAlreadyExist,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WrongEmail,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResourceGroupAccess", Namespace="http://schemas.datacontract.org/2004/07/ZaldavexAppStore")]
    public enum ResourceGroupAccess {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Succeeded,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ResourceGroupEmpty,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SecureResourceGroup,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnPaid,
    }
}
