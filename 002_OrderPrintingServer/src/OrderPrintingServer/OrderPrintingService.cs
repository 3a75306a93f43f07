/*
 * Handles XML requests from devices and order terminals, either by passing them to the
 * application's main form or by resolving them directly against restaurant table, order and waiter
 * objects. The static constructor runs once before the service type is first used. It merges
 * registry.XML from the executable's folder into the current-user registry through the recursive
 * Synchronize, points the database and report components at paths read back from there, runs the
 * job activators in priority order, and creates the shared RCommunicator. ProcessCommand branches
 * on the document's root and its first child element, and caches table-state replies in static
 * fields for ten seconds.
 */
using System;
using PRINTENGINELib;
using ORDERSERVERLib;
using JOBSLib;
using System.IO;
using System.Xml;
using PRESISTENTCOMLib;
using SALESAPPREGLib;
using RESTAURANTLib;
using Microsoft.Win32;
using System.ServiceModel;
using System.Collections;

namespace OrderPrintingServer
{
    /// <summary>
    /// Implements IDeviceMessageServer by passing each message to the main form's ProcessCommand
    /// while holding a lock, so only one message at a time reaches the form through this class.
    /// </summary>
    class DeviceMessageServer : global::DeviceMessageServer.IDeviceMessageServer
    {
        /// <summary>
        /// A string literal is interned, so this field and OrderPrintingService._lock hold the same
        /// object. Locking here therefore also excludes OrderPrintingService.SendMessage and the
        /// block inside that class's static constructor.
        /// </summary>
        private static string _lock = "lock";
        #region IDeviceMessageServer Members

        /// <summary>
        /// Returns the form's reply unchanged. An exception leaves the lock and reaches the caller
        /// as it was thrown.
        /// </summary>
        public string SendMessage(string xmlMessage)
        {
            lock (_lock)
            {
                try
                {
                    return Program.Form.ProcessCommand(xmlMessage);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// The static state below is shared by every instance. ProcessCommand reads
    /// DeviceServer.theAssistance and RCommunicator, and both must be usable before most message
    /// types can be answered.
    /// </summary>
    public class OrderPrintingService : IOrderPrintingService
    {
        /// <summary>
        /// Holds each job activator whose Run call succeeded, keyed by the activator itself.
        /// Hashtable.Add throws on a duplicate key, and the per-job catch absorbs that.
        /// </summary>
        private static Hashtable Jobs = new Hashtable();

        /// <summary>
        /// Assigned at the end of the static constructor. If an earlier step in that constructor
        /// throws, the outer catch skips this assignment and the field stays null.
        /// </summary>
        internal static RESTAURANTLib.RCommunicator RCommunicator;

        /// <summary>
        /// Copies an XML element onto regKey. Each attribute becomes a value of the same name, and
        /// each child element becomes a subkey that is filled recursively, so nested elements map
        /// to nested keys.
        /// </summary>
        private static void Synchronize(XmlElement element, RegistryKey regKey)
        {
            string sValue;

            foreach (XmlAttribute att in element.Attributes)
            {
                sValue = att.Value;
                // Only a value that starts with "dword:" is stored as an integer. The
                // six-character prefix is cut off and the rest is parsed as decimal: "dword:42"
                // stores the integer 42, and a remainder that is not decimal throws
                // FormatException to the caller.
                if (sValue.IndexOf("dword:") == 0)
                {
                    sValue = sValue.Substring(6);
                    regKey.SetValue(att.Name, int.Parse(sValue));
                }
                else
                {
                    regKey.SetValue(att.Name, sValue);
                }
            }

            RegistryKey child;
            // The foreach casts every child node to XmlElement, so the element's children must all
            // be elements. A comment or text node among them throws InvalidCastException.
            foreach (XmlElement cElement in element.ChildNodes)
            {
                // The key is opened writable so that Synchronize can set values on it. If it does
                // not exist it is created, and either way it is closed after the recursion to
                // release the handle.
                child = regKey.OpenSubKey(cElement.Name, true);
                if (child == null)
                {
                    child = regKey.CreateSubKey(cElement.Name);
                    Synchronize(cElement, child);
                    child.Close();
                }
                else
                {
                    Synchronize(cElement, child);
                    child.Close();
                }
            }
        }

        private static string _lock = "lock";

        /// <summary>
        /// Everything runs inside the lock and an outer catch that swallows all exceptions. Any
        /// failure skips the remaining steps, but the type still finishes initializing, so callers
        /// do not get a TypeInitializationException.
        /// </summary>
        static OrderPrintingService()
        {
            lock (_lock)
            {
            try
            {
                // Both branches run the same import. Whether the machine-database key already
                // exists does not change what is copied from registry.XML, and any error during
                // the import is swallowed here, before the database setup below.
                if (Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\ZaldavexSoftware\Commerce\MachineDatabase") == null)
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        // The file is looked up in the application base directory. Each top-level
                        // element names a subkey directly under the current-user hive.
                        doc.Load(AppDomain.CurrentDomain.BaseDirectory + @"registry.XML");
                        RegistryKey myKey;
                        foreach (XmlElement cElement in doc.DocumentElement.ChildNodes)
                        {
                            // Merges into an existing key rather than replacing it. Values that
                            // are not in the XML stay as they are, and values with matching names
                            // are overwritten.
                            myKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(cElement.Name, true);
                            if (myKey == null)
                            {
                                myKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(cElement.Name);
                                Synchronize(cElement, myKey);
                                myKey.Close();
                            }
                            else
                            {
                                Synchronize(cElement, myKey);
                                myKey.Close();
                            }
                        }

                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {

                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(AppDomain.CurrentDomain.BaseDirectory + @"registry.XML");
                        RegistryKey myKey;
                        foreach (XmlElement cElement in doc.DocumentElement.ChildNodes)
                        {
                            myKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(cElement.Name, true);
                            if (myKey == null)
                            {
                                myKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(cElement.Name);
                                Synchronize(cElement, myKey);
                                myKey.Close();
                            }
                            else
                            {
                                Synchronize(cElement, myKey);
                                myKey.Close();
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                }

                // Reads the COMMERCE value of the machine-database key as the database path. If
                // that key is still missing after the import, OpenSubKey returns null, GetValue
                // throws, and the outer catch skips the report setup, the job start and the
                // RCommunicator creation.
                DBmanipulator dbManipulator = new DBmanipulator();
                string path = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\ZaldavexSoftware\Commerce\MachineDatabase").GetValue("COMMERCE") as string;
                dbManipulator.SetDbPath("salesappreg", path, "", "", "ACCESS");
                dbManipulator.ApplicationName = "Commerce";
                PrintManipulator prManipulator = new PrintManipulator();
                // The report folder comes from the COMMERCE value of the Report key next to it,
                // with the same null behaviour if that key is missing.
                prManipulator.ReportFolder = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\ZaldavexSoftware\Commerce\Report").GetValue("COMMERCE") as string;

                // Starts the stored job activators by priority, from 1 up to 9. The inner loop
                // scans the whole 1-based collection on each of the nine passes, so an activator
                // whose priority falls outside 1–9 is never run.
                JobActivatorFactory theFactory = new JobActivatorFactory();
                IPersistentSet theset = theFactory as IPersistentSet;
                IPsetItemCol theCol = theset.GetPsetItemCol();
                for (int i = 1; i < 10; i++)
                {
                    for (int index = 0; index != theCol.Count(); index++)
                    {
                        IJobActivator theJobActivator = theCol.Item(index + 1) as IJobActivator;
                        if (theJobActivator.Priority == i)
                        {
                            try
                            {
                                string theName = theJobActivator.Name;
                                // This activator is skipped. Because continue sits inside the try,
                                // the loop goes on to the next index and the activator is neither
                                // run nor recorded in Jobs.
                                if (theName == "BarCodeStarter")
                                {
                                    continue;
                                }
                                ((IJobActivator)theJobActivator as IJob).Run();
                                Jobs.Add(theJobActivator, theJobActivator);
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                }

                try
                {
                    // RCommunicator is created after the jobs have started. If the constructor
                    // fails, the rethrow is absorbed by the outer catch and the field stays null.
                    RCommunicator = new global::RESTAURANTLib.RCommunicator();
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            catch (Exception)
            {
            }
            } // end lock
        }

        #region IOrderPrintingService Members

        /// <summary>
        /// Returns an empty string while Program.Form is unassigned; Main assigns it before it
        /// starts the message loop.
        /// </summary>
        public string PrintOrder(string orderDataXML)
        {
            if (Program.Form != null)
            {
                return Program.Form.PrintOrder(orderDataXML);
            }
            return "";
        }
        /// <summary>
        /// Passes the request to the form without checking it for null. ProcessCommand's
        /// close-table branch also reaches this method through DeviceServer.OrderPrintingService.
        /// </summary>
        public string PrintBill(string orderDataXML)
        {
            return Program.Form.PrintBill(orderDataXML);
        }
        /// <summary>
        /// Works like DeviceMessageServer.SendMessage and takes the same interned lock. In
        /// addition, it appends the exception's message and stack trace to a fixed file before
        /// rethrowing.
        /// </summary>
        public string SendMessage(string xmlMessage)
        {
            lock (_lock)
            {
                try
                {
                    return Program.Form.ProcessCommand(xmlMessage);
                }
                catch (Exception ex)
                {
                    System.IO.File.AppendAllText(@"c:\zaldavex\error.txt", ex.Message + Environment.NewLine + ex.StackTrace);
                    throw;
                }
            } // end lock
        }

        /// <summary>
        /// Parses the request and answers it in one of four ways. An "Orders" root is dispatched to
        /// DeviceServer. A first child named "Message" is handled by its message code. A "Table"
        /// root copies data into the stored table. Anything else returns "Register".
        /// </summary>
        public string ProcessCommand(string XML)
            {
                string sXml = XML;
                var xmlDoc = new System.Xml.XmlDocument();
                // The marker is recognised only when the text starts with it, but Replace then
                // removes every occurrence of it in the text.
                if (sXml.IndexOf("##Server##") == 0)
                {
                    sXml = sXml.Replace("##Server##", "");
                }
                xmlDoc.LoadXml(sXml);
                // An "Orders" document is handed on whole to DeviceServer.DispacthMessage, and on
                // success the reply is a fixed "<Main/>".
                if ((xmlDoc.DocumentElement.Name == "Orders"))
                {

                    try
                    {
                        // Loads the single assistance record (SingletonObject=1) once and caches
                        // it in DeviceServer.theAssistance for later requests. The table-state
                        // branch below does the same when it finds the field still null.
                        if (DeviceServer.theAssistance == null)
                        {
                            IPersistentSet theSet =
                            (IPersistentSet)new RESTAURANTLib.RSingleAssistanceFactory();
                            string condition = "WHERE SingletonObject=1";
                            ObjectSet theColl = (ObjectSet)theSet.StrSeek(condition);
                            RSingleAssistance thInstance = (RSingleAssistance)theColl.Item(1);
                            DeviceServer.theAssistance = thInstance;
                            thInstance.Refresh();
                        }
                        DeviceServer.DispacthMessage(xmlDoc.DocumentElement.OuterXml);
                    }
                    catch (Exception ex)
                    {
                        // The error is appended to Error.txt under the local application-data
                        // folder, opened in append mode, and then rethrown to the caller.
                        var sEpath = (Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) + @"\Error.txt";
                        var myerror = new StreamWriter(sEpath, true);
                        myerror.WriteLine(ex.Message);
                        myerror.WriteLine(ex.StackTrace);
                        myerror.Close();
                        throw ex;
                    }
                    return "<Main/>";
                }

                // Expects a shape such as <Root><Message>…</Message></Root>. Only the first child
                // of the root is tested, so a Message element placed elsewhere is not seen by this
                // branch.
                if (xmlDoc.DocumentElement.FirstChild.Name == "Message")
                {
                    // TableState is the default when the Message element has no MessageCode child.
                    MessageType theMessageType = MessageType.TableState;
                    foreach (XmlElement aNode in xmlDoc.DocumentElement.FirstChild.ChildNodes)
                    {
                        if (aNode.Name == "MessageCode")
                        {
                            string SMsgCode = aNode.GetAttribute("MessageCode");
                            // The code is taken from the MessageCode element's own MessageCode
                            // attribute, parsed as base 10 and cast to MessageType. A number that
                            // matches none of the handled types skips every branch below and ends
                            // in the Table check.
                            theMessageType = (MessageType)Convert.ToInt32(SMsgCode, 10);
                            break;
                        }
                    }

                    if (theMessageType == MessageType.TableState)
                    {
                        // The variable holds milliseconds. A cached reply is reused while it is
                        // younger than 10000 ms: a request 4 s after the last build gets the
                        // cached string, and one 12 s after rebuilds it.
                        double seconds = (System.DateTime.Now - LastDateTime).TotalMilliseconds;
                        if ((TablesStateXml != null) && (seconds < 10000))
                        {
                            return TablesStateXml;
                        }
                        else
                        {
                            // The cache is cleared before rebuilding. If the rebuild throws, the
                            // next request rebuilds again rather than reusing the old reply.
                            TablesStateXml = null;
                            var theDoc = new System.Xml.XmlDocument();
                            if (DeviceServer.theAssistance == null)
                            {
                                IPersistentSet theSet =
                                (IPersistentSet)new RESTAURANTLib.RSingleAssistanceFactory();
                                string condition = "WHERE SingletonObject=1";
                                ObjectSet theColl = (ObjectSet)theSet.StrSeek(condition);
                                RSingleAssistance thInstance = (RSingleAssistance)theColl.Item(1);
                                DeviceServer.theAssistance = thInstance;
                                thInstance.Refresh();
                            }
                            if (DeviceServer.theAssistance.TechnicianMode == true)
                            {
                                theDoc.LoadXml("<MainNode> <Message>NotAvailable</Message><TechnicianMode>1</TechnicianMode><Tables></Tables></MainNode>");
                            }
                            else
                            {
                                theDoc.LoadXml("<MainNode> <Message>NotAvailable</Message><TechnicianMode>0</TechnicianMode><Tables></Tables></MainNode>");
                            }
                            // XmlDocument drops the whitespace-only text after <MainNode> by
                            // default. The children are therefore Message, TechnicianMode and
                            // Tables, which puts Tables at index 2.
                            var theElement = theDoc.DocumentElement.ChildNodes[2] as
                                                                                System.Xml.XmlElement;
                            IPersistentSet theSet1 = (IPersistentSet)(new RTableFactory());
                            IPsetItemCol theCol = theSet1.GetPsetItemCol();
                            // Walks every stored table through the 1-based collection. Tables with
                            // resNumber 0 are left out of the reply.
                            for (int index = 0; index != theCol.Count(); index++)
                            {
                                var theTable = theCol.Item(index + 1) as RTable;
                                if (theTable.resNumber != 0)
                                {
                                    ((ISharePersistObj)theTable).Refresh();
                                    System.Xml.XmlElement theTableElement = theElement.AppendChild(theElement.OwnerDocument.CreateElement("Table")) as System.Xml.XmlElement;
                                    theTableElement.SetAttribute("Name", theTable.resNumber.ToString());
                                    theTableElement.InnerText = theTable.resNumber.ToString();
                                    // A table with no state gets a new Available state. The state
                                    // is saved through Update and linked to the table object, so
                                    // from then on it reports as Available.
                                    if (theTable.theResourceState == null)
                                    {
                                        var rState = new ResourceState();
                                        rState.theCurrentState = State.Available;
                                        rState.Update();
                                        theTable.theResourceState = rState;
                                    }
                                    // Every state other than Available, including AvailableShort,
                                    // is reported as "NotAvailable".
                                    if (theTable.theResourceState.theCurrentState == State.Available)
                                    {
                                        theTableElement.SetAttribute("State", "Available");
                                    }
                                    else
                                    {
                                        theTableElement.SetAttribute("State", "NotAvailable");
                                    }

                                }
                            }

                            // The finished reply and its build time feed the ten-second reuse
                            // check above.
                            TablesStateXml = theDoc.OuterXml;
                            LastDateTime = System.DateTime.Now;
                            return TablesStateXml;
                        }
                    }
                    else if (theMessageType == MessageType.TransferTable ||
                        theMessageType == MessageType.LastTableOrder || 
                        theMessageType == MessageType.BillRequest ||
                        theMessageType == MessageType.PartialBill || 
                        theMessageType == MessageType.CloseTable)
                    {
                        // Table number, BillPerItem and PDA name are each read from the attribute
                        // of a same-named child of Message. If one of these children is missing,
                        // SelectSingleNode returns null and the GetAttribute call throws.
                        string sResNumber = (((System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Message")).SelectSingleNode("TableNumber") as
                            System.Xml.XmlElement).GetAttribute("TableNumber");
                        int BillPerItem = 0;
                        int.TryParse((((System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Message")).SelectSingleNode("BillPerItem") as
                            System.Xml.XmlElement).GetAttribute("BillPerItem"), out BillPerItem);

                        string pdaName = (((System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Message")).SelectSingleNode("PDAName") as
                            System.Xml.XmlElement).GetAttribute("PDAName");

                        IPersistentSet theTablesSet = (new RTableFactory()) as IPersistentSet;
                        int iResNumber;
                        // A table number that does not parse becomes 0, so the search is then for
                        // table 0.
                        int.TryParse(sResNumber, out iResNumber);
                        var theTable = theTablesSet.StrSeek("WHERE resNumber = " + iResNumber).Item(1) as RTable;
                        // Table 0 is created and saved on demand only when the request names it
                        // literally as "0" and no stored table 0 exists.
                        if ((theTable == null) && (sResNumber == "0"))
                        {
                            theTable = new RTable();
                            theTable.resNumber = 0;
                            ((ISharePersistObj)theTable).Name = "0";
                            ((ISharePersistObj)theTable).Update();
                        }
                        // Sends the table's last order only if its DateIn lies between DayStartsAt
                        // and one day later. Without an assistance record both bounds equal the
                        // current time, so an order dated earlier is sent as null. Likewise, with
                        // a day start of 08:00, an order from 07:30 that day is sent as null.
                        if (theMessageType == MessageType.LastTableOrder)
                        {
                            RMaterialOrder theLastOrder = theTable.GetLastOrder();

                            DateTime theDayStart = System.DateTime.Now;
                            DateTime theDayEnds = System.DateTime.Now;

                            if (DeviceServer.theAssistance != null)
                            {
                                theDayStart = DeviceServer.theAssistance.DayStartsAt;
                                theDayEnds = theDayStart;
                                var aDay = System.TimeSpan.FromDays(1);
                                theDayEnds += aDay;
                            }

                            if (theLastOrder == null)
                            {
                                return RCommunicator.GetSendOrderXML(null, pdaName);
                            }
                            var theCommandDate = (System.DateTime)theLastOrder.DateIn;
                            if ((theCommandDate < theDayStart) || (theCommandDate > theDayEnds))
                            {
                                return RCommunicator.GetSendOrderXML(null, pdaName);
                            }
                            else
                            {
                                return RCommunicator.GetSendOrderXML(theLastOrder, pdaName);
                            }
                        }

                        // Marks each listed product as paid before the bill. With BillPerItem "1",
                        // AmountPayed grows by one; otherwise it is set to Amount, truncated to an
                        // int. The branch then falls through to the order export at the end.
                        if (theMessageType == MessageType.PartialBill)
                        {
                            foreach (System.Xml.XmlElement aNode in
                                 (((System.Xml.XmlElement)((System.Xml.XmlElement)
                                     (((System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Message"))).SelectSingleNode("Items"))))
                                .SelectNodes("Product"))
                            {
                                string sItemId = (((System.Xml.XmlElement)aNode.SelectSingleNode("itemID")).GetAttribute("itemID"));
                                long iItemId;
                                // An item id that does not parse becomes 0. Items that are not
                                // found are skipped.
                                long.TryParse(sItemId, out iItemId);
                                string theCondition = string.Format("WHERE IntOID={0}", iItemId);
                                IPersistentSet theSet1 = (new RMaterialOrderItemFactory()) as IPersistentSet;
                                var theItem = (RMaterialOrderItem)theSet1.StrSeek(theCondition).Item(1);
                                if (theItem != null)
                                {
                                    theItem.PayedBeforeBill = true;
                                    if (((System.Xml.XmlElement)((System.Xml.XmlElement)(((System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Message"))).SelectSingleNode("BillPerItem"))).GetAttribute("BillPerItem") == "1")
                                    {
                                        theItem.AmountPayed = theItem.AmountPayed + 1;
                                    }
                                    else
                                    {
                                        theItem.AmountPayed = (int) theItem.Amount;
                                    }
                                    theItem.Update();
                                }
                            }
                        }
                        // Completes every order on the table and credits its waiter, prints the
                        // bill if asked, closes the current occupant and releases the table.
                        // Closing happens only when the table has at least one order, and the
                        // branch always replies with an empty string.
                        if (theMessageType == MessageType.CloseTable)
                        {
                            var tblResNumber = theTable.resNumber;
                            ((ISharePersistObj)theTable).Refresh();
                            ((ISharePersistObj)theTable).Update();
                            RMaterOrderCollection theOrders = theTable.GetOrders();
                            if (theOrders != null)
                            {
                                if (theOrders.Count > 0)
                                {
                                    var sgiSet = (new SalesGenInfoFactory()) as IPersistentSet;
                                    // The first SalesGenInfo record decides whether VAT is added
                                    // to the value credited to the waiter.
                                    var theSalesInfo = (SalesGenInfo)sgiSet.GetPsetItemCol().Item(1);
                                    // index holds the count and index1 runs from 0 to count−1.
                                    // GetAt is 1-based and takes a short.
                                    for (long index = theOrders.Count, index1 = 0; index1 != index; index1++)
                                    {
                                        RMaterialOrder theOrder = theOrders.GetAt((short)(index1 + 1));
                                        // The canceled check further down reads the order's state
                                        // after this ChangeState call.
                                        theOrder.ChangeState(OrderState.completed);
                                        RWaiter theWaiter = theOrder.itsWaiter;
                                        if (theWaiter != null)
                                        {
                                            ((ISharePersistObj)theWaiter).Refresh();
                                            // The paid-order count grows for every order that has
                                            // a waiter, but the value is added only for orders
                                            // that are not canceled. For example, a cost of 20
                                            // with VAT of 4.6 credits 24.6 when prices include
                                            // VAT.
                                            theWaiter.NumOfPayedOrders += 1;
                                              double Value = theOrder.GetTotalCost(1);
                                            if (theSalesInfo != null)
                                            {
                                                if (theSalesInfo.SalePriceWithVat == 1)
                                                {
                                                    Value += theOrder.GetTotalVat();
                                                }
                                            }

                                            
                                            // The order is updated only inside the waiter branch.
                                            // Orders without a waiter are completed here but not
                                            // updated at this point.
                                            theOrder.Update();
                                            if (theOrder.theOrderState != OrderState.Canceled)
                                            {
                                                theWaiter.ValueOfPayedOrders += Value;

                                            }
                                            ((ISharePersistObj)theWaiter).Update();

                                        }

                                    }
                                    // When the CloseTable element's PrintBill attribute is "1",
                                    // this builds a request that names the table by its IntOID and
                                    // prints it through PrintBill before the occupant is closed.
                                    if (((System.Xml.XmlElement)
                                        ((System.Xml.XmlElement)
                                           (((System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Message"))).SelectSingleNode("CloseTable ")))
                                           .GetAttribute("PrintBill") == "1")
                                    {
                                        var theDoc = new System.Xml.XmlDocument();
                                        theDoc.LoadXml("<main><Table></Table></main>");
                                        ((theDoc.DocumentElement.SelectSingleNode("Table")) as System.Xml.XmlElement).SetAttribute("TableID",
                                            ((ISharePersistObj)theTable).IntOID.ToString());
                                        DeviceServer.OrderPrintingService.PrintBill(theDoc.OuterXml);
                                    }
                                    // After the occupant is closed, only a NotAvailable table
                                    // moves to AvailableShort. Any other state is left unchanged.
                                    theTable.CloseCurrentOccupant();
                                     var theTableState = theTable.theResourceState;
                                    if ((theTableState != null) && (theTableState.theCurrentState == State.NotAvailable))
                                    {
                                        theTable.ChangeState(State.AvailableShort);
                                    }

                                }

                            }
                            return "";
                        }

                        // Moves all orders from the source table to the target table. The move is
                        // refused, with a text reply to the sending PDA, when the source table is
                        // Available or the target table is NotAvailable.
                        if (theMessageType == MessageType.TransferTable)
                        {
                            RMessage theMsg = new RMessage();
                            // The whole request is parsed again by RCommunicator, and its first
                            // message must be a table message that carries both tables.
                            var theTableMsg = RCommunicator.GetPDAMessages(sXml).GetAt(1) as
                                                                                           RTableMessage;
                            ((ISharePersistObj)theTableMsg.theTable).Refresh();
                            ResourceState theResourceState = theTableMsg.theTable.theResourceState;
                            if ((theResourceState != null) && (theResourceState.theCurrentState == State.Available))
                            {
                                string sTableNumber = string.Format("{0}", theTableMsg.theTable.resNumber);
                                string sDescrip = string.Format("Το τραπέζι {0} είναι ελεύθερο και δεν μπορεί να γίνει μεταφορά.",
                                        sTableNumber);
                                theMsg.Name = sDescrip;
                                theMsg.RPDAName = theTableMsg.RPDAName;
                                return RCommunicator.GetMessageAsXML(theMsg);
                            }

                            // Only the source table was refreshed above, so this check uses the
                            // target state as loaded with the message.
                            theResourceState = theTableMsg.TheTransferTable.theResourceState;
                            {
                                if ((theResourceState != null) && (theResourceState.theCurrentState == State.NotAvailable))
                                {
                                    string sTableNumber = string.Format("{0}", theTableMsg.TheTransferTable.resNumber);
                                    string sDescrip = string.Format("Δεν μπορεί να γίνει μεταφόρα στο τραπέζι {0} γιατί είναι κατειλημμένο", sTableNumber);
                                    theMsg.Name = sDescrip;
                                    theMsg.RPDAName = theTableMsg.RPDAName;
                                    return RCommunicator.GetMessageAsXML(theMsg);
                                }
                                RMaterOrderCollection theOrders = theTableMsg.theTable.GetOrders();
                                ROccupant theOccupant = theTableMsg.theTable.currentOccupant;
                            string descrip = string.Format("Μεταφορά στο Τραπέζι {0}",theTableMsg.TheTransferTable.resNumber);
                            theOccupant.comments = descrip;
                            ObjectSet aList = new ObjectSet();
                            // Each order is given the target table number and saved, then attached
                            // to the target and removed from the source.
                            for (int i = 0; i != theOrders.Count; i++)
                            {
                                RMaterialOrder cOrder = theOrders.GetAt((short)(i + 1));
                                cOrder.tableNumber = theTableMsg.TheTransferTable.resNumber;
                                cOrder.Update();
                                theTableMsg.TheTransferTable.AddOrder(cOrder);
                                theTableMsg.theTable.DeleteOrder(cOrder);
                                aList.Add(cOrder);
                            }
                            ((ISharePersistObj)theTableMsg.theTable).Update();
                            // The success reply is built before the target occupant's comments are
                            // set. Both occupants end up with a comment that names the other
                            // table's number.
                            theMsg.Name = "Επιτυχής μεταφορά";
                            theMsg.RPDAName = theTableMsg.RPDAName;
                            var sMsg = RCommunicator.GetMessageAsXML(theMsg);
                            descrip = string.Format("Μεταφορά από {0}", theTableMsg.theTable.resNumber);
                            ROccupant theOccupant1 = theTableMsg.TheTransferTable.currentOccupant;
                            theOccupant1.comments = descrip;
                            ((ISharePersistObj)theTableMsg.TheTransferTable).Update();
                            return sMsg;
                            }
                        }
                        // Every listed type that did not return earlier, including PartialBill,
                        // ends here and gets the table's orders exported for the PDA with the
                        // BillPerItem flag. An empty or whitespace-only result becomes "<Main/>".
                        string xml = RCommunicator.GetExportOrdersToPDAXML(theTable.GetOrders(), pdaName, BillPerItem);
                        if (xml == null || xml.Trim().Length == 0)
                        {
                            xml = "<Main/>";
                        }
                        return xml;
                    }

                }

                string sResult;
                try
                {
                    // For a "Table" root, the stored table with the same number receives the data
                    // parsed from the document. If no table matches, reading its Name throws and
                    // the reply is "sd"; otherwise, and for any other root, the reply is
                    // "Register".
                    if (xmlDoc.DocumentElement.Name == "Table")
                    {
                        var theTable = new Table(xmlDoc);
                        IPersistentSet theTablesSet = (new RTableFactory()) as IPersistentSet;
                        var theRTable =
                            theTablesSet.StrSeek("WHERE resNumber = " + theTable.TableNumber).Item(1) as IRTable;
                        string sName = ((ISharePersistObj)theRTable).Name;
                        int iNumber = theRTable.resNumber;
                        theTable.TransferData(theRTable);
                    }
                    sResult = "Register";
                }
                catch (Exception)
                {
                    return "sd";
                }
                return sResult;
            }

        #endregion
        /// <summary>
        /// Both start at type load. Because TablesStateXml begins as null, the first table-state
        /// request always builds a fresh reply.
        /// </summary>
        public static DateTime LastDateTime = System.DateTime.Now;
        public static string TablesStateXml = null;
    }
}
