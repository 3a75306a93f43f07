namespace SoftwareLock.AppRegistrationService {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="AppRegistrationService.IAppRegistration")]
    public interface IAppRegistration {
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAppRegistration/GetRegistrationNumber", ReplyAction="http://tempuri.org/IAppRegistration/GetRegistrationNumberResponse")]
        string GetRegistrationNumber(string serialNumber, string deviceID, string applicationID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAppRegistration/PartnerSignUp", ReplyAction="http://tempuri.org/IAppRegistration/PartnerSignUpResponse")]
        string PartnerSignUp(PartnerSignupData partnerSignupData);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAppRegistration/PartnerSignIn", ReplyAction="http://tempuri.org/IAppRegistration/PartnerSignInResponse")]
        PartnerData PartnerSignIn(string email, string password);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAppRegistration/GetPaypalUrlForPartner", ReplyAction="http://tempuri.org/IAppRegistration/GetPaypalUrlForPartnerResponse")]
        string GetPaypalUrlForPartner(string email, string password, string appID, int quantity, string returnUrl, string cancelUrl);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAppRegistration/PaypalComplete", ReplyAction="http://tempuri.org/IAppRegistration/PaypalCompleteResponse")]
        string PaypalComplete(string token, string payerID);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAppRegistration/GeSignIntPartner", ReplyAction="http://tempuri.org/IAppRegistration/GeSignIntPartnerResponse")]
        PartnerData GeSignIntPartner();
    }
}
