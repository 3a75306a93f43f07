using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests
{
    public class RegisterDLLTests
    {
        // Runs RegisterDLL's Main with the shared database server given. Common Program Files is ""
        // on mono, and it starts the creator's path only where it is both a file of that literal name
        // in the working folder and /zaldavex/shared/moduledbcreator.exe: for the run both are a
        // script that writes the request it was given. Returns the requests, a line each, or null when
        // none. A null machine database leaves its key out.
        private static string RunWithServer(string sharedServer, string machineDatabase = "LocalCommerce")
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\ZaldavexSoftware\Commerce\database"))
            {
                key.SetValue("commerce", sharedServer);
            }
            Registry.CurrentUser.DeleteSubKey(@"Software\ZaldavexSoftware\Commerce\machinedatabase", false);
            if (machineDatabase != null)
            {
                using (var key = Registry.CurrentUser.CreateSubKey(@"Software\ZaldavexSoftware\Commerce\machinedatabase"))
                {
                    key.SetValue("commerce", machineDatabase);
                }
            }
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            const string creator = "/zaldavex/shared/moduledbcreator.exe";
            Directory.CreateDirectory(Path.GetDirectoryName(creator));
            bool installed = File.Exists(creator);
            if (installed)
            {
                File.Move(creator, creator + ".saved");
            }
            string literalCreator = Path.Combine(folder, @"\zaldavex\shared\moduledbcreator.exe");
            foreach (string script in new[] { creator, literalCreator })
            {
                File.WriteAllText(script, "#!/bin/sh\nprintf '%s\\n' \"$*\" >> request.txt\n");
                Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            }
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            try
            {
                Assembly.Load("RegisterDLL").GetType("RegisterDLL.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
                File.Delete(creator);
                if (installed)
                {
                    File.Move(creator + ".saved", creator);
                }
            }
            string request = Path.Combine(folder, "request.txt");
            return File.Exists(request) ? File.ReadAllText(request).Trim() : null;
        }

        [Fact]
        public void LocalDeliveryServerStartsTheCreatorForEachModuleOfTheDeliveryInstall()
        {
            string[] modules =
            {
                @"\zaldavex\commerce\invoice\invoiceui.dll", @"\zaldavex\commerce\OrderServer\orderserver.dll",
                @"\zaldavex\shared\salesappreg.dll", @"\zaldavex\commerce\fixexpenses\fixexpensesui.dll",
                @"\arionsoftware\commerce\restaurant\restaurantui.dll", @"\arionsoftware\commerce\delivery\deliveryui.dll",
            };
            // Mono parses the command line as a shell would: the backslashes do not reach the creator.
            string expected = string.Join("\n", Array.ConvertAll(modules, module => module + @",(local)\MERIDIAN,LocalCommerce,MSSQL"));
            Assert.Equal(expected.Replace(@"\", ""), RunWithServer(@"(local)\MERIDIAN"));
        }

        [Fact]
        public void OnlyAServerOnThisMachineStartsTheCreator()
        {
            Assert.Null(RunWithServer(@"OTHERHOST\MERIDIAN"));
            string host = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).HostName;
            Assert.EndsWith(",LocalCommerce,MSSQL", RunWithServer(host + @"\MERIDIAN"));
        }

        [Fact]
        public void MissingMachineDatabaseLeavesTheLocalDatabaseEmpty()
        {
            Assert.EndsWith("deliveryui.dll,(local)MERIDIAN,,MSSQL", RunWithServer(@"(local)\MERIDIAN", null));
        }
    }
}
