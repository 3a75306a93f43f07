using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DeliveryExportData;
using DeliveryLib;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests
{
    public class DeliveryExportDataTests
    {
        [Fact]
        public void ExportedDeliveryOrderIsCreatedAndPrintedByThePrintServerAndErasedFromTheScreen()
        {
            using (var server = new RunningServer())
            {
                Assert.NotNull(PrintServer.Form);
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\ZaldavexSoftware\Commerce\Delivery"))
                {
                    key.SetValue("DeliveryServer", "localhost");
                }
                var order = new DeliveryOrderFactory().StrSeek("WHERE CodeNumber = 7").Item(1) as DeliveryOrder;
                Assert.NotNull(order);
                // An ingredient that the product does not have is a change too.
                PrintServer.Items(order)[0].theIngredAccompColl.Add(new RESTAURANTLib.RIngredAccompProd { Name = "Oregano", QuantCode = 1 });
                var screen = new StringWriter();
                TextWriter console = Console.Out;
                Console.SetOut(screen);
                try
                {
                    // An error waits in a message box for a click.
                    var export = System.Threading.Tasks.Task.Run(() => ((UIACTIVEXLib.IDialog)new ExportOrder()).ViewModal(order));
                    Assert.True(export.Wait(TimeSpan.FromSeconds(60)), "The dialog shows an error.");
                }
                finally
                {
                    Console.SetOut(console);
                }

                Assert.Contains("delivery screen: erased order 7", screen.ToString());
                XElement client = XElement.Parse(server.Service.SendMessage(PrintServer.Message(60, ""))).Descendants("Client").Single();
                Assert.Equal("Maria Papadopoulou", (string)client.Attribute("ClientName"));
                Assert.Equal("Main Street", (string)client.Attribute("Street"));
                Assert.Contains("printer Orders: DeliveryOrder order 101: 2 x Pizza +Cheese(2) +Oregano(1); 1 x Cola", server.OutputWith("printer Orders"));
            }
        }
    }
}
