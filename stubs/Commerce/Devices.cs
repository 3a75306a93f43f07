// Stand-ins for the devices and host parts that the business-object server drives: printers
// (PrintManager), the receipt dialog (RESTAURANTUILib.RestAlpDlg), the delivery screen
// (DELIVERYUILib.DOrderUIManager) and the job activators (JOBSLib). They do not print or run
// anything: they write to standard output what they are asked to do.
using System;
using System.Globalization;
using System.Linq;
using ORDERSERVERLib;
using PRESISTENTCOMLib;
using RESTAURANTLib;

namespace RESTAURANTLib
{
    public class PrintManager
    {
        public void PrintOrderInTotal(RMaterialOrder order, int preview, string printer, string kind)
        {
            Print(printer, kind + " order " + order.CodeNumber + Table(order), order.ItemsOf<RMaterialOrderItem>().ToArray());
        }

        public void PrintToProductionPlaces(ObjectSet orders, string kind)
        {
            foreach (RMaterialOrder order in orders.All<RMaterialOrder>())
            {
                foreach (var place in order.ItemsOf<RMaterialOrderItem>().GroupBy(item => item.GetProductionPlace()))
                {
                    Print(place.Key == null ? "" : place.Key.Printer, kind + " order " + order.CodeNumber + Table(order) + " for " + (place.Key == null ? "" : place.Key.Name), place.ToArray());
                }
            }
        }

        public void PrintBill(RMaterialOrder order, RMatOrdItemCollection items, int preview, string printer, string kind)
        {
            Print(printer, (preview != 0 ? "preview of the " : "") + "bill" + Table(order) + ", total " + order.Total.ToString("0.00", CultureInfo.InvariantCulture), items.All<RMaterialOrderItem>().ToArray());
        }

        private static string Table(RMaterialOrder order)
        {
            return order.tableNumber != 0 ? " of table " + order.tableNumber : "";
        }

        internal static void Print(string printer, string what, RMaterialOrderItem[] items)
        {
            Console.WriteLine("printer {0}: {1}: {2}", printer, what, string.Join("; ", items.Select(item =>
                item.Amount.ToString(CultureInfo.InvariantCulture) + " x " + item.Name + string.Concat(item.theIngredAccompColl.All<RIngredAccompProd>().Select(ingredient => " +" + ingredient.Name + "(" + ingredient.QuantCode + ")")))));
        }
    }
}

namespace RESTAURANTUILib
{
    public interface IRestAlpDlg
    {
        void PrintReceiptToTable(ObjectSet orders, int tableNumber);
    }

    public class RestAlpDlg : IRestAlpDlg
    {
        public void PrintReceiptToTable(ObjectSet orders, int tableNumber)
        {
            foreach (RMaterialOrder order in orders.All<RMaterialOrder>())
            {
                PrintManager.Print("receipt", "receipt of order " + order.CodeNumber + " of table " + tableNumber, order.ItemsOf<RMaterialOrderItem>().ToArray());
            }
        }
    }
}

namespace DELIVERYUILib
{
    public class DOrderUIManager
    {
        public void EraseOrder(object order)
        {
            Console.WriteLine("delivery screen: erased order {0}", ((RMaterialOrder)order).CodeNumber);
        }
    }
}

namespace JOBSLib
{
    public class JobActivator : PersistObj, IJobActivator, IJob
    {
        public int Priority { get; set; }

        public void Run()
        {
            Console.WriteLine("job {0}: runs", Name);
        }

        public void Stop()
        {
            Console.WriteLine("job {0}: stops", Name);
        }
    }

    public class JobActivatorFactory : PersistentSet<JobActivator>
    {
    }
}
