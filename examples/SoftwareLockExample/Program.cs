// What an application does with SoftwareLock: it creates its Locker, shows the lock code that
// the user sends to the vendor, tries the unlock key that the user typed, and asks whether the
// application is still locked.
using System;
using SoftwareLock;
using SoftwareLock.AppPolicyInfoService;

namespace SoftwareLockExample
{
    static class Program
    {
        static void Main(string[] args)
        {
            var locker = new Locker("ZaldavexSoftware", "{6F0B2C1E-3D4A-4B5C-9E8F-1A2B3C4D5E6F}", "{0C1D2E3F-4A5B-4C6D-8E9F-A0B1C2D3E4F5}", "Example application", new NativeLock[0]);
            Console.WriteLine("Lock code: " + locker.GetLockCode());
            Console.Write("Unlock key: ");
            string key = args.Length > 0 ? args[0] : Console.ReadLine();
            Console.WriteLine("Key accepted: " + locker.UnLock(key));
            Console.WriteLine("Locked: " + locker.IsLocked());
        }
    }
}
