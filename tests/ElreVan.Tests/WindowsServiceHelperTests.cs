/*
 * Checks WindowsServiceHelper through the service manager API: installing a service and reading
 * its configuration back, changing its account, and the errors for missing or unknown names.
 * ServiceManager declares the advapi32 functions directly, so tests can delete a service, or
 * create one with dependencies, without the helper. Each test uses its own service name,
 * AgentInstall, AgentAccount or AgentDepends, so one test's service does not affect another's.
 */
using System;
using System.Runtime.InteropServices;
using ElreVan.ElreVanSystem.Configuration.Install;
using Xunit;

namespace ElreVan.Tests
{
    /// <summary>Runs against the stand-in service manager that the test build makes from stubs/.</summary>
    public class WindowsServiceHelperTests
    {
        /// <summary>The service manager's own calls, as another admin tool makes them.</summary>
        private static class ServiceManager
        {
            [DllImport("advapi32.dll")]
            public static extern IntPtr OpenSCManager(string machineName, string databaseName, int desiredAccess);
            [DllImport("advapi32.dll")]
            public static extern IntPtr OpenService(IntPtr manager, string serviceName, int desiredAccess);
            /// <summary>
            /// dependencies is passed as a char array of names, each ended by a null, with a second
            /// null ending the list.
            /// </summary>
            [DllImport("advapi32.dll")]
            public static extern IntPtr CreateService(IntPtr manager, string serviceName, string displayName, int desiredAccess, int serviceType,
                int startType, int errorControl, string pathName, string loadOrderGroup, int tagId, char[] dependencies, string startName, string password);
            [DllImport("advapi32.dll")]
            public static extern int DeleteService(IntPtr service);
            [DllImport("advapi32.dll")]
            public static extern void CloseServiceHandle(IntPtr handle);
        }

        [Fact]
        public void InstalledServiceReadsBack()
        {
            // No account or password is given, and the test expects startName LocalSystem and
            // startType 2, the automatic start type.
            Assert.True(WindowsServiceHelper.InstallService("/opt/agent/agent.exe", "AgentInstall", "Agent Service", null, null, "Runs the agent"));

            // The local and the machine-named overloads are both expected to return the same
            // configuration.
            foreach (var info in new[] { WindowsServiceHelper.GetServiceInfo("AgentInstall"), WindowsServiceHelper.GetServiceInfo("server01", "AgentInstall") })
            {
                Assert.Equal("/opt/agent/agent.exe", info.binaryPathName);
                Assert.Equal("Agent Service", info.displayName);
                Assert.Equal(2, info.startType);
                Assert.Equal("LocalSystem", info.startName);
            }

            // Deleted as UnInstallService does, the service goes once no handle to it is left open,
            // so its name can be installed again.
            IntPtr manager = ServiceManager.OpenSCManager(null, null, 0);
            // 0x10000 is the standard DELETE access right, which DeleteService needs on the
            // handle.
            IntPtr service = ServiceManager.OpenService(manager, "AgentInstall", 0x10000);
            // DeleteService returns nonzero on success.
            Assert.NotEqual(0, ServiceManager.DeleteService(service));
            ServiceManager.CloseServiceHandle(service);
            ServiceManager.CloseServiceHandle(manager);
            Assert.True(WindowsServiceHelper.InstallService("/opt/agent/agent.exe", "AgentInstall", "Agent Service", null, null, "Runs the agent"));
        }

        [Fact]
        public void ChangedAccountReadsBackWithTheOldPath()
        {
            WindowsServiceHelper.InstallService("/opt/agent/agent.exe", "AgentAccount", "Agent Service", null, null, "Runs the agent");

            // Changing the account must leave the binary path as installed, so both are read back.
            WindowsServiceHelper.ChangeAccount("AgentAccount", @"CORP\svc-agent", "secret");

            var info = WindowsServiceHelper.GetServiceInfo("AgentAccount");
            Assert.Equal(@"CORP\svc-agent", info.startName);
            Assert.Equal("/opt/agent/agent.exe", info.binaryPathName);
        }

        [Fact]
        public void ChangedAccountKeepsEveryDependency()
        {
            IntPtr manager = ServiceManager.OpenSCManager(null, null, 0);
            // Service type 0x10 is an own-process service and error control 1 is normal; the
            // handle is closed at once because the test only reads the configuration later.
            ServiceManager.CloseServiceHandle(ServiceManager.CreateService(manager, "AgentDepends", "Agent Service", 0, 0x10, 2, 1, "/opt/agent/agent.exe", null,
                0, "Tcpip\0Dnscache\0\0".ToCharArray(), null, null));
            ServiceManager.CloseServiceHandle(manager);

            WindowsServiceHelper.ChangeAccount("AgentDepends", @"CORP\svc-agent", "secret");

            // The dependencies are expected back joined by a single null without the closing
            // double null, and both names must survive ChangeAccount.
            Assert.Equal("Tcpip\0Dnscache", WindowsServiceHelper.GetServiceInfo("AgentDepends").dependencies);
        }

        [Fact]
        public void MissingOrUnknownServiceNamesThrow()
        {
            // An empty name throws NullReferenceException carrying the message "Service Name not
            // provided.", and an unknown name on a named machine throws the same type.
            Assert.Equal("Service Name not provided.", Assert.Throws<NullReferenceException>(() => WindowsServiceHelper.GetServiceInfo("")).Message);
            Assert.Throws<NullReferenceException>(() => WindowsServiceHelper.GetServiceInfo("server01", "NoSuchService"));
        }
    }
}
