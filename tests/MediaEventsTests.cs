/*
 * Drives the GXEvents and GXEvents2 event providers made by MediaComponent.Events through a
 * MediaComponent's Raise methods. It checks which handlers run, in what order, and what values
 * come back. Adding a handler advises a sink on the matching connection point, and removing one
 * unadvises it. The last two tests check the failures when the source isn't a connection point
 * container or lacks the interface.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Quarinix.Common;
using Stubs;
using Xunit;

namespace Quarinix.Common.Tests
{
    /// <summary>
    /// GXEvents2 and GXEvents on the stand-in media component, through the providers that [ComEventInterface] names.
    /// </summary>
    public class MediaEventsTests
    {
        private static MediaComponent NewMedia()
        {
            // Sources both interfaces, so providers of either kind can advise sinks.
            return new MediaComponent(typeof(IGXEvents), typeof(IGXEvents2));
        }

        [Fact]
        public void EveryGXEvents2EventReachesItsHandler()
        {
            MediaComponent media = NewMedia();
            GXEvents2 events = MediaComponent.Events<GXEvents2>(media);
            List<string> seen = new List<string>();
            events.OnAcceptClient += delegate(MediaType mediaType, object info, out bool accept) { seen.Add("accept " + mediaType + " " + info); accept = false; };
            events.OnClientConnected += delegate(MediaType mediaType, object info) { seen.Add("connected " + mediaType + " " + info); };
            events.OnClientDisconnected += delegate(MediaType mediaType, object info) { seen.Add("disconnected " + mediaType + " " + info); };
            events.OnDirty += delegate(object sender, bool isDirty) { seen.Add("dirty " + sender + " " + isDirty); };
            events.OnError += delegate(string error) { seen.Add("error " + error); };
            events.OnMediaStateChange += delegate(MediaState mediaState, out bool result) { seen.Add("state " + mediaState); result = true; };
            events.OnReceived += delegate(ref object data, bool isPacket, string senderInfo) { seen.Add("received " + data + " " + isPacket + " " + senderInfo); data = "reply"; };

            // The handler answers false and RaiseAcceptClient ANDs all answers, so the result is
            // false.
            Assert.False(media.RaiseAcceptClient(MediaType.Net, "client"));
            media.RaiseClientConnected(MediaType.Net, "client");
            media.RaiseClientDisconnected(MediaType.Serial, "client");
            media.RaiseDirty("media", true);
            media.RaiseError("timeout");
            // The handler sets the flag to true, and RaiseMediaStateChange returns the flag after
            // the last sink, so false in gives true out.
            Assert.True(media.RaiseMediaStateChange(MediaState.Open, false));
            Assert.Equal("reply", media.RaiseReceived("data", true, "peer"));
            // The list shows each handler ran once, in the order of the Raise calls.
            Assert.Equal(new string[] { "accept Net client", "connected Net client", "disconnected Serial client",
                "dirty media True", "error timeout", "state Open", "received data True peer" }, seen);
        }

        [Fact]
        public void AcceptClientDefaultsToTrueWithoutAcceptHandler()
        {
            MediaComponent media = NewMedia();
            GXEvents2 events = MediaComponent.Events<GXEvents2>(media);
            events.OnError += delegate(string error) { };
            // With only an OnError handler added, the raise still answers true; once a handler
            // answers false, the AND over sinks gives false.
            Assert.True(media.RaiseAcceptClient(MediaType.Net, null));
            events.OnAcceptClient += delegate(MediaType mediaType, object info, out bool accept) { accept = false; };
            Assert.False(media.RaiseAcceptClient(MediaType.Net, null));
        }

        [Fact]
        public void RemovingOneOfTwoHandlersKeepsTheOther()
        {
            MediaComponent media = NewMedia();
            GXEvents2 events = MediaComponent.Events<GXEvents2>(media);
            List<string> seen = new List<string>();
            MediaErrorEventHandler first = delegate(string error) { seen.Add("first " + error); };
            MediaErrorEventHandler second = delegate(string error) { seen.Add("second " + error); };
            events.OnError += first;
            events.OnError += second;
            // Removing first unadvises only its sink, so RaiseError reaches second alone.
            events.OnError -= first;
            media.RaiseError("timeout");
            Assert.Equal(new string[] { "second timeout" }, seen);
        }

        [Fact]
        public void GXEventsReachTheirHandlers()
        {
            MediaComponent media = NewMedia();
            GXEvents events = MediaComponent.Events<GXEvents>(media);
            List<string> seen = new List<string>();
            events.OnError += delegate(string error) { seen.Add("error " + error); };
            events.OnReceived += delegate(ref object data, bool isPacket, string senderInfo) { seen.Add("received " + data); data = "reply"; };
            media.RaiseError("timeout");
            // The GXEvents sink's reply becomes the result of RaiseReceived, as with GXEvents2.
            Assert.Equal("reply", media.RaiseReceived("data", false, null));
            Assert.Equal(new string[] { "error timeout", "received data" }, seen);
        }

        [Fact]
        public void SourceWithoutConnectionPointsIsRefused()
        {
            // Activator.CreateInstance wraps an exception thrown by the provider's constructor in
            // TargetInvocationException; for a plain object, the constructor fails with
            // InvalidCastException.
            TargetInvocationException ex = Assert.Throws<TargetInvocationException>(delegate { MediaComponent.Events<GXEvents2>(new object()); });
            Assert.IsType<InvalidCastException>(ex.InnerException);
            ex = Assert.Throws<TargetInvocationException>(delegate { MediaComponent.Events<GXEvents>(new object()); });
            Assert.IsType<InvalidCastException>(ex.InnerException);
        }

        [Fact]
        public void InterfaceTheComponentDoesNotSourceIsRefused()
        {
            // Creating the provider succeeds. The failure comes on the first add, when
            // FindConnectionPoint finds no IGXEvents2 point and throws COMException with
            // CONNECT_E_NOCONNECTION.
            GXEvents2 events2 = MediaComponent.Events<GXEvents2>(new MediaComponent(typeof(IGXEvents)));
            COMException ex = Assert.Throws<COMException>(delegate { events2.OnDirty += delegate(object sender, bool isDirty) { }; });
            Assert.Equal(unchecked((int)0x80040200), ex.ErrorCode);
            // The reverse case: a GXEvents handler on a component that sources only IGXEvents2.
            GXEvents events = MediaComponent.Events<GXEvents>(new MediaComponent(typeof(IGXEvents2)));
            Assert.Throws<COMException>(delegate { events.OnError += delegate(string error) { }; });
        }
    }
}
