/*
 * Checks how the GXException constructor handles COM error codes, including codes for which
 * construction itself throws, and what binary serialization does to an instance.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using Quarinix.Common;
using Xunit;

namespace Quarinix.Common.Tests
{
    public class GXExceptionTests
    {
        [Fact]
        public void EFailGivesTheRuntimesMessage()
        {
            // This code returns normally, with the message the runtime gives for it.
            GXException ex = new GXException(-2147467259);
            Assert.Equal(Marshal.GetExceptionForHR(-2147467259).Message, ex.Message);
        }

        [Fact]
        public void ENotImplThrowsNotImplemented()
        {
            // For this code the constructor throws NotImplementedException instead of returning.
            Assert.Throws<NotImplementedException>(delegate { new GXException(-2147467263); });
        }

        [Fact]
        public void OtherCodeThrowsGXExceptionWrappingTheRuntimesException()
        {
            // The thrown GXException carries the runtime's exception for the code as
            // InnerException and takes its message.
            GXException ex = Assert.Throws<GXException>(delegate { new GXException(-2147024809, IntPtr.Zero); });
            Assert.IsType<ArgumentException>(ex.InnerException);
            Assert.Equal(ex.InnerException.Message, ex.Message);
        }

        [Fact]
        public void SerializationRecasesSourceAndHelpLink()
        {
            GXException ex = Assert.Throws<GXException>(delegate { new GXException(-2147024809); });
            ex.Source = "GXCom";
            ex.HelpLink = "HTTP://Help.Example/GX";
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, ex);
            stream.Position = 0;
            GXException copy = (GXException)formatter.Deserialize(stream);
            Assert.Equal("GXCOM", copy.Source);
            Assert.Equal("http://help.example/gx", copy.HelpLink);
            // Serializing recases the original too, since ex itself is never deserialized: Source
            // goes to upper case and HelpLink to lower case.
            Assert.Equal("GXCOM", ex.Source);
            Assert.Equal("http://help.example/gx", ex.HelpLink);
            Assert.Equal(ex.Message, copy.Message);
            Assert.IsType<ArgumentException>(copy.InnerException);
            Assert.Equal(ex.InnerException.Message, copy.InnerException.Message);
        }
    }
}
