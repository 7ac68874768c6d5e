using System;
using ElreVan.ElreVanSystem.Configuration.Install;
using Xunit;

namespace ElreVan.Tests
{
    /// <summary>Runs against the stand-in service manager that the test build makes from stubs/.</summary>
    public class WindowsServiceHelperTests
    {
        [Fact]
        public void InstalledServiceReadsBack()
        {
            Assert.True(WindowsServiceHelper.InstallService("/opt/agent/agent.exe", "AgentInstall", "Agent Service", null, null, "Runs the agent"));

            foreach (var info in new[] { WindowsServiceHelper.GetServiceInfo("AgentInstall"), WindowsServiceHelper.GetServiceInfo("server01", "AgentInstall") })
            {
                Assert.Equal("/opt/agent/agent.exe", info.binaryPathName);
                Assert.Equal("Agent Service", info.displayName);
                Assert.Equal(2, info.startType);
                Assert.Equal("LocalSystem", info.startName);
            }
        }

        [Fact]
        public void ChangedAccountReadsBackWithTheOldPath()
        {
            WindowsServiceHelper.InstallService("/opt/agent/agent.exe", "AgentAccount", "Agent Service", null, null, "Runs the agent");

            WindowsServiceHelper.ChangeAccount("AgentAccount", @"CORP\svc-agent", "secret");

            var info = WindowsServiceHelper.GetServiceInfo("AgentAccount");
            Assert.Equal(@"CORP\svc-agent", info.startName);
            Assert.Equal("/opt/agent/agent.exe", info.binaryPathName);
        }

        [Fact]
        public void MissingOrUnknownServiceNamesThrow()
        {
            Assert.Equal("Service Name not provided.", Assert.Throws<NullReferenceException>(() => WindowsServiceHelper.GetServiceInfo("")).Message);
            Assert.Throws<NullReferenceException>(() => WindowsServiceHelper.GetServiceInfo("server01", "NoSuchService"));
        }
    }
}
