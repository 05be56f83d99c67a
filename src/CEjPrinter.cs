#region using directives

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO.Ports;

using Telviro.Common.Base.CoreUtils;
using Telviro.Common.Base.Utils;
using Telviro.Ej.EjPrinter.Protocol;
using Telviro.Ej.EjViewerCommon.Defs_EjCommon;
using Telviro.Ej.EjPrinter.Defs_EjPrinter;

#endregion

namespace Telviro.Ej.EjPrinter
{
    /// <summary>
    /// Base Class for communication with Ej Printer Device.
    /// </summary>
    public class CEjPrinter: IDisposable
    {
        /******************************** Constructor Section *************************/

        /// <summary>
        /// Constructor of CEjPrinter.
        /// </summary>
        public CEjPrinter()
        {
            //Create Log File
            String sLogDirectory = Path.Combine(Directory.GetCurrentDirectory(), "Log");
            // The log folder sits under the process working directory, not the executable's
            // folder, so it moves if the working directory changes.
            if (!Directory.Exists(sLogDirectory))
            {
                try
                {
                    Directory.CreateDirectory(sLogDirectory);
                }
                catch (Exception e)
                {
                    // A failed folder creation is only logged; construction carries on and the log
                    // object is still created below.
                    CExceptionSink.LogException(e);
                }
            }

            // Logging starts here, before any connection exists, so the public methods can log
            // even when no port was ever opened.
            m_oPrinterLog = new CDevLog("EjPrinterLog", true, 0, 10, new CResourceManager_EjPrinter());
        }

        /****************************** Function Section ***************************/

        /******************************** Public Section *************************/

        /// <summary>
        /// Initiate connection with device.
        /// </summary>
        /// <param name="i_nExecutionTimeout">Max timeout for response from device.</param>
        /// <param name="i_nLogLevel">Log verbosity.</param>
        /// <param name="i_sPortName">Port Name</param>
        /// <param name="i_nBaudRate">Communtation speed</param>
        /// <param name="i_eParity">Communtation parity</param>
        /// <param name="i_nDataBits">Communtation data bits</param>
        /// <param name="i_eStopBits">Communtation stop bits</param>
        /// <param name="i_eHandShake">Communtation Handshake</param>
        /// <param name="i_nWriteTimeout">Communtation write timeout</param>
        /// <param name="i_nReadTimeout">Communtation read timeout</param>
        /// <param name="i_oStopEvent">Event triggered when desire to stop function.</param>
        /// <param name="o_eResponseCode">Status response code from device.</param>
        /// <param name="o_sDescription">Status text returned from device.</param>
        /// <returns>
        /// Result code.
        /// </returns>
        public CDefs_EjPrinter.EResultCode InitConnection(Int32 i_nExecutionTimeout, Int32 i_nLogLevel, string i_sPortName, int i_nBaudRate,
                                                    Parity i_eParity, int i_nDataBits, StopBits i_eStopBits, Handshake i_eHandShake,
                                                    Int32 i_nWriteTimeout, Int32 i_nReadTimeout, WaitHandle i_oStopEvent, 
                                                    out CDefs_EjPrinter.EResponseCode o_eResponseCode, out string o_sDescription)
        {
            // The private call does the work; this wrapper only adds the log entry, so the outcome
            // is logged whether it succeeded or not.
            CDefs_EjPrinter.EResultCode eResult = InitConnectionPrv(i_nExecutionTimeout, i_nLogLevel, i_sPortName, i_nBaudRate,
                                                            i_eParity, i_nDataBits, i_eStopBits, i_eHandShake,
                                                            i_nWriteTimeout, i_nReadTimeout, i_oStopEvent,
                                                            out o_eResponseCode, out o_sDescription);
            // The port settings are formatted for the log only; they are not used to open the
            // port.
            string sPortConfig = CDefs_EjCommon.GetPortConfig(i_sPortName, i_nBaudRate, i_eParity, i_nDataBits,
                                                            i_eStopBits, i_eHandShake, i_nWriteTimeout, i_nReadTimeout);
            // The log arguments must follow the placeholder order of the resource string named
            // here; reordering them garbles the log text.
            m_oPrinterLog.Log(1, true, "IDS_PrinterCmd_InitConnectionLog", sPortConfig, eResult, o_eResponseCode, o_sDescription);

            return eResult;
        }

        /// <summary>
        /// Close Connection with Device.
        /// </summary>
        /// <param name="o_eResponseCode">Status response code from device.</param>
        /// <param name="o_sDescription">Status text returned from device.</param>
        /// <returns>
        /// Result code.
        /// </returns>
        public CDefs_EjPrinter.EResultCode CloseConnection(out CDefs_EjPrinter.EResponseCode o_eResponseCode, out string o_sDescription)
        {
            // Closing when no connection was ever made still returns OK and is still logged.
            CDefs_EjPrinter.EResultCode eResult = CloseConnectionPrv(out o_eResponseCode, out o_sDescription);
            m_oPrinterLog.Log(1, true, "IDS_PrinterCmd_CloseConnectionLog", eResult, o_eResponseCode, o_sDescription);

            return eResult;
        }

        /// <summary>
        /// Verify checksum on the Printer.
        /// </summary>
        /// <param name="i_eSHAType">RIPE or SHA256</param>
        /// <param name="i_sDES_SHA">Checksum from the EC Journal</param>
        /// <param name="i_sSHA">From the flash</param>
        /// <param name="i_oStopEvent">Event triggered when desire to stop function.</param>
        /// <param name="o_bChecksumOK">Checksum OK or not.</param>
        /// <param name="o_eResponseCode">Status response code from device.</param>
        /// <param name="o_sDescription">Status text returned from device.</param>
        /// <returns>
        /// Result code.
        /// </returns>
        public CDefs_EjPrinter.EResultCode VerifyChecksum(CDefs_EjCommon.ESHAType i_eSHAType, String i_sDES_SHA, String i_sSHA,
                                                         WaitHandle i_oStopEvent, out bool o_bChecksumOK, out CDefs_EjPrinter.EResponseCode o_eResponseCode, out string o_sDescription)
        {
            CDefs_EjPrinter.EResultCode eResult = VerifyChecksumPrv(i_eSHAType, i_sDES_SHA, i_sSHA, i_oStopEvent,
                                                            out o_bChecksumOK, out o_eResponseCode, out o_sDescription);

            // Argument order must match the resource string, which expects type, then flash value,
            // then journal value, then outcome.
            m_oPrinterLog.Log(1, true, "IDS_PrinterCmd_VerifyCheksumLog",  i_eSHAType, i_sSHA, i_sDES_SHA, o_bChecksumOK, eResult, o_eResponseCode, o_sDescription);
            return eResult;
        }

        /// <summary>
        /// Verify day checksum on the Printer.
        /// </summary>
        /// <param name="i_nDayNumber">Day number</param>
        /// <param name="i_sSHA">SHA256</param>
        /// <param name="i_oStopEvent">Event triggered when desire to stop function.</param>
        /// <param name="o_bChecksumOK">Checksum OK or not.</param>
        /// <param name="o_eResponseCode">Status response code from device.</param>
        /// <param name="o_sDescription">Status text returned from device.</param>
        /// <returns>
        /// Result code.
        /// </returns>
        public CDefs_EjPrinter.EResultCode VerifyDayChecksum(Int32 i_nDayNumber, String i_sSHA, WaitHandle i_oStopEvent, out bool o_bChecksumOK,
            out CDefs_EjPrinter.EResponseCode o_eResponseCode, out string o_sDescription)
        {
            CDefs_EjPrinter.EResultCode eResult = VerifyDayChecksumPrv(i_nDayNumber, i_sSHA, i_oStopEvent, out o_bChecksumOK,
                out o_eResponseCode, out o_sDescription);

            // Argument order must match the resource string placeholders for day number, hash,
            // outcome, result, response and description.
            m_oPrinterLog.Log(1, true, "IDS_PrinterCmd_VerifyDayCheksumLog", i_nDayNumber, i_sSHA, o_bChecksumOK, eResult, o_eResponseCode, o_sDescription);
            return eResult;
        }

        /// <summary>
        /// Check Device Type.
        /// </summary>
        /// <param name="i_oStopEvent">Event triggered when desire to stop function.</param>
        /// <param name="o_sCodeName">Device Code Type.</param>
        /// <param name="o_sCountry">Device Country.</param>
        /// <param name="o_sVersionId">Device Version Id.</param>
        /// <param name="o_sVersion">Device Version.</param>
        /// <param name="o_sInternalState">Device Internal State.</param>
        /// <param name="o_eResponseCode">Status response code from device.</param>
        /// <param name="o_sDescription">Status text returned from device.</param>
        /// <returns>
        /// Result code.
        /// </returns>
        public CDefs_EjPrinter.EResultCode PrinterDetection(WaitHandle i_oStopEvent, out String o_sCodeName, out String o_sCountry, out String o_sVersionId,
                                                           out String o_sVersion, out String o_sInternalState, out CDefs_EjPrinter.EResponseCode o_eResponseCode, out string o_sDescription)
        {
            CDefs_EjPrinter.EResultCode eResult = PrinterDetectionPrv(i_oStopEvent, out o_sCodeName, out o_sCountry, out o_sVersionId, out o_sVersion,
                                                                         out o_sInternalState, out o_eResponseCode, out o_sDescription);
            // Only the result and status are logged; the detected identity strings are not written
            // to the log.
            m_oPrinterLog.Log(1, true, "IDS_PrinterCmd_PrinterDetectionLog", eResult, o_eResponseCode, o_sDescription);
            return eResult;
        }

        /// <summary>
        /// Check Device Serial.
        /// </summary>
        /// <param name="i_oStopEvent">Event triggered when desire to stop function.</param>
        /// <param name="o_sSerial">Serial number.</param>
        /// <param name="o_tmWriteTime">Write Time.</param>
        /// <param name="o_eResponseCode">Status response code from device.</param>
        /// <param name="o_sDescription">Status text returned from device.</param>
        /// <returns>
        /// Result code.
        /// </returns>
        public CDefs_EjPrinter.EResultCode GetPrinterSerial(WaitHandle i_oStopEvent, out String o_sSerial, out DateTime? o_tmWriteTime, out CDefs_EjPrinter.EResponseCode o_eResponseCode, out string o_sDescription)
        {
            CDefs_EjPrinter.EResultCode eResult = GetPrinterSerialPrv(i_oStopEvent, out o_sSerial, out o_tmWriteTime,
                out o_eResponseCode, out o_sDescription);

            m_oPrinterLog.Log(1, true, "IDS_PrinterCmd_ReadSerialLog", o_sSerial, eResult, o_eResponseCode, o_sDescription);

            return eResult;
        }

        /// <summary>
        /// Check Device Model.
        /// </summary>
        /// <param name="i_oStopEvent">Event triggered when desire to stop function.</param>
        /// <param name="o_sModel">Device Model.</param>
        /// <param name="o_eResponseCode">Status response code from device.</param>
        /// <param name="o_sDescription">Status text returned from device.</param>
        /// <returns>
        /// Result code.
        /// </returns>
        public CDefs_EjPrinter.EResultCode GetPrinterModel(WaitHandle i_oStopEvent, out String o_sModel,
                            out CDefs_EjPrinter.EResponseCode o_eResponseCode, out string o_sDescription)
        {
            CDefs_EjPrinter.EResultCode eResult = GetPrinterModelPrv(i_oStopEvent, out o_sModel, out o_eResponseCode, out o_sDescription);
            m_oPrinterLog.Log(1, true, "IDS_PrinterCmd_ReadModelLog", o_sModel, eResult, o_eResponseCode, o_sDescription);
            return eResult;
        }

        /// <summary>
        /// Check if Port is Open
        /// </summary>
        public bool p_bIsOpen 
        {
            get 
            {
                // Returns false before the first connection attempt and after Dispose, instead of
                // throwing.
                return (m_oProtocolRS == null)? false: m_oProtocolRS.p_bIsOpen;
            }
        }

        /// <summary>
        /// De-Initialize Module.
        /// </summary>
        public void Dispose()
        {
            // Dispose may be called more than once; clearing the field makes later calls do
            // nothing.
            if (m_oProtocolRS != null)
            {
                m_oProtocolRS.Dispose();
                m_oProtocolRS = null;
            }
        }

        /******************************** Private Section *************************/

        /// <summary>
        /// Get Printer Model
        /// </summary>
        /// <param name="i_oStopEvent">Event triggered when desire to stop function.</param>
        /// <param name="o_sModel">Device Model.</param>
        /// <param name="o_eResponseCode">Status response code from device.</param>
        /// <param name="o_sDescription">Status text returned from device.</param>
        /// <returns>
        /// Result code.
        /// </returns>
        private CDefs_EjPrinter.EResultCode GetPrinterModelPrv(WaitHandle i_oStopEvent, out String o_sModel, 
                                                           out CDefs_EjPrinter.EResponseCode o_eResponseCode, out string o_sDescription)
        {
            // Every private command method dereferences the connection object without a null
            // check, so it must be called only after a connection was initialised.
            CProtocolRS.DReadModel delReadModel = m_oProtocolRS.p_delReadModel;
            // The delegate runs on a task into locals; the out values keep their defaults unless
            // the task completes in time.
            String sModel = null;
            CDefs_EjPrinter.EResponseCode eResponseCode = CDefs_EjPrinter.EResponseCode.eOK;
            String sDescription = null;
            o_sModel = sModel;
            o_eResponseCode = eResponseCode;
            o_sDescription = sDescription;
            Task<CDefs_EjPrinter.EResultCode> oAsyncResult = Task.Run(() => delReadModel(out sModel, out eResponseCode, out sDescription));
            Int32 nStatus;
            // A false result means the wait itself threw, for example on a disposed handle; the
            // device call may still be running.
            if (!WaitAnyPrv(i_oStopEvent, oAsyncResult, out nStatus))
            {
                return CDefs_EjPrinter.EResultCode.eException;
            }

            // This covers both the execution timeout and a stop signal: if the stop event fires
            // first, the call is not complete and is reported as a timeout.
            if ((nStatus == WaitHandle.WaitTimeout) || (!oAsyncResult.IsCompleted))
            {
                return CDefs_EjPrinter.EResultCode.eExecutionTimeout;
            }

            // On the timeout and stop paths the task's values are never copied, so the out values
            // keep their defaults.
            o_sModel = sModel;
            o_eResponseCode = eResponseCode;
            o_sDescription = sDescription;
            return oAsyncResult.Result;
        }

        /// <summary>
        /// Get Printer Serial
        /// </summary>
        /// <param name="i_oStopEvent">Event triggered when desire to stop function.</param>
        /// <param name="o_sSerial">Serial number.</param>
        /// <param name="o_tmWriteTime">Write Time.</param>
        /// <param name="o_eResponseCode">Status response code from device.</param>
        /// <param name="o_sDescription">Status text returned from device.</param>
        /// <returns>
        /// Result code.
        /// </returns>
        private CDefs_EjPrinter.EResultCode GetPrinterSerialPrv(WaitHandle i_oStopEvent, out String o_sSerial, out DateTime? o_tmWriteTime,
                                                           out CDefs_EjPrinter.EResponseCode o_eResponseCode, out string o_sDescription)
        {
            // The write time is nullable; it stays null when the device's date text cannot be
            // parsed.
            CProtocolRS.DGetPrinterSerial delGetPrinterSerial = m_oProtocolRS.p_delGetPrinterSerial;
            String sSerial = null;
            DateTime? tmWriteTime = null;
            CDefs_EjPrinter.EResponseCode eResponseCode = CDefs_EjPrinter.EResponseCode.eOK;
            String sDescription = null;
            o_sSerial = sSerial;
            o_tmWriteTime = tmWriteTime;
            o_eResponseCode = eResponseCode;
            o_sDescription = sDescription;
            Task<CDefs_EjPrinter.EResultCode> oAsyncResult = Task.Run(() => delGetPrinterSerial(out sSerial, out tmWriteTime, out eResponseCode, out sDescription));
            Int32 nStatus;
            if (!WaitAnyPrv(i_oStopEvent, oAsyncResult, out nStatus))
            {
                return CDefs_EjPrinter.EResultCode.eException;
            }

            if ((nStatus == WaitHandle.WaitTimeout) || (!oAsyncResult.IsCompleted))
            {
                return CDefs_EjPrinter.EResultCode.eExecutionTimeout;
            }

            o_sSerial = sSerial;
            o_tmWriteTime = tmWriteTime;
            o_eResponseCode = eResponseCode;
            o_sDescription = sDescription;
            return oAsyncResult.Result;
        }

        /// <summary>
        /// Verify checksum on the Printer.
        /// </summary>
        /// <param name="i_eSHAType">RIPE or SHA256</param>
        /// <param name="i_sDES_SHA">Checksum from the EC Journal</param>
        /// <param name="i_sSHA">From the flash</param>
        /// <param name="i_oStopEvent">Event triggered when desire to stop function.</param>
        /// <param name="o_bChecksumOK">Checksum OK or not.</param>
        /// <param name="o_eResponseCode">Status response code from device.</param>
        /// <param name="o_sDescription">Status text returned from device.</param>
        /// <returns>
        /// Result code.
        /// </returns>
        private CDefs_EjPrinter.EResultCode VerifyChecksumPrv(CDefs_EjCommon.ESHAType i_eSHAType, String i_sDES_SHA, String i_sSHA, WaitHandle i_oStopEvent,
            out bool o_bChecksumOK, out CDefs_EjPrinter.EResponseCode o_eResponseCode, out string o_sDescription)
        {
            // The journal checksum is passed before the flash checksum, which is the reverse of
            // the order they appear in the log.
            CProtocolRS.DVerifyChecksum delVerifyChecksum = m_oProtocolRS.p_delVerifyChecksum;
            bool bChecksumOK = false;
            CDefs_EjPrinter.EResponseCode eResponseCode = CDefs_EjPrinter.EResponseCode.eOK;
            String sDescription = null;
            o_bChecksumOK = bChecksumOK;
            o_eResponseCode = eResponseCode;
            o_sDescription = sDescription;
            Task<CDefs_EjPrinter.EResultCode> oAsyncResult = Task.Run(() => delVerifyChecksum(i_eSHAType, i_sDES_SHA, i_sSHA, out bChecksumOK, out eResponseCode, out sDescription));
            Int32 nStatus;
            if (!WaitAnyPrv(i_oStopEvent, oAsyncResult, out nStatus))
            {
                return CDefs_EjPrinter.EResultCode.eException;
            }

            if ((nStatus == WaitHandle.WaitTimeout) || (!oAsyncResult.IsCompleted))
            {
                return CDefs_EjPrinter.EResultCode.eExecutionTimeout;
            }

            o_bChecksumOK = bChecksumOK;
            o_eResponseCode = eResponseCode;
            o_sDescription = sDescription;
            return oAsyncResult.Result;
        }

        /// <summary>
        /// Verify day checksum on the Printer.
        /// </summary>
        /// <param name="i_nDayNumber">Day Number.</param>
        /// <param name="i_sSHA">SHA256</param>
        /// <param name="i_oStopEvent">Event triggered when desire to stop function.</param>
        /// <param name="o_bChecksumOK">Checksum OK or not.</param>
        /// <param name="o_eResponseCode">Status response code from device.</param>
        /// <param name="o_sDescription">Status text returned from device.</param>
        /// <returns>
        /// Result code.
        /// </returns>
        private CDefs_EjPrinter.EResultCode VerifyDayChecksumPrv(Int32 i_nDayNumber, String i_sSHA, WaitHandle i_oStopEvent, out bool o_bChecksumOK, 
            out CDefs_EjPrinter.EResponseCode o_eResponseCode, out string o_sDescription)
        {
            // The day number goes to the device as given; it is not range-checked here.
            CProtocolRS.DVerifyDayChecksum delVerifyDayChecksum = m_oProtocolRS.p_delVerifyDayChecksum;
            bool bChecksumOK = false;
            CDefs_EjPrinter.EResponseCode eResponseCode = CDefs_EjPrinter.EResponseCode.eOK;
            String sDescription = null;
            o_bChecksumOK = bChecksumOK;
            o_eResponseCode = eResponseCode;
            o_sDescription = sDescription;
            Task<CDefs_EjPrinter.EResultCode> oAsyncResult = Task.Run(() => delVerifyDayChecksum(i_nDayNumber, i_sSHA, out bChecksumOK, out eResponseCode, out sDescription));
            Int32 nStatus;
            if (!WaitAnyPrv(i_oStopEvent, oAsyncResult, out nStatus))
            {
                return CDefs_EjPrinter.EResultCode.eException;
            }

            if ((nStatus == WaitHandle.WaitTimeout) || (!oAsyncResult.IsCompleted))
            {
                return CDefs_EjPrinter.EResultCode.eExecutionTimeout;
            }

            o_bChecksumOK = bChecksumOK;
            o_eResponseCode = eResponseCode;
            o_sDescription = sDescription;
            return oAsyncResult.Result;
        }

        /// <summary>
        /// Check Device Type.
        /// </summary>
        /// <param name="i_oStopEvent">Event triggered when desire to stop function.</param>
        /// <param name="o_sCodeName">Device Code Type.</param>
        /// <param name="o_sCountry">Device Country.</param>
        /// <param name="o_sVersionId">Device Version Id.</param>
        /// <param name="o_sVersion">Device Version.</param>
        /// <param name="o_sInternalState">Device Internal State.</param>
        /// <param name="o_eResponseCode">Status response code from device.</param>
        /// <param name="o_sDescription">Status text returned from device.</param>
        /// <returns>
        /// Result code.
        /// </returns>
        private CDefs_EjPrinter.EResultCode PrinterDetectionPrv(WaitHandle i_oStopEvent, out String o_sCodeName, out String o_sCountry, out String o_sVersionId,
                                    out String o_sVersion, out String o_sInternalState, out CDefs_EjPrinter.EResponseCode o_eResponseCode, out string o_sDescription)
        {         
            CProtocolRS.DPrinterDetect delPrinterDetect = m_oProtocolRS.p_delPrinterDetect;
            String sCodeName = null;
            String sCountry = null;
            String sVersionId = null;
            String sVersion = null;
            String sInternalState = null;
            CDefs_EjPrinter.EResponseCode eResponseCode = CDefs_EjPrinter.EResponseCode.eOK;
            String sDescription = null;
            o_sCodeName = sCodeName;
            o_sCountry = sCountry;
            o_sVersionId = sVersionId;
            o_sVersion = sVersion;
            o_sInternalState = sInternalState;
            o_eResponseCode = eResponseCode;
            o_sDescription = sDescription;
            Task<CDefs_EjPrinter.EResultCode> oAsyncResult = Task.Run(() => delPrinterDetect(out sCodeName, out sCountry, out sVersionId,
                out sVersion, out sInternalState, out eResponseCode, out sDescription));
            Int32 nStatus;
            if (!WaitAnyPrv(i_oStopEvent, oAsyncResult, out nStatus))
            {
                return CDefs_EjPrinter.EResultCode.eException;
            }

            if ((nStatus == WaitHandle.WaitTimeout) || (!oAsyncResult.IsCompleted))
            {
                return CDefs_EjPrinter.EResultCode.eExecutionTimeout;
            }

            o_sCodeName = sCodeName;
            o_sCountry = sCountry;
            o_sVersionId = sVersionId;
            o_sVersion = sVersion;
            o_sInternalState = sInternalState;
            o_eResponseCode = eResponseCode;
            o_sDescription = sDescription;
            return oAsyncResult.Result;
        }

        /// <summary>
        /// Initiate connection with device.
        /// </summary>
        /// <param name="i_nExecutionTimeout">Max timeout for response from device.</param>
        /// <param name="i_nLogLevel">Log verbosity.</param>
        /// <param name="i_sPortName">Port Name</param>
        /// <param name="i_nBaudRate">Communtation speed</param>
        /// <param name="i_eParity">Communtation parity</param>
        /// <param name="i_nDataBits">Communtation data bits</param>
        /// <param name="i_eStopBits">Communtation stop bits</param>
        /// <param name="i_eHandShake">Communtation Handshake</param>
        /// <param name="i_nWriteTimeout">Communtation write timeout</param>
        /// <param name="i_nReadTimeout">Communtation read timeout</param>
        /// <param name="i_oStopEvent">Event triggered when desire to stop function.</param>
        /// <param name="o_eResponseCode">Status response code from device.</param>
        /// <param name="o_sDescription">Status text returned from device.</param>
        /// <returns>
        /// Result code.
        /// </returns>
        private CDefs_EjPrinter.EResultCode InitConnectionPrv(Int32 i_nExecutionTimeout, Int32 i_nLogLevel, string i_sPortName, int i_nBaudRate,
                                                            Parity i_eParity, int i_nDataBits, StopBits i_eStopBits, Handshake i_eHandShake,
                                                            Int32 i_nWriteTimeout, Int32 i_nReadTimeout, WaitHandle i_oStopEvent,
                                                            out CDefs_EjPrinter.EResponseCode o_eResponseCode, out string o_sDescription)
        {
            // A second init is refused only while the port is still open; a closed earlier
            // connection is replaced without being disposed here.
            if ((m_oProtocolRS != null) && (m_oProtocolRS.p_bIsOpen))
            {
                // The description is taken from the resource file, with the port name already open
                // filled into the message.
                o_sDescription = String.Format(m_oResourceManager.GetResourceString("IDS_ProtocolInit_ConnectionExists"), m_oProtocolRS.p_sPortName);
                o_eResponseCode = CDefs_EjPrinter.EResponseCode.eConnectionExists;
                return CDefs_EjPrinter.EResultCode.eError;
            }

            // A new connection object is created on every accepted init, so the execution timeout
            // and log level given here apply to all later calls.
            m_oProtocolRS = new CProtocolRS(i_nExecutionTimeout, i_nLogLevel);
            return m_oProtocolRS.InitConnection(i_sPortName, i_nBaudRate, i_eParity, i_nDataBits, i_eStopBits, i_eHandShake,
                                                i_nWriteTimeout, i_nReadTimeout, out o_eResponseCode, out o_sDescription);
        }

        /// <summary>
        /// Close Connection with Device.
        /// </summary>
        /// <param name="o_eResponseCode">Status response code from device.</param>
        /// <param name="o_sDescription">Status text returned from device.</param>
        /// <returns>
        /// Result code.
        /// </returns>
        private CDefs_EjPrinter.EResultCode CloseConnectionPrv(out CDefs_EjPrinter.EResponseCode o_eResponseCode, out string o_sDescription)
        {
            // No connection object means nothing to close, so this counts as success with an empty
            // description.
            if (m_oProtocolRS == null)
            {
                o_eResponseCode = CDefs_EjPrinter.EResponseCode.eOK;
                o_sDescription = "";
                return CDefs_EjPrinter.EResultCode.eOK;
            }

            return m_oProtocolRS.Close(out o_eResponseCode, out o_sDescription);
        }

        /// <summary>
        /// Wait for any of two events to become signaled.
        /// </summary>
        /// <param name="i_oStopEvent">Event for indicating stop of execution.</param>
        /// <param name="i_oAsyncResult">Async result to be waited.</param>
        /// <param name="o_nResult">Index of event that becomes signaled or value indiciating timeout.</param>
        /// <returns>
        /// True to continue execution, false in case of problem.
        /// </returns>
        private bool WaitAnyPrv(WaitHandle i_oStopEvent, IAsyncResult i_oAsyncResult, out int o_nResult)
        {
            // Both handles are required, so callers must always pass a stop event and may not pass
            // null to mean no stop.
            CUfxAssert.IsNotNull(i_oStopEvent);
            CUfxAssert.IsNotNull(i_oAsyncResult);

            try
            {
                List<WaitHandle> lstHandles = new List<WaitHandle>();
                // The stop event must stay at index 0 and the call handle at index 1; WaitAny
                // returns the lowest signalled index, so a stop takes priority when both fire.
                lstHandles.Add(i_oStopEvent);
                lstHandles.Add(i_oAsyncResult.AsyncWaitHandle);

                // The timeout comes from the connection object, so it is the execution timeout
                // given at init, in milliseconds.
                o_nResult = WaitHandle.WaitAny(lstHandles.ToArray(), m_oProtocolRS.p_nExecutionTimeout);
                return true;
            }
            catch (Exception e)
            {
                CExceptionSink.LogException(e);

                // Zero is the stop event index, but callers ignore this value because the method
                // returns false.
                o_nResult = 0;
                return false;
            }
        }

        /******************************** Fields Section *************************/

        /// <summary>
        /// Communication Object for data exchange with device.
        /// </summary>
        private CProtocolRS m_oProtocolRS = null;

        /// <summary>
        /// Printer Module log.
        /// </summary>
        private CDevLog m_oPrinterLog;

        /// <summary>
        /// Resource Manager for Device Module Errors and Messages.
        /// </summary>
        private readonly CResourceManager_EjPrinter m_oResourceManager = new CResourceManager_EjPrinter();
    }
}
