// Stand-in for the maker's library (Telviro.Ej.EjViewerCommon): shared EJ definitions.
using System;
using System.IO.Ports;

namespace Telviro.Ej.EjViewerCommon.Defs_EjCommon
{
    public abstract class CDefs_EjCommon
    {
        /// <summary>
        /// The value is sent to the printer as the checksum request's type byte.
        /// </summary>
        public enum ESHAType
        {
            eRIPE = 'r',
            eSHA256 = 's'
        }

        /// <summary>
        /// One readable line of the serial settings, for the log.
        /// </summary>
        public static String GetPortConfig(String i_sPortName, Int32 i_nBaudRate, Parity i_eParity, Int32 i_nDataBits, StopBits i_eStopBits,
                                           Handshake i_eHandShake, Int32 i_nWriteTimeout, Int32 i_nReadTimeout)
        {
            return String.Format("{0} {1} baud, {2} data bits, parity {3}, stop bits {4}, handshake {5}, write timeout {6} ms, read timeout {7} ms",
                                 i_sPortName, i_nBaudRate, i_nDataBits, i_eParity, i_eStopBits, i_eHandShake, i_nWriteTimeout, i_nReadTimeout);
        }
    }
}
