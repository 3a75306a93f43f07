// Stand-in for the application registry and print engine of the business-object server
// (SALESAPPREGLib, PRINTENGINELib), and for DBmanipulator, which opens the database: here the
// data file.
using System;
using System.IO;
using PRESISTENTCOMLib;

namespace PRESISTENTCOMLib
{
    public class DBmanipulator
    {
        public string ApplicationName { get; set; }

        /// <summary>
        /// Opens the database: loads the objects of the data file at path, relative to the
        /// program's folder.
        /// </summary>
        public void SetDbPath(string name, string path, string user, string password, string provider)
        {
            Store.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
        }
    }
}

namespace SALESAPPREGLib
{
    public class SalesGenInfo : PersistObj
    {
        public int SalePriceWithVat { get; set; }
    }

    public class SalesGenInfoFactory : PersistentSet<SalesGenInfo>
    {
    }
}

namespace PRINTENGINELib
{
    public class PrintManipulator
    {
        public string ReportFolder { get; set; }
    }
}
