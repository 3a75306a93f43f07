/*
 * Sends a table's order history as one Table element to the in-process print server. It checks
 * what was stored: order states, net item prices, stock changes, waiter and occupant end time. An
 * unknown table number must be answered with sd instead of Register.
 */
using System;
using System.Linq;
using ORDERSERVERLib;
using RESTAURANTLib;
using Xunit;
using static Backend.Tests.PrintServer;

namespace Backend.Tests
{
    public class TableImportTests
    {
        [Fact]
        public void ImportSavesCompletedAndCancelledOrdersWithNetPricesStockAndWaiter()
        {
            RTable table = NewTable(31);
            var products = new RMaterialProductFactory();
            var pizza = products.StrSeek("WHERE Code = 'P1'").Item(1) as RMaterialProduct;
            var cola = products.StrSeek("WHERE Code = 'D1'").Item(1) as RMaterialProduct;
            double pizzaStock = pizza.Amount, colaStock = cola.Amount;
            // Table 31 gets a completed order for two pizzas and a cancelled order for one cola,
            // both with the same occupant start time.
            string import = "<Table TableNumber=\"31\"><TableOrders>"
                + "<Order OccupandDate=\"2026-12-10T20:00:00\" OccupandEndDate=\"2026-12-10T22:00:00\" Waiter=\"Eleni\"><OrderItems><OrderItem Name=\"Pizza\" Quantity=\"2\" Price=\"22.6\" Vat=\"13\" ProdOID=\"32\"/></OrderItems></Order>"
                + "<Order OccupandDate=\"2026-12-10T20:00:00\" Cancel=\"True\"><OrderItems><OrderItem Name=\"Cola\" Quantity=\"1\" Price=\"3.1\" Vat=\"24\" ProdOID=\"36\"/></OrderItems></Order>"
                + "</TableOrders></Table>";

            Assert.Equal("Register", Send(import));

            RMaterialOrder[] orders = OrdersOfTable(31);
            Assert.Equal(OrderState.completed, orders[0].theOrderState);
            Assert.Equal(OrderState.Canceled, orders[1].theOrderState);
            Assert.NotEqual(orders[0].CodeNumber, orders[1].CodeNumber);
            // The 22.6 is the gross price for both pizzas: 22.6 / 1.13 = 20.00, and over 2 items
            // that is 10.00 each, compared to six decimals.
            Assert.Equal(10.0, Items(orders[0]).Single().Price, 6);
            // The cancelled cola is stored with amount -1, and the stock checks below expect it to
            // put one cola back while the two pizzas are taken out.
            Assert.Equal(-1.0, Items(orders[1]).Single().Amount);
            Assert.Equal(pizzaStock - 2, pizza.Amount);
            Assert.Equal(colaStock + 1, cola.Amount);
            // The cancelled order has no Waiter attribute, yet it is expected to get the same
            // waiter as the other order.
            Assert.Equal(new[] { "Eleni", "Eleni" }, orders.Select(order => order.itsWaiter.Name));
            ROccupant occupant = table.GetOccupants(new DateTime(2026, 12, 10), new DateTime(2026, 12, 11)).GetAt(1);
            Assert.Equal(new DateTime(2026, 12, 10, 22, 0, 0), occupant.OccupantDateOut);

            // A later import for the same occupant adds its orders to the stored occupant.
            Assert.Equal("Register", Send("<Table TableNumber=\"31\"><TableOrders><Order OccupandDate=\"2026-12-10T20:00:00\" Waiter=\"Eleni\"><OrderItems><OrderItem Name=\"Salad\" Quantity=\"1\" Price=\"5.65\" Vat=\"13\" ProdOID=\"35\"/></OrderItems></Order></TableOrders></Table>"));
            Assert.Equal("Salad", Items(OrdersOfTable(31).Last()).Single().Name);
        }

        [Fact]
        public void ImportOfAnUnknownTableAnswersSd()
        {
            Assert.Equal("sd", Send("<Table TableNumber=\"99\"><TableOrders/></Table>"));
        }
    }
}
