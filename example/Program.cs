/*
 * Runs three Quarinix.Common features in turn and prints their results: a COM error code turned
 * into a GXException, the BugTrap crash handler installed then uninstalled, and GXEvents2 handlers
 * fed by a MediaComponent's Raise methods. The crash handler is uninstalled before the media part
 * starts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Quarinix.Common;
using Stubs;

namespace Example
{
    /// <summary>
    /// Uses Quarinix.Common as its callers do, with the stand-ins of stubs/, and prints what comes back.
    /// </summary>
    class Program
    {
        static void Main()
        {
            // An error code turned into its exception.
            try
            {
                // The constructor itself throws for this code. Per the tests, the thrown
                // GXException wraps the runtime's ArgumentException and shares its message.
                new GXException(-2147024809);
            }
            catch (GXException ex)
            {
                Console.WriteLine("Error -2147024809: GXException \"{0}\" around {1}", ex.Message, ex.InnerException.GetType().Name);
            }

            // The crash handler, with BugTrapN.dll where Install looks for it.
            string wrapper = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\Quarinix\\GXCom\\BugTrapN.dll";
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // Install does nothing unless BugTrapN.dll is at the path printed below.
            GXExceptionHandler.Install("Example", info, FlagsType.DetailedMode | FlagsType.ScreenCapture, MinidumpType.Normal);
            Console.WriteLine("Crash handler installed; BugTrapN.dll at {0}: {1}", wrapper, File.Exists(wrapper));
            GXExceptionHandler.Uninstall();
            Console.WriteLine("Crash handler uninstalled");

            // Events of a media component.
            MediaComponent media = new MediaComponent(typeof(IGXEvents), typeof(IGXEvents2));
            // Each handler added below advises a sink on the IGXEvents2 connection point, which
            // media has because it was built sourcing that interface.
            GXEvents2 events = MediaComponent.Events<GXEvents2>(media);
            events.OnMediaStateChange += delegate(MediaState mediaState, out bool result)
            {
                Console.WriteLine("Media state: {0}", mediaState);
                // RaiseMediaStateChange passes this flag through each sink by ref, so the call
                // below prints True although it passes false.
                result = true;
            };
            events.OnReceived += delegate(ref object data, bool isPacket, string senderInfo)
            {
                Console.WriteLine("Received \"{0}\" from {1}", data, senderInfo);
                // RaiseReceived returns the data the last sink left, so ACK is printed below.
                data = "ACK";
            };
            events.OnError += delegate(string error)
            {
                Console.WriteLine("Media error: {0}", error);
            };
            Console.WriteLine("State change answered {0}", media.RaiseMediaStateChange(MediaState.Open, false));
            Console.WriteLine("Reply to the sender: {0}", media.RaiseReceived("hello", true, "peer"));
            media.RaiseError("timeout");
            media.RaiseMediaStateChange(MediaState.Closed, false);
        }
    }
}
