using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using OrderPrintingServer;
using PRESISTENTCOMLib;
using RESTAURANTLib;

using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The print server in the test process, joined as Program.Main joins it: the service's static
    /// start loads registry.XML and opens the data file, and Program.Form is the server's form.
    /// The form is not shown, so its calls run on the calling thread.
    /// </summary>
    internal static class PrintServer
    {
        private static readonly object Lock = new object();

        internal static Form2 Form
        {
            get
            {
                lock (Lock)
                {
                    if (Program.Form == null)
                    {
                        // xunit gives the test AppDomain a base directory without the trailing
                        // separator that a program's has, and the print server's start appends
                        // registry.XML to it.
                        var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
                        setup.ApplicationBase = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "/");
                        Program.Form = new Form2();
                        OrderPrintingService.RCommunicator = OrderPrintingService.RCommunicator;
                    }
                    return Program.Form;
                }
            }
        }

        internal static string Send(string xml)
        {
            return Form.ProcessCommand(xml);
        }

        internal static XElement SendXml(string xml)
        {
            return XElement.Parse(Send(xml));
        }

        /// <summary>
        /// A device's order: the products are Product elements as the devices write them.
        /// </summary>
        internal static string DeviceOrder(int table, string products, string orderCode = "", string priceList = "Main", bool printReceipt = false, string delivery = "False", string client = "")
        {
            return "<Orders IsDeliveryOrder=\"" + delivery + "\"><PDAProperties><PDAName PDAName=\"PDA1\"/><OrderCode OrderCode=\"" + orderCode + "\"/></PDAProperties>"
                + "<Order><TableNumber TableNumber=\"" + table + "\"/><PrintOrder PrintOrder=\"1\"/><ChargeOrder ChargeOrder=\"1\"/><PriceList PriceList=\"" + priceList + "\"/>"
                + "<PrintReceipt PrintReceipt=\"" + (printReceipt ? 1 : 0) + "\"/>" + products + "</Order>" + client + "</Orders>";
        }

        internal static string Product(string code, int quantity, string ingredients = "", string itemID = "")
        {
            return "<Product UID=\"" + code + "\"><Quantity Quantity=\"" + quantity + "\"/>" + (itemID.Length > 0 ? "<itemID itemID=\"" + itemID + "\"/>" : "") + ingredients + "</Product>";
        }

        internal static string Ingredient(string name, int quantityCode)
        {
            return "<Product><name name=\"" + name + "\"/><QuantityCode QuantityCode=\"" + quantityCode + "\"/><InReceipt InReceipt=\"1\"/></Product>";
        }

        /// <summary>
        /// A table of the test's own, free.
        /// </summary>
        internal static RTable NewTable(int number)
        {
            Assert.NotNull(Form);
            var table = new RTable { resNumber = number };
            table.Name = number.ToString();
            table.Update();
            table.ChangeState(State.Available);
            return table;
        }

        internal static RMaterialOrder[] OrdersOfTable(int number)
        {
            return new RMaterialOrderFactory().StrSeek("WHERE tableNumber = " + number).ToList<RMaterialOrder>().ToArray();
        }

        internal static RMaterialOrderItem[] Items(RMaterialOrder order)
        {
            return order.GetOrderItems().ToList<RMaterialOrderItem>().ToArray();
        }

        /// <summary>
        /// What the stand-in printers wrote while the action ran.
        /// </summary>
        internal static string Printed(Action action)
        {
            var printed = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(printed);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        internal static string Message(int code, string body)
        {
            return "<Main><Message><MessageCode MessageCode=\"" + code + "\"/>" + body + "</Message></Main>";
        }

        internal static string TableMessage(int code, int table, string more = "")
        {
            return Message(code, "<TableNumber TableNumber=\"" + table + "\"/><BillPerItem BillPerItem=\"0\"/><PDAName PDAName=\"PDA1\"/>" + more);
        }
    }
}
