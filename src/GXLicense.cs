using System;
using System.Runtime.InteropServices;

namespace Quarinix.Common
{
    /// <summary>
    /// GXLicense represents temporary license information.
    /// </summary>
    public sealed partial class GXLicense : IDisposable
    {
        [NonSerialized()]
        private unsafe cm* m_base;

        /// <summary>
        /// Destructor.
        /// </summary>
        private void Destruct()
        {
            aoz();
        }

        /// <summary>
        /// IDisposable.Dispose implementation.
        /// </summary>
        /// <param name="disposing">Is object disposed.</param>
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both paths reach aoz: false calls it directly, and true calls it through Destruct.
            if (disposing == false)
            {
                aoz();
            }
            else
            {
                Destruct();
            }
        }

        /// <summary>
        /// Dispose. 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Skipped if Dispose(true) throws.
            GC.SuppressFinalize(this);
        }
    }
}
