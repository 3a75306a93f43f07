/*
 * WCF service contract for the policy server; the generated client sends each call as a SOAP
 * request with the listed Action and gets back an array of AppInfo records describing application
 * versions.
 */
namespace SoftwareLock.AppPolicyInfoService {


    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(ConfigurationName="AppPolicyInfoService.IAppPolicyInfo")]
    public interface IAppPolicyInfo {
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAppPolicyInfo/GetAppVersions", ReplyAction="http://tempuri.org/IAppPolicyInfo/GetAppVersionsResponse")]
        SoftwareLock.AppPolicyInfoService.AppInfo[] GetAppVersions(System.Guid productID);

        /// <summary>
        /// Returns the same AppInfo shape as GetAppVersions but also takes a device and an
        /// application identifier.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAppPolicyInfo/GetUpgrateAppVersions", ReplyAction="http://tempuri.org/IAppPolicyInfo/GetUpgrateAppVersionsResponse")]
        SoftwareLock.AppPolicyInfoService.AppInfo[] GetUpgrateAppVersions(System.Guid productID, string deviceID, string applicationID);
    }

}
