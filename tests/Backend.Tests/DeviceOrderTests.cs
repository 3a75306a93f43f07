using System;
using System.Linq;
using DeliveryLib;
using OrderPrintingServer;
using PRESISTENTCOMLib;
using RESTAURANTLib;
using Xunit;
using static Backend.Tests.PrintServer;

namespace Backend.Tests
{
    public class DeviceOrderTests
    {
        [Fact]
        public void TableOrderIsStoredWithItsProductsWaiterAndTableThenPrintedWithItsReceipt()
        {
            RTable table = NewTable(11);
            // The third product has an empty Quantity element, and the amounts asserted below
            // expect it to count as 1.
            string printed = Printed(() => Send(DeviceOrder(11, Product("P1", 1, Ingredient("Cheese", 2)) + Product("P2", 2) + "<Product UID=\"D1\"><Quantity/></Product>", printReceipt: true)));

            RMaterialOrder order = OrdersOfTable(11).Single();
            Assert.Equal(new[] { "Pizza", "Salad", "Cola" }, Items(order).Select(item => item.Name));
            Assert.Equal(new[] { 1.0, 2.0, 1.0 }, Items(order).Select(item => item.Amount));
            Assert.Equal("PDA1", order.itsWaiter.Name);
            Assert.Equal("Main", order.itsPriceList.Name);
            // GetAt is one-based here, and Assert.Same expects the table's list to hand back the
            // very instance found by table number.
            Assert.Same(order, table.GetOrders().GetAt(1));
            Assert.Equal(State.NotAvailable, table.theResourceState.theCurrentState);
            Assert.Contains("printer Orders:  order " + order.CodeNumber + " of table 11: 1 x Pizza +Cheese(2); 2 x Salad; 1 x Cola", printed);
            Assert.Contains("printer Kitchen:", printed);
            Assert.Contains("printer receipt: receipt of order " + order.CodeNumber, printed);
            // PrintReceipt=1 in the request is what the receipt line and Invoiced = 1 depend on.
            Assert.Equal(1, order.Invoiced);
        }

        [Fact]
        public void PriceComesFromThePriceListOrElseFromTheProductWithChangedIngredientsAdded()
        {
            NewTable(12);
            NewTable(13);
            // The same pizza with different changed ingredients gets two Main-list prices: 9.5
            // with Cheese code 2 and 9.0 with Tomato code 1.
            Send(DeviceOrder(12, Product("P1", 1, Ingredient("Cheese", 2)) + Product("P1", 1, Ingredient("Tomato", 1)) + Product("P2", 1)));
            // An unknown price list falls back to the product's own price, so the same Cheese
            // pizza costs 8.5 instead of 9.5.
            Send(DeviceOrder(13, Product("P1", 1, Ingredient("Cheese", 2)), priceList: "No such list"));

            Assert.Equal(new[] { 9.5, 9.0, 5.0 }, Items(OrdersOfTable(12).Single()).Select(item => item.Price));
            Assert.Equal(8.5, Items(OrdersOfTable(13).Single()).Single().Price);
        }

        [Fact]
        public void SameOrderCodeCorrectsTheOrderWithinTheBusinessDayAndStartsANewOneOutsideIt()
        {
            NewTable(14);
            Send(DeviceOrder(14, Product("P1", 1) + Product("D1", 1)));
            RMaterialOrder order = OrdersOfTable(14).Single();
            string pizzaID = Items(order)[0].IntOID.ToString();

            // The correction names the pizza's stored item ID, so that item is kept. It leaves the
            // cola out, so the cola is dropped, and it adds a salad.
            Send(DeviceOrder(14, Product("P1", 1, itemID: pizzaID) + Product("P2", 1), order.CodeNumber.ToString()));
            Assert.Single(OrdersOfTable(14));
            Assert.True(order.ordercorrected);
            Assert.Equal(new[] { "Pizza", "Salad" }, Items(order).Select(item => item.Name));

            // Dating the order to yesterday puts it outside the business day, so the same code now
            // opens a second order and leaves the first one as it was.
            order.DateIn = DateTime.Today.AddDays(-1);
            Send(DeviceOrder(14, Product("P2", 1), order.CodeNumber.ToString()));
            Assert.Equal(2, OrdersOfTable(14).Length);
            Assert.Equal(new[] { "Pizza", "Salad" }, Items(order).Select(item => item.Name));
        }

        [Fact]
        public void DeliveryOrderCreatesItsClientWithTheAddressAndIsListedForTheDay()
        {
            string client = "<Client ClientObjectID=\"\" ClientName=\"Kostas\" ClientTelephone=\"2109999999\" Address=\"Work\" Street=\"Harbour Road\" StreetNumber=\"5\" Area=\"Port\" PostalCode=\"18531\"/>";
            // Table 0 with IsDeliveryOrder=True and an empty ClientObjectID has the server create
            // the client from the Client element.
            string printed = Printed(() => Send(DeviceOrder(0, Product("P1", 1), delivery: "True", client: client)));

            var stored = new DClientFactory().StrSeek("WHERE tel_1 = 2109999999").Item(1) as DClient;
            Assert.Equal("Kostas", stored.Name);
            var address = (ORDERSERVERLib.Address)stored.GetAddress().GetAt(1);
            Assert.Equal(new[] { "Harbour Road", "5", "18531" }, new[] { address.Name, address.StreetNum, address.Pc });
            Assert.Contains("printer Orders: DeliveryOrder order", printed);
            Assert.Contains("ClientName=\"Kostas\"", Send(Message(60, "")));
        }

        [Fact]
        public void PrintOrderPrintsTheOrderAndPrintBillTheItemsOfAllTheTablesOrders()
        {
            RTable table = NewTable(15);
            Send(DeviceOrder(15, Product("P2", 1)));
            Send(DeviceOrder(15, Product("D1", 2)));
            // The first order holds only the salad, yet the bill below must also list the second
            // order's two colas. At the salad's Main price of 5.00, the colas make up the other
            // 5.00 of the total.
            RMaterialOrder order = OrdersOfTable(15)[0];

            Assert.Contains("printer Orders:  order " + order.CodeNumber + " of table 15: 1 x Salad",
                Printed(() => Form.PrintOrder("<main><Order OrderCode=\"" + order.IntOID + "\"/></main>")));
            Assert.Contains("printer Bills: bill of table 15, total 10.00: 1 x Salad; 2 x Cola",
                Printed(() => Form.PrintBill("<main><Table TableID=\"" + table.IntOID + "\"/></main>")));
        }
    }
}
