namespace SoftwareLock.AppPolicyInfoService
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AppPolicyInfoClient : System.ServiceModel.ClientBase<IAppPolicyInfo>, IAppPolicyInfo
    {
        public AppPolicyInfoClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public AppInfo[] GetAppVersions(System.Guid productID)
        {
            return base.Channel.GetAppVersions(productID);
        }

        public AppInfo[] GetUpgrateAppVersions(System.Guid productID, string deviceID, string applicationID)
        {
            return base.Channel.GetUpgrateAppVersions(productID, deviceID, applicationID);
        }
    }
}
