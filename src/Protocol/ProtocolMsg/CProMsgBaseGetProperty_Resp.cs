/*
 * Base response for a property read: the generic read step stores the payload as a string in
 * p_sPropertyData, then hands it to the subclass through CTor_ValidateAndInit_ReadPropertyData,
 * whose result decides whether the response counts as valid.
 */
using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    public abstract class CProMsgBaseGetProperty_Resp : CProMsgBaseRead_Resp
    {
        private string m_sPropertyData;
        private readonly string m_sProperty;

        protected abstract bool CTor_ValidateAndInit_ReadPropertyData();

        protected CProMsgBaseGetProperty_Resp(string i_sProperty, CProtocolBytesList i_lstBytes)
            : base(CDefs_Protocol.CMessageType.def_sProperty, i_lstBytes)
        {
            m_sProperty = i_sProperty;
        }

        public string p_sPropertyData
        {
            get { return m_sPropertyData; }
        }

        public string p_sProperty
        {
            get { return m_sProperty; }
        }

        protected override bool CTor_ValidateAndInit_ReadResponse(CProtocolBytesList i_lstBytes)
        {
            // Set before the subclass hook runs, so the subclass can parse p_sPropertyData
            // directly.
            m_sPropertyData = GetData_String();
            return CTor_ValidateAndInit_ReadPropertyData();
        }
    }
}
