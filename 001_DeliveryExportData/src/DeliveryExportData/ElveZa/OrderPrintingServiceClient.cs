namespace DeliveryExportData.ElveZa
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class OrderPrintingServiceClient : System.ServiceModel.ClientBase<IOrderPrintingService>, IOrderPrintingService
    {
        public OrderPrintingServiceClient()
        {
        }

        public OrderPrintingServiceClient(string endpointConfigurationName) :
                base(endpointConfigurationName)
        {
        }

        public OrderPrintingServiceClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public OrderPrintingServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public OrderPrintingServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public string PrintOrder(string orderDataXML)
        {
            return base.Channel.PrintOrder(orderDataXML);
        }

        public string PrintBill(string orderDataXML)
        {
            return base.Channel.PrintBill(orderDataXML);
        }

        public string SendMessage(string xmlMessage)
        {
            return base.Channel.SendMessage(xmlMessage);
        }
    }
}
