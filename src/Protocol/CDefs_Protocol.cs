/*
 * Shared protocol constants: message-type codes that request and response classes pass to their
 * base constructors, a printout property key, and single-byte values that message classes write
 * while composing frames.
 */
using System;

namespace Telviro.Ej.EjPrinter.Protocol
{
    public abstract class CDefs_Protocol
    {
        #region Message Types
        /// <summary>
        /// Abstract and never instantiated; it only groups the message-type codes. The checksum
        /// request base and the day-checksum response both use def_sVerifyChecksum.
        /// </summary>
        public abstract class CMessageType
        {
            public const String def_sVerifyChecksum = "l";
            public const String def_sVersion = "+v";
            public const String def_sSerial = "LP";
            public const String def_sProperty = "Lc";

        }
        #endregion

        #region Constants

        public abstract class CPrintoutProperty
        {
            public const String def_sModel = "software.product";
        }

        #endregion
        
        #region Bytes

        public const Byte def_btESC = 0x1B;
        public const Byte def_btMFB = 0x80;
        public const Byte def_btMFE = 0x83;
        public const Byte def_btMFB1 = 0x81;
        public const Byte def_btMFB2 = 0x82;
        /// <summary>
        /// Has the same value as def_btNUL under a separate name.
        /// </summary>
        public const Byte def_btSEP = 0x00;
        public const Byte def_btLF = 0x0A;
        public const Byte def_btNUL = 0x00;

        public const Char def_cVerifyDayChecksum = 's';

        public const Byte def_btACK = 0x06;
        public const Byte def_btNAK = 0x15;
        public const Byte def_btr = 0x72;

        #endregion
    }
}
