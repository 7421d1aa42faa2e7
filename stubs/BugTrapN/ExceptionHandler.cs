// Stand-in for the BugTrap .NET wrapper (BugTrapN.dll), a Windows-only outside component that can't be had here.
// It holds only the members that GXExceptionHandler.Install and Uninstall call. Flags and DumpType take the value as
// int, because Mono's reflection won't set one enum type into a property of another. Instead of sending a report,
// the installed handler writes it to standard error.
using System;

namespace IntelleSoft.BugTrap
{
    /// <summary>
    /// Crash handler that GXExceptionHandler creates and sets up by reflection.
    /// </summary>
    public class ExceptionHandler
    {
        private string m_AppName;
        private string m_AppVersion;
        private int m_Flags;
        private int m_DumpType;
        private short m_SupportPort;
        private string m_SupportURL;
        private string m_SupportEMail;
        private string m_SupportHost;
        private UnhandledExceptionEventHandler m_Handler;

        public string AppName
        {
            get { return m_AppName; }
            set { m_AppName = value; }
        }

        public string AppVersion
        {
            get { return m_AppVersion; }
            set { m_AppVersion = value; }
        }

        public int Flags
        {
            get { return m_Flags; }
            set { m_Flags = value; }
        }

        public int DumpType
        {
            get { return m_DumpType; }
            set { m_DumpType = value; }
        }

        public short SupportPort
        {
            get { return m_SupportPort; }
            set { m_SupportPort = value; }
        }

        public string SupportURL
        {
            get { return m_SupportURL; }
            set { m_SupportURL = value; }
        }

        public string SupportEMail
        {
            get { return m_SupportEMail; }
            set { m_SupportEMail = value; }
        }

        public string SupportHost
        {
            get { return m_SupportHost; }
            set { m_SupportHost = value; }
        }

        /// <summary>
        /// Hooks the application domain's unhandled exceptions.
        /// </summary>
        public void InstallHandler()
        {
            m_Handler = new UnhandledExceptionEventHandler(OnUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += m_Handler;
        }

        /// <summary>
        /// Unhooks the handler that InstallHandler hooked.
        /// </summary>
        public void UninstallHandler()
        {
            AppDomain.CurrentDomain.UnhandledException -= m_Handler;
            m_Handler = null;
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Console.Error.WriteLine("Crash report of {0} {1} for {2}:", m_AppName, m_AppVersion, m_SupportHost);
            Console.Error.WriteLine(e.ExceptionObject);
        }
    }
}
