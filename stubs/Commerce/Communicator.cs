// Stand-in for the device communicator of the business-object server (RESTAURANTLib.RCommunicator):
// writes orders and messages as the XML that the handheld devices read, and reads their
// TransferTable message.
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using PRESISTENTCOMLib;

namespace RESTAURANTLib
{
    public class RCommunicator
    {
        /// <summary>
        /// The orders and their unpaid items; with billPerItem 1, one Product for each unpaid unit.
        /// </summary>
        public string GetExportOrdersToPDAXML(RMaterOrderCollection orders, string pdaName, int billPerItem)
        {
            var main = new XElement("Main", new XAttribute("PDAName", pdaName ?? ""));
            foreach (RMaterialOrder order in orders.All<RMaterialOrder>())
            {
                main.Add(OrderElement("Order", order, billPerItem));
            }
            return main.ToString();
        }

        public string GetSendOrderXML(RMaterialOrder order, string pdaName)
        {
            XElement lastOrder = order == null ? new XElement("LastOrder") : OrderElement("LastOrder", order, 0);
            lastOrder.SetAttributeValue("PDAName", pdaName ?? "");
            return lastOrder.ToString();
        }

        public string GetMessageAsXML(RMessage message)
        {
            return new XElement("Main", new XElement("Message", new XAttribute("PDAName", message.RPDAName ?? ""), message.Name)).ToString();
        }

        /// <summary>
        /// Reads the TransferTable message: &lt;TableNumber TableNumber=".."/&gt;,
        /// &lt;TransferTable TransferTable=".."/&gt; and &lt;PDAName PDAName=".."/&gt; under Message.
        /// </summary>
        public ObjectSet GetPDAMessages(string xml)
        {
            XElement message = XDocument.Parse(xml).Root.Element("Message");
            var tables = new RTableFactory();
            var tableMessage = new RTableMessage
            {
                theTable = tables.StrSeek("WHERE resNumber = " + Value(message, "TableNumber")).Item(1) as RTable,
                TheTransferTable = tables.StrSeek("WHERE resNumber = " + Value(message, "TransferTable")).Item(1) as RTable,
                RPDAName = Value(message, "PDAName")
            };
            var messages = new ObjectSet();
            messages.Add(tableMessage);
            return messages;
        }

        private static string Value(XElement message, string name)
        {
            XElement element = message.Element(name);
            return element == null ? "NULL" : (string)element.Attribute(name) ?? "NULL";
        }

        private static XElement OrderElement(string name, RMaterialOrder order, int billPerItem)
        {
            var element = new XElement(name,
                new XAttribute("OrderOID", order.IntOID),
                new XAttribute("TableNumber", order.tableNumber),
                new XElement("OrderCode", order.CodeNumber));
            foreach (RMaterialOrderItem item in order.ItemsOf<RMaterialOrderItem>())
            {
                double unpaid = item.Amount - item.AmountPayed;
                for (double units = unpaid; units > 0; units -= billPerItem == 1 ? 1 : units)
                {
                    var product = item.RoleAObj as RMaterialProduct;
                    element.Add(new XElement("Product",
                        new XAttribute("UID", product == null ? "" : product.Code ?? ""),
                        new XElement("name", item.Name),
                        new XElement("itemID", new XAttribute("itemID", item.IntOID)),
                        new XElement("Quantity", new XAttribute("Quantity", (billPerItem == 1 ? System.Math.Min(1, units) : units).ToString(CultureInfo.InvariantCulture))),
                        new XElement("Price", new XAttribute("Price", item.Price.ToString(CultureInfo.InvariantCulture)))));
                }
            }
            return element;
        }
    }
}
