/*
 * Checks GXExceptionHandler.Install and Uninstall against BugTrapN.dll copied to the path Install
 * loads it from, reading the installed handler's private field and properties by reflection.
 * Dispose resets the static install state and removes the copy after each test, so every test
 * starts with nothing installed and no DLL in place.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Quarinix.Common;
using Xunit;

// Mono 6.8 was seen to crash, now and then, when two test classes started their tests at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quarinix.Common.Tests
{
    /// <summary>
    /// Install and Uninstall with the BugTrap stand-in put where Install looks for it.
    /// </summary>
    public class GXExceptionHandlerTests : IDisposable
    {
        private static readonly string WrapperPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\Quarinix\\GXCom\\BugTrapN.dll";
        private static readonly FileVersionInfo Info = FileVersionInfo.GetVersionInfo(typeof(GXException).Assembly.Location);
        private const FlagsType Flags = FlagsType.DetailedMode | FlagsType.ScreenCapture;

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so this runs once
        /// per test.
        /// </summary>
        public void Dispose()
        {
            GXExceptionHandler.Uninstall();
            File.Delete(WrapperPath);
        }

        private static void PutWrapper()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BugTrapN.dll"), WrapperPath, true);
        }

        private static void Install(string applicationName)
        {
            GXExceptionHandler.Install(applicationName, Info, Flags, MinidumpType.WithDataSegs);
        }

        /// <summary>
        /// g_BugTrapHandler holds the handler object Install created; null means none is installed.
        /// </summary>
        private static object Installed()
        {
            return typeof(GXExceptionHandler).GetField("g_BugTrapHandler", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        private static object Get(object handler, string name)
        {
            return handler.GetType().GetProperty(name).GetValue(handler, null);
        }

        /// <summary>
        /// InstallHandler sets m_Handler and UninstallHandler clears it, so this tells whether the
        /// handler is hooked to unhandled exceptions.
        /// </summary>
        private static bool Hooked(object handler)
        {
            return handler.GetType().GetField("m_Handler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(handler) != null;
        }

        [Fact]
        public void WithoutWrapperNothingIsInstalled()
        {
            File.Delete(WrapperPath);
            Install("App");
            Assert.Null(Installed());
            GXExceptionHandler.Uninstall();
            Assert.Null(Installed());
        }

        [Fact]
        public void InstallSetsUpTheWrapperWithTheBugServer()
        {
            PutWrapper();
            // Install reads BugServer from this key and appends /bugtrap/RequestHandler.aspx, as
            // the first assertion checks. The key tree is deleted in finally so that later tests
            // run without it.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\Quarinix\\GXCom"))
            {
                key.SetValue("BugServer", "http://127.0.0.1:8080");
            }
            try
            {
                Install("App");
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree("Software\\Quarinix");
            }
            object handler = Installed();
            Assert.Equal("http://127.0.0.1:8080/bugtrap/RequestHandler.aspx", Get(handler, "SupportHost"));
            Assert.Equal("App", Get(handler, "AppName"));
            // Flags and DumpType are int properties on the handler, so the enums are cast before
            // comparing.
            Assert.Equal((int)Flags, Get(handler, "Flags"));
            Assert.Equal((int)MinidumpType.WithDataSegs, Get(handler, "DumpType"));
            Assert.Equal(Info.FileVersion, Get(handler, "AppVersion"));
            Assert.True(Hooked(handler));
        }

        [Fact]
        public void WithoutBugServerTheDefaultHostIsUsed()
        {
            PutWrapper();
            Install("App");
            // Passes only if the machine has no BugServer value, which the finally in the previous
            // test ensures.
            Assert.Equal("http://bugs.vendor.example/bugtrap/RequestHandler.aspx", Get(Installed(), "SupportHost"));
        }

        [Fact]
        public void InstallAgainWaitsForUninstall()
        {
            PutWrapper();
            Install("First");
            object first = Installed();
            // A second Install while one is in place leaves the first handler and its name
            // unchanged.
            Install("Second");
            Assert.Same(first, Installed());
            Assert.Equal("First", Get(first, "AppName"));

            GXExceptionHandler.Uninstall();
            Assert.False(Hooked(first));
            // After Uninstall has unhooked the first handler, Install creates a new one.
            Install("Second");
            object second = Installed();
            Assert.NotSame(first, second);
            Assert.Equal("Second", Get(second, "AppName"));
            Assert.True(Hooked(second));
        }
    }
}
