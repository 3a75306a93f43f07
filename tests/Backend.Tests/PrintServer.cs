using System;
using System.Xml.Linq;
using OrderPrintingServer;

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
