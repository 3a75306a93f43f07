/*
 * WCF contract with three operations that each take and return an XML string; the interface has no
 * access modifier and is internal.
 */
using System.ServiceModel;

namespace OrderPrintingServer
{
    [ServiceContract]
    interface IOrderPrintingService
    {
        [OperationContract]
        string PrintOrder(string orderDataXML);

        [OperationContract]
        string PrintBill(string orderDataXML);

        [OperationContract]
        string SendMessage(string xmlMessage);
    }

    /// <summary>
    /// The codes are spread out rather than consecutive, so each one has to be matched exactly.
    /// </summary>
    public enum MessageType
    {
        TableState = 40,
        LastTableOrder = 20,
        BillRequest = 10,
        PartialBill = 14,
        CloseTable = 12,
        TransferTable = 30,
        ProdactionPlaceItems = 50,
        DeliveryOrders = 60,
        DeliveryClient = 70,
        SearchForProduct = 80,
        AddOrder = 81,
        SearchForCustomer = 82
    }
}
