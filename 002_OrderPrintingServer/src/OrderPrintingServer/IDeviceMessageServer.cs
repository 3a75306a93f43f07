using System.ServiceModel;

namespace DeviceMessageServer
{
    /// <summary>
    /// Contract of the relay endpoint through which devices send their messages; the operation
    /// is the one of IOrderPrintingService.
    /// </summary>
    [ServiceContract]
    public interface IDeviceMessageServer
    {
        [OperationContract]
        string SendMessage(string xmlMessage);
    }
}
