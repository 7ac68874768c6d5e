/*
 * Manages Windows services through advapi32 and ServiceController: it reads a service's
 * configuration, finds services by logon account, changes a service's account, and installs,
 * uninstalls and restarts services. GetServiceInfo is the shared reader. The account lookups call
 * it for every service on a server, and ChangeAccount calls it to carry the current settings over.
 * Handles are opened manager first, then service, each is checked against zero, and both are
 * closed once the call is done with them. The reading and account methods throw on failure, while
 * install and uninstall return false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using ElreVan.Utilities;
using System.ComponentModel;

namespace ElreVan.ElreVanSystem.Configuration.Install
{
    public class WindowsServiceHelper
    {
        #region public methods

        /// <summary>
        /// Reads a local service's configuration with two QueryServiceConfig calls. The first, with
        /// a zero-size buffer, reports the size needed, and the second fills a buffer of that size.
        /// An empty name throws NullReferenceException with a message, and a null name throws at
        /// the Equals call.
        /// </summary>
        public static ServiceInfo GetServiceInfo(string ServiceName)
        {
            if (ServiceName.Equals(""))
                throw new System.NullReferenceException("Service Name not provided.");

            // A zero manager handle becomes a Win32Exception, which picks up the last Win32 error
            // because the import sets SetLastError.
            IntPtr sc_handle = OpenSCManager(null, null, (int)SCManagerAccess.GENERIC_ALL);
            if (sc_handle == IntPtr.Zero)
                throw new System.ComponentModel.Win32Exception();

            IntPtr sv_handle = OpenService(sc_handle, ServiceName, (int)ServiceAccess.SERVICE_QUERY_CONFIG);
            // A failed open of the service, such as an unknown name, is reported as a
            // NullReferenceException without a message rather than a Win32Exception.
            if (sv_handle == IntPtr.Zero)
            {
                CloseServiceHandle(sc_handle);
                throw new System.NullReferenceException();
            }

            int bytesNeeded = 5;
            QueryServiceConfigStruct qscs = new QueryServiceConfigStruct();
            IntPtr ptrA = Marshal.AllocCoTaskMem(0);

            // This call is expected to fail because the buffer is empty. It matters because it
            // writes the required size into bytesNeeded. The failure counts as real only when it
            // also reports zero bytes.
            int retVal = QueryServiceConfig(sv_handle, ptrA, 0, ref bytesNeeded);
            Marshal.FreeCoTaskMem(ptrA);
            if (retVal == 0 && bytesNeeded == 0)
            {
                CloseServiceHandle(sv_handle);
                CloseServiceHandle(sc_handle);
                throw new System.ComponentModel.Win32Exception();
            }

            // Example: if the first call reported 300 bytes, 300 bytes are allocated here and
            // passed as the size, so the second call can fill them.
            ptrA = Marshal.AllocCoTaskMem(bytesNeeded);
            retVal = QueryServiceConfig(sv_handle, ptrA, bytesNeeded, ref bytesNeeded);
            CloseServiceHandle(sv_handle);
            CloseServiceHandle(sc_handle);
            if (retVal == 0)
            {
                Marshal.FreeCoTaskMem(ptrA);
                throw new System.ComponentModel.Win32Exception();
            }

            qscs.binaryPathName = System.IntPtr.Zero;
            qscs.dependencies = System.IntPtr.Zero;
            qscs.displayName = System.IntPtr.Zero;
            qscs.loadOrderGroup = System.IntPtr.Zero;
            qscs.startName = System.IntPtr.Zero;

            // The native buffer holds the fixed structure followed by the strings its pointer
            // fields refer to. Those strings must therefore be copied out before the buffer is
            // freed below.
            qscs = (QueryServiceConfigStruct)Marshal.PtrToStructure(ptrA, typeof(QueryServiceConfigStruct));
            ServiceInfo si = new ServiceInfo();

            // PtrToStringAuto reads Unicode on Windows, matching the wide entry point that
            // CharSet.Auto binds. A zero pointer yields null.
            si.binaryPathName = Marshal.PtrToStringAuto(qscs.binaryPathName);
            si.dependencies = PtrToDependencies(qscs.dependencies);
            si.displayName = Marshal.PtrToStringAuto(qscs.displayName);
            si.loadOrderGroup = Marshal.PtrToStringAuto(qscs.loadOrderGroup);
            si.startName = Marshal.PtrToStringAuto(qscs.startName);

            si.errorControl = qscs.errorControl;
            si.serviceType = qscs.serviceType;
            si.startType = qscs.startType;
            si.tagID = qscs.tagID;

            Marshal.FreeCoTaskMem(ptrA);
            return si;
        }

        /// <summary>
        /// Same steps as the single-argument overload, but against the service control manager of
        /// serverName. A null serverName means the local machine.
        /// </summary>
        public static ServiceInfo GetServiceInfo(string serverName, string ServiceName)
        {
            if (ServiceName.Equals(""))
                throw new System.NullReferenceException("Service Name not provided.");

            IntPtr sc_handle = OpenSCManager(serverName, null, (int)SCManagerAccess.GENERIC_ALL);
            if (sc_handle == IntPtr.Zero)
                throw new System.ComponentModel.Win32Exception();

            IntPtr sv_handle = OpenService(sc_handle, ServiceName, (int)ServiceAccess.SERVICE_QUERY_CONFIG);
            if (sv_handle == IntPtr.Zero)
            {
                CloseServiceHandle(sc_handle);
                throw new System.NullReferenceException();
            }

            int bytesNeeded = 5;
            QueryServiceConfigStruct qscs = new QueryServiceConfigStruct();
            IntPtr ptrA = Marshal.AllocCoTaskMem(0);

            int retVal = QueryServiceConfig(sv_handle, ptrA, 0, ref bytesNeeded);
            Marshal.FreeCoTaskMem(ptrA);
            if (retVal == 0 && bytesNeeded == 0)
            {
                CloseServiceHandle(sv_handle);
                CloseServiceHandle(sc_handle);
                throw new System.ComponentModel.Win32Exception();
            }

            ptrA = Marshal.AllocCoTaskMem(bytesNeeded);
            retVal = QueryServiceConfig(sv_handle, ptrA, bytesNeeded, ref bytesNeeded);
            CloseServiceHandle(sv_handle);
            CloseServiceHandle(sc_handle);
            if (retVal == 0)
            {
                Marshal.FreeCoTaskMem(ptrA);
                throw new System.ComponentModel.Win32Exception();
            }

            qscs.binaryPathName = System.IntPtr.Zero;
            qscs.dependencies = System.IntPtr.Zero;
            qscs.displayName = System.IntPtr.Zero;
            qscs.loadOrderGroup = System.IntPtr.Zero;
            qscs.startName = System.IntPtr.Zero;

            qscs = (QueryServiceConfigStruct)Marshal.PtrToStructure(ptrA, typeof(QueryServiceConfigStruct));
            ServiceInfo si = new ServiceInfo();

            si.binaryPathName = Marshal.PtrToStringAuto(qscs.binaryPathName);
            si.dependencies = PtrToDependencies(qscs.dependencies);
            si.displayName = Marshal.PtrToStringAuto(qscs.displayName);
            si.loadOrderGroup = Marshal.PtrToStringAuto(qscs.loadOrderGroup);
            si.startName = Marshal.PtrToStringAuto(qscs.startName);

            si.errorControl = qscs.errorControl;
            si.serviceType = qscs.serviceType;
            si.startType = qscs.startType;
            si.tagID = qscs.tagID;

            Marshal.FreeCoTaskMem(ptrA);
            return si;
        }

        public static string GetServiceWithThisUserAccount(string serverName, string userPrincipalName)
        {
            string retVal = string.Empty;
            ServiceController[] scServices = ServiceController.GetServices(serverName);
            
            foreach (ServiceController scTemp in scServices)
            {
                string serviceName = scTemp.ServiceName;
                ServiceInfo si = GetServiceInfo(serverName, serviceName);
                if (string.Compare(si.startName, userPrincipalName, true) == 0)
                {
                    retVal = scTemp.DisplayName;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Works like the single-result search but collects the display name of every match. An
        /// empty list means no service logs on as that account.
        /// </summary>
        public static List<String> GetServicesWithThisUserAccount(string serverName, string userPrincipalName)
        {
            List<String> retValSet = new List<string>();
            ServiceController[] scServices = ServiceController.GetServices(serverName);

            foreach (ServiceController scTemp in scServices)
            {
                string serviceName = scTemp.ServiceName;
                ServiceInfo si = GetServiceInfo(serverName, serviceName);
                if (string.Compare(si.startName, userPrincipalName, true) == 0)
                    retValSet.Add(scTemp.DisplayName);
            }
            return retValSet;
        }

        /// <summary>
        /// Returns the logon account text of the first service whose display name matches
        /// serviceDisplayName, ignoring case, or an empty string if none matches. Configuration is
        /// read for every service visited, so a failure on any earlier service throws.
        /// </summary>
        public static string GetServiceUserPrincipalName(string serverName, string serviceDisplayName)
        {
            string retVal = string.Empty;
            ServiceController[] scServices = ServiceController.GetServices(serverName);

            foreach (ServiceController scTemp in scServices)
            {
                string serviceName = scTemp.ServiceName;
                ServiceInfo si = GetServiceInfo(serverName, serviceName);

                if (string.Compare(scTemp.DisplayName, serviceDisplayName, true) == 0)
                {
                    retVal = si.startName;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Writes the local service's configuration back with the values GetServiceInfo just read,
        /// so only the account and password differ. IntPtr.Zero for the tag means no tag is
        /// requested back. A running service keeps its old account until it is restarted, for
        /// example by RestartService.
        /// </summary>
        public static void ChangeAccount(string ServiceName, string Username, string Password)
        {
            ServiceInfo si = GetServiceInfo(ServiceName);

            IntPtr OpenSCManagerHandle = OpenSCManager(null, null, (int)SCManagerAccess.GENERIC_ALL);
            if (OpenSCManagerHandle == IntPtr.Zero)
                throw new System.ComponentModel.Win32Exception();

            IntPtr OpenServiceHandle = OpenService(OpenSCManagerHandle, ServiceName, (int)ServiceAccess.SERVICE_CHANGE_CONFIG);
            if (OpenServiceHandle == IntPtr.Zero)
            {
                CloseServiceHandle(OpenSCManagerHandle);
                throw new System.ComponentModel.Win32Exception();
            }

            // The dependency list is written back closed by two null characters.
            int returnvalue = ChangeServiceConfig(OpenServiceHandle, si.serviceType, si.startType, si.errorControl, si.binaryPathName, si.loadOrderGroup, IntPtr.Zero, (si.dependencies + "\0\0").ToCharArray(), Username, Password, si.displayName);
            CloseServiceHandle(OpenServiceHandle);
            CloseServiceHandle(OpenSCManagerHandle);
            if (returnvalue == 0)
                throw new System.ComponentModel.Win32Exception();

        }
        #endregion



        #region Service Install and Uninstall


        public static bool InstallService(string svcPath, string svcName, string svcDispName, string userName, string password, string description)
        {
            #region Constants declaration.

            int SERVICE_WIN32_OWN_PROCESS = 0x00000010;
            int SERVICE_ERROR_NORMAL = 0x00000001;

            int STANDARD_RIGHTS_REQUIRED = 0xF0000;
            int SERVICE_QUERY_CONFIG = 0x0001;
            int SERVICE_CHANGE_CONFIG = 0x0002;
            int SERVICE_QUERY_STATUS = 0x0004;
            int SERVICE_ENUMERATE_DEPENDENTS = 0x0008;
            int SERVICE_START = 0x0010;
            int SERVICE_STOP = 0x0020;
            int SERVICE_PAUSE_CONTINUE = 0x0040;
            int SERVICE_INTERROGATE = 0x0080;
            int SERVICE_USER_DEFINED_CONTROL = 0x0100;
            int SC_MANAGER_CREATE_SERVICE = 0x0002;
            int SERVICE_AUTO_START = 0x00000002;

            // Combines the standard required rights with every service-specific right: 0xF0000 |
            // 0x1FF gives 0xF01FF, the full access mask requested for the new service handle.
            int SERVICE_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED |
                SERVICE_QUERY_CONFIG |
                SERVICE_CHANGE_CONFIG |
                SERVICE_QUERY_STATUS |
                SERVICE_ENUMERATE_DEPENDENTS |
                SERVICE_START |
                SERVICE_STOP |
                SERVICE_PAUSE_CONTINUE |
                SERVICE_INTERROGATE |
                SERVICE_USER_DEFINED_CONTROL);

            #endregion

            try
            {
                IntPtr sc_handle = OpenSCManager(null, null, SC_MANAGER_CREATE_SERVICE);
                if (sc_handle != IntPtr.Zero)
                {
                    // Creates an own-process, auto-start service with normal error control, no
                    // load order group, no tag and no dependencies. A null userName means the
                    // LocalSystem account.
                    IntPtr sv_handle = CreateService(sc_handle, svcName, svcDispName, SERVICE_ALL_ACCESS,
                   SERVICE_WIN32_OWN_PROCESS, SERVICE_AUTO_START, SERVICE_ERROR_NORMAL, svcPath, null, 0, null, userName, password);
                    if (sv_handle == IntPtr.Zero)
                    {
                        CloseServiceHandle(sv_handle);
                        CloseServiceHandle(sc_handle);
                        return false;
                    }
                    else
                    {
                        //now trying to start the service
                        Service_Config_Description description1 = new Service_Config_Description();
                        description1.description = description;
                        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(description1));
                        Marshal.StructureToPtr(description1, ptr, false);
                        // Info level 1 is SERVICE_CONFIG_DESCRIPTION. The structure's string
                        // marshals as ANSI, which matches the ANSI entry point chosen by this
                        // import's default character set. A failure to set the description does
                        // not stop the install. The buffer and its string are freed either way.
                        ChangeServiceConfig2(sv_handle, 1, ptr);
                        Marshal.DestroyStructure(ptr, typeof(Service_Config_Description));
                        Marshal.FreeHGlobal(ptr);

                        // Returns true only if both creation and start succeed. If creation
                        // succeeds but the start fails, it returns false and the new service stays
                        // registered.
                        int i = StartService(sv_handle, 0, null);
                        int ret = GetLastError();
                        if (i == 0)
                        {
                            CloseServiceHandle(sv_handle);
                            CloseServiceHandle(sc_handle);
                            return false;
                        }
                        else
                        {
                            CloseServiceHandle(sv_handle);
                            CloseServiceHandle(sc_handle);
                            return true;
                        }
                    }
                }
                else
                    return false;
            }

            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Stops the local service and waits for it to stop, then opens it with DELETE and asks the
        /// manager to delete it. Deletion marks the service for removal, and it disappears once no
        /// handles to it remain open. Returns false if the manager or service cannot be opened or
        /// the deletion is refused.
        /// </summary>
        public static bool UnInstallService(string svcName)
        {
            // The constructor does not contact the service. An unknown name first shows up when
            // Status is read, as an uncaught InvalidOperationException.
            ServiceController sc1 = new ServiceController(svcName);
            while (sc1.Status == ServiceControllerStatus.Running)
            {
                try
                {
                    sc1.Stop();
                    sc1.WaitForStatus(ServiceControllerStatus.Stopped);
                }
                catch (InvalidOperationException ex)
                {
                    // When Stop is refused, the loop ends and deletion is still attempted,
                    // possibly on a service that is still running.
                    break;
                }
            }
            int GENERIC_WRITE = 0x40000000;
            IntPtr sc_hndl = OpenSCManager(null, null, GENERIC_WRITE);
            int DELETE = 0x00010000;

            if (sc_hndl != IntPtr.Zero)
            {
                IntPtr svc_hndl = OpenService(sc_hndl, svcName, DELETE);
                if (svc_hndl != IntPtr.Zero)
                {
                    int i = DeleteService(svc_hndl);
                    if (i != 0)
                    {
                        CloseServiceHandle(svc_hndl);
                        CloseServiceHandle(sc_hndl);
                        return true;
                    }
                    else
                    {
                        CloseServiceHandle(svc_hndl);
                        CloseServiceHandle(sc_hndl);
                        return false;
                    }
                }
                else
                {
                    CloseServiceHandle(sc_hndl);
                    return false;
                }
            }
            else
                return false;
        }

        #endregion

        #region Windows API Declarations
        private const int SERVICE_NO_CHANGE = 0xffff;

        enum SCManagerAccess
        {
            GENERIC_ALL = 0x10000000,
        }

        /// <summary>
        /// The shown methods pass SERVICE_QUERY_CONFIG for reading and SERVICE_CHANGE_CONFIG for
        /// the account change. The other members mirror the constants that InstallService declares
        /// locally.
        /// </summary>
        enum ServiceAccess
        {
            STANDARD_RIGHTS_REQUIRED = 0xF0000,
            SERVICE_AUTO_START = 0x00000002,
            SERVICE_QUERY_CONFIG = 0x0001,
            SERVICE_CHANGE_CONFIG = 0x0002,
            SERVICE_QUERY_STATUS = 0x0004,
            SERVICE_ENUMERATE_DEPENDENTS = 0x0008,
            SERVICE_START = 0x0010,
            SERVICE_STOP = 0x0020,
            SERVICE_PAUSE_CONTINUE = 0x0040,
            SERVICE_INTERROGATE = 0x0080,
            SERVICE_USER_DEFINED_CONTROL = 0x0100,

            SC_MANAGER_CREATE_SERVICE = 0x0002,
            SERVICE_WIN32_OWN_PROCESS = 0x00000010,
            SERVICE_ERROR_NORMAL = 0x00000001
        }

        /// <summary>
        /// CharSet.Auto binds the wide entry points on Windows, so strings marshal as Unicode.
        /// SetLastError keeps the error code for the parameterless Win32Exception.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr OpenSCManager(string machineName, string databaseName, int desiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr scManager, string serviceName, int desiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int ChangeServiceConfig(IntPtr service, int serviceType, int startType, int errorControl, string binaryPathName, string loadOrderGroup, IntPtr tagID, char[] dependencies, string startName, string password, string displayName);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int QueryServiceConfig(IntPtr service, IntPtr queryServiceConfig, int bufferSize, ref int bytesNeeded);

        /// <summary>
        /// These imports use the default ANSI character set and do not set SetLastError.
        /// </summary>
        [DllImport("Advapi32.dll")]
        private static extern IntPtr CreateService(IntPtr SC_HANDLE, string lpSvcName, string lpDisplayName,
       int dwDesiredAccess, int dwServiceType, int dwStartType, int dwErrorControl, string lpPathName,
       string lpLoadOrderGroup, int lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword);

        [DllImport("advapi32.dll")]
        private static extern void CloseServiceHandle(IntPtr SCHANDLE);

        [DllImport("advapi32.dll")]
        private static extern bool ChangeServiceConfig2(IntPtr SC_HANDLE, int dwInfoLevel, IntPtr description);

        [DllImport("advapi32.dll")]
        private static extern int StartService(IntPtr SVHANDLE, int dwNumServiceArgs, string lpServiceArgVectors);

        [DllImport("kernel32.dll")]
        private static extern int GetLastError();

        [DllImport("advapi32.dll")]
        private static extern int DeleteService(IntPtr SVHANDLE);

        /// <summary>
        /// The methods here bind to the int and ref overload above. This one differs in unsigned
        /// sizes, an out parameter and an explicit Unicode character set.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool QueryServiceConfig(IntPtr hService, IntPtr intPtrQueryConfig, uint cbBufSize, out uint pcbBytesNeeded);

        /// <summary>
        /// Reads a service's dependencies, a list of names each closed by a null character with one
        /// more closing the list, as the names joined by null characters: "Tcpip\0Dnscache". A zero
        /// pointer yields null.
        /// </summary>
        private static string PtrToDependencies(IntPtr dependencies)
        {
            string names = Marshal.PtrToStringAuto(dependencies);
            for (string name = names; !string.IsNullOrEmpty(name); )
            {
                dependencies = IntPtr.Add(dependencies, (name.Length + 1) * Marshal.SystemDefaultCharSize);
                name = Marshal.PtrToStringAuto(dependencies);
                if (name.Length > 0)
                    names += "\0" + name;
            }
            return names;
        }

        #region Structs

        /// <summary>
        /// Field order and types mirror the native QUERY_SERVICE_CONFIG layout so PtrToStructure
        /// can read it directly. Reordering the fields would misread the buffer.
        /// </summary>
        private struct QueryServiceConfigStruct
        {
            public int serviceType;
            public int startType;
            public int errorControl;
            public IntPtr binaryPathName;
            public IntPtr loadOrderGroup;
            public int tagID;
            public IntPtr dependencies;
            public IntPtr startName;
            public IntPtr displayName;
        }

        /// <summary>
        /// A managed copy with the pointers turned into strings, so it stays valid after the native
        /// buffer is freed.
        /// </summary>
        public struct ServiceInfo
        {
            public int serviceType;
            public int startType;
            public int errorControl;
            public string binaryPathName;
            public string loadOrderGroup;
            public int tagID;   
            public string dependencies;
            public string startName;
            public string displayName;
        }

        private struct Service_Config_Description
        {
            public string description;
        }

        #endregion

        /// <summary>
        /// Stops the local service and waits without a time limit for Stopped, then starts it and
        /// waits for Running. If the service is not running, Stop throws and the service is left as
        /// it was; every exception reaches the caller.
        /// </summary>
        public static void RestartService(string serviceName)
        {
            ServiceController sc_Service_Checker = new ServiceController(serviceName);
            try
            {
                sc_Service_Checker.Stop();
                sc_Service_Checker.WaitForStatus(ServiceControllerStatus.Stopped);
                sc_Service_Checker.Start();
                sc_Service_Checker.WaitForStatus(ServiceControllerStatus.Running);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

    }
}
