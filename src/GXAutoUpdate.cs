using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Quarinix.Common
{
    /// <summary>
    ///  Auto updater objects can automatically update application binary files.
    /// </summary>
    public sealed partial class GXAutoUpdate : IDisposable
    {
        [NonSerialized()]
        private unsafe ar* m_sink;
        [NonSerialized()]
        private unsafe at* m_base;

        /// <summary>
        /// One combined handler list per event. Every add calls InitSink first, and every remove
        /// calls ReleaseSink(false) afterwards.
        /// </summary>
        internal GXAutoUpdate.StartEventHandler m_OnStart;
        internal GXAutoUpdate.StopEventHandler m_OnStop;
        internal GXAutoUpdate.CheckEventHandler m_OnCheck;

        /// <summary>
        /// Delegate for IGXAutoUpdateEvents::Start().
        /// </summary>
        /// <param name="sender">Event source</param>
        public delegate void StartEventHandler(GXAutoUpdate sender);

        /// <summary>
        /// GXAutoUpdate notifies that GXAutoUpdate is started.
        /// </summary>
        [Description("GXAutoUpdate notifies that GXAutoUpdate is started.")]
        public event StartEventHandler OnStart
        {
            add
            {
                // Runs on every add, including when the handler is null, and before the handler is
                // stored.
                InitSink();
                m_OnStart = (StartEventHandler)System.Delegate.Combine(m_OnStart, value);
            }
            remove
            {
                // The handler is removed before ReleaseSink runs. The release is never forced from
                // here.
                m_OnStart = (StartEventHandler)System.Delegate.Remove(m_OnStart, value);
                ReleaseSink(false);
            }
        }

        /// <summary>
        /// Delegate for IGXAutoUpdateEvents::Stop().
        /// </summary>
        /// <param name="sender">Event source</param>
        public delegate void StopEventHandler(GXAutoUpdate sender);

        /// <summary>
        /// GXAutoUpdate notifies that GXAutoUpdate is stopped.
        /// </summary>
        [Description("GXAutoUpdate notifies that GXAutoUpdate is stopped.")]
        public event StopEventHandler OnStop
        {
            add
            {
                InitSink();
                m_OnStop = (StopEventHandler)Delegate.Combine(m_OnStop, value);
            }
            remove
            {
                m_OnStop = (StopEventHandler)Delegate.Remove(m_OnStop, value);
                ReleaseSink(false);
            }
        }

        /// <summary>
        /// Delegate for IGXAutoUpdateEvents::Check().
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="start">Has check new updates procedure been started or is it stopped.</param>
        public delegate void CheckEventHandler(GXAutoUpdate sender, [MarshalAs(UnmanagedType.U1)] bool start);

        /// <summary>
        /// GXAutoUpdate notifies that GXAutoUpdate has started to check new updates.
        /// </summary>
        [Description("GXAutoUpdate notifies that GXAutoUpdate has started to check new updates.")]
        public event CheckEventHandler OnCheck
        {
            add
            {
                InitSink();
                m_OnCheck = (CheckEventHandler)System.Delegate.Combine(m_OnCheck, value);
            }
            remove
            {
                m_OnCheck = (CheckEventHandler)System.Delegate.Remove(m_OnCheck, value);
                ReleaseSink(false);
            }
        }
        /// <summary>
        /// m_sink is set to null only when aer returns zero. For any other result the pointer
        /// stays, and the next call passes it to aer again.
        /// </summary>
        private unsafe void ReleaseSink([MarshalAs(UnmanagedType.U1)] bool force)
        {
            if (m_sink != null && Module1.aer((ba*)m_sink, force) == 0u)
            {
                m_sink = null;
            }
        }

        /// <summary>
        /// IDisposable.Dispose implementation.
        /// </summary>
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The two paths call different members: false calls amr and true calls ams. Dispose()
            // always passes true.
            if (disposing == false)
            {
                amr();
            }
            else
            {
                ams();
            }
        }

        /// <summary>
        /// Dispose. 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // This runs after the dispose work, so if Dispose(true) throws, finalization stays
            // enabled.
            GC.SuppressFinalize(this);
        }
    }
}
