using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Telviro.Ej.EjPrinter.Defs_EjPrinter;
using Telviro.Ej.EjPrinterDevice;
using Telviro.Ej.EjViewerCommon.Defs_EjCommon;
using Xunit;

namespace Telviro.Ej.EjPrinter.Tests
{
    /// <summary>
    /// Each job through CEjPrinter, as a caller uses it, against the printer stand-in.
    /// </summary>
    public class CEjPrinterTests : IClassFixture<CPrinterLineFixture>, IDisposable
    {
        private readonly CPrinterLineFixture m_oLines;
        /// <summary>
        /// Only the timeout test sets this event; every other test passes it unsignalled.
        /// </summary>
        private readonly ManualResetEvent m_oStopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Written through out parameters by every call, including the calls made in Init and Open.
        /// </summary>
        private CDefs_EjPrinter.EResponseCode m_eResponseCode;
        private String m_sDescription;

        public CEjPrinterTests(CPrinterLineFixture i_oLines)
        {
            m_oLines = i_oLines;
        }

        /// <summary>
        /// Runs after each test; each test disposes its own printers in its using blocks.
        /// </summary>
        public void Dispose()
        {
            m_oStopEvent.Dispose();
        }

        private CDefs_EjPrinter.EResultCode Init(CEjPrinter i_oPrinter, String i_sPort, Int32 i_nExecutionTimeout = 5000)
        {
            return i_oPrinter.InitConnection(i_nExecutionTimeout, 1, i_sPort, 9600, Parity.None, 8, StopBits.One, Handshake.None,
                                             1000, 1000, m_oStopEvent, out m_eResponseCode, out m_sDescription);
        }

        /// <summary>
        /// Fails the test at once if the connection does not open, so later asserts only ever see a
        /// working connection.
        /// </summary>
        private CEjPrinter Open()
        {
            CEjPrinter oPrinter = new CEjPrinter();
            Assert.Equal(CDefs_EjPrinter.EResultCode.eOK, Init(oPrinter, m_oLines.m_sPrinterPort));
            return oPrinter;
        }

        [Fact]
        public void InitConnection_OpensOnceAndReportsABadPort()
        {
            using (CEjPrinter oPrinter = Open())
            {
                Assert.Equal(CDefs_EjPrinter.EResponseCode.eOK, m_eResponseCode);
                Assert.True(oPrinter.p_bIsOpen);

                // A second InitConnection on an open printer must fail with eConnectionExists and
                // a description that names the port.
                Assert.Equal(CDefs_EjPrinter.EResultCode.eError, Init(oPrinter, m_oLines.m_sPrinterPort));
                Assert.Equal(CDefs_EjPrinter.EResponseCode.eConnectionExists, m_eResponseCode);
                Assert.Equal("Port '" + m_oLines.m_sPrinterPort + "' is already open.", m_sDescription);
            }

            using (CEjPrinter oPrinter = new CEjPrinter())
            {
                // A path that does not exist makes opening the port throw; the expected result is
                // eException, with the printer still not open.
                Assert.Equal(CDefs_EjPrinter.EResultCode.eError, Init(oPrinter, "/nonexistent/ttyEJ9"));
                Assert.Equal(CDefs_EjPrinter.EResponseCode.eException, m_eResponseCode);
                Assert.False(oPrinter.p_bIsOpen);
            }
        }

        [Fact]
        public void CloseConnection_ClosesAndIsOKWithNoConnection()
        {
            using (CEjPrinter oPrinter = Open())
            {
                Assert.Equal(CDefs_EjPrinter.EResultCode.eOK, oPrinter.CloseConnection(out m_eResponseCode, out m_sDescription));
                Assert.False(oPrinter.p_bIsOpen);
            }

            // Closing a printer that never connected must still report eOK.
            using (CEjPrinter oPrinter = new CEjPrinter())
            {
                Assert.Equal(CDefs_EjPrinter.EResultCode.eOK, oPrinter.CloseConnection(out m_eResponseCode, out m_sDescription));
                Assert.Equal(CDefs_EjPrinter.EResponseCode.eOK, m_eResponseCode);
            }
        }

        [Fact]
        public void PrinterDetection_ReturnsTheFiveFields()
        {
            using (CEjPrinter oPrinter = Open())
            {
                String sCodeName, sCountry, sVersionId, sVersion, sInternalState;
                Assert.Equal(CDefs_EjPrinter.EResultCode.eOK, oPrinter.PrinterDetection(m_oStopEvent, out sCodeName, out sCountry, out sVersionId,
                                                                                        out sVersion, out sInternalState, out m_eResponseCode, out m_sDescription));
                Assert.Equal(new[] { "EJTP", "SI", "0142", "1.4.2", "ready" }, new[] { sCodeName, sCountry, sVersionId, sVersion, sInternalState });
            }
        }

        [Fact]
        public void GetPrinterSerial_ReturnsSerialAndWriteTimeAndLogsThemUnderTheirLabels()
        {
            // CEjPrinter makes the Log folder inside the working directory; the log writes only there.
            String sLogDirectory = Path.Combine(Directory.GetCurrentDirectory(), "Log");
            // Deleting the folder first leaves only this test's lines in the log, so the last line
            // read below comes from this run.
            if (Directory.Exists(sLogDirectory))
                Directory.Delete(sLogDirectory, true);

            using (CEjPrinter oPrinter = Open())
            {
                String sSerial;
                DateTime? tmWriteTime;
                Assert.Equal(CDefs_EjPrinter.EResultCode.eOK, oPrinter.GetPrinterSerial(m_oStopEvent, out sSerial, out tmWriteTime, out m_eResponseCode, out m_sDescription));
                Assert.Equal("11AAA000000", sSerial);
                // The data file stores the write time as 12:54:1505.11.2014, time and then date
                // with no separator; it must come back as 5 November 2014, 12:54:15.
                Assert.Equal(new DateTime(2014, 11, 5, 12, 54, 15), tmWriteTime);
            }

            // The log is read after the using block has disposed the printer; its last line must
            // carry the serial under its label, eOK twice and an empty description.
            Assert.EndsWith("Read Printer Serial: 11AAA000000, Result: eOK, Response code eOK, Description: ",
                            File.ReadLines(Path.Combine(sLogDirectory, "EjPrinterLog.log")).Last());
        }

        [Fact]
        public void GetPrinterModel_ReturnsTheModel()
        {
            using (CEjPrinter oPrinter = Open())
            {
                String sModel;
                Assert.Equal(CDefs_EjPrinter.EResultCode.eOK, oPrinter.GetPrinterModel(m_oStopEvent, out sModel, out m_eResponseCode, out m_sDescription));
                Assert.Equal("EJTP-80", sModel);
            }
        }

        [Theory]
        [InlineData(CDefs_EjCommon.ESHAType.eRIPE, CPrinterLineFixture.def_sRipe)]
        [InlineData(CDefs_EjCommon.ESHAType.eSHA256, CPrinterLineFixture.def_sSha256)]
        public void VerifyChecksum_IsOKOnlyWhenBothChecksumsMatch(CDefs_EjCommon.ESHAType i_eSHAType, String i_sChecksum)
        {
            using (CEjPrinter oPrinter = Open())
            {
                bool bChecksumOK;
                Assert.Equal(CDefs_EjPrinter.EResultCode.eOK, oPrinter.VerifyChecksum(i_eSHAType, i_sChecksum, i_sChecksum, m_oStopEvent,
                                                                                      out bChecksumOK, out m_eResponseCode, out m_sDescription));
                Assert.True(bChecksumOK);

                // A leading "0" changes only the flash checksum, so one mismatching value must be
                // enough for false; the call itself still succeeds.
                Assert.Equal(CDefs_EjPrinter.EResultCode.eOK, oPrinter.VerifyChecksum(i_eSHAType, i_sChecksum, "0" + i_sChecksum, m_oStopEvent,
                                                                                      out bChecksumOK, out m_eResponseCode, out m_sDescription));
                Assert.False(bChecksumOK);
            }
        }

        [Fact]
        public void VerifyDayChecksum_IsOKOnlyForTheDaysChecksum()
        {
            using (CEjPrinter oPrinter = Open())
            {
                bool bChecksumOK;
                Assert.Equal(CDefs_EjPrinter.EResultCode.eOK, oPrinter.VerifyDayChecksum(3, CPrinterLineFixture.def_sDay3, m_oStopEvent,
                                                                                         out bChecksumOK, out m_eResponseCode, out m_sDescription));
                Assert.True(bChecksumOK);

                Assert.Equal(CDefs_EjPrinter.EResultCode.eOK, oPrinter.VerifyDayChecksum(4, CPrinterLineFixture.def_sDay3, m_oStopEvent,
                                                                                         out bChecksumOK, out m_eResponseCode, out m_sDescription));
                Assert.False(bChecksumOK);
            }
        }

        [Fact]
        public void ACallWithNoReply_TimesOutOrStopsAtOnceAndLeavesLaterRepliesToLaterCalls()
        {
            using (CEjPrinter oPrinter = new CEjPrinter())
            {
                // The silent pair has nothing on its far end yet, so requests get no reply; the
                // execution timeout is cut to 1500 ms.
                Assert.Equal(CDefs_EjPrinter.EResultCode.eOK, Init(oPrinter, m_oLines.m_sSilentPort, 1500));
                String sModel;
                Stopwatch oWatch = Stopwatch.StartNew();
                Assert.Equal(CDefs_EjPrinter.EResultCode.eExecutionTimeout, oPrinter.GetPrinterModel(m_oStopEvent, out sModel, out m_eResponseCode, out m_sDescription));
                // The lower bound leaves 50 ms of slack below the 1500 ms timeout; the upper bound
                // only catches a call that hangs.
                Assert.InRange(oWatch.ElapsedMilliseconds, 1450, 5000);

                // With the event already set, the call must give up within 750 ms rather than wait
                // out the 1500 ms timeout, and it still reports eExecutionTimeout.
                m_oStopEvent.Set();
                oWatch.Restart();
                Assert.Equal(CDefs_EjPrinter.EResultCode.eExecutionTimeout, oPrinter.GetPrinterModel(m_oStopEvent, out sModel, out m_eResponseCode, out m_sDescription));
                Assert.InRange(oWatch.ElapsedMilliseconds, 0, 750);

                // The printer answers from now on: no call that was given up takes a later reply.
                m_oStopEvent.Reset();
                using (CEjPrinterDevice oDevice = new CEjPrinterDevice(m_oLines.m_sSilentFarEnd, m_oLines.m_sDataFile))
                {
                    // A background thread cannot keep the test process alive if Run is still
                    // blocked in Read; Dispose sets the closed flag first, so Run treats the read
                    // error from the closed port as a stop and returns.
                    new Thread(oDevice.Run) { IsBackground = true }.Start();
                    // All four calls, more than the two given up above, must get eOK.
                    for (int nCall = 0; nCall < 4; nCall++)
                        Assert.Equal(CDefs_EjPrinter.EResultCode.eOK, oPrinter.GetPrinterModel(m_oStopEvent, out sModel, out m_eResponseCode, out m_sDescription));
                }
            }
        }
    }
}
