/*
 * Two COM interop interfaces: IJob, with dispatch methods Run and Stop, and IJobActivator, which
 * adds a Name and a Priority to a persistent object.
 */
using System;
using System.Runtime.InteropServices;
using PRESISTENTCOMLib;

namespace JOBSLib
{
    [ComImport]
    [TypeIdentifier]
    [Guid("DA149967-8D56-4148-B1B5-045BC2B88435")]
    public interface IJob
    {
        [DispId(1)]
        void Run();

        [DispId(2)]
        void Stop();
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("DA5362C4-616F-47F8-B262-FF90B5283C0A")]
    public interface IJobActivator : ISharePersistObj
    {
        /// <summary>
        /// Name reuses DispId 7 from ISharePersistObj.Name and hides that inherited declaration.
        /// </summary>
        string Name { [DispId(7)][return: MarshalAs(UnmanagedType.BStr)] get; [DispId(7)][param: In, MarshalAs(UnmanagedType.BStr)] set; }
        int Priority { [DispId(10)] get; [DispId(10)][param: In] set; }
    }
}
