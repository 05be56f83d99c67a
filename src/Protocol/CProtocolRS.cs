/*
 * Wraps one serial port connection to the printer and turns each query into a composed frame, a
 * write and an optional read. InitConnection must run first to create and open the port, and Close
 * or Dispose release it. The five query methods are private and reachable only through delegate
 * properties bound in the constructor. Each one builds a request, passes it through SendMessage
 * and casts the reply to its expected response type. A missing or wrongly typed reply is reported
 * as an execution timeout, and any exception is logged and reported as eException.
 */
using System;
using System.IO.Ports;
using Telviro.Common.Base.CoreUtils;
using Telviro.Ej.EjPrinter.Protocol.ProtocolMsg;
using Telviro.Ej.EjPrinter.Protocol.Utils;
using Telviro.Ej.EjViewerCommon.Defs_EjCommon;
using Telviro.Ej.EjPrinter.Defs_EjPrinter;

namespace Telviro.Ej.EjPrinter.Protocol
{
    /// <summary>
    /// CProtocolRS Class
    /// Encapsulate a serial communication with EJ thermal printer and protocol abstraction
    /// Abstraction of serial communication with enviroment for reading/writing messages to EJ thermal printer
    /// </summary>
    public class CProtocolRS : IDisposable
    {
        /// <summary>
        /// Used only to build the description when Close fails.
        /// </summary>
        private readonly CResourceManager_EjPrinter m_oResourceManager = new CResourceManager_EjPrinter();
        /// <summary>
        /// Only stored and exposed through p_nExecutionTimeout here; the port's read and write
        /// timeouts come from InitConnection instead.
        /// </summary>
        private readonly Int32 m_nExecutionTimeout;
        /// <summary>
        /// Handed to the CSerialPort when InitConnection creates it.
        /// </summary>
        private readonly Int32 m_nLogLevel;

        /// <summary>
        /// Null until the first InitConnection and set back to null only by a successful Close.
        /// SendMsgAndWaitForResponse dereferences it without a check, so a query made before
        /// InitConnection throws, and that query reports eException.
        /// </summary>
        private CSerialPort m_oSerialPort = null;
        #region Delegates
        /// <summary>
        /// Each delegate is bound once in the constructor to a private method of this instance, so
        /// callers reach the printer queries only through the p_del properties.
        /// </summary>
        private readonly DVerifyChecksum m_delVerifyChecksum;
        private readonly DPrinterDetect m_delPrinterDetect;
        private readonly DGetPrinterSerial m_delGetPrinterSerial;
        private readonly DReadModel m_delReadModel;
        private readonly DVerifyDayChecksum m_delVerifyDayChecksum;

        /// <summary>
        /// Every delegate returns a result code and fills the response code and description; on
        /// timeout or exception the data outputs are set to false, null or empty rather than left
        /// unset.
        /// </summary>
        public delegate CDefs_EjPrinter.EResultCode DVerifyChecksum(CDefs_EjCommon.ESHAType i_eSHAType, string i_sDES_SHA, string i_sSHA, out Boolean o_bChecksumOK, out CDefs_EjPrinter.EResponseCode o_eResponseCode, out String o_sDescription);
        public delegate CDefs_EjPrinter.EResultCode DPrinterDetect(out String o_sCodeName, out String o_sCountry, out String o_sVersionId, out String o_sVersion, out String o_sInternalState, out CDefs_EjPrinter.EResponseCode o_eResponseCode, out String o_sDescription);
        public delegate CDefs_EjPrinter.EResultCode DGetPrinterSerial(out String o_sSerial, out DateTime? o_tmWriteTime, out CDefs_EjPrinter.EResponseCode o_eResponseCode, out String o_sDescription);
        public delegate CDefs_EjPrinter.EResultCode DReadModel(out String o_sModel, out CDefs_EjPrinter.EResponseCode o_eResponseCode, out String o_sDescription);
        public delegate CDefs_EjPrinter.EResultCode DVerifyDayChecksum(Int32 i_nDayNumber, String i_sSHA, out Boolean o_bChecksumOK, out CDefs_EjPrinter.EResponseCode o_eResponseCode, out String o_sDescription);
        #endregion

        #region Properties
        
        /// <summary>
        /// Open state for connection on serial port
        /// </summary>
        public Boolean p_bIsOpen { get { return (m_oSerialPort == null) ? (false) : (m_oSerialPort.p_bIsOpen); } }
        /// <summary>
        /// Name of connected serial port
        /// </summary>
        public String p_sPortName { get { return (m_oSerialPort == null) ? (null) : (m_oSerialPort.p_sPortName); } }
        /// <summary>
        /// Timeout for reading command execution
        /// </summary>
        public Int32 p_nExecutionTimeout { get { return (m_nExecutionTimeout); } }
        /// <summary>
        /// Level of message logging
        /// </summary>
        public Int32 p_nLogLevel { get { return (m_nLogLevel); } }

        public DVerifyChecksum p_delVerifyChecksum { get { return (m_delVerifyChecksum); } }
        public DPrinterDetect p_delPrinterDetect { get { return (m_delPrinterDetect); } }
        public DGetPrinterSerial p_delGetPrinterSerial { get { return (m_delGetPrinterSerial); } }
        public DReadModel p_delReadModel { get { return (m_delReadModel); } }
        public DVerifyDayChecksum p_delVerifyDayChecksum { get { return (m_delVerifyDayChecksum); } }
        #endregion

        #region Ctor

        /// <summary>
        /// Stores the settings and binds the delegates but opens no port, so InitConnection must
        /// follow before any query.
        /// </summary>
        public CProtocolRS(Int32 i_nExecutionTimeout, Int32 i_nLogLevel)
        {
            m_nExecutionTimeout = i_nExecutionTimeout;
            m_nLogLevel = i_nLogLevel;

            m_delVerifyChecksum = VerifyChecksum;
            m_delPrinterDetect = PrinterDetection;
            m_delGetPrinterSerial = GetPrinterSerial;
            m_delReadModel = ReadModel;
            m_delVerifyDayChecksum = VerifyDayChecksum;
        }
        #endregion

        #region Interface

        /// <summary>
        /// Connect to serial port COM with specified parameters
        /// </summary>
        internal CDefs_EjPrinter.EResultCode InitConnection(String i_sPortName,
                                                            Int32 i_nBaudRate,
                                                            Parity i_eParity,
                                                            Int32 i_nDataBits,
                                                            StopBits i_eStopBits,
                                                            Handshake i_eHandShake,
                                                            Int32 i_nWriteTimeout,
                                                            Int32 i_nReadTimeout,
                                                            out CDefs_EjPrinter.EResponseCode o_eResponseCode, 
                                                            out String o_sDescription)
        {
            // An existing port object that is closed is reused and reconfigured; only an open one
            // is refused with eConnectionExists.
            if (m_oSerialPort != null)
            {
                if (m_oSerialPort.p_bIsOpen)
                {
                    o_eResponseCode = CDefs_EjPrinter.EResponseCode.eConnectionExists;
                    o_sDescription = "";
                    return CDefs_EjPrinter.EResultCode.eError;
                }
            }
            else 
            {
                // Created with the log level given to this class's constructor.
                m_oSerialPort = new CSerialPort(m_nLogLevel);
            }

            // All settings are applied before Open. If a setter or Open throws, the object stays
            // in m_oSerialPort unopened, so a later call reuses it.
            try
            {
                m_oSerialPort.p_sPortName = i_sPortName;
                m_oSerialPort.p_nBaudRate = i_nBaudRate;
                m_oSerialPort.p_eParity = i_eParity;
                m_oSerialPort.p_nDataBits = i_nDataBits;
                m_oSerialPort.p_eStopBits = i_eStopBits;
                m_oSerialPort.p_eHandshake = i_eHandShake;
                m_oSerialPort.p_nWriteTimeout = i_nWriteTimeout;
                m_oSerialPort.p_nReadTimeout = i_nReadTimeout;
                m_oSerialPort.Open();
            }
            catch (Exception oEx)
            {
                // A failure here returns the result eError with the response eException, whereas
                // Close returns eException as the result.
                o_eResponseCode = CDefs_EjPrinter.EResponseCode.eException;
                o_sDescription = oEx.Message;
                CExceptionSink.LogException(oEx);
                return CDefs_EjPrinter.EResultCode.eError;
            }

            o_eResponseCode = CDefs_EjPrinter.EResponseCode.eOK;
            o_sDescription = "";
            return CDefs_EjPrinter.EResultCode.eOK;
        }

        /// <summary>
        /// Close communication
        /// </summary>
        public CDefs_EjPrinter.EResultCode Close(out CDefs_EjPrinter.EResponseCode o_eResponseCode, out String o_sDescription)
        {
            // There is nothing to release, so calling Close a second time still returns eOK.
            if (m_oSerialPort == null)
            {
                o_eResponseCode = CDefs_EjPrinter.EResponseCode.eOK;
                o_sDescription = "";
                return CDefs_EjPrinter.EResultCode.eOK;
            }

            try
            {
                // Close is called only on an open port; Dispose runs after it either way, so a
                // port that failed to open is still released.
                if (m_oSerialPort.p_bIsOpen)
                {
                    m_oSerialPort.Close();
                }

                m_oSerialPort.Dispose();
                // Cleared only after Close and Dispose succeed; if either throws, the field keeps
                // the old object and a later Close retries it.
                m_oSerialPort = null;
            }
            catch (Exception oEx)
            {
                o_eResponseCode = CDefs_EjPrinter.EResponseCode.eException;
                // The resource text is formatted with the method name and the exception message as
                // its two arguments.
                o_sDescription = String.Format(m_oResourceManager.GetResourceString("IDS_ProtocolException"), "Close", oEx.Message);
                CExceptionSink.LogException(oEx);
                return CDefs_EjPrinter.EResultCode.eException;
            }

            o_eResponseCode = CDefs_EjPrinter.EResponseCode.eOK;
            o_sDescription = "";
            return CDefs_EjPrinter.EResultCode.eOK;
        }

        /// <summary>
        /// Dispose instance of class
        /// </summary>
        public void Dispose()
        {
            // Unlike Close, this calls Close on the port without checking p_bIsOpen, keeps
            // m_oSerialPort set, and lets any exception reach the caller instead of turning it
            // into a result code.
            if (m_oSerialPort != null)
            {
                m_oSerialPort.Close();
                m_oSerialPort.Dispose();
            }
        }
        #endregion
        #region Private methods

        /// <summary>
        /// Sends a day-checksum request built from the day number and SHA; o_bChecksumOK is the
        /// response's p_bSuccess flag and is false on timeout or exception.
        /// </summary>
        private CDefs_EjPrinter.EResultCode VerifyDayChecksum(Int32 i_nDayNumber, String i_sSHA, out Boolean o_bChecksumOK, out CDefs_EjPrinter.EResponseCode o_eResponseCode, out String o_sDescription)
        {
            try
            {
                CProMsgVerifyDayChecksum_Req oMsg = new CProMsgVerifyDayChecksum_Req(i_nDayNumber, i_sSHA);
                CProMsgBase_Resp oResp = SendMessage(oMsg);
                CProMsgVerifyDayChecksum_Resp oVerifyChecksumMsg = oResp as CProMsgVerifyDayChecksum_Resp;

                // Null both when SendMessage returned nothing and when it returned a response of
                // another type; both cases are reported as eExecutionTimeout with o_bChecksumOK
                // false.
                if (oVerifyChecksumMsg == null)
                {
                    o_bChecksumOK = false;
                    o_eResponseCode = CDefs_EjPrinter.EResponseCode.eTimeout;
                    o_sDescription = "";
                    return CDefs_EjPrinter.EResultCode.eExecutionTimeout;
                }

                o_bChecksumOK = oVerifyChecksumMsg.p_bSuccess;
                o_eResponseCode = CDefs_EjPrinter.EResponseCode.eOK;
                o_sDescription = "";
                return CDefs_EjPrinter.EResultCode.eOK;
            }
            catch (Exception oEx)
            {
                o_eResponseCode = CDefs_EjPrinter.EResponseCode.eException;
                o_sDescription = oEx.Message;
                CExceptionSink.LogException(oEx);
                o_bChecksumOK = false;
                return CDefs_EjPrinter.EResultCode.eException;
            }
        }

        /// <summary>
        /// Same flow as VerifyDayChecksum, but the request carries the SHA type and a DES_SHA value
        /// besides the SHA.
        /// </summary>
        private CDefs_EjPrinter.EResultCode VerifyChecksum(CDefs_EjCommon.ESHAType i_eSHAType, String i_sDES_SHA, String i_sSHA, out Boolean o_bChecksumOK, out CDefs_EjPrinter.EResponseCode o_eResponseCode, out String o_sDescription)
        {
            try
            {
                CProMsgVerifyChecksum_Req oMsg = new CProMsgVerifyChecksum_Req(i_eSHAType, i_sDES_SHA, i_sSHA);
                CProMsgBase_Resp oResp = SendMessage(oMsg);
                CProMsgVerifyChecksum_Resp oVerifyChecksumMsg = oResp as CProMsgVerifyChecksum_Resp;

                if (oVerifyChecksumMsg == null)
                {
                    o_bChecksumOK = false;
                    o_eResponseCode = CDefs_EjPrinter.EResponseCode.eTimeout;
                    o_sDescription = "";
                    return CDefs_EjPrinter.EResultCode.eExecutionTimeout;
                }

                o_bChecksumOK = oVerifyChecksumMsg.p_bSuccess;
                o_eResponseCode = CDefs_EjPrinter.EResponseCode.eOK;
                o_sDescription = "";
                return CDefs_EjPrinter.EResultCode.eOK;
            }
            catch (Exception oEx)
            {
                o_eResponseCode = CDefs_EjPrinter.EResponseCode.eException;
                o_sDescription = oEx.Message;
                CExceptionSink.LogException(oEx);
                o_bChecksumOK = false;
                return CDefs_EjPrinter.EResultCode.eException;
            }
        }

        /// <summary>
        /// Returns the five fields parsed from the version response; o_sVersion takes the
        /// response's p_sVersionName.
        /// </summary>
        private CDefs_EjPrinter.EResultCode PrinterDetection(out String o_sCodeName, out String o_sCountry, out String o_sVersionId, out String o_sVersion, out String o_sInternalState, out CDefs_EjPrinter.EResponseCode o_eResponseCode, out String o_sDescription)
        {
            try
            {
                CProMsgPrinterDetect_Req oMsg = new CProMsgPrinterDetect_Req();
                CProMsgBase_Resp oResp = SendMessage(oMsg);
                CProMsgPrinterDetect_Resp oPrinterDetectMsg = oResp as CProMsgPrinterDetect_Resp;

                // All five outputs are null on a missing or mistyped reply, the same as on the
                // exception path.
                if (oPrinterDetectMsg == null)
                {
                    o_sCodeName = null;
                    o_sCountry = null;
                    o_sVersionId = null;
                    o_sVersion = null;
                    o_sInternalState = null;
                    o_eResponseCode = CDefs_EjPrinter.EResponseCode.eTimeout;
                    o_sDescription = "";
                    return CDefs_EjPrinter.EResultCode.eExecutionTimeout;
                }

                o_sCodeName = oPrinterDetectMsg.p_sCodeName;
                o_sCountry = oPrinterDetectMsg.p_sCountry;
                o_sVersionId = oPrinterDetectMsg.p_sVersionId;
                o_sVersion = oPrinterDetectMsg.p_sVersionName;
                o_sInternalState = oPrinterDetectMsg.p_sInternalState;
                o_eResponseCode = CDefs_EjPrinter.EResponseCode.eOK;
                o_sDescription = "";
                return CDefs_EjPrinter.EResultCode.eOK;
            }
            catch (Exception oEx)
            {
                o_eResponseCode = CDefs_EjPrinter.EResponseCode.eException;
                o_sDescription = oEx.Message;
                CExceptionSink.LogException(oEx);
                o_sCodeName = null;
                o_sCountry = null;
                o_sVersionId = null;
                o_sVersion = null;
                o_sInternalState = null;
                return CDefs_EjPrinter.EResultCode.eException;
            }
        }

        /// <summary>
        /// Sends a model request and passes the response's p_sModel through unchanged.
        /// </summary>
        private CDefs_EjPrinter.EResultCode ReadModel(out String o_sModel, out CDefs_EjPrinter.EResponseCode o_eResponseCode, out String o_sDescription)
        {
            try
            {
                CProMsgModel_Req oMsg = new CProMsgModel_Req();
                CProMsgBase_Resp oResp = SendMessage(oMsg);
                CProMsgModel_Resp oModelMsg = oResp as CProMsgModel_Resp;

                if (oModelMsg == null)
                {
                    o_sModel = null;
                    o_eResponseCode = CDefs_EjPrinter.EResponseCode.eTimeout;
                    o_sDescription = "";
                    return CDefs_EjPrinter.EResultCode.eExecutionTimeout;
                }

                o_sModel = oModelMsg.p_sModel;
                o_eResponseCode = CDefs_EjPrinter.EResponseCode.eOK;
                o_sDescription = "";
                return CDefs_EjPrinter.EResultCode.eOK;
            }
            catch (Exception oEx)
            {
                o_eResponseCode = CDefs_EjPrinter.EResponseCode.eException;
                o_sDescription = oEx.Message;
                CExceptionSink.LogException(oEx);
                o_sModel = null;
                return CDefs_EjPrinter.EResultCode.eException;
            }
        }

        /// <summary>
        /// Unlike the other queries, failure sets the string output to an empty string rather than
        /// null. o_tmWriteTime is null on failure and otherwise comes from the response, which may
        /// itself hold null.
        /// </summary>
        private CDefs_EjPrinter.EResultCode GetPrinterSerial(out String o_sSerial, 
                                                             out DateTime? o_tmWriteTime,                                                          
                                                             out CDefs_EjPrinter.EResponseCode o_eResponseCode, 
                                                             out String o_sDescription)
        {
            try
            {
                CProMsgSerial_Req oMsg = new CProMsgSerial_Req();
                CProMsgBase_Resp oResp = SendMessage(oMsg);
                CProMsgSerial_Resp oSerialMsg = oResp as CProMsgSerial_Resp;

                if (oSerialMsg == null)
                {
                    o_eResponseCode = CDefs_EjPrinter.EResponseCode.eTimeout;
                    o_sDescription = "";
                    o_sSerial = "";
                    o_tmWriteTime = null;
                    return CDefs_EjPrinter.EResultCode.eExecutionTimeout;
                }

                o_sSerial = oSerialMsg.p_sSerial;
                o_tmWriteTime = oSerialMsg.p_tmWriteTime;
                o_eResponseCode = CDefs_EjPrinter.EResponseCode.eOK;
                o_sDescription = "";
                return CDefs_EjPrinter.EResultCode.eOK;
            }
            catch (Exception oEx)
            {
                o_sSerial = "";
                o_tmWriteTime = null;
                o_eResponseCode = CDefs_EjPrinter.EResponseCode.eException;
                o_sDescription = oEx.Message;
                CExceptionSink.LogException(oEx);
                return CDefs_EjPrinter.EResultCode.eException;
            }
        }

        /// <summary>
        /// Sends message and read response
        /// </summary>
        private CProMsgBase_Resp SendMessage(CProMsgBase_Req i_oMsg)
        {
            // A null message is reported by the assert, and the check after it still returns null,
            // which each query method reports as a timeout.
            CUfxAssert.IsNotNull(i_oMsg);
            if (i_oMsg == null) return null;

            // Composes the message's frame before it is handed to the port for writing.
            i_oMsg.ComposeFrame();
            return SendMsgAndWaitForResponse(i_oMsg);
        }

        private CProMsgBase_Resp SendMsgAndWaitForResponse(CProMsgBase_Req i_oMsg)
        {
            CUfxAssert.IsNotNull(i_oMsg);
            if (i_oMsg == null) return null;

            // Discarding unread input first keeps bytes left from an earlier exchange from being
            // read as this request's reply. The open check guards only the discard; Write is still
            // called on a closed port.
            if (m_oSerialPort.p_bIsOpen)
                m_oSerialPort.DiscardInBuffer();
            
            m_oSerialPort.Write(i_oMsg);
            // A request that expects no reply returns null here, and every query method in this
            // class reports that as an execution timeout.
            if (!i_oMsg.p_bWaitForResponse) return null;

            // The caller's cast decides whether the returned response has the expected type.
            return m_oSerialPort.Read();
        }

        #endregion
    }
}
