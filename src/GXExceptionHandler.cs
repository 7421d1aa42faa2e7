using System;
using System.IO;
using Microsoft.Win32;
using System.Runtime.Remoting;
using System.Reflection;

namespace Quarinix.Common
{
    /// <summary>
    /// Install exception handler.
    /// www.bugtrap.org
    /// </summary>
	public sealed class GXExceptionHandler
	{
		/// <summary>
		/// Only static members are used, so no instance is ever created.
		/// </summary>
		private GXExceptionHandler(){}

        //BugTrap exception handler wrapper.
        private static object g_BugTrapHandler = null;

        /// <summary>
        /// Install exception handle.
        /// </summary>
        /// <param name="applicationName">Application name.</param>
        /// <param name="info">File Version Information</param>
        /// <param name="flags">Bug trap flags.</param>
        /// <param name="type">Mini dump type that is used when crash happens.</param>
        public static void Install(string applicationName,
                                   System.Diagnostics.FileVersionInfo info,
                                   FlagsType flags,
                                   MinidumpType type)
        {
            Type objectType = null;
            string szUrl;
            RegistryKey pKey = null;
            string strPath;
            ObjectHandle handle = null;
            // Install acts only while no handler is held, so repeated calls do nothing until
            // Uninstall clears it.
            if (g_BugTrapHandler == null)
            {
                strPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                strPath = strPath + "\\Quarinix\\GXCom\\BugTrapN.dll";
                // Without the wrapper DLL there is no crash reporting, and the handle stays null
                // so a later call can try again.
                if (File.Exists(strPath) == false)
                {
                    return;
                } 
                // Create wrapper instance
                handle = Activator.CreateInstanceFrom(strPath, "IntelleSoft.BugTrap.ExceptionHandler");
                // The wrapper is loaded from a file path at run time, so all its settings are set
                // by reflection on the unwrapped object.
                g_BugTrapHandler = handle.Unwrap();
                objectType = g_BugTrapHandler.GetType(); 
                // Setup error settings
                objectType.GetProperty("AppName").SetValue(g_BugTrapHandler, applicationName, null); 
                // Setup flags
                objectType.GetProperty("Flags").SetValue(g_BugTrapHandler, flags, null);
                objectType.GetProperty("SupportPort").SetValue(g_BugTrapHandler, (short)80, null);
                objectType.GetProperty("SupportURL").SetValue(g_BugTrapHandler, "http://www.vendor.example", null);
                objectType.GetProperty("SupportEMail").SetValue(g_BugTrapHandler, "products@vendor.example", null);
                // Setup mini dump type
                objectType.GetProperty("DumpType").SetValue(g_BugTrapHandler, type, null);
                // info must not be null, because its FileVersion is read here.
                objectType.GetProperty("AppVersion").SetValue(g_BugTrapHandler, info.FileVersion, null); 


                // Read server address from the settings.
                pKey = Registry.LocalMachine.OpenSubKey("Software\\Quarinix\\GXCom");
                // Starts empty so a missing key falls back to the default host. Convert.ToString
                // also turns a missing BugServer value into an empty string.
                szUrl = string.Empty;
                if (pKey != null)
                {
                    szUrl = Convert.ToString(pKey.GetValue("BugServer"));
                    pKey.Close();
                }
                if (szUrl != string.Empty)
                {
                    if (szUrl.EndsWith("/") == false)
                    {
                        szUrl = szUrl + "/";
                    }
                    szUrl = szUrl + "bugtrap/RequestHandler.aspx";
                    objectType.GetProperty("SupportHost").SetValue(g_BugTrapHandler, szUrl, null);
                }
                else //Use default settings.
                {
                    objectType.GetProperty("SupportHost").SetValue(g_BugTrapHandler, "http://bugs.vendor.example/bugtrap/RequestHandler.aspx", null);
                }
                // Install handler 
                objectType.InvokeMember("InstallHandler", BindingFlags.InvokeMethod, null, g_BugTrapHandler, null);
            }
        }

        /// <summary>
        /// Uninstall exception handle.
        /// </summary>
        public static void Uninstall()
        {
            Type objectType = null;
            //If handler is installed.
            if (g_BugTrapHandler != null)
            {
                objectType = g_BugTrapHandler.GetType();
                // Uninstall handler
                objectType.InvokeMember("UninstallHandler", BindingFlags.InvokeMethod, null, g_BugTrapHandler, null);
                // Clearing the handler lets a later Install load and install the handler again.
                g_BugTrapHandler = null;
            }
        }
	}
}
