/*
 * Receives callbacks from a COM event source through the IGXEvents2 and IGXEvents interfaces and
 * passes each one to the matching public delegate field, doing nothing when that field is null.
 * Callers assign the delegates directly; the out and ref parameters let a handler send answers,
 * such as whether to accept a client, back to the source.
 */
using System.Runtime.InteropServices;


//
// Implementation of _IGXEvents2
//
namespace Quarinix.Common
{
    /// <summary>
    /// ClassInterfaceType.None means COM sees only the implemented event interfaces, with no
    /// generated class interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    internal sealed class IGXEvents2_SinkHelper : IGXEvents2, IGXEvents
    {
        /// <summary>
        /// Holds a cookie value for the owner of the sink; this class itself never reads or writes
        /// it.
        /// </summary>
        public int m_dwCookie;
        public MediaAcceptClientEventHandler m_OnAcceptClientDelegate;
        public MediaClientConnectedEventHandler m_OnClientConnectedDelegate;
        public MediaClientDisconnectedEventHandler m_OnClientDisconnectedDelegate;
        public MediaDirtyEventHandler m_OnDirtyDelegate;
        public MediaErrorEventHandler m_OnErrorDelegate;
        public MediaStateChangeEventHandler m_OnMediaStateChangeDelegate;
        public MediaReceivedEventHandler m_OnReceivedDelegate;

        internal IGXEvents2_SinkHelper()
        {
        }

        public void OnAcceptClient(MediaType mediaType,object info,out bool accept)
        {
            // The default is set before the delegate call so that accept is assigned even with no
            // handler, as an out parameter requires; a handler then overrides it.
            accept = true;  //Accept all clients as default.
                   
        
            if(m_OnAcceptClientDelegate!=null)
            {
                m_OnAcceptClientDelegate(mediaType,info, out accept);
            }
        }
        
        public void OnClientConnected(MediaType mediaType, object info)
        {
            if(m_OnClientConnectedDelegate!=null)
            {
                m_OnClientConnectedDelegate(mediaType,info);
            }
        }
        
        public void OnClientDisconnected(MediaType mediaType, object info)
        {
            if(m_OnClientDisconnectedDelegate!=null)
            {
                m_OnClientDisconnectedDelegate(mediaType,info);
            }
        }
        
        public void OnDirty(object sender, [MarshalAs(UnmanagedType.U1)]bool isDirty)
        {
            if(m_OnDirtyDelegate!=null)
            {
                m_OnDirtyDelegate(sender,isDirty);
            }
        }
        
        public void OnError(string error)
        {    
            if(m_OnErrorDelegate!=null)
            {
                m_OnErrorDelegate(error);
            }
        }
        
        public void OnMediaStateChange(MediaState mediaState,ref bool	result)
        {
            if(m_OnMediaStateChangeDelegate!=null)
            {
                // With no handler, result keeps the value the caller passed in; a handler gets it
                // as out and must assign a new value.
                m_OnMediaStateChangeDelegate(mediaState,out result);
            }
        }
        
        public void OnReceived(ref object	data, [MarshalAs(UnmanagedType.U1)]bool isPacket, string senderInfo)
        {
            if(m_OnReceivedDelegate!=null)
            {
                // The handler may replace data, and the replacement is passed back to the event
                // source.
                m_OnReceivedDelegate(ref data,isPacket,senderInfo);
            }
        }
    }
}
