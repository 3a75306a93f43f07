// The delivery screen's part, and no more: it opens the database, sets the delivery server to this
// machine as the delivery screen's installation would, takes a delivery order from the database
// (the one with the code given, or the first) and hands it to the ExportOrder dialog through
// UIACTIVEXLib.IDialog, as the delivery screen does when the user sends an order.
using System;
using System.Linq;
using DeliveryExportData;
using DeliveryLib;
using Microsoft.Win32;
using PRESISTENTCOMLib;

namespace DeliveryScreenExample
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            new DBmanipulator().SetDbPath("salesappreg", "CommerceData.xml", "", "", "ACCESS");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\ZaldavexSoftware\Commerce\Delivery"))
            {
                key.SetValue("DeliveryServer", "localhost");
            }
            IPsetItemCol orders = new DeliveryOrderFactory().GetPsetItemCol();
            DeliveryOrder order = Enumerable.Range(1, orders.Count()).Select(index => (DeliveryOrder)orders.Item(index))
                .First(candidate => args.Length == 0 || candidate.CodeNumber.ToString() == args[0]);
            Console.WriteLine("Sending delivery order {0} to the print server", order.CodeNumber);
            UIACTIVEXLib.IDialog dialog = new ExportOrder();
            dialog.ViewModal(order);
        }
    }
}
