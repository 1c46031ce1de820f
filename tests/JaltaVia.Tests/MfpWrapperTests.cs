/*
 * Exercises MfpIfWrapperImpl and MfpPortWrapperImpl against the device process that DeviceFixture
 * starts once for the class and shares across its tests. Each test builds a fresh wrapper through
 * Mfpif with the fixture's address, plain HTTP and a per-instance work folder, and exports are fed
 * straight back into imports. Fault tests set the static MfpIfWrapperImpl.HandleThrowable so
 * failures surface as MfpIfException carrying a FaultCode. Dispose resets that flag and deletes
 * the work folder after every test, because xUnit creates a new instance for each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JaltaVia.mfpif;
using JaltaVia.mfpport;
using Xunit;

namespace JaltaVia.Tests
{
    public class MfpWrapperTests : IClassFixture<DeviceFixture>, IDisposable
    {
        private readonly DeviceFixture _device;
        /// <summary>
        /// A new GUID per test instance keeps the work folders of different tests apart; the folder
        /// may never be created, which is why Dispose checks that it exists before deleting.
        /// </summary>
        private readonly string _work = Path.Combine(Path.GetTempPath(), "jaltavia-test-" + Guid.NewGuid().ToString("N"));

        public MfpWrapperTests(DeviceFixture device)
        {
            _device = device;
        }

        public void Dispose()
        {
            // HandleThrowable is static, so leaving it true would change how later tests in the
            // same process see failures.
            MfpIfWrapperImpl.HandleThrowable = false;
            if (Directory.Exists(_work))
            {
                Directory.Delete(_work, true);
            }
        }

        private MfpIfWrapperImpl Mfpif(string address)
        {
            // The cloning Uri and plain HTTP are fixed and only the address varies, which lets the
            // unreachable-device test aim at port 1.
            return new MfpIfWrapperImpl(new DeviceProperties(address), new Uri("http://localhost/cloning"), _work, SecurityType.PlainHttp);
        }

        [Fact]
        public void ExportData_SavesTheDeviceFileWithTheRequestedCategories()
        {
            // The saved file is checked for the category names as the device writes them:
            // addressbook appears as address-book and userinfo as user-info.
            string path = Mfpif(_device.Address).ExportData(
                new DeviceCloningData(new List<mfpif.CategoryItem> { mfpif.CategoryItem.addressbook, mfpif.CategoryItem.userinfo }), "");

            Assert.NotNull(path);
            string data = File.ReadAllText(path);
            Assert.Contains("<category>address-book</category>", data);
            Assert.Contains("<category>user-info</category>", data);
        }

        [Fact]
        public void ImportData_SendsAnExportedFileBack()
        {
            MfpIfWrapperImpl mfp = Mfpif(_device.Address);
            string path = mfp.ExportData(new DeviceCloningData(new List<mfpif.CategoryItem> { mfpif.CategoryItem.all }), "");

            Assert.True(mfp.ImportData(path, ""));
        }

        [Fact]
        public void ImportData_ThreeTimesInARow_AllComplete()
        {
            MfpIfWrapperImpl mfp = Mfpif(_device.Address);
            string path = mfp.ExportData(new DeviceCloningData(new List<mfpif.CategoryItem> { mfpif.CategoryItem.all }), "");

            // The three imports are chained with &&, so the chain stops at the first false;
            // running them on a task lets Wait bound the whole sequence at 30 seconds, so a hung
            // import fails the test instead of blocking the run.
            var imports = System.Threading.Tasks.Task.Run(() => mfp.ImportData(path, "") && mfp.ImportData(path, "") && mfp.ImportData(path, ""));

            Assert.True(imports.Wait(TimeSpan.FromSeconds(30)) && imports.Result);
        }

        [Fact]
        public void ImportData_TheDeviceRefusesTheFile_FaultsWithInvalidData()
        {
            Directory.CreateDirectory(_work);
            string path = Path.Combine(_work, "broken.xml");
            File.WriteAllText(path, "not cloning data");
            // Set before the call so that the device's refusal of this text file is raised as the
            // MfpIfException that Assert.Throws needs.
            MfpIfWrapperImpl.HandleThrowable = true;

            MfpIfException ex = Assert.Throws<MfpIfException>(() => Mfpif(_device.Address).ImportData(path, ""));

            Assert.Equal(FaultCode.InvalidData, ex.Code);
        }

        [Fact]
        public void GetJobLog_FromAJobIdWithALimit_ReturnsThatPageAndSaysMoreFollow()
        {
            mfpif.DeviceInfo info;
            Job[] jobs;
            bool more;

            // Starting at job id 10 with a limit of 2, the test expects jobs 10 and 11 back and
            // more set to true, meaning the device holds jobs beyond 11.
            mfpif.ResultCode result = Mfpif(_device.Address).getJobLog(10, 2, out info, out jobs, out more);

            Assert.Equal(mfpif.ResultCode.ok, result);
            Assert.Equal(new ulong[] { 10, 11 }, Array.ConvertAll(jobs, j => j.jobid));
            Assert.True(more);
            Assert.Equal("MFP stand-in", info.modelname);
        }

        [Fact]
        public void ManagePower_Powersave_IsAccepted()
        {
            Assert.Equal(mfpif.ResultCode.ok, Mfpif(_device.Address).managePower(RequestType.powersave));
        }

        [Fact]
        public void UnreachableDevice_FaultsWithNetworkError()
        {
            MfpIfWrapperImpl.HandleThrowable = true;
            mfpif.DeviceInfo info;
            Job[] jobs;
            bool more;

            // Port 1 on the loopback address normally has no listener, so the connection fails;
            // the fault is expected to be NetworkError with AutoRetry set.
            MfpIfException ex = Assert.Throws<MfpIfException>(() => Mfpif("127.0.0.1:1").getJobLog(1, 1, out info, out jobs, out more));

            Assert.Equal(FaultCode.NetworkError, ex.Code);
            Assert.True(ex.AutoRetry);
        }

        [Fact]
        public void AuthorizedGroup_SetThenReadBack_ThenDeleted()
        {
            // The port calls run in order: obtain a new id, store a group under it, read it back,
            // list all ids, delete it, and then reading it again must fault with NotAvailable.
            MfpPortWrapperImpl port = new MfpPortWrapperImpl(new DeviceProperties(_device.Address), SecurityType.PlainHttp);
            ulong id;
            port.GetNewAuthorizedGroup(out id);
            powerType acl = new powerType();
            acl.groupname = "teachers";
            acl.job = new JobSettings[] { JobSettings.copycolor, JobSettings.copybw };

            port.SetAuthorizedGroup(id, acl);
            powerType read;
            port.GetAuthorizedGroup(id, out read);
            ulong num;
            ulong[] ids;
            port.GetAuthorizedGroupAll(out num, out ids);

            Assert.Equal("teachers", read.groupname);
            Assert.Equal(acl.job, read.job);
            Assert.Contains(id, ids);

            port.DeleteAuthorizedGroup(id);
            MfpIfException ex = Assert.Throws<MfpIfException>(() => port.GetAuthorizedGroup(id, out read));
            Assert.Equal(FaultCode.NotAvailable, ex.Code);
        }
    }
}
