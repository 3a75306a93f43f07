using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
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
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var output = new StringBuilder();
            var start = new ProcessStartInfo("mono", "OrderPrintingServer.exe")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process server = Process.Start(start))
            {
                server.OutputDataReceived += (sender, e) => { lock (output) { output.AppendLine(e.Data); } };
                server.ErrorDataReceived += (sender, e) => { lock (output) { output.AppendLine(e.Data); } };
                server.BeginOutputReadLine();
                server.BeginErrorReadLine();
                try
                {
                    var service = new ChannelFactory<IOrderPrintingService>(new BasicHttpBinding(), "http://localhost:8001/OrderPrintingService").CreateChannel();
                    string answer = null;
                    for (int attempt = 0; answer == null && attempt < 60 && !server.HasExited; attempt++)
                    {
                        try
                        {
                            answer = service.SendMessage(TableState);
                        }
                        catch (CommunicationException)
                        {
                            Thread.Sleep(500);
                        }
                    }
                    Assert.True(answer != null, output.ToString());
                    var relay = new ChannelFactory<global::DeviceMessageServer.IDeviceMessageServer>(new NetTcpRelayBinding(),
                        ServiceBusEnvironment.CreateServiceUri("sb", "YOUR_SERVICE_NAMESPACE", "YOUR_SERVICE_NAME").ToString()).CreateChannel();

                    Assert.Equal(new[] { "1", "2", "3", "4" }, System.Xml.Linq.XElement.Parse(answer).Descendants("Table").Select(table => (string)table.Attribute("Name")));
                    Assert.Equal(answer, relay.SendMessage(TableState));
                    lock (output)
                    {
                        Assert.Contains("job DayCloser: runs", output.ToString());
                    }
                }
                finally
                {
                    if (!server.HasExited)
                    {
                        server.Kill();
                    }
                }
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

            OrderPrintingService.LastDateTime = DateTime.Now.AddSeconds(-11);
            Assert.Contains("<Table Name=\"4\" State=\"NotAvailable\">", PrintServer.Send(TableState));
            table.ChangeState(State.Available);
        }
    }
}
