// Stand-in for the order classes of the business-object server (ORDERSERVERLib): orders and their
// items with totals and VAT, products, prices, clients and the sales department.
using System.Collections.Generic;
using System.Linq;
using ACCOUNTABILITYCLASSESLib;
using PRESISTENTCOMLib;

namespace ORDERSERVERLib
{
    public class Order : PersistObj, IOrder
    {
    }

    public class MaterialOrder : Order, IMaterialOrder
    {
        private readonly ObjectSet<OrderItem> items = new ObjectSet<OrderItem>();
        private IFinanceParty associate;

        public object DateIn { get; set; }

        public double Total { get; set; }

        public int AddOrderItem(OrderItem The_OrderItem)
        {
            items.Add(The_OrderItem);
            ((MaterialOrderItem)The_OrderItem).RoleBObj = this;
            return 0;
        }

        public int DeleteOrderItem(OrderItem The_OrderItem)
        {
            items.Remove(The_OrderItem);
            return 0;
        }

        public IPsetItemCol GetOrderItems()
        {
            return new ObjectSet(items.All<object>());
        }

        internal IEnumerable<T> ItemsOf<T>()
        {
            return items.All<T>();
        }

        public double GetTotalCost(int ReCalculate)
        {
            Total = items.All<MaterialOrderItem>().Sum(item => item.CalcFinal(0));
            return Total;
        }

        public double GetTotalVat()
        {
            return items.All<MaterialOrderItem>().Sum(item => item.CalcFinal(0) * item.vat / 100.0);
        }

        public void PutAssociate(IFinanceParty theAssociate)
        {
            associate = theAssociate;
        }

        public object GetAssociate()
        {
            return associate;
        }

        protected internal override void Attach(PersistObj child)
        {
            AddOrderItem((OrderItem)child);
        }

        internal Client Associate
        {
            set { associate = value; }
        }
    }

    public class MaterialOrderCollection : ObjectSet<MaterialOrder>
    {
    }

    public class OrderItem : PersistObj
    {
    }

    public class MaterialOrderItem : OrderItem
    {
        public double Price { get; set; }

        public double Amount { get; set; }

        public double vat { get; set; }

        public int ForSale { get; set; }

        public string DataSrteam { get; set; }

        /// <summary>
        /// The product of the item.
        /// </summary>
        public SaleProduct RoleAObj { get; set; }

        /// <summary>
        /// The order of the item.
        /// </summary>
        public MaterialOrder RoleBObj { get; set; }

        public void PutSaleProduct(SaleProduct product)
        {
            RoleAObj = product;
        }

        public SaleProduct GetSaleProduct()
        {
            return RoleAObj;
        }

        public double CalcFinal(int option)
        {
            return Price * Amount;
        }
    }

    public class SaleProduct : PersistObj, ISaleProduct
    {
        public double Price { get; set; }

        public double Amount { get; set; }

        public VatCategory vat { get; set; }

        public string Code { get; set; }

        public string BarCode { get; set; }
    }

    public class VatCategory : PersistObj
    {
        public double VatPerc { get; set; }

        public int CashierSection { get; set; }
    }

    public class ProductPrice : PersistObj
    {
        public double Price { get; set; }

        internal SaleProduct Product { get; set; }
    }

    public class Address : PersistObj
    {
        public int HeadQuarter { get; set; }

        public string Area { get; set; }

        public string StreetNum { get; set; }

        public string Pc { get; set; }
    }

    public class Profession : PersistObj
    {
    }

    public class Client : PersistObj, IFinanceParty
    {
        private readonly ObjectSet<Address> addresses = new ObjectSet<Address>();
        private readonly ObjectSet<Order> orders = new ObjectSet<Order>();

        public string AddressName { get; set; }

        public string tel_1 { get; set; }

        public string Email { get; set; }

        public string afm { get; set; }

        public Profession Profession { get; set; }

        public ObjectSet GetAddress()
        {
            return addresses;
        }

        public void AddAddress(Address address)
        {
            addresses.Add(address);
        }

        /// <summary>
        /// Adds the order to the client's orders; the client becomes the order's associate.
        /// </summary>
        public void AddOrder(Order order)
        {
            orders.Add(order);
            var materialOrder = order as MaterialOrder;
            if (materialOrder != null)
            {
                materialOrder.PutAssociate(this);
            }
        }

        protected internal override void Attach(PersistObj child)
        {
            AddAddress((Address)child);
        }
    }

    /// <summary>
    /// The sales department: its orders, and the search of products and clients.
    /// </summary>
    public class SalesDepartment : PersistObj
    {
        private readonly ObjectSet<Order> orders = new ObjectSet<Order>();

        public ObjectSet FindProduct(string where)
        {
            return PersistentSet<SaleProduct>.Seek(Store.All<SaleProduct>(), where);
        }

        public ObjectSet FindClient(string where)
        {
            return PersistentSet<Client>.Seek(Store.All<Client>(), where);
        }

        public void AddOrder(Order order)
        {
            orders.Add(order);
        }
    }

    public class SalesDepartmentFactory : PersistentSet<SalesDepartment>
    {
    }
}
