/*
 * A List<byte> with text views of its contents (decimal digits, a caller-chosen format, characters
 * and hex) plus an emptiness check.
 */
using System.Collections.Generic;
using System.Text;
using Telviro.Ej.EjViewerCommon;

namespace Telviro.Ej.EjPrinter.Protocol.Utils
{
    public class CProtocolBytesList: List<byte>
    {
        public CProtocolBytesList()
        {
        }

        public CProtocolBytesList(IEnumerable<byte> i_btCollection)
            : base(i_btCollection)
        {
        }

        /// <summary>
        /// Appends each byte's decimal value with no separator, so bytes 1 and 23 give "123", which
        /// cannot be split back; ToHexString or ToString with a format keeps the byte boundaries.
        /// </summary>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(Count);

            foreach (byte singlebyte in this)
            {
                stringBuilder.Append(singlebyte);
            }

            return stringBuilder.ToString();
        }

        public string ToString(string i_sFormat)
        {
            return CEjCommonUtils.BytesToString(this, i_sFormat, true);
        }

        public string ToCharString()
        {
            return CEjCommonUtils.BytesToCharString(this);
        }

        public string ToHexString()
        {
            return CEjCommonUtils.BytesToHexString(this, true);
        }

        public bool p_bIsEmpty
        {
            get { return (Count == 0); }
        }
    }
}
