/*
 * Parses the serial reply: exactly two newline-separated parts, the serial number and a write
 * timestamp, exposed as p_sSerial and p_tmWriteTime.
 */
using System;
using System.Globalization;
using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    public class CProMsgSerial_Resp : CProMsgBaseRead_Resp
    {
        public CProMsgSerial_Resp(CProtocolBytesList i_lstBytes)
            : base(CDefs_Protocol.CMessageType.def_sSerial, i_lstBytes)
        {
        }

        public string p_sSerial
        {
            get { return m_sSerial; }
        }

        public DateTime? p_tmWriteTime
        {
            get { return m_tmWriteTime; }
        }

        private string m_sSerial;
        private DateTime? m_tmWriteTime;

        protected override bool CTor_ValidateAndInit_ReadResponse(CProtocolBytesList i_lstBytes)
        {
            string sData = GetData_String();
            string[] sValues = sData.Split('\n');

            //11AAA000000\n12:54:1505.11.2014
            if (sValues.Length != 2)
            {
                return false;
            }

            m_sSerial = sValues[0];

            DateTime tmWriteTime;
            // Time comes first with no separator before the day, so the text reads as HH:mm:ss
            // then dd.MM.yyyy; the null provider means the current culture; if parsing fails
            // p_tmWriteTime stays null but the reply still counts as valid.
            if (DateTime.TryParseExact(sValues[1], "HH:mm:ssdd.MM.yyyy", null, DateTimeStyles.None, out tmWriteTime))
            {
                m_tmWriteTime = tmWriteTime;   
            }

            return true;
        }
    }
}
