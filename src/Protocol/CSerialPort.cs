/*
 * Sends request frames to a printer over a serial port and collects its replies. Write sends a
 * request's bytes and records it as the current request. The DataReceived handler gathers incoming
 * bytes and asks that request to parse them. Read polls until the handler flags a valid reply. The
 * current request, the byte buffer and the completion flag are shared between the caller's thread
 * and the thread that raises DataReceived. A request that waits for a reply needs Open, then
 * Write, then Read, whose finally clears the shared state before the next Write.
 */
using System;
using System.IO.Ports;
using System.Threading;

using Telviro.Common.Base.CoreUtils;
using Telviro.Common.Base.Utils;
using Telviro.Ej.EjPrinter.Protocol.ProtocolMsg;
using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol {
	public sealed class CSerialPort : IDisposable
	{
		/// <summary>
		/// Selects the prefix that LogCommunication puts on a logged message: incoming replies or
		/// outgoing requests.
		/// </summary>
		private enum EComDirection {
			eIN,
			eOUT
		}
		private const string def_sINDirection = "<  ";
		private const string def_sOUTDirection = ">  ";

		public String p_sPortName {
			get { CUfxAssert.IsNotNull(m_oSerialPort); return m_oSerialPort.PortName; }
			set { CUfxAssert.IsNotNull(m_oSerialPort); m_oSerialPort.PortName = value; }
		}
		public int p_nBaudRate {
			get { CUfxAssert.IsNotNull(m_oSerialPort); return m_oSerialPort.BaudRate; }
			set { CUfxAssert.IsNotNull(m_oSerialPort); m_oSerialPort.BaudRate = value; }
		}
		public int p_nDataBits {
			get { CUfxAssert.IsNotNull(m_oSerialPort); return m_oSerialPort.DataBits; }
			set { CUfxAssert.IsNotNull(m_oSerialPort); m_oSerialPort.DataBits = value; }
		}
		public StopBits p_eStopBits {
			get { CUfxAssert.IsNotNull(m_oSerialPort); return m_oSerialPort.StopBits; }
			set { CUfxAssert.IsNotNull(m_oSerialPort); m_oSerialPort.StopBits = value; }
		}
		public Parity p_eParity {
			get { CUfxAssert.IsNotNull(m_oSerialPort); return m_oSerialPort.Parity; }
			set { CUfxAssert.IsNotNull(m_oSerialPort); m_oSerialPort.Parity = value; }
		}
		public Handshake p_eHandshake {
			get { CUfxAssert.IsNotNull(m_oSerialPort); return m_oSerialPort.Handshake; }
			set { CUfxAssert.IsNotNull(m_oSerialPort); m_oSerialPort.Handshake = value; }
		}
		public int p_nWriteTimeout {
			get { CUfxAssert.IsNotNull(m_oSerialPort); return m_oSerialPort.WriteTimeout; }
			set { CUfxAssert.IsNotNull(m_oSerialPort); m_oSerialPort.WriteTimeout = value; }
		}
		public int p_nReadTimeout {
			get { CUfxAssert.IsNotNull(m_oSerialPort); return m_oSerialPort.ReadTimeout; }
			set { CUfxAssert.IsNotNull(m_oSerialPort); m_oSerialPort.ReadTimeout = value; }
		}
		public bool p_bIsOpen { get { CUfxAssert.IsNotNull(m_oSerialPort); return m_oSerialPort.IsOpen; } }

		/// <summary>
		/// The handler is attached before Open, so no bytes that arrive after the port opens go
		/// unread.
		/// </summary>
		public CSerialPort(int i_nLogLevel) {
			m_oCommTrace = new CDevLog("EjPrinterComm", true, 0, i_nLogLevel);

			m_oSerialPort.DataReceived += OnDataReceived;
		}

		public void Open() {
			CUfxAssert.IsNotNull(m_oSerialPort);
			m_oSerialPort.Open();
		}
		public void Write(CProMsgBase_Req i_oMsg) {
			CUfxAssert.IsNotNull(i_oMsg);

			// A request that expects no reply never has a Read to clear it. A request still
			// waiting is replaced below, and its pending Read then returns null.
			if (m_oCurrentRequest != null && !m_oCurrentRequest.p_bWaitForResponse)
				m_oCurrentRequest = null;

			// The frame is copied to an array here, so the bytes written are the ones built by
			// ComposeFrame at this moment.
			var btMessage = i_oMsg.p_lstBytes.ToArray();
			// Set before writing, so a reply that arrives at once is matched to this request and
			// not discarded by OnDataReceived as unsolicited.
			m_oCurrentRequest = i_oMsg;
			m_oSerialPort.Write(btMessage, 0, btMessage.Length);
			LogCommunication(i_oMsg, EComDirection.eOUT);
		}
		/// <summary>
		/// Polls every 100 ms until OnDataReceived marks a valid reply; there is no timeout of its
		/// own. It gives up with null once a later Write replaces its request or the port closes,
		/// so a read the caller stopped waiting for takes no later reply.
		/// </summary>
		public CProMsgBase_Resp Read() {
			CProMsgBase_Req oRequest = m_oCurrentRequest;
			try {
				do {
					Thread.Sleep(100);
				} while (!m_bIsResponseCompleted && m_oCurrentRequest == oRequest && m_oSerialPort.IsOpen);

				// The loop also ends when another Write replaces the request or the port closes.
				// Only a completed reply to this same request is returned. If it was replaced, the
				// result is null even when the completed flag is set.
				if (!m_bIsResponseCompleted || m_oCurrentRequest != oRequest)
					return null;

				// The reply is logged here on the caller's thread and not in OnDataReceived, so it
				// appears once, after the frame is complete.
				CProMsgBase_Resp oResponse = m_oCurrentRequest.p_oResponseMsg;
				CUfxAssert.IsNotNull(oResponse);
				LogCommunication(oResponse, EComDirection.eIN);

				CUfxAssert.IsNotNull(m_oCurrentRequest);
				return m_oCurrentRequest.p_oResponseMsg;
			}
			catch (Exception ex) {
				CExceptionSink.LogException(ex);
				// Any failure, including an assert on a missing response, reaches the caller as a
				// CProtocolException with the original exception inside.
				throw new CProtocolException(ex, "IDS_CreateResponseException", ex.Message);
			}
			finally {
				// Resets state and drops unread input, so the next Write starts with an empty buffer
				// even after a failure; a request already replaced is left to its own Read.
				if (m_oCurrentRequest == oRequest) {
					m_bIsResponseCompleted = false;
					m_oCurrentRequest = null;
					if (m_oSerialPort != null && m_oSerialPort.IsOpen)
						m_oSerialPort.DiscardInBuffer();
				}
			}
		}

		public void DiscardInBuffer() {
			if (m_oSerialPort != null)
				m_oSerialPort.DiscardInBuffer();
		}
		public void Close() {
			if (m_oSerialPort != null)
				m_oSerialPort.Close();
		}
		public void Dispose() {
			Dispose(true);
		}

		/// <summary>
		/// A second call returns at once. The port is closed before it is disposed, and the trace
		/// log is disposed with it.
		/// </summary>
		private void Dispose(bool i_bDisposing) {
			if (m_bDisposed)
				return;
			
			if (i_bDisposing)
			{
				if (m_oSerialPort != null)
				{
					m_oSerialPort.Close();
					m_oSerialPort.Dispose();
				}

				if (m_oCommTrace != null)
					m_oCommTrace.Dispose();
			}

			m_bDisposed = true;
		}
		public bool p_bDisposed { get { return m_bDisposed; } }

		/// <summary>
		/// SerialPort raises this event on its own thread, so it can run while Read is sleeping in
		/// its loop.
		/// </summary>
		private void OnDataReceived(object i_oSender, SerialDataReceivedEventArgs i_oArgs) {
			byte[] btBytes = ReadData_Prv();
			// Read once, since Read's finally may clear the field on another thread meanwhile.
			CProMsgBase_Req oRequest = m_oCurrentRequest;

			// Bytes that arrive with no request are consumed and dropped along with any partial
			// buffer, so they cannot become the start of the next reply.
			if (oRequest == null) {
				m_lstResponseBytes = null;
				return;
			}

			if (m_lstResponseBytes == null)
				m_lstResponseBytes = new CProtocolBytesList();

			// A reply can arrive in several chunks. The bytes build up across events, and
			// CreateResponse parses the whole buffer again on each one. For example, chunks of 3
			// and 5 bytes give a second parse over all 8.
			m_lstResponseBytes.AddRange(btBytes);
			if (oRequest.CreateResponse(m_lstResponseBytes))
			{
				// Once the flag is set, Read leaves its loop. Setting the buffer to null makes the
				// next reply start with an empty list.
				m_bIsResponseCompleted = true;
				m_lstResponseBytes = null;
			}
		}
		private byte[] ReadData_Prv() {
			if (m_oSerialPort == null)
				return null;
			
			// Reads only the bytes buffered right now. This can be zero, which gives an empty
			// array.
			var btRecievedData = new byte[m_oSerialPort.BytesToRead];
			m_oSerialPort.Read(btRecievedData, 0, btRecievedData.Length);
			return btRecievedData;
		}
		/// <summary>
		/// Each message is logged twice at level 1: once as hex and once as characters, both with
		/// the same direction prefix.
		/// </summary>
		private void LogCommunication(CProMsgBase i_oMsg, EComDirection i_eComDirection) {
			if (m_oCommTrace == null)
				return;

			String sDirection = "ERR";
			switch (i_eComDirection) {
			case EComDirection.eIN:
				sDirection = def_sINDirection;
				break;
			case EComDirection.eOUT:
				sDirection = def_sOUTDirection;
				break;
			}

			String sHexData = sDirection + i_oMsg.ToHexString();
			m_oCommTrace.Log(1, sHexData);

			String sCharData = sDirection + i_oMsg.ToCharString();
			m_oCommTrace.Log(1, sCharData);
		}

		private readonly SerialPort m_oSerialPort = new SerialPort();
		/// <summary>
		/// Null after a completed reply or after unsolicited data. OnDataReceived creates a new
		/// list when it needs one.
		/// </summary>
		private CProtocolBytesList m_lstResponseBytes = new CProtocolBytesList();
		private readonly CDevLog m_oCommTrace;

		/// <summary>
		/// Set by Write, cleared by Read's finally, and read by OnDataReceived to decide where
		/// incoming bytes belong.
		/// </summary>
		private CProMsgBase_Req m_oCurrentRequest = null;
		private bool m_bIsResponseCompleted = false;

		private bool m_bDisposed = false;
	}
}
