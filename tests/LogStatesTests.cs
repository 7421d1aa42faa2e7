/*
 * Checks that Send and Error share no bits, so masking by Error drops Send.
 */
using Quarinix.Common.LogWriter;
using Xunit;

namespace Quarinix.Common.Tests
{
    public class LogStatesTests
    {
        [Fact]
        public void FilteringByErrorLeavesSendOut()
        {
            Assert.Equal(LogStates.None, LogStates.Send & LogStates.Error);
        }
    }
}
