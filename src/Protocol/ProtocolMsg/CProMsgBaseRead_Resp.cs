using System;
using System.Text;
using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    /// <summary>
    /// A read reply is ESC MFB, the request's message code, the data as ASCII, ESC MFE.
    /// </summary>
    public abstract class CProMsgBaseRead_Resp : CProMsgBase_Resp
    {
        private CProtocolBytesList m_lstData;

        /// <summary>
        /// Called once the frame is whole and its data stored, so the derived class can read the
        /// data.
        /// </summary>
        protected abstract bool CTor_ValidateAndInit_ReadResponse(CProtocolBytesList i_lstBytes);

        protected CProMsgBaseRead_Resp(string i_sMessageCode, CProtocolBytesList i_lstBytes)
            : base(i_sMessageCode, i_lstBytes)
        {
        }

        protected String GetData_String()
        {
            return GetString(m_lstData);
        }

        /// <summary>
        /// A partial frame, or one with another message code, is not valid yet; the buffer is
        /// parsed again when more bytes arrive.
        /// </summary>
        protected override bool CTor_ValidateAndInit(CProtocolBytesList i_lstBytes)
        {
            if (i_lstBytes == null)
                return false;

            byte[] btCode = Encoding.ASCII.GetBytes(p_sMessageCode);
            int nDataStart = 2 + btCode.Length;
            int nDataEnd = i_lstBytes.Count - 2;
            if (nDataEnd < nDataStart)
                return false;

            if ((i_lstBytes[0] != CDefs_Protocol.def_btESC) || (i_lstBytes[1] != CDefs_Protocol.def_btMFB) ||
                (i_lstBytes[nDataEnd] != CDefs_Protocol.def_btESC) || (i_lstBytes[nDataEnd + 1] != CDefs_Protocol.def_btMFE))
                return false;

            for (int nIndex = 0; nIndex < btCode.Length; nIndex++)
            {
                if (i_lstBytes[2 + nIndex] != btCode[nIndex])
                    return false;
            }

            m_lstData = new CProtocolBytesList(i_lstBytes.GetRange(nDataStart, nDataEnd - nDataStart));
            return CTor_ValidateAndInit_ReadResponse(i_lstBytes);
        }
    }
}
