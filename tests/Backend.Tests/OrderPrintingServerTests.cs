/*
 * Checks the print server from outside. Started as its own process, it must answer a table-state
 * request the same way on its HTTP service and on its Service Bus relay endpoint. In process, its
 * table-state answer must be served from a cache for ten seconds.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using Microsoft.ServiceBus;
using OrderPrintingServer;
using PRESISTENTCOMLib;
using RESTAURANTLib;
using Xunit;

namespace Backend.Tests
{
    public class OrderPrintingServerTests
    {
        private const string TableState = "<Main><Message><MessageCode MessageCode=\"40\"/></Message></Main>";

        [Fact]
        public void StartedServerAnswersTableStateOnTheServiceAndTheRelayEndpoint()
        {
            using (var server = new RunningServer())
            {
                string answer = server.Service.SendMessage(TableState);
                var relay = new ChannelFactory<global::DeviceMessageServer.IDeviceMessageServer>(new NetTcpRelayBinding(),
                    ServiceBusEnvironment.CreateServiceUri("sb", "YOUR_SERVICE_NAMESPACE", "YOUR_SERVICE_NAME").ToString()).CreateChannel();

                // The started server is expected to list exactly the tables named 1 to 4.
                Assert.Equal(new[] { "1", "2", "3", "4" }, XElement.Parse(answer).Descendants("Table").Select(table => (string)table.Attribute("Name")));
                Assert.Equal(answer, relay.SendMessage(TableState));
                Assert.Contains("job DayCloser: runs", server.Output);
            }
        }

        [Fact]
        public void TableStateIsAnsweredFromTheCacheForTenSeconds()
        {
            PrintServer.Send(TableState);
            var table = new RTableFactory().StrSeek("WHERE resNumber = 4").Item(1) as RTable;
            table.ChangeState(State.NotAvailable);
            string cached = PrintServer.Send(TableState);
            Assert.Contains("<Table Name=\"4\" State=\"Available\">", cached);

            // Moving the cache time eleven seconds back expires the cached answer, so the next
            // request shows table 4's new state.
            OrderPrintingService.LastDateTime = DateTime.Now.AddSeconds(-11);
            Assert.Contains("<Table Name=\"4\" State=\"NotAvailable\">", PrintServer.Send(TableState));
            // Table 4 is set back to Available so later tests find it as this one did.
            table.ChangeState(State.Available);

            // A command from the server itself carries a prefix before its XML.
            Assert.Contains("<Table Name=\"4\"", PrintServer.Send("##Server##" + TableState));
        }
    }
}
