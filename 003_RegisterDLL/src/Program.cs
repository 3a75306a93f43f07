/*
 * Reads the current user's configured SQL Server value from the registry and, when that server's
 * host is this machine, runs a module database creator executable once per module DLL. Each run
 * gets one comma-separated argument: the DLL path, the database value, the machine database value
 * and "MSSQL". Main derives the host and instance name, checks locality through IsLocalServer and
 * MyIP, then starts the creator for four DLLs and for extra ones chosen by the instance name.
 * Register does the same for a single DLL, keeping what it reads in the static fields and finding
 * the executable through the lazily cached x86folder. GetRegistryValue does Register's reads and
 * falls back to the Wow6432Node view.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

using System.Net;
using System.Net.Sockets;

namespace RegisterDLL
{
    static class Program
    {
        /// <summary>
        /// Set by Register from the registry: DBInstance holds the full server value, Server its
        /// host part and LocalDatabase the machine database value. Main works from its own locals
        /// instead.
        /// </summary>
        static string DBInstance = "";
        static string LocalDatabase = "";
        static string Server = "";
        private static string _x86folder;
        /// <summary>
        /// Only Register assigns this, and only ever to true, when the stored flag parses to 1.
        /// </summary>
        static bool WithPassword = false;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            
            string remoteServer = "";
            string remoteDB = "";
            string remotePath = "";
            string remoteDBY = "";
            Microsoft.Win32.RegistryKey Key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\ZaldavexSoftware\\Commerce\\database");
            if (Key != null)
            {
                remoteServer = Key.GetValue("commerce") as string;
                // The null-conditional yields null when the subkey or value is absent.
                // Concatenating null adds nothing, so the third field of each argument is then
                // empty.
                remoteDBY = (Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\ZaldavexSoftware\\Commerce\\machinedatabase")?.GetValue("commerce") as string);

                remoteDB = remoteServer;
                // i is -1 when there is no backslash, so Substring(0) keeps the whole value as the
                // instance name.
                int i = remoteServer.LastIndexOf("\\");
                remoteServer = remoteServer.Substring(i + 1);
                // For "HOST\SQLEXP" this leaves remoteServer "SQLEXP" and remotePath "HOST"; a value
                // with no instance name is the host itself.
                remotePath = i < 0 ? remoteDB : remoteDB.Substring(0, i);
                // Strips any backslash left in the host, so "\\HOST\SQLEXP" splits at index 6 into
                // "\\HOST" and then becomes "HOST".
                remotePath = remotePath.Replace("\\", "");
                // The host is what gets checked for locality.
                if (IsLocalServer(remotePath))
                {
                    // These paths use the 32-bit Program Files and Common Files folders. Only the
                    // first four are always passed; the rest depend on the instance name.
                    string fciu = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86) + "\\zaldavex\\commerce\\invoice\\invoiceui.dll";
                    string osr = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86) + "\\zaldavex\\commerce\\OrderServer\\orderserver.dll";
                    string fre = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86) + "\\zaldavex\\shared\\salesappreg.dll";
                    string fexu = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86) + "\\zaldavex\\commerce\\fixexpenses\\fixexpensesui.dll";
                    string fixu = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86) + "\\arionsoftware\\commerce\\common\\service\\serviceinvui.dll";
                    string petroluiu = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\arionsoftware\\commerce\\petrolstation\\petrolsystem.dll";
                    string petrolui = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\arionsoftware\\commerce\\petrolstation\\petrolinvui.dll";
                    string reuiu = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\arionsoftware\\commerce\\restaurant\\restaurantui.dll";
                    string deuiu = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\arionsoftware\\commerce\\delivery\\deliveryui.dll";
                    string ruiu = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86) + "\\zaldavex\\shared\\retail\\retailui.dll";
                    ProcessStartInfo start = new ProcessStartInfo();

                    // The same ProcessStartInfo is reused for every run; only Arguments changes
                    // between starts.
                    start.FileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86) + "\\zaldavex\\shared\\moduledbcreator.exe";

                    // The creator receives all four fields as one argument string, in this order:
                    // DLL path, database value, machine database value, "MSSQL".
                    start.Arguments = fciu + "," + remoteDB + "," + remoteDBY + ",MSSQL";
                    start.UseShellExecute = false;
                    start.CreateNoWindow = false;
                    start.Verb = "runas"; //старт с администраторскими правами
                    Process ff = new Process();
                    // Waiting for each exit makes the runs strictly sequential, in the listed
                    // order.
                    Process.Start(start).WaitForExit();

                    start.Arguments = osr + "," + remoteDB + "," + remoteDBY + ",MSSQL";
                    Process.Start(start).WaitForExit();
                    start.Arguments = fre + "," + remoteDB + "," + remoteDBY + ",MSSQL";
                    Process.Start(start).WaitForExit();
                    start.Arguments = fexu + "," + remoteDB + "," + remoteDBY + ",MSSQL";
                    Process.Start(start).WaitForExit();
                    // The instance name is lowercased before comparing, so "MERIDIAN" matches too.
                    // The names differ, so at most one of these module groups runs.
                    if (remoteServer.ToLower() == "meridian")
                    {
                        start.Arguments = reuiu + "," + remoteDB + "," + remoteDBY + ",MSSQL";
                        Process.Start(start).WaitForExit();
                        start.Arguments = deuiu + "," + remoteDB + "," + remoteDBY + ",MSSQL";
                        ff = Process.Start(start);
                        ff.WaitForExit();
                    }
                    if (remoteServer.ToLower() == "benzina")
                    {
                        start.Arguments = petrolui + "," + remoteDB + "," + remoteDBY + ",MSSQL";
                        Process.Start(start).WaitForExit();
                        start.Arguments = petroluiu + "," + remoteDB + "," + remoteDBY + ",MSSQL";
                        Process.Start(start).WaitForExit();

                    }
                    if (remoteServer.ToLower() == "retailer")
                    {
                        start.Arguments = ruiu + "," + remoteDB + "," + remoteDBY + ",MSSQL";
                        Process.Start(start).WaitForExit();

                    }
                    if (remoteServer.ToLower() == "camping")
                    {
                        start.Arguments = fixu + "," + remoteDB + "," + remoteDBY + ",MSSQL";
                        Process.Start(start).WaitForExit();

                    }

                }
            }
        }

        /// <summary>
        /// Returns true when server equals this machine's DNS host name, ignoring case, or exactly
        /// matches the text of any of its IPv4 addresses. IPv6 addresses are skipped.
        /// </summary>
        static bool MyIP(string server)
        {
            string hostString = "?";
            IPHostEntry host;


            host = Dns.GetHostEntry(Dns.GetHostName());

            if (host.HostName.ToLower() == server.ToLower())
            {
                return true;
            }


            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    hostString = ip.ToString();
                    if (hostString == server)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// A value containing "(local)" in any letter case counts as local without a DNS lookup;
        /// anything else is decided by MyIP.
        /// </summary>
        static bool IsLocalServer(string server)
        {
            bool isLocal = false;
            if (server.ToLower().IndexOf("(local)") == -1)
            {
                if (MyIP(server.ToLower()))
                {
                    isLocal = true;
                }
                else
                {
                    isLocal = false;
                }
            }
            else
            {
                isLocal = true;
            }
            return isLocal;
        }
        /// <summary>
        /// Returns "" when the subkey is missing from both registry views. With no value name it
        /// returns the key's own name; otherwise it returns the named value as text.
        /// </summary>
        private static string GetRegistryValue(Microsoft.Win32.RegistryKey key, string subkey, string data = "")
        {
            // Opens the key writable, so the user needs write access to it.
            Microsoft.Win32.RegistryKey Key = key.OpenSubKey(subkey, true);

            if (Key == null)
            {
                // Inserts Wow6432Node after the first backslash, so "Software\A\B" becomes
                // "Software\Wow6432Node\A\B".
                Key = key.OpenSubKey(subkey.Insert(subkey.IndexOf(@"\") + 1, @"Wow6432Node\"), true);
            }


            if (Key == null)
            {
                return "";
            }
            String result;
            if (!String.IsNullOrEmpty(data))
            {
                result = (Key.GetValue(data)) as String;
                // Non-string data such as a DWORD 1 becomes "1". A missing value gives
                // Convert.ToInt32(null), which is 0, so the result is "0".
                if (result == null)
                    result = Convert.ToInt32(Key.GetValue(data)).ToString();
            }

            else
            {
                // RegistryKey.ToString gives the key's full name, including its root hive.
                result = Key.ToString();
            }

            Key.Close();
            return result;
        }
        /// <summary>
        /// Path of the 32-bit program folder: ProgramFiles(x86) on a 64-bit OS, ProgramFiles
        /// otherwise.
        /// </summary>
        private static string x86folder
        {
            get
            {
                // The path is cached after the first non-empty read. If the variable is missing,
                // it stays null and is read again on each access.
                if (string.IsNullOrEmpty(_x86folder))
                {
                    // загружаем путь x86 программ только если требуется
                    if (Environment.Is64BitOperatingSystem)
                    {
                        _x86folder = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                    }
                    else
                    {
                        _x86folder = Environment.GetEnvironmentVariable("ProgramFiles");
                    }
                }

                return _x86folder;
            }
        }
        /// <summary>
        /// Starts the creator for one DLL, but only when the host of the configured server is this
        /// machine.
        /// </summary>
        static void Register(string DllToRegister)
        {


            Microsoft.Win32.RegistryKey Key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\ZaldavexSoftware\\Commerce\\database");
            if (Key != null)
            {
                // Registry value names are case-insensitive, so "COMMERCE" reads the same value
                // Main reads as "commerce".
                DBInstance = GetRegistryValue(Microsoft.Win32.Registry.CurrentUser, @"Software\ZaldavexSoftware\Commerce\database", "COMMERCE");
                var withPasswordStr = GetRegistryValue(Microsoft.Win32.Registry.CurrentUser, @"Software\ZaldavexSoftware\Commerce\database", "WithPassword");
                // Server is the part before the first backslash, so "HOST\SQLEXP" gives "HOST"; with
                // no backslash it is the whole value.
                Server = DBInstance.Split('\\')[0];

                int valueBit = 0;
                // TryParse leaves 0 on failure, so any text other than "1", including the ""
                // returned for a missing key, leaves WithPassword as it was.
                int.TryParse(withPasswordStr, out valueBit);

                if (valueBit == 1)
                    WithPassword = true;
            }

            if (Key != null)
                Key.Close();
            // Key is used only to test that the subkey exists; GetRegistryValue opens its own
            // handle to read the value.
            Key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\ZaldavexSoftware\\Commerce\\MachineDatabase");
            if (Key != null)
            {
                LocalDatabase = GetRegistryValue(Microsoft.Win32.Registry.CurrentUser, @"Software\ZaldavexSoftware\Commerce\MachineDatabase", "COMMERCE");
            }

            if (Key != null)
                Key.Close();


            string DLT = x86folder + "\\Common Files\\Zaldavex\\shared\\moduledbcreator.exe";

            // The locality check comes after the registry reads, so the static fields are
            // refreshed even when nothing is started.
            if (!IsLocalServer(Server))
            {
                return;
            }

            ProcessStartInfo start = new ProcessStartInfo();

            // The argument has the same four-field layout that Main builds.
            start.Arguments = DllToRegister + "," + DBInstance + "," + LocalDatabase + ",MSSQL";
            start.FileName = DLT;
            start.UseShellExecute = false;
            start.WindowStyle = ProcessWindowStyle.Normal;
            start.CreateNoWindow = false;
            start.WorkingDirectory = x86folder + "\\Common Files\\Zaldavex\\shared\\";

            //Если это Vista, win7, win8 то запускаем по другому
            if (Environment.OSVersion.Version.Major >= 6)
            {
                // The runas verb only takes effect through shell execute. On Windows version 6 and
                // later it triggers the elevation prompt.
                start.UseShellExecute = true;
                start.Verb = "runas"; //старт с администраторскими правами
            }
            else
            {
                start.UseShellExecute = false;
            }
            //и запускаем процесс
            Process ff = Process.Start(start);
            // Blocks until the creator exits, so Register returns only after its run is finished.
            ff.WaitForExit();
        }
    }
}
