/*
 * Implements a per-machine licence lock. A hardware fingerprint read through WMI is mixed with a
 * lock identifier, reduced to a CRC32 decimal string and scrambled into a lock code, and
 * scrambling that code once more yields the unlock key that UnLock compares against. Unlock keys
 * and the version that last unlocked are kept per Windows user in the registry. The static
 * constructor first downloads an XML file naming the service URL, and the lazily built WCF clients
 * are addressed from that URL. LoadAppsLocks builds one Locker per version the policy service
 * reports and picks the current one, while IsLocked asks the registration service for a key and
 * falls back to the stored one.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using System.Collections.Generic;
using System;
using System.Net.Cache;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ServiceModel;
using Microsoft.Win32;
using System.Management;
using SoftwareLock.AppPolicyInfoService;
using SoftwareLock.AppRegistrationService;
using System.ServiceModel.Channels;
namespace SoftwareLock
{
    // Interface
    [Guid("A225AC73-8F96-47CE-82CE-2CB2D476FD48")]
    internal interface ILocker
    {
        /// <summary>
        /// Answers whether the machine is still locked for this application.
        /// </summary>
        bool IsLocked();

        /// <summary>
        /// Takes a candidate key and returns whether it matches this machine.
        /// </summary>
        bool UnLock(string unLockKey);

        /// <summary>
        /// Returns the code a user passes on to obtain an unlock key.
        /// </summary>
        string GetLockCode();
    }

    /// <summary>
    ///  The GUID needs to be changed for a new product
    /// </summary>
    [Guid("A89BEF12-80CB-4626-A70D-5F9B6E26769D"),
    ComSourceInterfaces(typeof(ILocker)),
    ClassInterface(ClassInterfaceType.None)]
    public class Locker
    {
        public static List<Locker> AppsLocks = new List<Locker>();

        /// <summary>
        /// Set by LoadAppsLocks; its string form is the registry subkey where UnLock records the
        /// current version and where LoadAppsLocks reads it back.
        /// </summary>
        internal static Guid ProductGuid;
        /// <summary>
        /// Shared by all instances: the locker whose key last matched in UnLock, or the one
        /// LoadAppsLocks selected.
        /// </summary>
        private static Locker _CurrentAppLocker = null;
        //  Company
       
        string Company = null;
        string Product = null;
        /// <summary>
        /// Appended to LocksKey as the registry subkey holding this application's unlock key.
        /// </summary>
        public readonly string AppID;       // Application GUID

        /// <summary>
        /// Only the constructor that takes isRent appends to this list, and LoadAppsLocks replaces
        /// the whole list.
        /// </summary>
        public static List<Locker> AppLockers = new List<Locker>();        // Per application VersionID and LockID
        public string ApplicationName;
        public NativeLock[] NativeLocks;
        public bool IsRent = false;
        /// <summary>
        /// While false, UnLock persists a non-blank key and BuildLockKey applies its digit shift;
        /// when true, neither happens.
        /// </summary>
        public bool OldLock = false;

        public static Locker CurrentAppLocker
        {
            get { return _CurrentAppLocker; }
            set { _CurrentAppLocker = value; }
        }

        /// <summary>
        /// Runs once before Locker is first used, so ServerURL is filled, or stays null on failure,
        /// before any service client is built.
        /// </summary>
        static Locker()
        {
            GetServerConnectionData();
        }
        public override String ToString()
        {
            return ApplicationName;
        }

        /// <summary>
        /// Holds a single space until the constructor replaces it with the registry value or "".
        /// </summary>
        public string UnLockKey = " ";
        /// <summary>
        /// Cache for GetComputerSid; once it is non-blank, WMI is not queried again in this
        /// process.
        /// </summary>
        static string DeviceID = null;
        string _VersionID;     // Per application. A new VersionID per application when the application is upgraded
        string _LockID;        // Per vendor
        static IAppPolicyInfo _AppPolicyInfoService = null;

        /// <summary>
        /// Per-instance client, created on first use by AppRegistrationService.
        /// </summary>
        IAppRegistration _AppRegistrationService = null;

        /// <summary>
        /// Each instance has its own CRC helper, initialised for CRC32 in the constructor before
        /// GetLockCode uses it.
        /// </summary>
        private CRCTool CRCTool = new CRCTool();

        internal static string _ServerURL = null;
        /// <summary>
        /// Both are assigned only by GetServerConnectionData.
        /// </summary>
        internal static string _RegistraitionPage = null;
        /// <summary>
        /// Builds a lock without adding it to AppLockers, then reads any key stored earlier from
        /// the registry so a machine unlocked before keeps its key across runs.
        /// </summary>
        public Locker(string company, string versionID, string appID, string applicationName, NativeLock[] nativeLocks)
        {
            NativeLocks = nativeLocks;
            _VersionID = versionID;
            ApplicationName = applicationName;
            // Every locker uses this same LockID; it feeds the byte mixing in GetLockCode and the
            // start positions for BuildLockKey.
            string lockID = "{A842D6E4-E648-4435-A017-205DA387171E}";
            AppID = appID;
            Company = company;
            LockID = lockID;
            CRCTool.Init(CRCTool.CRCCode.CRC32);
            UnLockKey = GetUnlockKey(appID, lockID);
            // GetUnlockKey yields null when the subkey exists but holds no string value named
            // lockID; this keeps UnLockKey non-null.
            if (UnLockKey == null)
            {
                UnLockKey = "";
            }
        }
        /// <summary>
        /// Same as the other constructor plus the rent flag, and it appends itself to AppLockers
        /// before reading the stored key.
        /// </summary>
        public Locker(string company, string versionID, string appID, string applicationName, bool isRent, NativeLock[] nativeLocks)
        {
            NativeLocks = nativeLocks;
            _VersionID = versionID;
            IsRent = isRent;
            ApplicationName = applicationName;
            string lockID = "{A842D6E4-E648-4435-A017-205DA387171E}";
            AppID = appID;
            Company = company;
            LockID = lockID;
            CRCTool.Init(CRCTool.CRCCode.CRC32);
            AppLockers.Add(this);
            UnLockKey = GetUnlockKey(appID, lockID);
            if (UnLockKey == null)
            {
                UnLockKey = "";
            }
        }


        /// <summary>
        /// Relative to HKEY_CURRENT_USER, so stored keys are per Windows user; an appID or product
        /// GUID string is appended as the subkey name.
        /// </summary>
        private const string LocksKey = @"Software\ZaldavexSoftware\Locks\";

        /// <summary>
        /// Reads value lockID from the appID subkey: "" when the subkey is missing, null when the
        /// value is missing or not a string. GetCurrentLock reuses it with the value name
        /// CurrentLock.
        /// </summary>
        public static string GetUnlockKey(string appID, string lockID)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(LocksKey + appID))
            {
                return key == null ? "" : key.GetValue(lockID) as string;
            }
        }


        /// <summary>
        /// Creates the subkey if needed and records which VersionID last unlocked; UnLock passes
        /// the product GUID string as appID.
        /// </summary>
        public static void SetCurrentLock(string appID, string lockID)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(LocksKey + appID))
            {
                key.SetValue("CurrentLock", lockID);
            }
        }

        public static string GetCurrentLock(string appID)
        {
            return GetUnlockKey(appID, "CurrentLock");
        }

        /// <summary>
        /// Writes the same subkey and value name that GetUnlockKey reads, so the constructor finds
        /// the key on the next run.
        /// </summary>
        private void SetUnlockKey(string appID, string lockID, string unLockKey)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(LocksKey + appID))
            {
                key.SetValue(lockID, unLockKey);
            }
        }

        /// <summary>
        /// Recomputes the expected key from this machine's lock code and compares it, ignoring case
        /// and surrounding spaces. A non-blank key is saved before the check, even if it then fails
        /// to match.
        /// </summary>
        public bool UnLock(string unLockKey)
        {
            if (OldLock == false)
            {
                // Null or blank keys are not written, so a lookup that returns nothing does not
                // overwrite a stored key.
                if (unLockKey != null && unLockKey.Trim().Length > 0)
                {
                    SetUnlockKey(AppID, LockID, unLockKey);
                }
            }
            
            UnLockKey = unLockKey;
            string prodSNBuffer;
            // The lock code has already been through BuildLockKey once; it is scrambled a second
            // time below to form the key.
            prodSNBuffer = GetLockCode();
            int n;
            n = prodSNBuffer.Length;
            int iS = 0;
            string idBuff = LockID;
            // Sums digits until one is left: the first pass adds the hex values of the first n
            // LockID characters, n being the lock code length, and characters that throw in
            // Convert are skipped. Example: a first sum of 57 gives "57", then 5 + 7 = 12, then 1
            // + 2 = 3, so iS = 3.
            while (n > 1)
            {
                iS = 0;
                for (int k = 0; k != n; k++)
                {
                    try
                    {
                        iS += Convert.ToInt32(idBuff.Substring(k, 1), 16);
                    }
                    catch (Exception exc)
                    {
                    }
                }
                idBuff = iS.ToString();
                n = idBuff.Length;
            }
            // iS ends at most 9, and the lock code has at least ten characters, so this branch
            // leaves iS unchanged for codes from GetLockCode.
            if (iS > prodSNBuffer.Length - 1)
            {
                iS = iS - prodSNBuffer.Length;
            }
            BuildLockKey(ref prodSNBuffer, iS, OldLock);

            // On a match the product's current version is recorded so LoadAppsLocks selects this
            // locker on the next load.
            if (unLockKey != null && prodSNBuffer.Trim().ToLower() == unLockKey.Trim().ToLower())
            {
                // Concatenating with "" calls ProductGuid.ToString(), giving the same subkey
                // string LoadAppsLocks passes to GetCurrentLock.
                SetCurrentLock("" + ProductGuid, VersionID);

                _CurrentAppLocker = this;
                return true;
            }
            return false;

        }

        /// <summary>
        /// Returns true while the machine is not unlocked. A key obtained from the server replaces
        /// UnLockKey and goes through UnLock, which also stores it in the registry when it is
        /// non-blank.
        /// </summary>
        public bool IsLocked()
        {
            try
            {
                string deviceID = GetLockCode();
                string webDeviceID = GetWebDeviceID();
                var unlockkey = AppRegistrationService.GetRegistrationNumber(deviceID, webDeviceID, AppID);
                this.UnLockKey = unlockkey;
                return !UnLock(unlockkey);
            }
            catch (Exception)
            {
            }
            // Reached when any step above throws, such as a null ServerURL, a network error or a
            // service fault; the key read from the registry or set earlier is checked instead.
            return !UnLock(UnLockKey);
        }

        /// <summary>
        /// Returns the cached hardware string from GetComputerSid.
        /// </summary>
        public static string GetDeviceID()
        {
            return GetComputerSid().ToString();
        }

        public static string GetWebDeviceID()
        {
            return GetComputerSid().ToString().Replace("-", "");
        }
        /// <summary>
        /// Concatenates, in order, processor IDs, baseboard serials, BIOS serials and the system
        /// disk serial, each as hex bytes of its UTF-8 text, and a query that throws adds nothing.
        /// Example: a serial "AB" becomes "41-42" from BitConverter and "4142" once the dashes are
        /// removed.
        /// </summary>
        public static String GetComputerSid()
        {
            // Because of this cache, hardware changes are not seen until the process restarts.
            if (!string.IsNullOrWhiteSpace(DeviceID))
                return DeviceID;

            String result = null;
            String s = null;
            ManagementObjectCollection processors = null;
            ManagementObjectSearcher searcher = null;

            try
            {
                searcher = new ManagementObjectSearcher("Select * From Win32_processor");
                processors = searcher.Get();

                foreach (ManagementObject processor in processors)
                {
                    s = BitConverter.ToString(Encoding.UTF8.GetBytes(processor["ProcessorID"].ToString().Trim()));

                    result += s;
                    Console.WriteLine(s);

                }
            }
            catch (Exception exc)
            {
            }

            try
            {
                searcher = new ManagementObjectSearcher("Select * From Win32_BaseBoard");
                processors = searcher.Get();

                foreach (ManagementObject processor in processors)
                {
                    s = BitConverter.ToString(Encoding.UTF8.GetBytes(processor["SerialNumber"].ToString().Trim()));

                    result += s;
                    Console.WriteLine(s);

                }
            }
            catch (Exception exc)
            {
            }

            try
            {
                searcher = new ManagementObjectSearcher("Select * From Win32_BIOS");
                processors = searcher.Get();

                foreach (ManagementObject processor in processors)
                {
                    s = BitConverter.ToString(Encoding.UTF8.GetBytes(processor["SerialNumber"].ToString().Trim()));

                    result += s;
                    Console.WriteLine(s);

                }
            }
            catch (Exception exc)
            {
            }
            String HDSerial = "";
            try
            {
                HDSerial = GetHardSerial();
                result += HDSerial;
            }
            catch (Exception exc)
            {
            }
            result = result.Replace("-", "");
            DeviceID = result;
            return result;
        }
        /// <summary>
        /// Reads the single character after "Harddisk" in the Win32_OperatingSystem Name value as a
        /// disk index, then takes the serial of the Win32_PhysicalMedia related to that
        /// Win32_DiskDrive. When several media match, the last one wins, and exceptions propagate
        /// to GetComputerSid.
        /// </summary>
        public static String GetHardSerial()
        {
            ManagementObjectSearcher os = new ManagementObjectSearcher("Select * from Win32_OperatingSystem");
            String osInfo = "";
            String hardSerial = "";
            foreach (ManagementObject envVar in os.Get())
            {
                osInfo = envVar["Name"].ToString();
            }
            int iS = osInfo.IndexOf("Harddisk") + 8;
            int DeviceIndex = Convert.ToInt16(osInfo.Substring(iS, 1));
            os = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive WHERE Index=" + DeviceIndex);
            foreach (ManagementObject disk in os.Get())
            {
                foreach (ManagementObject physical_disk in disk.GetRelated("Win32_PhysicalMedia"))
                {
                    hardSerial = BitConverter.ToString(Encoding.UTF8.GetBytes(physical_disk["SerialNumber"].ToString().Trim()));
                }
            }
            return hardSerial;
        }

        /// <summary>
        /// Returns Manufacturer:SerialNumber for each Win32_BIOS entry, with the entries joined
        /// without a separator.
        /// </summary>
        static string UniqueMachineId()
        {
            StringBuilder id = new StringBuilder();

            string query = "SELECT * FROM Win32_BIOS";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);

            foreach (ManagementObject mo in searcher.Get())
            {
                object o = mo["Manufacturer"];
                id.Append(Convert.ToString(o));
                id.Append(':');
                o = mo["SerialNumber"];
                id.Append(Convert.ToString(o));
            }

            return id.ToString();
        }
        /// <summary>
        /// Overwrites four fingerprint bytes with LockID characters, takes the CRC of the result in
        /// decimal, left-pads it with zeros to at least ten digits, then scrambles it with
        /// BuildLockKey from a start position derived from LockID. Example: a CRC of 123456 becomes
        /// "0000123456" before scrambling.
        /// </summary>
        public string GetLockCode()
        {
            int iS;
            string deviceIDBuff = GetDeviceID();
            byte[] deviceIDByte = Encoding.ASCII.GetBytes(deviceIDBuff);

            byte[] lockIDByte = Encoding.ASCII.GetBytes(LockID);

            // Positions 1, 6, 12 and 18 are replaced, so the fingerprint needs at least 19 bytes
            // and LockID at least 30.
            deviceIDByte[1] = lockIDByte[1];
            deviceIDByte[6] = lockIDByte[8];
            deviceIDByte[12] = lockIDByte[17];
            deviceIDByte[18] = lockIDByte[29];

            UInt64 crc = CRCTool.crctablefast(deviceIDByte);
            deviceIDBuff = crc.ToString();
            for (; deviceIDBuff.Length < 10; )
            {
                deviceIDBuff = "0" + deviceIDBuff;
            }
            int n;
            n = deviceIDBuff.Length;
            iS = 0;
            string idBuff = LockID;
            // The same digit-sum reduction as in UnLock, except that braces and dashes are skipped
            // by an explicit test rather than a caught exception.
            while (n > 1)
            {
                iS = 0;
                for (int k = 0; k != n; k++)
                {
                    try
                    {
                        if (idBuff.Substring(k, 1) != "{" && idBuff.Substring(k, 1) != "}" && idBuff.Substring(k, 1) != "-") { iS += Convert.ToInt32(idBuff.Substring(k, 1), 16); }
                    }
                    catch (Exception exc)
                    {
                    }
                }
                idBuff = iS.ToString();
                n = idBuff.Length;
            }
            if (iS > deviceIDBuff.Length - 1)
            {
                iS = iS - deviceIDBuff.Length;
            }
            BuildLockKey(ref deviceIDBuff, iS, OldLock);


            return deviceIDBuff;

        }

        public string VersionID
        {
            get { return _VersionID; }
            set { _VersionID = value; }
        }

        public string LockID
        {
            get { return _LockID; }
            set { _LockID = value; }
        }

        /// <summary>
        /// Downloads the server description, trying the second address when the first request
        /// throws, and sets _ServerURL and _RegistraitionPage from the MobileRegistration element.
        /// On any failure they keep their previous values, which are null on the first run.
        /// </summary>
        public static void GetServerConnectionData()
        {
            try
            {
                WebResponse webResponse = null;
                // Validate remote certificate
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                    (RemoteCertificateValidationCallback)Delegate.Combine(System.Net.ServicePointManager.ServerCertificateValidationCallback, new RemoteCertificateValidationCallback(ValidateRemoteCertificate));
                // Sets TLS 1.2 for later HttpWebRequest connections in the process; a failure to
                // set it is ignored.
                try
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                }
                catch (Exception exc)
                {
                }
                try
                {
                    Uri Url1 = new Uri("https://www.vendor.example/apps/AppRegistrationServer.xml");
                    HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(Url1);
                    webResponse = webrequest.GetResponse();
                }
                catch (Exception exc)
                {
                    Uri Url1 = new Uri("https://mirror.vendor.example/applications/apps/AppRegistrationServer.xml");
                    HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(Url1);
                    webResponse = webrequest.GetResponse();
                }

                try
                {
                    using (StreamReader read = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.GetEncoding("utf-8")))
                    {
                        char[] chars = new char[20];
                        string textStr = null;

                        // Reads the whole body in 20-character chunks. An empty body leaves
                        // textStr null, so the next step throws and the surrounding catch absorbs
                        // it.
                        int lineChars = read.Read(chars, 0, 20);
                        while (lineChars > 0)
                        {
                            textStr += new string(chars, 0, lineChars);
                            lineChars = read.Read(chars, 0, 20);
                        }

                        // Drops anything before the first '<' so XDocument.Parse starts at markup.
                        textStr = textStr.Substring(textStr.IndexOf("<"), textStr.Length - textStr.IndexOf("<"));
                        XDocument doc = XDocument.Parse(CorrectXml(textStr));

                        // _ServerURL is assigned before RegistraitionPage is read, so a missing
                        // RegistraitionPage attribute still leaves the URL set.
                        _ServerURL = doc.Root.Element("MobileRegistration").Attribute("ServiceUrl").Value;
                        _RegistraitionPage = doc.Root.Element("MobileRegistration").Attribute("RegistraitionPage").Value;
                        try
                        {
                            var meridianMenusManagerUrl = doc.Root.Element("MeridianMenusManager").Attribute("ServiceUrl").Value;
                        }
                        catch (Exception exc)
                        {
                        }
                    }

                }
                catch (Exception exc)
                {
                }

            }
            catch (Exception exc)
            {
            }
        }
        /// <summary>
        /// Accepts a server certificate only when no SSL policy error is reported; otherwise it
        /// writes the subject and error to the console and rejects it.
        /// </summary>
        private static bool ValidateRemoteCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
        {
            // If the certificate is a valid, signed certificate, return true.
            if (error == System.Net.Security.SslPolicyErrors.None)
            {
                return true;
            }

            Console.WriteLine("X509Certificate [{0}] Policy Error: '{1}'",cert.Subject,error.ToString());
            return false;
        }
        /// <summary>
        /// Escapes stray ampersands so the text parses as XML: an '&amp;' with no ';' at its own
        /// position or within the next nine characters becomes "&amp;amp;". Example: "A &amp; B"
        /// becomes "A &amp;amp; B", while "&amp;lt;" is kept. The search resumes after i, so the
        /// inserted '&amp;' is not visited again.
        /// </summary>
        public static string CorrectXml(string xml)
        {
            if (xml == null)
                return xml;

            for (int i = xml.IndexOf("&"); i != -1; i = xml.IndexOf("&", i + 1))
            {
                bool good = false;
                for (int k = 0; k < 10; k++)
                {
                    if (i + k < xml.Length && xml[i + k] == ';')
                    {
                        good = true;
                    }
                }

                if (!good)
                {
                    xml = xml.Remove(i, 1);
                    xml = xml.Insert(i, "&amp;");
                }
            }

            return xml;
        }
        /// <summary>
        /// Unlike the two-argument overload, this one reads no registry and computes the unlock key
        /// for a given lock code the way UnLock does: a start position from the digit sum over
        /// lockID, then one BuildLockKey pass.
        /// </summary>
        public static string GetUnlockKey(string lockID, String ProductSerialNumber, bool OldLock)
        {
            byte[] lockIDBuffer = Encoding.ASCII.GetBytes(lockID);


            int n;
            n = ProductSerialNumber.Length;

            int iStart = 0;
            string idBuff = lockID;
            while (n > 1)
            {
                iStart = 0;
                for (int k = 0; k != n; k++)
                {
                    try
                    {
                        iStart += Convert.ToInt32(idBuff.Substring(k, 1), 16);
                    }
                    catch (Exception exc)
                    {
                    }
                }
                idBuff = iStart.ToString();
                n = idBuff.Length;
            }

            if (iStart > ProductSerialNumber.Length - 1)
            {
                iStart = iStart - ProductSerialNumber.Length;
            }

            BuildLockKey(ref ProductSerialNumber, iStart, OldLock);
            return ProductSerialNumber;
        }
        /// <summary>
        /// Scrambles lockKey in place: for each i, the character at StartPos + i is swapped with
        /// the one two places further on, wrapping at the end, and each swap builds on the earlier
        /// ones. Unless OldLock is set, each of the first ten characters, read as a digit, then has
        /// i + 1 subtracted modulo 10. Example: '3' at i = 4 gives 3 - 5 = -2, plus 10 is 8, so
        /// '8'.
        /// </summary>
        private static void BuildLockKey(ref String lockKey, int StartPos, bool OldLock)
        {
            byte[] chars = Encoding.ASCII.GetBytes(lockKey);

            int n = chars.Length;
            for (short i = 0; i != n; i++)
            {
                int index;
                byte temp;
                index = StartPos + i;
                int index2 = index + 2;
                // Example: with n = 10, StartPos = 3 and i = 8, index is 11 and index2 is 13,
                // which wrap to 1 and 3.
                if (index2 > n - 1) index2 -= n;
                if (index > n - 1) index -= n;
                if (index2 > n - 1) index2 -= n;
                if (index > n - 1) index -= n;
                temp = chars[index];
                chars[index] = chars[index2];
                chars[index2] = temp;
            }
            if (OldLock == false)
            {
                // Requires at least ten characters, which GetLockCode ensures by padding.
                for (int i = 0; i < 10; i++)
                {
                    int a = chars[i] - 48;
                    a = a - (i + 1);
                    if (a < 0) a = 10 + a;
                    chars[i] = (byte)(a + 48);
                }
            }
            lockKey = Encoding.ASCII.GetString(chars, 0, chars.Length);
        }

        #region AppPolicyInfoService
        /// <summary>
        /// Created once per process on first use. "AppPolicyInfo.svc" is appended directly, so
        /// ServerURL must end in a path separator. The client's BasicHttpBinding accepts replies up
        /// to 13107200 bytes (12.5 MiB).
        /// </summary>
        internal static IAppPolicyInfo AppPolicyInfoService
        {
            get
            {
                if (_AppPolicyInfoService == null)
                {
                    CustomBinding binding = new CustomBinding();
                    binding.SendTimeout = TimeSpan.FromSeconds(120);
                    binding.ReceiveTimeout = TimeSpan.FromSeconds(120);
                    binding.Elements.Add(new BinaryMessageEncodingBindingElement());

                    BasicHttpBinding basicBinding = new BasicHttpBinding();
                    basicBinding.MaxReceivedMessageSize = 13107200;
                    EndpointAddress endpointAddress = new EndpointAddress(ServerURL + @"AppPolicyInfo.svc");
                    _AppPolicyInfoService = new AppPolicyInfoClient(basicBinding, endpointAddress);
                }
                return _AppPolicyInfoService;
            }
        }

        #endregion
        #region AppRegistrationService
        /// <summary>
        /// Per-instance counterpart of AppPolicyInfoService for the registration endpoint; each
        /// Locker builds its own client on first use.
        /// </summary>
        internal IAppRegistration AppRegistrationService
        {
            get
            {
                if (_AppRegistrationService == null)
                {
                    CustomBinding binding = new CustomBinding();
                    binding.SendTimeout = TimeSpan.FromSeconds(120);
                    binding.ReceiveTimeout = TimeSpan.FromSeconds(120);
                    binding.Elements.Add(new BinaryMessageEncodingBindingElement());

                    BasicHttpBinding basicBinding = new BasicHttpBinding();
                    basicBinding.MaxReceivedMessageSize = 13107200;
                    EndpointAddress endpointAddress = new EndpointAddress(ServerURL + @"AppRegistration.svc");
                    _AppRegistrationService = new AppRegistrationClient(basicBinding, endpointAddress);
                }
                return _AppRegistrationService;
            }
        }
        #endregion

        /// <summary>
        /// Shared inputs for Encrypt and Decrypt; changing any of them makes text encrypted earlier
        /// unreadable.
        /// </summary>
        private static readonly string PasswordHash = "PASSWORD_PLACEHOLDER";
        private static readonly string SaltKey = "SALT_PLACEHOLDER";
        private static readonly string VIKey = "IV_PLACEHOLDER16";

        public static string ServerURL
        {
            get
            {
                return _ServerURL;
            }
        }

        public static string RegistraitionPage
        {
            get
            {
                return _RegistraitionPage;
            }
        }

        /// <summary>
        /// Returns the first locker in list order that IsLocked reports as unlocked, or null. Each
        /// check may call the registration server and write the registry, and a success also sets
        /// CurrentAppLocker through UnLock.
        /// </summary>
        public static Locker GetUnlockedLocker()
        {
            if (AppLockers.Count == 0)
                return null;

            foreach (var appLocker in AppLockers)
            {
                if (appLocker.IsLocked() == false)
                    return appLocker;
            }
            return null;  
        }
        /// <summary>
        /// Loads every version of the product from the policy service, replaces AppLockers with one
        /// Locker per version and selects CurrentAppLocker. Any exception, including an empty reply
        /// where AppLockers[0] throws, is swallowed and leaves whatever state was reached.
        /// </summary>
        public static void LoadAppsLocks(Guid productGuid)
        {
            try
            {

                ProductGuid = productGuid;

                AppInfo[] appInfo = null;

                appInfo = AppPolicyInfoService.GetAppVersions(productGuid);
                // Each AppInfo's AppGuid becomes that locker's VersionID. The constructor appends
                // to the list that is current while Select runs, and this assignment then replaces
                // that list.
                AppLockers = appInfo.Select(appInfo1 =>

                    new Locker("ZaldavexSoftware", appInfo1.AppGuid, appInfo1.AppID, appInfo1.AppName, appInfo1.Rent, appInfo1.NativeLocks)
                    ).ToList();

                // Builds a Main element carrying ProductGuid, with one ApplicationLock per locker
                // that holds its NativeLock children.
                XDocument appsLockXml = XDocument.Parse("<Main/>");
                appsLockXml.Root.SetAttributeValue("ProductGuid", productGuid.ToString());

                foreach (Locker appLock in AppLockers)
                {
                    XElement appLockElement = XElement.Parse("<ApplicationLock/>");
                    appLockElement.SetAttributeValue("VersionID", appLock.VersionID);
                    appLockElement.SetAttributeValue("AppID", appLock.AppID);
                    appLockElement.SetAttributeValue("ApplicationName", appLock.ApplicationName);
                    appLockElement.SetAttributeValue("IsRent", appLock.IsRent);
                    XElement nativeLocksElements = XElement.Parse("<NativeLocks/>");
                    foreach (var nativeLock in appLock.NativeLocks)
                    {
                        XElement nativeLockElement = XElement.Parse("<NativeLock/>");
                        nativeLockElement.SetAttributeValue("LockID", nativeLock.LockID);
                        nativeLockElement.SetAttributeValue("LockName", nativeLock.LockName);
                        nativeLocksElements.Add(nativeLockElement);
                    }
                    appLockElement.Add(nativeLocksElements);
                    appsLockXml.Root.Add(appLockElement);
                }
                // Find the current application
                string appGuid = GetCurrentLock(productGuid.ToString());
                // The registry value that UnLock writes names the VersionID that last unlocked,
                // and a matching locker becomes current.
                foreach (var appLock in AppLockers)
                {
                    if (appLock.VersionID == appGuid)
                    {
                        _CurrentAppLocker = appLock;
                        break;
                    }
                }
                // Falls back to the first version when nothing matched and no locker was current
                // before this call.
                if (_CurrentAppLocker == null)
                {
                    _CurrentAppLocker = AppLockers[0];
                }

            }
            catch (Exception exc)
            {
                try
                {
                    String appFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                }
                catch (Exception exc1)
                {
                }
            }
        }
        /// <summary>
        /// Encrypts UTF-8 text with Rijndael in CBC mode, using a 32-byte key derived by
        /// Rfc2898DeriveBytes from PasswordHash and SaltKey and an IV made from the ASCII bytes of
        /// VIKey. Zero padding fills the last block, and the result is returned as Base64.
        /// </summary>
        public static string Encrypt(string plainText)
        {
            var plainBytes = Encoding.UTF8.GetBytes(plainText);

            var password = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes(SaltKey));
            var keyBytes = password.GetBytes(256 / 8);

            var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros };

            var encryptor = symmetricKey.CreateEncryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));
            byte[] cipherTextBytes;

            using (var memoryStream = new MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                    cryptoStream.FlushFinalBlock();
                    // ToArray is taken after FlushFinalBlock so the padded final block is
                    // included.
                    cipherTextBytes = memoryStream.ToArray();
                    cryptoStream.Close();
                }
                memoryStream.Close();
            }
            return Convert.ToBase64String(cipherTextBytes);
        }

        /// <summary>
        /// Decrypts with no padding removal and then trims trailing '\0' characters. This strips
        /// Encrypt's zero padding, but it would also strip zero characters that ended the original
        /// text.
        /// </summary>
        public static string Decrypt(string encryptedText)
        {
            var cipherTextBytes = Convert.FromBase64String(encryptedText);
            var password = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes(SaltKey));
            var keyBytes = password.GetBytes(256 / 8);
            var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.None };

            var decryptor = symmetricKey.CreateDecryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));
            var memoryStream = new MemoryStream(cipherTextBytes);
            var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
            var plainTextBytes = new byte[cipherTextBytes.Length];
            var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
            memoryStream.Close();
            cryptoStream.Close();
            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount).TrimEnd("\0".ToCharArray());
        }
    }

    /// <summary>
    /// Interface that other software is using
    /// </summary>
    [Guid("CA5CDE6C-2BC1-48AA-879B-01F84886401C")]
    [ComVisible(true)]
    public interface IAppLocks
    {
        /// <summary>
        /// Takes a native lock identifier of the kind listed in each Locker's NativeLocks.
        /// </summary>
        bool IsLocked(String nativeLockID);
    }
}
