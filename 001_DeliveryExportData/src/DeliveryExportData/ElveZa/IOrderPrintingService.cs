namespace DeliveryExportData.ElveZa {
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ElveZa.IOrderPrintingService")]
    public interface IOrderPrintingService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOrderPrintingService/PrintOrder", ReplyAction="http://tempuri.org/IOrderPrintingService/PrintOrderResponse")]
        string PrintOrder(string orderDataXML);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOrderPrintingService/PrintBill", ReplyAction="http://tempuri.org/IOrderPrintingService/PrintBillResponse")]
        string PrintBill(string orderDataXML);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOrderPrintingService/SendMessage", ReplyAction="http://tempuri.org/IOrderPrintingService/SendMessageResponse")]
        string SendMessage(string xmlMessage);
    }
    
}
