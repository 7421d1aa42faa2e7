using System;

namespace Quarinix.Common
{
    /// <summary>
    /// Define if auto increment is used.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class AutoIncrementAttribute : System.Attribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AutoIncrementAttribute()
        {
        }
    }
}
