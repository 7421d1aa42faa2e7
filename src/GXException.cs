/*
 * Defines the library's exception type. It is built either from a message and an inner exception,
 * or from an integer error code whose message comes from Marshal.GetExceptionForHR. The code
 * constructors call GetException inside their base call, so for most codes the caller receives an
 * exception thrown from there instead of one built here.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace Quarinix.Common
{
    /// <summary>
    /// Exception handling in GXMedia objects.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class GXException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="innerException">Inner exception (if there is one)</param>
        public GXException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="errorCode">Error code.</param>
        /// <param name="Component">Component.</param>
        public GXException(int errorCode, IntPtr Component) : base(GetException(errorCode, Component).Message)
        {
            // Runs only when GetException returns, which happens just for -2147467259. The message
            // is also written to the debug listeners.
            System.Diagnostics.Debug.WriteLine(Message);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="errorCode">Error code.</param>
        public GXException(int errorCode)
            : base(GetException(errorCode, IntPtr.Zero).Message)
        {
            System.Diagnostics.Debug.WriteLine(Message);
        }

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        protected GXException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Sets serialization data.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            //Serialize makes all Source values as upper case.
            if (HelpLink != null)
            {
                // This assignment changes the property on the live instance as well as on the
                // serialized copy.
                HelpLink = HelpLink.ToLower();
            }
            if (Source != null)
            {
                Source = Source.ToUpper();
            }
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Has three outcomes. -2147467263 throws NotImplementedException, -2147467259 returns the
        /// marshalled exception, and any other code throws a GXException that wraps it.
        /// </summary>
        private static Exception GetException(int errorCode, System.IntPtr Component)
        {
            Exception ex = null;
            if (errorCode == -2147467263)
            {
                throw new NotImplementedException();
            }
            if (errorCode != -2147467259)
            {
                ex = Marshal.GetExceptionForHR(errorCode);
                // This throw escapes the calling constructor's base call, so that constructor's
                // body never runs.
                throw new GXException(ex.Message, ex);
            }
            // Both branches make the same call, so Component does not change the result.
            if (Component != System.IntPtr.Zero)
            {
                ex = Marshal.GetExceptionForHR(errorCode);
            }
            else
            {
                ex = Marshal.GetExceptionForHR(errorCode);
            }
            return ex;
        }
    }
}
