using System.Runtime.InteropServices;


//
// Implementation of _IGXEvents2
//
namespace Quarinix.Common
{
    /// <summary>
    /// With no class interface, COM sees only the implemented event interfaces. FHidden keeps this
    /// class out of type browsers.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    internal sealed class IGXEvents2_SinkHelper : IGXEvents2, IGXEvents
    {
        public int m_dwCookie;
        /// <summary>
        /// Any delegate may be null, and an event without a handler is ignored.
        /// </summary>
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

        public void OnAcceptClient(MediaType gx_media_type1,object obj1,out bool accept)
        {
            // Clients are accepted when no handler is set; a handler's out value replaces this
            // default.
            accept = true;  //Accept all clients as default.
                   
        
            if(m_OnAcceptClientDelegate!=null)
            {
                m_OnAcceptClientDelegate(gx_media_type1,obj1, out accept);
            }
        }
        
        public void OnClientConnected(MediaType gx_media_type1, object obj1)
        {
            if(m_OnClientConnectedDelegate!=null)
            {
                m_OnClientConnectedDelegate(gx_media_type1,obj1);
            }
        }
        
        public void OnClientDisconnected(MediaType gx_media_type1, object obj1)
        {
            if(m_OnClientDisconnectedDelegate!=null)
            {
                m_OnClientDisconnectedDelegate(gx_media_type1,obj1);
            }
        }
        
        public void OnDirty(object obj1, [MarshalAs(UnmanagedType.U1)]bool flag1)
        {
            if(m_OnDirtyDelegate!=null)
            {
                m_OnDirtyDelegate(obj1,flag1);
            }
        }
        
        public void OnError(string error)
        {    
            if(m_OnErrorDelegate!=null)
            {
                m_OnErrorDelegate(error);
            }
        }
        
        public void OnMediaStateChange(MediaState gx_media_state_change1,ref bool	flagRef1)
        {
            if(m_OnMediaStateChangeDelegate!=null)
            {
                // The handler gets the flag as out and must assign it. With no handler, the
                // caller's value is returned unchanged.
                m_OnMediaStateChangeDelegate(gx_media_state_change1,out flagRef1);
            }
        }
        
        public void OnReceived(ref object	objRef1, [MarshalAs(UnmanagedType.U1)]bool flag1, string text1)
        {
            if(m_OnReceivedDelegate!=null)
            {
                // The handler may replace objRef1, and the replacement is passed back to the event
                // source.
                m_OnReceivedDelegate(ref objRef1,flag1,text1);
            }
        }
    }
}
