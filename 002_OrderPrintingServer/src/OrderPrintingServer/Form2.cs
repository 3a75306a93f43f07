/*
 * Runs a hidden tray-icon window that hosts two WCF services and answers order, bill and device
 * requests against the COM-based restaurant database. OnLoad sets up the tray icon, opens an HTTP
 * service host and a Service Bus relay host, points the database and report components at registry
 * paths, and starts job activators in priority order. OnClosed stops those jobs and closes the
 * hosts. PrintOrder, PrintBill and ProcessCommand re-invoke themselves on the form's thread when
 * called from another thread, so their database and printing work runs there. ProcessCommand
 * routes each XML request by its root name or message code and returns reply XML or a status word.
 */
namespace OrderPrintingServer
{
  using System;
  using System.Collections;
  using System.Drawing;
  using System.IO;
  using System.Runtime.CompilerServices;
  using System.Windows.Forms;
  using DeliveryLib;
  using Microsoft.ServiceBus;
  using Microsoft.Win32;
  using OrderPrintingServer.Properties;
  using PRESISTENTCOMLib;
  using PRINTENGINELib;
  using RESTAURANTLib;
  using RESTAURANTUILib;
  using System.ServiceModel;
  using System.Xml;
  using ORDERSERVERLib;
  using System.Xml.Linq;
  using JOBSLib;

  /// <summary>
  /// The form is kept hidden. It owns the tray icon and gives service calls a UI thread to marshal
  /// onto through Invoke.
  /// </summary>
  public class Form2 : Form
  {
    /// <summary>
    /// Holds the started job activators, each used as both key and value. It is static, so every
    /// Form2 instance shares it. An activator is added only after its Run returns without throwing,
    /// so OnClosed stops only activators that started.
    /// </summary>
    private static Hashtable Jobs = new Hashtable();
    protected override void
    Dispose(bool disposing)
    {
      if (disposing && components != null)
      { 
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    private System.ComponentModel.IContainer components;
    private NotifyIcon NotifyIcon;
    /// <summary>
    /// One-entry array handed to the tray ContextMenu. OnLoad fills in the exit item before the
    /// menu is built.
    /// </summary>
    private MenuItem[] mMenuItems = new MenuItem[1];
    private Icon ServerRunIcon = Resources.Fasticon_Servers_Print_server;
    /// <summary>
    /// Host for OrderPrintingService over HTTP. It is set to null when Open fails, and OnClosed
    /// checks for null before closing it.
    /// </summary>
    private ServiceHost HostProxy;
    /// <summary>
    /// Relay host for DeviceMessageServer, created with no base addresses. Its endpoint address
    /// comes from ServiceBusEnvironment.CreateServiceUri instead.
    /// </summary>
    private ServiceHost DeviceMessageServerServiceBusProxy;
    /// <summary>
    /// Settings record shared by PrintOrder, PrintBill and internalPrintOrder. These methods load
    /// it only while it is null and do not refresh it afterwards.
    /// </summary>
    public static RSingleAssistance theAssistance;
    /// <summary>
    /// Static print manager used both by internalPrintOrder for orders and by PrintBill for bills.
    /// </summary>
    private static PrintManager thePrintManager = new PrintManager();
    
    public
    Form2()
    {
      InitializeComponent();
    }

    private void
    InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Text = "Form1";
      this.ShowInTaskbar = false;
    }

    /// <summary>
    /// Hides the tray icon before Close so it does not linger in the tray. Close then raises
    /// OnClosed, which stops the jobs and service hosts.
    /// </summary>
    private void
    OnExit(object sender, EventArgs e)
    {
      NotifyIcon.Visible = false;
      Close();
    }

    protected override void
    OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // Builds the single tray menu item and wires it to OnExit. It must exist before the
      // ContextMenu below is created from mMenuItems.
      mMenuItems[0] = new MenuItem("Έξοδος", new EventHandler(OnExit));

      // Make a notify icon for the system tray.
      NotifyIcon = new NotifyIcon();
      NotifyIcon.Icon = ServerRunIcon;
      NotifyIcon.Text = "Zaldavex Print Server. \nRight Click for the menu";
      NotifyIcon.Visible = true;
      NotifyIcon.ContextMenu = new ContextMenu(mMenuItems);

      // Hide this window.
      Visible = false; 
      ShowInTaskbar = false;
      // A zero size and an off-screen position keep the form out of sight even if it is shown
      // briefly. Only the tray icon stays visible.
      Size = new System.Drawing.Size(0, 0);
      Location = new System.Drawing.Point(-40, -40);
      this.Visible = false;
      string _address = "http://localhost:8001/OrderPrintingService";
      // Builds the HTTP host. Its endpoint and metadata behaviour are added below before Open,
      // because a WCF service description cannot be changed once the host is open.
      this.HostProxy = new ServiceHost(typeof(OrderPrintingService), new Uri[] { new Uri(_address) });
      try
      {
        RPriceListFactory _ = (new RPriceListFactory());
      }
      catch (Exception)
      {
      }
      // Exposes IOrderPrintingService with BasicHttpBinding at the same address as the base URI.
      this.HostProxy.AddServiceEndpoint(typeof(IOrderPrintingService), new BasicHttpBinding(), _address);

      this.DeviceMessageServerServiceBusProxy = new ServiceHost(typeof(DeviceMessageServer), new Uri[0]);
      // The relay endpoint uses NetTcpRelayBinding with an sb-scheme URI built from a namespace
      // and a service name. The behaviours collection is kept so the token provider can be
      // attached before Open.
      var _endpointBehaviors1 = DeviceMessageServerServiceBusProxy.AddServiceEndpoint(typeof(global::DeviceMessageServer.IDeviceMessageServer), new NetTcpRelayBinding(), ServiceBusEnvironment.CreateServiceUri("sb", "YOUR_SERVICE_NAMESPACE", "YOUR_SERVICE_NAME")).Behaviors;
      //uses a sharedSecret account named Owner
      var _tokenProvider = TokenProvider.CreateSharedSecretTokenProvider("owner", "YOUR_SHARED_SECRET_KEY");
      // Attaches the shared-secret token provider as a transport behaviour so the relay endpoint
      // can authenticate when the host opens on the next lines.
      _endpointBehaviors1.Add(new TransportClientEndpointBehavior { TokenProvider = _tokenProvider });
      //Open the service
      this.DeviceMessageServerServiceBusProxy .Open();

      
      var _serviceMetadataBehavior = new System.ServiceModel.Description.ServiceMetadataBehavior();
      // HttpGetEnabled publishes service metadata over HTTP GET at the host's base address.
      _serviceMetadataBehavior.HttpGetEnabled = true;
      this.HostProxy.Description.Behaviors.Add(_serviceMetadataBehavior);
      // Each kind of failure shows a message box and nulls HostProxy. The form keeps running
      // without the HTTP service, and OnClosed then skips closing it.
      try
      {
        this.HostProxy.Open();
      }
      catch (AddressAccessDeniedException)
      {
        System.Windows.Forms.MessageBox.Show("You need to reserve the address for this service");
        this.HostProxy = null;
      }
      catch (AddressAlreadyInUseException)
      {
        System.Windows.Forms.MessageBox.Show("Something else is already using this address");
        this.HostProxy = null;
      }
      catch (Exception _exx)
      {
        System.Windows.Forms.MessageBox.Show("Something bad happened on startup: " + _exx.Message);
        this.HostProxy = null;
      }


      var _dbAcc = new DBmanipulator();
      // Reads the database connection string from the current user's registry. The key must exist,
      // because OpenSubKey returns null for a missing key and GetValue is called on its result.
      var _constr = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\ZaldavexSoftware\Commerce\MachineDatabase").GetValue("COMMERCE") as string;
      _dbAcc.SetDbPath("salesappreg", _constr, "", "", "ACCESS");
      _dbAcc.ApplicationName = "Commerce";

      var _printManager = (new PrintManipulator());
      // Reads the report folder from a second registry key under the same rule: the key must be
      // present.
      _printManager.ReportFolder = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\ZaldavexSoftware\Commerce\Report").GetValue("COMMERCE") as string;

      var _activators = new JobActivatorFactory() as IPersistentSet;
      // Loads every persisted job activator. The collection is 1-based, hence Item(j + 1) below.
      var _acitvtorsCol = _activators.GetPsetItemCol();

      // Starts activators in ascending priority from 1 to 9, scanning the whole collection once
      // per level. An activator whose Priority lies outside 1 to 9 is never started. Example:
      // priorities 3, 1, 3 start as item 2, then items 1 and 3 in collection order.
      for (int i = 1; i < 10; i++)
      {
        for (int j = 0; j != _acitvtorsCol.Count(); j++)
        {
          var _activator = _acitvtorsCol.Item(j + 1) as IJobActivator;
          if (_activator.Priority == i)
          {
            // Errors from Run are swallowed so one failing job cannot stop startup. That activator
            // is then left out of Jobs and gets no Stop call later.
            try
            {
              (_activator as IJob).Run();
              Jobs.Add(_activator, _activator);
            }
            catch (Exception)
            {
            }
          }
        }
      }
    }

    protected override void
    OnClosed(EventArgs e)
    {
      base.OnClosed(e);

      // Calls Stop on every recorded job and ignores errors, so a failing job does not prevent the
      // remaining ones from stopping.
      foreach (DictionaryEntry _item in Jobs)
      {
        try
        {
          (_item.Value as IJob).Stop();
        }
        catch (Exception)
        {
        }
      }
      if (this.HostProxy != null)
      {
        this.HostProxy.Close();
      }
      // The relay host was opened in OnLoad without a null fallback, so it is closed here without
      // a null check.
      this.DeviceMessageServerServiceBusProxy.Close();
    }

    /// <summary>
    /// Delegate whose signature matches PrintOrder, so Control.Invoke can re-run PrintOrder on the
    /// form's thread.
    /// </summary>
    private delegate string PrintOrderHandle(string orderDataXML);
    /// <summary>
    /// Prints the order named by the OrderCode attribute of the root's Order child. For eligible
    /// table orders it also prints a receipt. It returns an empty string.
    /// </summary>
    internal string
    PrintOrder(string orderDataXML)
    {
      // A call from a service thread is re-run on the form's thread through Invoke. Invoke blocks
      // until that call returns, then its string result is passed back.
      if (this.InvokeRequired)
      {
        var _handle = new PrintOrderHandle(PrintOrder);
        return this.Invoke(_handle, new object[] { orderDataXML}) as string;
      }
      // Loads the settings row that has SingletonObject=1 on first use. The first matching item in
      // the 1-based result is taken.
      if (theAssistance == null)
      {
        var _pSet = new RSingleAssistanceFactory() as IPersistentSet;
        string _whereClause = "WHERE SingletonObject=1";
        theAssistance = _pSet.StrSeek(_whereClause).Item(1) as RSingleAssistance;
      }

      XmlDocument _xmlDoc = new XmlDocument();
      _xmlDoc.LoadXml(orderDataXML);
      // The code goes through SqlNumber, so a value that is not an integer becomes NULL in the
      // WHERE clause rather than being inserted as text.
      string _targetObjectOID = (_xmlDoc.DocumentElement.SelectSingleNode("Order") as XmlElement).GetAttribute("OrderCode");
      var _activeOrder = (new RMaterialOrderFactory() as IPersistentSet).StrSeek("WHERE IntOID = " + SqlNumber(_targetObjectOID)).Item(1) as IRMaterialOrder;
      // The order is looked up first among material orders and, if none is found, among delivery
      // orders.
      if (_activeOrder == null)
      {
        _activeOrder = (new DeliveryOrderFactory() as IPersistentSet).StrSeek("WHERE IntOID = " + SqlNumber(_targetObjectOID)).Item(1) as IRMaterialOrder;
      }
      // Printord decides whether the order and production-place slips are printed through
      // internalPrintOrder.
      if (_activeOrder.Printord == true)
      {
        internalPrintOrder(_activeOrder);
      }
      // A receipt goes to the table only when all four conditions hold: the order is not a
      // delivery order, it asks for a receipt, it has no NumOfWeightUpOrdItems items, and
      // EnableOrderitemControl is off. After printing, the order is marked Invoiced = 1.
      if (!(_activeOrder is DeliveryOrder) && (_activeOrder.PrintReciept == true) && (_activeOrder.NumOfWeightUpOrdItems == 0) && !theAssistance.EnableOrderitemControl)
      {
        PRESISTENTCOMLib.ObjectSet _objectSet = new ObjectSet();
        _objectSet.Add(_activeOrder);
        var RestAlpDlg = new RESTAURANTUILib.RestAlpDlg() as IRestAlpDlg;
        RestAlpDlg.PrintReceiptToTable(_objectSet, _activeOrder.tableNumber);
        _activeOrder.Invoiced = 1;
        
      }
      return "";
    }

    private delegate string PrintBillHandle(string orderDataXML);
    /// <summary>
    /// Prints one bill for every order on the table named by the TableID attribute of the root's
    /// Table child. It merges all the orders' items into one collection and adds up their totals in
    /// a new RMaterialOrder.
    /// </summary>
    internal string
    PrintBill(string orderDataXML)
    {
      if (this.InvokeRequired)
      {
        var _handle = new PrintBillHandle(PrintBill);
        return this.Invoke(_handle, new object[] { orderDataXML }) as string;
      }
      if (theAssistance == null)
      {
        var _activeObjectsAssistanceSet = new RSingleAssistanceFactory() as IPersistentSet;
        string _seek = "WHERE SingletonObject=1";
        theAssistance = _activeObjectsAssistanceSet.StrSeek(_seek).Item(1) as RSingleAssistance;
      }
      XmlDocument _xmlDoc = new XmlDocument();
      _xmlDoc.LoadXml(orderDataXML);
      string _targetObjectOID = (_xmlDoc.DocumentElement.SelectSingleNode("Table") as XmlElement).GetAttribute("TableID");
      var _activeTable = (new RTableFactory() as IPersistentSet).StrSeek("WHERE IntOID = " + SqlNumber(_targetObjectOID)).Item(1) as RESTAURANTLib.RTable;
      RMaterialOrder newOrder = new RMaterialOrder();
      RMatOrdItemCollection items = new RESTAURANTLib.RMatOrdItemCollection();
      var orderset = _activeTable.GetOrders();
      // Order and item collections are 1-based and indexed by short, hence the +1 and the casts.
      // Example: two orders with totals 12.5 and 7.5 add 20 to the new order's Total, and both
      // orders' items go into the shared items collection.
      for (long i = 0; i != orderset.Count; i++)
      {
        var order = orderset.GetAt((short) (i + 1));
        var _col = order.GetOrderItems();
        int count = _col.Count();
        for (long j = 0; j != count; j++)
        {
          var item = _col.Item((short) (j + 1)) as RMaterialOrderItem;
          items.Add(item);
        }
        newOrder.Total += order.Total;
      }
      var dateout = System.DateTime.Now;
      // The bill order is stamped with the current time and the table's resNumber, which is what
      // PrintBill receives along with the merged items.
      newOrder.DateIn = dateout;
      newOrder.tableNumber = _activeTable.resNumber;
      // printPreview picks 1 instead of 0 for the third PrintBill argument. BillPrinter is the
      // target in both cases.
      if (theAssistance.printPreview == true)
      {
        thePrintManager.PrintBill(newOrder, items, 1, theAssistance.BillPrinter, "");
      }
      else
      {
        
        thePrintManager.PrintBill(newOrder, items, 0, theAssistance.BillPrinter, "");
      }
      return "";
    }

    /// <summary>
    /// Prints the whole order on ordersPrinter, then sends it to the production places. Delivery
    /// orders carry the "DeliveryOrder" label in both calls and other orders an empty label. It
    /// reads the static theAssistance, so callers must load it first, as PrintOrder does.
    /// </summary>
    private static void internalPrintOrder(IRMaterialOrder order)
    {
      try
      {
        
        if (order is DeliveryOrder)
        {
          var newOrderSet = new ObjectSet();
          newOrderSet.Add(order);
          order.GetTotalCost(1);
          thePrintManager.PrintOrderInTotal(order as RMaterialOrder, 0, theAssistance.ordersPrinter, "DeliveryOrder");
          thePrintManager.PrintToProductionPlaces(newOrderSet, "DeliveryOrder");
        }
        else
        {
          var newOrderSet = new ObjectSet();
          newOrderSet.Add(order);
          order.GetTotalCost(1);
          thePrintManager.PrintOrderInTotal(order as RMaterialOrder, 0, theAssistance.ordersPrinter, "");
          thePrintManager.PrintToProductionPlaces(newOrderSet, "");

        }
      }
      catch (Exception)
      {
        throw;
      }
    }


    private delegate string ProccesMessageHandle(string orderDataXML);
    /// <summary>
    /// Handles one device request and returns reply XML or a status word. The reply depends on the
    /// root element name, or on the MessageCode inside a Message element.
    /// </summary>
    internal string
    ProcessCommand(string XML)
    {
      
      if (this.InvokeRequired)
      {
        var _handle = new ProccesMessageHandle(ProcessCommand);
        return this.Invoke(_handle, new object[] { XML }) as string;
      }
      var _xml = XML;
      var _xmlDoc = new System.Xml.XmlDocument();

      // A ##Server## marker at the very start is removed before parsing. Replace removes every
      // occurrence of the marker, not only the leading one. Example: "##Server##<Orders/>" becomes
      // "<Orders/>".
      if (_xml.IndexOf("##Server##") == 0)
      {
        _xml = _xml.Replace("##Server##", "");
      }
      _xmlDoc.LoadXml(_xml);
      // Requests rooted at Orders are passed whole to DeviceServer.DispacthMessage.
      if (_xmlDoc.DocumentElement.Name == "Orders")
      {
        try
        {
          // DeviceServer.theAssistance is a separate static from this form's theAssistance field.
          // It is loaded and refreshed here when it is still null.
          if (DeviceServer.theAssistance == null)
          {
            var _activeObjectsAssistanceSet = new RSingleAssistanceFactory() as IPersistentSet;
            string _seek = "WHERE SingletonObject=1";
            DeviceServer.theAssistance = _activeObjectsAssistanceSet.StrSeek(_seek).Item(1) as RSingleAssistance;
            (DeviceServer.theAssistance as RSingleAssistance).Refresh();
          }
          DeviceServer.DispacthMessage(_xmlDoc.DocumentElement.OuterXml);
        }
        catch (Exception _exx)
        {
          // The error message and stack trace are appended to Error.txt in the local
          // application-data folder before the exception is thrown on to the caller.
          string errorLog = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)+ @"\Error.txt";
          var _stream = new StreamWriter(errorLog, true);
          _stream.WriteLine(_exx.Message);
          _stream.WriteLine(_exx.StackTrace);
          _stream.Close();
          throw _exx;
        }
        // A successful dispatch replies with "<Main/>".
        string _retunstr = null;
        if (_retunstr == null || _retunstr.Trim().Length == 0)
        {
          _retunstr = "<Main/>";
        }
        return _retunstr;
      }

      // Message requests are routed on the MessageCode attribute of the MessageCode child element.
      if (_xmlDoc.DocumentElement.FirstChild.Name == "Message")
      {
        // TableState is the default, so a Message without a MessageCode child is answered as a
        // table-state request.
        MessageType _mType = MessageType.TableState;
        foreach (XmlElement item in _xmlDoc.DocumentElement.FirstChild.ChildNodes)
        {
          if (item.Name == "MessageCode")
          {
            string atValue = item.GetAttribute("MessageCode");
            // The code is parsed as a base-10 integer and cast to MessageType. Convert.ToInt32
            // throws FormatException for non-numeric text.
            _mType = (MessageType)Convert.ToInt32(atValue, 10);
            break;
          }
        }
        if (_mType == MessageType.ProdactionPlaceItems)
        {
          if (DeviceServer.theAssistance == null)
          {
            var _pSet = new RSingleAssistanceFactory() as IPersistentSet;
            string _whereClause = "WHERE SingletonObject=1";
            var _Generals = _pSet.StrSeek(_whereClause).Item(1) as RSingleAssistance;
            DeviceServer.theAssistance = _Generals;
            _Generals.Refresh();
          }
          // The device is identified by the DeviceID attribute of the PDAName element, and its
          // production-place items are returned as they are.
          string _pdaName = (_xmlDoc.DocumentElement.SelectSingleNode("Message").SelectSingleNode("PDAName") as XmlElement).GetAttribute("DeviceID");

            
          return DeviceServer.GetProdactionPlaceItems(_pdaName);
        }

        if (_mType == MessageType.SearchForProduct)
        {
          string _barcode = (_xmlDoc.DocumentElement.SelectSingleNode("Message").SelectSingleNode("Product") as XmlElement).GetAttribute("Barcode");
          IPersistentSet _pSet = new SalesDepartmentFactory() as IPersistentSet;
          // The barcode is matched against either Code or BarCode. SqlText doubles any quotes so
          // the value stays inside the quoted literals.
          string _seek = string.Format("WHERE ((Code ='{0}') OR (BarCode ='{0}'))", SqlText(_barcode));
          // Searches only the first SalesDepartment in the collection, which must contain at least
          // one department.
          var _products = _pSet.GetPsetItemCol().ToList<SalesDepartment>()[0].FindProduct(_seek).ToList<SaleProduct>();
          var _newDocument = new XmlDocument();
          _newDocument.LoadXml("<Products/>");
          foreach (var item in _products)
          {
            var _atribute = _newDocument.CreateElement("Product");
            _newDocument.DocumentElement.AppendChild(_atribute);
            _atribute.SetAttribute("Name", (item as ISharePersistObj).Name);
            // Culture 1033 is en-US, so numbers use a dot as the decimal separator whatever the
            // server locale. Example: 3.5 is written as "3.5", never "3,5".
            _atribute.SetAttribute("Price", item.Price.ToString(System.Globalization.CultureInfo.GetCultureInfo(1033)));
            _atribute.SetAttribute("Amount", item.Amount.ToString(System.Globalization.CultureInfo.GetCultureInfo(1033)));
            _atribute.SetAttribute("ID", (item as ISharePersistObj).IntOID.ToString(System.Globalization.CultureInfo.GetCultureInfo(1033)));
            // VatPerc is written only when the product has a VAT record. Otherwise the attribute
            // is left out.
            if (item.vat != null)
            {
              _atribute.SetAttribute("VatPerc", item.vat.VatPerc.ToString(System.Globalization.CultureInfo.GetCultureInfo(1033)));
            }
          }
          return _newDocument.OuterXml;
        }
        if (_mType == MessageType.SearchForCustomer)
        {
          string _searchString = (_xmlDoc.DocumentElement.SelectSingleNode("Message").SelectSingleNode("Client") as XmlElement).GetAttribute("SearchString");
          IPersistentSet _pSet = new SalesDepartmentFactory() as IPersistentSet;
          // Substring search with LIKE '%text%' on afm, Name and Title. Example: "ab" matches any
          // client whose VAT number, name or title contains "ab".
          string _seek = string.Format("WHERE ((afm Like '%{0}%') OR (Name Like '%{0}%') OR (Title Like '%{0}%'))", SqlText(_searchString));
          var _customers = _pSet.GetPsetItemCol().ToList<SalesDepartment>()[0].FindClient(_seek).ToList<Client>();
          var _newDocument = new XmlDocument();
          _newDocument.LoadXml("<Customers/>");
          foreach (var item in _customers)
          {
            var _atribute = _newDocument.CreateElement("Customer");
            _newDocument.DocumentElement.AppendChild(_atribute);
            _atribute.SetAttribute("CompanyTitle", item.Name);
            _atribute.SetAttribute("AddressName", item.AddressName);
            _atribute.SetAttribute("Telephone", item.tel_1);
            _atribute.SetAttribute("Email", item.Email);
            // Profession is written as an empty string when the client has none, so the attribute
            // is always present.
            if (item.Profession != null)
            {
              _atribute.SetAttribute("Profession", item.Profession.Name);
            }
            else
            {
              _atribute.SetAttribute("Profession", "");
            }
            // The VAT attribute carries the client's afm value.
            _atribute.SetAttribute("VAT", item.afm);
            _atribute.SetAttribute("ClientOID", item.IntOID.ToString());
          }
          return _newDocument.OuterXml;
        }
        if (_mType == MessageType.AddOrder)
        {
          // The order's name is the PDAName attribute of the PDAName element.
          string _pdaName = (_xmlDoc.DocumentElement.SelectSingleNode("Message").SelectSingleNode("PDAName") as XmlElement).GetAttribute("PDAName");
          MaterialOrder _order = null;
          IPersistentSet _psSalesDepartmenSet = new SalesDepartmentFactory() as IPersistentSet;
          var _products = _xmlDoc.DocumentElement.SelectSingleNode("Message").SelectSingleNode("Products") as XmlElement;
          foreach (XmlElement item in _products.ChildNodes)
          {
            string _productID = item.GetAttribute("ID");
            string _stringAmount = item.GetAttribute("Amount");
            double _amaunt;
            // A missing or unparsable Amount defaults to 1. Example: "2" gives 2, and "" gives 1.
            if (!double.TryParse(_stringAmount, out _amaunt))
              _amaunt = 1;
            // Each product ID is matched against IntOID as a quoted, escaped literal.
            string _seek = string.Format("WHERE IntOID ='{0}' ", SqlText(_productID));
            var _salesDepartment = _psSalesDepartmenSet.GetPsetItemCol().ToList<SalesDepartment>()[0];
            var _salesProducts = _salesDepartment.FindProduct(_seek).ToList<SaleProduct>();
            if (_salesProducts.Count > 0)
            {
              // The order is created and saved only when the first matching product is found. If
              // no ID matches, no order exists, the reply is not "OrderRegister", and the request
              // falls through to the final "Register" reply.
              if (_order == null)
              {
                _order = new MaterialOrder();
                _order.Name = _pdaName;
                _order.DateIn = System.DateTime.Now;
                _order.Update();
              }
              var _product = _salesProducts[0];
              
              string _psroductName =  (_product as ISharePersistObj).Name; ;
              var _orderItem = new MaterialOrderItem();
              // Price, name and VAT rate are copied from the product at order time. An item whose
              // product has no VAT record gets a rate of 0.
              _orderItem.Price = _product.Price;
              _orderItem.Name = _psroductName;
              _orderItem.ForSale = 1;
              _orderItem.Amount = _amaunt;
              if (_product.vat != null)
              {
                _orderItem.vat = _product.vat.VatPerc;
              }
              else
              {
                _orderItem.vat = 0;
              }
              _orderItem.Update();
              _orderItem.PutSaleProduct(_product);
              // The item is saved and linked to its product before being added, so the order
              // refers to a persisted item.
              _order.AddOrderItem(_orderItem as ORDERSERVERLib.OrderItem);
            }
          }
          if (_order != null)
          {
            var _customer = _xmlDoc.DocumentElement.SelectSingleNode("Message").SelectSingleNode("Customer") as XmlElement;
            if (_customer != null)
            {
              // A client is attached only when ClientOID is non-blank and matches a client found
              // through SqlNumber. A CompanyTitle alone attaches nothing.
              if (!string.IsNullOrWhiteSpace(_customer.GetAttribute("ClientOID")) || !string.IsNullOrWhiteSpace(_customer.GetAttribute("CompanyTitle")))
              {
                if (!string.IsNullOrWhiteSpace(_customer.GetAttribute("ClientOID")))
                {
                  string _customerSeaek = string.Format("WHERE (IntOID = {0})", SqlNumber(_customer.GetAttribute("ClientOID")));
                  var _newClients = _psSalesDepartmenSet.GetPsetItemCol().ToList<SalesDepartment>()[0].FindClient(_customerSeaek).ToList<Client>();
                  if (_newClients.Count > 0)
                  {
                    _order.PutAssociate(_newClients[0]);
                  }
                }
                
              }
            }
            // The finished order is added to the first sales department, and the reply is
            // "OrderRegister".
            var _oldDepartment = _psSalesDepartmenSet.GetPsetItemCol().ToList<SalesDepartment>()[0];
            _oldDepartment.AddOrder(_order as ORDERSERVERLib.Order);
            return "OrderRegister";
          }
        }

        if (_mType == MessageType.DeliveryClient)
        {
          string _ClientTelephone = (_xmlDoc.DocumentElement.FirstChild.SelectSingleNode("ClientTelephone") as XmlElement).GetAttribute("ClientTelephone");
          IPersistentSet _pset = new DClientFactory() as IPersistentSet;
          // The phone number goes through SqlNumber. Example: "+1234" is kept, while "12 34"
          // becomes NULL because of the space.
          string _seek = "WHERE tel_1 = " + SqlNumber(_ClientTelephone);

          
          var _clientsCol = _pset.StrSeek(_seek).ToList<DClient>();
          // The reply starts as an empty Main element, so no match returns "<Main/>" with no
          // Client children.
          var _returnXml =XDocument.Parse( "<Main/>");
          if (_clientsCol.Count > 0)
          {
            foreach (var _client in _clientsCol)
            {
              var _newElement = new XElement("Client");
              _returnXml.Root.Add(_newElement);
              _newElement.SetAttributeValue("ClientName", _client.Name);
              _newElement.SetAttributeValue("ClientTelephone", _client.tel_1);
              _newElement.SetAttributeValue("CommentsForOrder", _client.Comment);
              _newElement.SetAttributeValue("CommentsForClient",_client.commentForClient);
              _newElement.SetAttributeValue("ClientComments", _client.clientComment);
              _newElement.SetAttributeValue("ClientFloor", _client.floor);
              _newElement.SetAttributeValue("ClientBell", _client.bell);
              _newElement.SetAttributeValue("Area",_client.Area);
              
              Address _address = null;
              if (_client.GetAddress().ToList<Address>().Count > 0)
              {
                // Only the client's first address is used.
                _address = _client.GetAddress().ToList<Address>()[0];
              }
              _newElement.SetAttributeValue("Address",_client.AddressName);
              if (_address!= null) 
              {
                // The Area attribute set above from the client is replaced by the address's Area
                // when an address exists. XElement.SetAttributeValue removes an attribute when it
                // is given null.
                _newElement.SetAttributeValue("Area",_address.Area);
                _newElement.SetAttributeValue("StreetNumber", _address.StreetNum);
                _newElement.SetAttributeValue("Street", _address.Name);
                _newElement.SetAttributeValue("Area", _address.Area);
                _newElement.SetAttributeValue("PostalCode",_address.Pc);
              }
               _newElement.SetAttributeValue("ClientObjectID",_client.IntOID);
            }
          } 
          return _returnXml.ToString();

        }
        if (_mType == MessageType.DeliveryOrders)
        {
          if (DeviceServer.theAssistance == null)
          {
            var _pSet = new RSingleAssistanceFactory() as IPersistentSet;
            string _whereClause = "WHERE SingletonObject=1";
            var _Generals = _pSet.StrSeek(_whereClause).Item(1) as RSingleAssistance;
            DeviceServer.theAssistance = _Generals;
            _Generals.Refresh();
          }
          // GetDeliveryOrders builds the reply once DeviceServer.theAssistance is loaded.
          return (GetDeliveryOrders());
        }
        
        // device requests for table state
        if (_mType == MessageType.TableState)
        {
          // Table state is cached for 10 seconds in OrderPrintingService. Example: a request 5
          // seconds after the last build (5000 ms) gets the cached XML; one after 12 seconds
          // rebuilds it.
          var _span = System.DateTime.Now - OrderPrintingService.LastDateTime;
          if ((OrderPrintingService.TablesStateXml != null) && (_span.TotalMilliseconds < 10000))
          {
            return (OrderPrintingService.TablesStateXml);
          }
          // The cache is cleared before the rebuild, so a failure part-way leaves no stale copy
          // behind.
          OrderPrintingService.TablesStateXml = null;
          var _newDoc = new XmlDocument();
         
          if (DeviceServer.theAssistance == null)
          {
            var _pSet = new RSingleAssistanceFactory() as IPersistentSet;
            string _whereClause = "WHERE SingletonObject=1";
            var _Generals = _pSet.StrSeek(_whereClause).Item(1) as RSingleAssistance;
            DeviceServer.theAssistance = _Generals;
            _Generals.Refresh();
          }
          if (DeviceServer.theAssistance.TechnicianMode)
            _newDoc.LoadXml("<MainNode> <Message>NotAvailable</Message><TechnicianMode>1</TechnicianMode><Tables></Tables></MainNode>");
          else
            _newDoc.LoadXml("<MainNode> <Message>NotAvailable</Message><TechnicianMode>0</TechnicianMode><Tables></Tables></MainNode>");
          // XmlDocument drops the whitespace after MainNode because PreserveWhitespace defaults to
          // false. Message, TechnicianMode and Tables are therefore child nodes 0, 1 and 2.
          var _tablesNode = _newDoc.DocumentElement.ChildNodes[2] as XmlElement;
          var _tablesSet = new RTableFactory() as IPersistentSet;
          var _tableCol = _tablesSet.GetPsetItemCol();
          for (int i = 0; i != _tableCol.Count(); i++)
          {
            var _restTable = _tableCol.Item(i + 1) as RTable;
            // Tables with resNumber 0 are left out of the state list.
            if (_restTable.resNumber != 0)
            {
              (_restTable as ISharePersistObj).Refresh();
              var _res = _tablesNode.AppendChild(_tablesNode.OwnerDocument.CreateElement("Table")) as XmlElement;
              _res.SetAttribute("Name", _restTable.resNumber.ToString());
              _res.InnerText = _restTable.resNumber.ToString();
              // A table without a ResourceState gets a new one saved as Available, so the state
              // check below always has a value.
              if (_restTable.theResourceState == null)
              {
                var _rState = new ResourceState();
                _rState.theCurrentState = State.Available;
                _rState.Update();
                _restTable.theResourceState = _rState;
              }
              // Only State.Available is reported as Available. Every other state, such as
              // AvailableShort, is reported as NotAvailable.
              if (_restTable.theResourceState.theCurrentState == State.Available)
                _res.SetAttribute("State", "Available");
              else
                _res.SetAttribute("State", "NotAvailable");
            }
          }
          OrderPrintingService.TablesStateXml = _newDoc.OuterXml;
          OrderPrintingService.LastDateTime = System.DateTime.Now;
          return (OrderPrintingService.TablesStateXml);
        }
        if ((_mType == MessageType.TransferTable) || (_mType == MessageType.LastTableOrder) || (_mType == MessageType.BillRequest) || (_mType == MessageType.PartialBill) || (_mType == MessageType.CloseTable))
        {
          string _tableNumber = (_xmlDoc.DocumentElement.SelectSingleNode("Message").SelectSingleNode("TableNumber") as XmlElement).GetAttribute("TableNumber");
          // BillPerItem stays 0 when its attribute is empty or not an integer. The BillPerItem,
          // TableNumber and PDAName elements themselves must be present.
          int _BillPerItem = 0; int.TryParse((_xmlDoc.DocumentElement.SelectSingleNode("Message").SelectSingleNode("BillPerItem") as XmlElement).GetAttribute("BillPerItem"), out _BillPerItem);
          string _PDAName = (_xmlDoc.DocumentElement.SelectSingleNode("Message").SelectSingleNode("PDAName") as XmlElement).GetAttribute("PDAName");
          var _pSet = new RTableFactory() as IPersistentSet;
          string _seek = "WHERE resNumber = " + SqlNumber(_tableNumber);
          var _activeTable = _pSet.StrSeek(_seek).Item(1) as RTable;
          // Table 0 is created and saved on demand when no such table exists, so commands for
          // table 0 always have a table to act on.
          if ((_activeTable == null) && (_tableNumber == "0"))
          {
            _activeTable = new RTable();
            _activeTable.resNumber = 0;
            (_activeTable as ISharePersistObj).Name = "0";
            (_activeTable as ISharePersistObj).Update();
          }
          // The table's last order is returned only if it falls inside the current business day.
          // Otherwise the reply is built from a null order.
          if (_mType == MessageType.LastTableOrder)
          {
            RMaterialOrder _lastOrder = _activeTable.GetLastOrder();
            var _today = DateTime.Now;
            var _tommorow = DateTime.Now;
            // Without DeviceServer.theAssistance, both bounds are the current time, so the window
            // is only the moment of the call.
            if (DeviceServer.theAssistance != null)
            {
              _today = DeviceServer.theAssistance.DayStartsAt;
              _tommorow = _today;
              var _span = TimeSpan.FromDays(1);
              _tommorow += _span;
            }
            if (_lastOrder == null)
              return OrderPrintingService.RCommunicator.GetSendOrderXML(null, _PDAName);

            // Example: with DayStartsAt at 08:00, the window runs to 08:00 the next day, and an
            // order at 07:30 yields the null-order reply.
            DateTime _orderTime = (DateTime)_lastOrder.DateIn;
            if (_orderTime < _today || _orderTime > _tommorow)
                return OrderPrintingService.RCommunicator.GetSendOrderXML(null, _PDAName);

            var _retrunXML = OrderPrintingService.RCommunicator.GetSendOrderXML(_lastOrder, _PDAName);
            return _retrunXML;
          }
          if (_mType == MessageType.PartialBill)
          {
            foreach (XmlElement item in (_xmlDoc.DocumentElement.SelectSingleNode("Message") as XmlElement).SelectSingleNode("Items").SelectNodes("Product"))
            {
              string _orderItemID = (item.SelectSingleNode("itemID") as XmlElement).GetAttribute("itemID");
              string _orderItemSeek = string.Format("WHERE IntOID={0}", SqlNumber(_orderItemID));
              var _orderItemsSet = new RMaterialOrderItemFactory() as IPersistentSet;
              var _orderItems = _orderItemsSet.StrSeek(_orderItemSeek);
              var _orderItem = _orderItems.Item(1) as RMaterialOrderItem;
              if (_orderItem != null)
              {
                _orderItem.PayedBeforeBill = true;
                // With BillPerItem "1", each listed item adds one to AmountPayed. Otherwise
                // AmountPayed becomes the whole Amount truncated to an int. Example: an Amount of
                // 2.5 gives 2. Execution then goes on to the order export at the end.
                if ((((_xmlDoc.DocumentElement.SelectSingleNode("Message") as XmlElement).SelectSingleNode("BillPerItem") as XmlElement).GetAttribute("BillPerItem") == "1"))
                {
                  _orderItem.AmountPayed = _orderItem.AmountPayed + 1;
                }
                else
                {
                  _orderItem.AmountPayed = (int)_orderItem.Amount;
                }
                _orderItem.Update();
              }
            }
          }
          // Closing refreshes and saves the table, completes every order, updates waiter totals,
          // and optionally prints the bill.
          if (_mType == MessageType.CloseTable)
          {
            (_activeTable as ISharePersistObj).Refresh();
            (_activeTable as ISharePersistObj).Update();
            var _allOrders = _activeTable.GetOrders();
            if ((_allOrders != null) && (_allOrders.Count > 0))
            {
              var _sPSetFactory = new SALESAPPREGLib.SalesGenInfoFactory() as IPersistentSet;
              var _generalInfo = _sPSetFactory.GetPsetItemCol().Item(1) as SALESAPPREGLib.SalesGenInfo;
              // The loop bound is the order count read once before the loop, and orders are
              // fetched by 1-based index.
              for (long i = _allOrders.Count, j = 0; j != i; j++)
              {
                var _order = _allOrders.GetAt((short)(j + 1));
                _order.ChangeState(ORDERSERVERLib.OrderState.completed);
                var _waiter = _order.itsWaiter;
                if (_waiter != null)
                {
                  (_waiter as ISharePersistObj).Refresh();
                  // NumOfPayedOrders rises for every order that has a waiter, canceled or not.
                  // ValueOfPayedOrders grows only for orders that are not canceled, with VAT added
                  // when SalePriceWithVat is 1.
                  _waiter.NumOfPayedOrders = _waiter.NumOfPayedOrders + 1;
                  var _orderVal = _order.GetTotalCost(1);
                  if (_generalInfo != null)
                  {
                    if (_generalInfo.SalePriceWithVat == 1)
                    {
                      _orderVal = _orderVal + _order.GetTotalVat();
                    }

                  }
                  _order.Update();
                  if (_order.theOrderState != OrderState.Canceled)
                  {
                    _waiter.ValueOfPayedOrders = _waiter.ValueOfPayedOrders + _orderVal;
                  }
                  (_waiter as ISharePersistObj).Update();
                }
              }
              // A PrintBill of "1" builds a TableID request for this table and passes it to
              // DeviceServer.OrderPrintingService.PrintBill.
              if (((_xmlDoc.DocumentElement.SelectSingleNode("Message") as XmlElement).SelectSingleNode("CloseTable ") as XmlElement).GetAttribute("PrintBill") == "1")
              {
                var _xmlToRead = new XmlDocument();
                _xmlToRead.LoadXml("<main><Table></Table></main>");
                (_xmlToRead.DocumentElement.SelectSingleNode("Table") as XmlElement).SetAttribute("TableID", (_activeTable as ISharePersistObj).IntOID.ToString());
                DeviceServer.OrderPrintingService.PrintBill(_xmlToRead.OuterXml);
              }
              // Ends the current occupancy. A table still NotAvailable is moved to AvailableShort.
              _activeTable.CloseCurrentOccupant();
              ResourceState _resState = _activeTable.theResourceState;
              if ((_resState != null) && (_resState.theCurrentState == State.NotAvailable))
              {
                _activeTable.ChangeState(State.AvailableShort);
              }
            }
            // Closing replies with an empty string whether or not the table had orders.
            return "";
          }
          if (_mType == MessageType.TransferTable)
          {
            var _returnMessage = new RMessage();
            // The raw request is parsed again by RCommunicator, and its first message is treated
            // as the table message naming the source and destination tables.
            RTableMessage _realTableMesage = OrderPrintingService.RCommunicator.GetPDAMessages(_xml).GetAt(1) as RTableMessage;
            (_realTableMesage.theTable as ISharePersistObj).Refresh();
            ResourceState _tableState = _realTableMesage.theTable.theResourceState;
            // A free source table cannot be transferred. The reply is a message naming that table,
            // addressed to the requesting device.
            if ((_tableState != null) && (_tableState.theCurrentState == State.Available))
            {
              string _from = string.Format("{0}", _realTableMesage.theTable.resNumber);
              var _errorDescription = string.Format("Το τραπέζι {0} είναι ελεύθερο και δεν μπορεί να γίνει μεταφορά.", _from);
              _returnMessage.Name = _errorDescription;
              _returnMessage.RPDAName = _realTableMesage.RPDAName;
              return OrderPrintingService.RCommunicator.GetMessageAsXML(_returnMessage);
            }
            _tableState = _realTableMesage.TheTransferTable.theResourceState;
            {
              // An occupied destination table is refused with a similar message.
              if ((_tableState != null) && (_tableState.theCurrentState == State.NotAvailable))
              {
                string _from = string.Format("{0}", _realTableMesage.TheTransferTable.resNumber);
                var _errorDescription = string.Format("Δεν μπορεί να γίνει μεταφόρα στο τραπέζι {0} γιατί είναι κατειλημμένο", _from);
                _returnMessage.Name = _errorDescription;
                _returnMessage.RPDAName = _realTableMesage.RPDAName;
                return OrderPrintingService.RCommunicator.GetMessageAsXML(_returnMessage);
              }
              
              
              var _orders = _realTableMesage.theTable.GetOrders();
              var _thisOccupant = _realTableMesage.theTable.currentOccupant;
              string _comments = string.Format("Μεταφορά στο Τραπέζι {0}", _realTableMesage.TheTransferTable.resNumber);
              _thisOccupant.comments = _comments;
              var objectSet = new ObjectSet();
              // Each order is renumbered to the destination table, saved, added to the destination
              // and removed from the source, in that order.
              for (int i = 0; i != _orders.Count; i++)
              {
                var _aOrder1 = _orders.GetAt((short)(i + 1));
                _aOrder1.tableNumber = _realTableMesage.TheTransferTable.resNumber;
                _aOrder1.Update();
                _realTableMesage.TheTransferTable.AddOrder(_aOrder1);
                _realTableMesage.theTable.DeleteOrder(_aOrder1);
                objectSet.Add(_aOrder1);
              }
              (_realTableMesage.theTable as ISharePersistObj).Update();
              // The success reply is built before the destination occupant's comment is written.
              // Both occupants' comments record the transfer.
              _returnMessage.Name = "Επιτυχής μεταφορά";
              _returnMessage.RPDAName = _realTableMesage.RPDAName;
              var _retVal = OrderPrintingService.RCommunicator.GetMessageAsXML(_returnMessage);
              _comments = string.Format("Μεταφορά από {0}", _realTableMesage.theTable.resNumber);
              var _destinationOccupant = _realTableMesage.TheTransferTable.currentOccupant;
              _destinationOccupant.comments = _comments;
              (_realTableMesage.TheTransferTable as ISharePersistObj).Update();
              return _retVal;
            };
          }
          // BillRequest and PartialBill reach this point and return the table's orders exported
          // for the device with the BillPerItem flag. An empty result becomes "<Main/>".
          string _result = OrderPrintingService.RCommunicator.GetExportOrdersToPDAXML(_activeTable.GetOrders(), _PDAName, _BillPerItem);
          if (_result == null || _result.Trim().Length == 0)
          {
            _result = "<Main/>";
          }
          return _result;
        }
      }


      try
      {
        // A request rooted at Table copies its data into the table with the matching number. Any
        // exception gives the reply "sd". Every other request reaching this point, including
        // unmatched message codes, gets "Register".
        if (_xmlDoc.DocumentElement.Name == "Table")
        {
          var _table = new Table(_xmlDoc);
          var _tablesSet = new RTableFactory() as IPersistentSet;
          var _tables = _tablesSet.StrSeek("WHERE resNumber = " + SqlNumber(Convert.ToString(_table.TableNumber)));
          var _activeTable = _tables.Item(1) as IRTable;

          _table.TransferData(_activeTable);
        }
      }
      catch (Exception)
      {
        return "sd";
      }
      return "Register";
    }

    /// <summary>
    /// Returns an Orders document with one LastOrder element per delivery order of the first
    /// delivery organization for the current business day. The settings record is read fresh here
    /// rather than from a cached field.
    /// </summary>
    internal string GetDeliveryOrders()
    {
      var _service = new DeliveryOrganizationFactory() as IPersistentSet;
      var _deliverySet = _service.GetPsetItemCol();
      var _deliveryColection = _deliverySet.Item(1) as IDeliveryOrganization;
      var _setAs = new RSingleAssistanceFactory() as IPersistentSet;
      var _assistanceSet = _setAs.StrSeek("WHERE SingletonObject=1");
      var _assistance = _assistanceSet.Item(1) as RSingleAssistance;

      var _today = _assistance.DayStartsAt;
      // The day runs from DayStartsAt for 24 hours. Example: 06:00 gives a window that ends at
      // 06:00 the next day.
      var _tommorow = _today + TimeSpan.FromDays(1);

      var _orders = _deliveryColection.GetOrdersWStateFrom(_today, _tommorow).GetGenericCollection().ToList<DeliveryOrder>();

      var _retDocument = XDocument.Parse( "<Orders/>");

      foreach (var item in _orders)
      {
        var _str = GetDeliveryOrderXML(item, "");
        // Each order's XML string is parsed back into an element and appended under the Orders
        // root.
        _retDocument.Root.Add(XElement.Parse(_str));
      }

      return _retDocument.ToString();
    }
    /// <summary>
    /// Builds a LastOrder element that holds the order's CodeNumber as its OrderCode.
    /// </summary>
    private string GetSendOrderXML(RMaterialOrder theLastOrder, string PDAName)
    {
      string orderID = string.Format("<LastOrder><OrderCode>{0}</OrderCode></LastOrder>", theLastOrder.CodeNumber);
      var _theLastOrderDoc = XDocument.Parse(orderID);
      foreach (var item in theLastOrder.GetOrderItems().ToList<RMaterialOrderItem>())
      {
        var _product = item.GetSaleProduct();
        var productPrice = theLastOrder.itsPriceList.GetPriceFor(_product, 0);
        var product = 0d;
        if (productPrice != null)
        {
          product = productPrice.Price;
        }
        if (product == 0)
        {
          product = _product.Price;
        }
        var amount = item.Amount;
        product = item.CalcFinal(0);
      }
      orderID = _theLastOrderDoc.ToString();
      
      return orderID;
    }
    /// <summary>
    /// Builds a LastOrder element with the order code and a Client child that describes the order's
    /// associate. The associate must be a DClient, and the address fields come from the client's
    /// first address.
    /// </summary>
    private string GetDeliveryOrderXML(DeliveryOrder theLastOrder, string PDAName)
    {
      string _orderID = string.Format("<LastOrder><OrderCode>{0}</OrderCode></LastOrder>", theLastOrder.CodeNumber);
      var _theLastOrderDoc = XDocument.Parse(_orderID);

      var _Client = theLastOrder.GetAssociate() as DClient;
      var _clientAtt = XElement.Parse("<Client/>");

      _clientAtt.SetAttributeValue("ClientName", _Client.Name);
      _clientAtt.SetAttributeValue("ClientTelephone", _Client.tel_1);
      _clientAtt.SetAttributeValue("CommentsForOrder", _Client.Comment);
      _clientAtt.SetAttributeValue("CommentsForClient", _Client.commentForClient);
      _clientAtt.SetAttributeValue("ClientComments", _Client.clientComment);
      _clientAtt.SetAttributeValue("ClientFloor", _Client.floor);
      _clientAtt.SetAttributeValue("ClientBell", _Client.bell);
      _clientAtt.SetAttributeValue("Area", _Client.Area);

      Address _address=null;

      if (_Client.GetAddress().ToList<Address>().Count > 0)
      {
        _address = _Client.GetAddress().ToList<Address>()[0];
      }
      _clientAtt.SetAttributeValue("Address", _Client.AddressName);
      if (_address != null)
      {
        // As in the DeliveryClient reply, the address's Area replaces the client's Area when an
        // address exists.
        _clientAtt.SetAttributeValue("Area", _address.Area);
        _clientAtt.SetAttributeValue("StreetNumber", _address.StreetNum);
        _clientAtt.SetAttributeValue("Street", _address.Name);
        _clientAtt.SetAttributeValue("Area", _address.Area);
        _clientAtt.SetAttributeValue("PostalCode", _address.Pc);
      }
      _clientAtt.SetAttributeValue("ClientObjectID", _Client.IntOID);
      foreach (var item in theLastOrder.GetOrderItems().ToList<RMaterialOrderItem>())
      {
        var _product = item.GetSaleProduct();
        var productPrice = theLastOrder.itsPriceList.GetPriceFor(_product, 0);
        var product = 0d;
        if (productPrice != null)
        {
          product = productPrice.Price;
        }
        if (product == 0)
        {
          product = _product.Price;
        }
        var amount = item.Amount;
        product = item.CalcFinal(0);
      }
      _theLastOrderDoc.Root.Add(_clientAtt);
      _orderID = _theLastOrderDoc.ToString();

      return _orderID;
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal. Example: it's
    /// becomes it''s. A null value is returned as null, which string.Format renders as empty text.
    /// </summary>
    private static string
    SqlText(string value)
    {
      if (value == null)
      {
        return value;
      }
      return value.Replace("'", "''");
    }

    /// <summary>
    /// Passes a value through unchanged only if it is an optional sign followed by one or more
    /// ASCII digits. Anything else gives the SQL literal NULL. Examples: "42" and "-7" pass, while
    /// "", "-" and "4a" give "NULL".
    /// </summary>
    private static string
    SqlNumber(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        return "NULL";
      }
      int _start = (value[0] == '+' || value[0] == '-') ? 1 : 0;
      // A sign with no digits after it, such as "+", is rejected as well.
      if (_start == value.Length)
      {
        return "NULL";
      }
      // Only the characters are checked, not the length, so digit strings beyond the int range
      // pass through unchanged.
      for (int i = _start; i < value.Length; i++)
      {
        if (value[i] < '0' || value[i] > '9')
        {
          return "NULL";
        }
      }
      return value;
    }
  }

}
