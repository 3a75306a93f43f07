using System;
using System.Linq;
using System.Xml.Linq;
using OrderPrintingServer;
using ORDERSERVERLib;
using PRESISTENTCOMLib;
using RESTAURANTLib;
using Xunit;
using static Backend.Tests.PrintServer;

namespace Backend.Tests
{
    public class DeviceMessageTests
    {
        private static RMaterialOrder OrderAtNewTable(int number, string products)
        {
            NewTable(number);
            Send(DeviceOrder(number, products));
            return OrdersOfTable(number).Last();
        }

        [Fact]
        public void LastTableOrderAnswersOnlyAnOrderOfTheCurrentBusinessDay()
        {
            RMaterialOrder order = OrderAtNewTable(21, Product("P2", 1));
            XElement lastOrder = SendXml(TableMessage(20, 21));
            Assert.Equal(order.CodeNumber.ToString(), (string)lastOrder.Element("OrderCode"));
            Assert.Equal("Salad", (string)lastOrder.Element("Product").Element("name"));

            order.DateIn = DateTime.Today.AddDays(-2);
            Assert.Null(SendXml(TableMessage(20, 21)).Element("OrderCode"));
        }

        [Fact]
        public void BillRequestListsTheTablesOrdersAndItems()
        {
            RMaterialOrder order = OrderAtNewTable(22, Product("P1", 2) + Product("D1", 1));
            XElement bill = SendXml(TableMessage(10, 22)).Element("Order");
            Assert.Equal(order.CodeNumber.ToString(), (string)bill.Element("OrderCode"));
            Assert.Equal(new[] { "Pizza", "Cola" }, bill.Elements("Product").Select(product => (string)product.Element("name")));
        }

        [Fact]
        public void PartialBillPaysOneUnitPerMessageOrTheWholeItem()
        {
            RMaterialOrder order = OrderAtNewTable(23, Product("P1", 3) + Product("D1", 2));
            RMaterialOrderItem[] items = Items(order);
            string pizza = "<Items><Product><itemID itemID=\"" + items[0].IntOID + "\"/></Product></Items>";
            string cola = "<Items><Product><itemID itemID=\"" + items[1].IntOID + "\"/></Product></Items>";

            Send(Message(14, "<TableNumber TableNumber=\"23\"/><BillPerItem BillPerItem=\"1\"/><PDAName PDAName=\"PDA1\"/>" + pizza));
            XElement bill = SendXml(Message(14, "<TableNumber TableNumber=\"23\"/><BillPerItem BillPerItem=\"1\"/><PDAName PDAName=\"PDA1\"/>" + pizza));
            Send(TableMessage(14, 23, cola));

            Assert.Equal(2, items[0].AmountPayed);
            Assert.Equal(2, items[1].AmountPayed);
            Assert.True(items[0].PayedBeforeBill);
            Assert.Equal(new[] { "Pizza", "Cola", "Cola" }, bill.Descendants("Product").Select(product => (string)product.Element("name")));
        }

        [Fact]
        public void CloseTableCompletesTheOrdersPaysTheWaiterWithVatPrintsTheBillAndFreesTheTable()
        {
            var waiter = new RWaiterFactory().StrSeek("WHERE Name = 'PDA1'").Item(1) as RWaiter;
            RMaterialOrder order = OrderAtNewTable(24, Product("P2", 2));
            RTable table = new RTableFactory().StrSeek("WHERE resNumber = 24").Item(1) as RTable;
            int paidOrders = waiter.NumOfPayedOrders;
            double paidValue = waiter.ValueOfPayedOrders;

            string printed = Printed(() => Send(TableMessage(12, 24, "<CloseTable PrintBill=\"1\"/>")));

            Assert.Equal(OrderState.completed, order.theOrderState);
            Assert.Equal(paidOrders + 1, waiter.NumOfPayedOrders);
            Assert.Equal(paidValue + 10 + 1.3, waiter.ValueOfPayedOrders, 6);
            Assert.Contains("printer Bills: bill of table 24", printed);
            Assert.Null(table.currentOccupant);
            Assert.Equal(State.AvailableShort, table.theResourceState.theCurrentState);
        }

        [Fact]
        public void TransferTableRefusesAFreeTableAndAnOccupiedTargetAndOtherwiseMovesTheOrders()
        {
            RMaterialOrder order = OrderAtNewTable(25, Product("P2", 1));
            OrderAtNewTable(26, Product("D1", 1));
            RTable free = NewTable(27);
            string transfer = "<TransferTable TransferTable=\"{0}\"/>";

            Assert.Contains("είναι ελεύθερο", Send(TableMessage(30, 27, string.Format(transfer, 25))));
            Assert.Contains("στο τραπέζι 26 γιατί είναι κατειλημμένο", Send(TableMessage(30, 25, string.Format(transfer, 26))));
            Assert.Contains("Επιτυχής μεταφορά", Send(TableMessage(30, 25, string.Format(transfer, 27))));
            Assert.Equal(27, order.tableNumber);
            Assert.Same(order, free.GetOrders().GetAt(1));
            Assert.Equal("Μεταφορά από 25", free.currentOccupant.comments);

            // A target table that has no state yet is free.
            var newTable = new RTable { resNumber = 29 };
            newTable.Update();
            Assert.Contains("Επιτυχής μεταφορά", Send(TableMessage(30, 27, string.Format(transfer, 29))));
            Assert.Equal(29, order.tableNumber);
        }

        [Fact]
        public void ProductionPlaceItemsListsTheOrdersInPreparationWithTheirItems()
        {
            RMaterialOrder order = OrderAtNewTable(28, Product("P1", 2));
            XElement prepared = SendXml(Message(50, "<PDAName DeviceID=\"PDA1\"/>")).Elements("Order")
                .Single(element => (string)element.Attribute("OrderCode") == order.CodeNumber.ToString());
            Assert.Equal("28", (string)prepared.Element("TableNumber").Attribute("TableNumber"));
            XElement item = prepared.Element("Product");
            Assert.Equal(new[] { "Pizza", "2", Items(order)[0].IntOID.ToString() },
                new[] { (string)item.Element("name"), (string)item.Element("Quantity").Attribute("Quantity"), (string)item.Element("itemID").Attribute("itemID") });

            order.ChangeState(OrderState.completed);
            Assert.DoesNotContain(SendXml(Message(50, "<PDAName DeviceID=\"PDA1\"/>")).Elements("Order"), element => (string)element.Attribute("OrderCode") == order.CodeNumber.ToString());
        }

        [Fact]
        public void ClientsAndProductsAreFoundByTelephoneCodeBarcodeAndText()
        {
            Assert.Equal("Main Street", (string)SendXml(Message(70, "<ClientTelephone ClientTelephone=\"2101234567\"/>")).Element("Client").Attribute("Street"));
            Assert.Equal("Pizza", (string)SendXml(Message(80, "<Product Barcode=\"5201234567890\"/>")).Element("Product").Attribute("Name"));
            Assert.Equal("2", (string)SendXml(Message(80, "<Product Barcode=\"D1\"/>")).Element("Product").Attribute("Price"));
            Assert.Equal("80", (string)SendXml(Message(82, "<Client SearchString=\"papadop\"/>")).Element("Customer").Attribute("ClientOID"));
            Assert.Empty(SendXml(Message(80, "<Product Barcode=\"NO-SUCH\"/>")).Elements());
        }

        [Fact]
        public void AddOrderRegistersAnOrderOfTheProductsForTheCustomer()
        {
            int before = new RMaterialOrderFactory().GetPsetItemCol().Count();
            Assert.Equal("OrderRegister", Send(Message(81, "<PDAName PDAName=\"Shop\"/><Products><Product ID=\"36\" Amount=\"3\"/><Product ID=\"35\"/></Products><Customer ClientOID=\"80\"/>")));

            var order = new PersistentSet<MaterialOrder>().StrSeek("WHERE Name = 'Shop'").ToList<MaterialOrder>().Last();
            var item = (MaterialOrderItem)order.GetOrderItems().Item(1);
            Assert.Equal(new object[] { "Cola", 3.0, 2.0, 24.0 }, new object[] { item.Name, item.Amount, item.Price, item.vat });
            Assert.Equal(1.0, ((MaterialOrderItem)order.GetOrderItems().Item(2)).Amount);
            Assert.Equal("Maria Papadopoulou", ((Client)order.GetAssociate()).Name);
            Assert.Equal(before, new RMaterialOrderFactory().GetPsetItemCol().Count());
        }
    }
}
