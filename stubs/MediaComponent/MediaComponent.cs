// Stand-in for a GXCom media component: a COM object outside this code that sources IGXEvents and IGXEvents2
// through connection points. There is no COM here, so it is a managed IConnectionPointContainer whose calls to the
// advised sinks are plain managed calls. Events<T> does the runtime's part of creating the event provider that
// [ComEventInterface] names. The Raise methods raise each event from their caller's input on the sinks advised
// for it and hand back what the sinks return.
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Quarinix.Common;

namespace Stubs
{
    /// <summary>
    /// Media component with one connection point per outgoing interface it sources.
    /// </summary>
    public class MediaComponent : IConnectionPointContainer
    {
        private const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);
        private Hashtable m_Points = new Hashtable();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sourced">Outgoing interfaces that the component sources, e.g. typeof(IGXEvents2).</param>
        public MediaComponent(params Type[] sourced)
        {
            foreach (Type type in sourced)
            {
                m_Points[type.GUID] = new ConnectionPoint();
            }
        }

        /// <summary>
        /// Creates the event provider that [ComEventInterface] on T names for source, as the runtime does when
        /// a handler is added to a COM object's event interface.
        /// </summary>
        public static T Events<T>(object source)
        {
            ComEventInterfaceAttribute attribute = (ComEventInterfaceAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(ComEventInterfaceAttribute));
            return (T)Activator.CreateInstance(attribute.EventProvider, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { source }, null);
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            ppCP = (IConnectionPoint)m_Points[riid];
            if (ppCP == null)
            {
                throw new COMException("No connection point for " + riid + ".", CONNECT_E_NOCONNECTION);
            }
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sinks advised for the interface, in the order they were advised.
        /// </summary>
        private ArrayList Sinks(Type type)
        {
            ConnectionPoint point = (ConnectionPoint)m_Points[type.GUID];
            if (point == null)
            {
                return new ArrayList();
            }
            return new ArrayList(point.m_Sinks.Values);
        }

        /// <summary>
        /// Raises OnAcceptClient. The client is accepted when every sink accepts it.
        /// </summary>
        public bool RaiseAcceptClient(MediaType mediaType, object info)
        {
            bool accept = true;
            foreach (IGXEvents2 sink in Sinks(typeof(IGXEvents2)))
            {
                bool answer;
                sink.OnAcceptClient(mediaType, info, out answer);
                accept = accept && answer;
            }
            return accept;
        }

        public void RaiseClientConnected(MediaType mediaType, object info)
        {
            foreach (IGXEvents2 sink in Sinks(typeof(IGXEvents2)))
            {
                sink.OnClientConnected(mediaType, info);
            }
        }

        public void RaiseClientDisconnected(MediaType mediaType, object info)
        {
            foreach (IGXEvents2 sink in Sinks(typeof(IGXEvents2)))
            {
                sink.OnClientDisconnected(mediaType, info);
            }
        }

        public void RaiseDirty(object sender, bool isDirty)
        {
            foreach (IGXEvents2 sink in Sinks(typeof(IGXEvents2)))
            {
                sink.OnDirty(sender, isDirty);
            }
        }

        public void RaiseError(string error)
        {
            foreach (IGXEvents sink in Sinks(typeof(IGXEvents)))
            {
                sink.OnError(error);
            }
            foreach (IGXEvents2 sink in Sinks(typeof(IGXEvents2)))
            {
                sink.OnError(error);
            }
        }

        /// <summary>
        /// Raises OnMediaStateChange. Each sink gets the flag that the one before it left.
        /// </summary>
        /// <returns>The flag after the last sink.</returns>
        public bool RaiseMediaStateChange(MediaState mediaState, bool result)
        {
            foreach (IGXEvents2 sink in Sinks(typeof(IGXEvents2)))
            {
                sink.OnMediaStateChange(mediaState, ref result);
            }
            return result;
        }

        /// <summary>
        /// Raises OnReceived. Each sink gets the data that the one before it left.
        /// </summary>
        /// <returns>The data after the last sink.</returns>
        public object RaiseReceived(object data, bool isPacket, string senderInfo)
        {
            foreach (IGXEvents sink in Sinks(typeof(IGXEvents)))
            {
                sink.OnReceived(ref data, isPacket, senderInfo);
            }
            foreach (IGXEvents2 sink in Sinks(typeof(IGXEvents2)))
            {
                sink.OnReceived(ref data, isPacket, senderInfo);
            }
            return data;
        }

        /// <summary>
        /// Connection point that keeps each advised sink under its own cookie.
        /// </summary>
        private class ConnectionPoint : IConnectionPoint
        {
            internal SortedList m_Sinks = new SortedList();
            private int m_LastCookie;

            public void Advise(object pUnkSink, out int pdwCookie)
            {
                m_LastCookie = m_LastCookie + 1;
                pdwCookie = m_LastCookie;
                m_Sinks.Add(pdwCookie, pUnkSink);
            }

            public void Unadvise(int dwCookie)
            {
                m_Sinks.Remove(dwCookie);
            }

            public void GetConnectionInterface(out Guid pIID)
            {
                throw new NotImplementedException();
            }

            public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
            {
                throw new NotImplementedException();
            }

            public void EnumConnections(out IEnumConnections ppEnum)
            {
                throw new NotImplementedException();
            }
        }
    }
}
