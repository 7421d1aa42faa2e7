using System.Runtime.InteropServices;


//
// Implementation of _IGXEvents
//
namespace Quarinix.Common
{
    /// <summary>
    /// Serves sources that raise only error and received events.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    internal sealed class IGXEvents_SinkHelper : IGXEvents
    {
        public int m_dwCookie;
        public MediaErrorEventHandler m_OnErrorDelegate;
        public MediaReceivedEventHandler m_OnReceivedDelegate;

        internal IGXEvents_SinkHelper()
        {
        }

        public void OnError(string textRef1)
        {
            if(m_OnErrorDelegate!=null)
            {
                m_OnErrorDelegate(textRef1);
            }
        }

        /// <summary>
        /// With no handler the data is dropped and objRef1 is returned unchanged.
        /// </summary>
        public void OnReceived(ref object objRef1, [MarshalAs(UnmanagedType.U1)]bool flag1, string text1)
        {
            if(m_OnReceivedDelegate!=null)
            {
                m_OnReceivedDelegate(ref objRef1,flag1,text1);
            }
        }
    }
}
