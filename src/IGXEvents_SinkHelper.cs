/*
 * Passes the error and received-data callbacks of IGXEvents to public delegate fields, skipping
 * any callback whose delegate is null.
 */
using System.Runtime.InteropServices;


//
// Implementation of _IGXEvents
//
namespace Quarinix.Common
{
    /// <summary>
    /// Hidden from type library browsers and exposed to COM only through IGXEvents.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    internal sealed class IGXEvents_SinkHelper : IGXEvents
    {
        /// <summary>
        /// Kept for the owner of the sink; nothing in this class uses it.
        /// </summary>
        public int m_dwCookie;
        public MediaErrorEventHandler m_OnErrorDelegate;
        public MediaReceivedEventHandler m_OnReceivedDelegate;

        internal IGXEvents_SinkHelper()
        {
        }

        public void OnError(string error)
        {
            if(m_OnErrorDelegate!=null)
            {
                m_OnErrorDelegate(error);
            }
        }

        /// <summary>
        /// With no handler the received data is dropped and returned unchanged.
        /// </summary>
        public void OnReceived(ref object data, [MarshalAs(UnmanagedType.U1)]bool isPacket, string senderInfo)
        {
            if(m_OnReceivedDelegate!=null)
            {
                m_OnReceivedDelegate(ref data,isPacket,senderInfo);
            }
        }
    }
}
