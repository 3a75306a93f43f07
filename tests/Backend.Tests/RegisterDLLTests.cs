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
        // script that writes the request it was given. Returns the request, or null when none.
        private static string RunWithServer(string sharedServer)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\ZaldavexSoftware\Commerce\database"))
            {
                key.SetValue("commerce", sharedServer);
            }
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\ZaldavexSoftware\Commerce\machinedatabase"))
            {
                key.SetValue("commerce", "LocalCommerce");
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
                File.WriteAllText(script, "#!/bin/sh\nprintf '%s\\n' \"$*\" > request.txt\n");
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
        public void LocalDeliveryServerStartsTheCreatorForTheDeliveryModule()
        {
            // Mono parses the command line as a shell would: the backslashes do not reach the creator.
            Assert.Equal(@"\arionsoftware\commerce\delivery\deliveryui.dll,(local)\MERIDIAN,LocalCommerce,MSSQL".Replace(@"\", ""), RunWithServer(@"(local)\MERIDIAN"));
        }

        [Fact]
        public void ServerOnAnotherMachineStartsNothing()
        {
            Assert.Null(RunWithServer(@"OTHERHOST\MERIDIAN"));
        }
    }
}
