/*
 * Checks that MfpifWrapperStub accepts an update request and then reports writing on the first
 * status query and complete on the next.
 */
using Xunit;

namespace JaltaVia.Tests
{
    public class MfpifWrapperStubTests
    {
        [Fact]
        public void GetUpdateStatus_AfterRequestUpdate_ReportsWritingThenComplete()
        {
            MfpifWrapperStub stub = new MfpifWrapperStub(new DeviceProperties("127.0.0.1"));

            Assert.True(stub.RequestUpdate("firmware.bin"));

            Assert.Equal("writing", stub.GetUpdateStatus().Status);
            Assert.Equal("complete", stub.GetUpdateStatus().Status);
        }
    }
}
