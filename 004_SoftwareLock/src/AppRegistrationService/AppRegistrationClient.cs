namespace SoftwareLock.AppRegistrationService
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AppRegistrationClient : System.ServiceModel.ClientBase<IAppRegistration>, IAppRegistration
    {
        public AppRegistrationClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public string GetRegistrationNumber(string serialNumber, string deviceID, string applicationID)
        {
            return base.Channel.GetRegistrationNumber(serialNumber, deviceID, applicationID);
        }

        public string PartnerSignUp(PartnerSignupData partnerSignupData)
        {
            return base.Channel.PartnerSignUp(partnerSignupData);
        }

        public PartnerData PartnerSignIn(string email, string password)
        {
            return base.Channel.PartnerSignIn(email, password);
        }

        public string GetPaypalUrlForPartner(string email, string password, string appID, int quantity, string returnUrl, string cancelUrl)
        {
            return base.Channel.GetPaypalUrlForPartner(email, password, appID, quantity, returnUrl, cancelUrl);
        }

        public string PaypalComplete(string token, string payerID)
        {
            return base.Channel.PaypalComplete(token, payerID);
        }

        public PartnerData GeSignIntPartner()
        {
            return base.Channel.GeSignIntPartner();
        }
    }
}
