/*
 * Checks both controls' IObjectSafety answers and the unit thresholds of
 * ActiveXUpload.GetFileSize. It asserts the return codes and formatted strings directly, running
 * the same safety checks on an ActiveXCryptography and a disposable ActiveXUpload.
 */
using System;
using System.Globalization;
using System.Threading;
using ActiveXLibrary;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ActiveXLibrary.Tests
{
    public class ActiveXControlTests
    {
        /// <summary>
        /// The COM HRESULT for an unsupported interface, written unchecked because 0x80004002 is
        /// larger than int.MaxValue.
        /// </summary>
        const int E_NOINTERFACE = unchecked((int)0x80004002);

        [Fact]
        public void ObjectSafetyOfBothControls()
        {
            using (ActiveXUpload upload = new ActiveXUpload())
            {
                foreach (IObjectSafety control in new IObjectSafety[] { new ActiveXCryptography(), upload })
                {
                    Guid dispatch = new Guid("00020400-0000-0000-C000-000000000046");
                    Guid persistStorage = new Guid("0000010A-0000-0000-C000-000000000046");
                    Guid other = Guid.NewGuid();
                    // enabled starts at -1 so the asserts below show that the call overwrites it,
                    // and both ref values are reused by the following queries.
                    int supported = 0, enabled = -1;
                    Assert.Equal(0, control.GetInterfaceSafetyOptions(ref dispatch, ref supported, ref enabled));
                    Assert.Equal(3, supported);
                    Assert.Equal(1, enabled);
                    // The supported mask stays 3, but this interface reports option 2 as enabled
                    // instead of 1.
                    Assert.Equal(0, control.GetInterfaceSafetyOptions(ref persistStorage, ref supported, ref enabled));
                    Assert.Equal(2, enabled);
                    Assert.Equal(E_NOINTERFACE, control.GetInterfaceSafetyOptions(ref other, ref supported, ref enabled));

                    // Setting options within the supported mask succeeds, while asking for 3
                    // enabled on either interface is refused with a nonzero code.
                    Assert.Equal(0, control.SetInterfaceSafetyOptions(ref dispatch, 1, 1));
                    Assert.Equal(0, control.SetInterfaceSafetyOptions(ref persistStorage, 3, 2));
                    Assert.NotEqual(0, control.SetInterfaceSafetyOptions(ref dispatch, 3, 3));
                    Assert.NotEqual(0, control.SetInterfaceSafetyOptions(ref persistStorage, 3, 3));
                    Assert.Equal(E_NOINTERFACE, control.SetInterfaceSafetyOptions(ref other, 1, 1));
                }
            }
        }

        [Fact]
        public void GetFileSizeBoundaries()
        {
            // The invariant culture makes the decimal separator a dot, so the expected strings do
            // not depend on the machine's locale.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal("1023B", ActiveXUpload.GetFileSize(1023));
            Assert.Equal("1.00K", ActiveXUpload.GetFileSize(1024));
            // 1048565 / 1024 = 1023.989..., shown with two decimals; it stays in K because it is
            // below 1048576.
            Assert.Equal("1023.99K", ActiveXUpload.GetFileSize(1048565));
            Assert.Equal("1.00M", ActiveXUpload.GetFileSize(1048576));
            Assert.Equal("1.50M", ActiveXUpload.GetFileSize(1572864));
            Assert.Equal("1.00G", ActiveXUpload.GetFileSize(1073741824));
        }
    }
}
