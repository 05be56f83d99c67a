/*
 * Parses the model property reply, taking the model from the second newline-separated part of the
 * payload.
 */
using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    public class CProMsgModel_Resp : CProMsgBaseGetProperty_Resp
    {
        public CProMsgModel_Resp(CProtocolBytesList i_lstBytes)
            : base(CDefs_Protocol.CPrintoutProperty.def_sModel, i_lstBytes)
        {
        }

        public string p_sModel
        {
            get { return m_sModel; }
        }

        private string m_sModel;

        protected override bool CTor_ValidateAndInit_ReadPropertyData()
        {
            // Example: "X\nM1" splits into two parts and gives model "M1"; a payload with no
            // newline fails, and so does an empty second part.
            string[] sProductsValues = p_sPropertyData.Split('\n');

            if (sProductsValues.Length < 2)
            {
                return false;
            }

            m_sModel = sProductsValues[1];
            return !string.IsNullOrEmpty(m_sModel);
        }
    }
}
