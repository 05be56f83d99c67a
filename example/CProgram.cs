/*
 * Command-line driver that opens a serial connection to the EJ printer through CEjPrinter, runs
 * each query and checksum check once in a fixed order, prints one line per call and closes. All
 * arguments are parsed before the port opens, so a bad hash type name or day number throws before
 * any serial I/O. Only a failed InitConnection ends the run early; later results are only printed,
 * and the exit code stays 0. One unsignalled stop event is shared by every call, and nothing here
 * ever sets it.
 */
using System;
using System.IO.Ports;
using System.Threading;
using Telviro.Ej.EjPrinter;
using Telviro.Ej.EjPrinter.Defs_EjPrinter;
using Telviro.Ej.EjViewerCommon.Defs_EjCommon;

namespace Telviro.Ej.EjPrinterExample
{
    /// <summary>
    /// A caller of CEjPrinter: connects, reads the printer's identity, verifies checksums and closes.
    /// </summary>
    public static class CProgram
    {
        public static int Main(string[] args)
        {
            // The six arguments are positional: port, hash type name, journal checksum, flash
            // checksum, day number and day checksum; any other count prints the usage line and
            // exits with 2.
            if (args.Length != 6)
            {
                Console.Error.WriteLine("usage: EjPrinterExample <port> <eRIPE|eSHA256> <journal checksum> <flash checksum> <day number> <day checksum>");
                return 2;
            }

            // Enum.Parse is case-sensitive here, so the type must be written exactly eRIPE or
            // eSHA256; other text throws, as does a non-numeric day number on the next line.
            CDefs_EjCommon.ESHAType eSHAType = Enum.Parse<CDefs_EjCommon.ESHAType>(args[1]);
            Int32 nDayNumber = Int32.Parse(args[4]);
            CDefs_EjPrinter.EResponseCode eResponseCode;
            String sDescription;

            // Both objects are disposed on every way out of this block, including the return 1
            // below.
            using (ManualResetEvent oStopEvent = new ManualResetEvent(false))
            using (CEjPrinter oPrinter = new CEjPrinter())
            {
                // The first argument is the execution timeout in milliseconds, as the tests' Init
                // helper names it; the line settings are 9600 baud, no parity, 8 data bits, one
                // stop bit and no handshake.
                CDefs_EjPrinter.EResultCode eResult = oPrinter.InitConnection(5000, 1, args[0], 9600, Parity.None, 8, StopBits.One, Handshake.None,
                                                                              1000, 1000, oStopEvent, out eResponseCode, out sDescription);
                Print("InitConnection", eResult, eResponseCode, sDescription, "");
                // This is the only result the program checks; every later result is printed and
                // the run goes on.
                if (eResult != CDefs_EjPrinter.EResultCode.eOK)
                    return 1;

                String sCodeName, sCountry, sVersionId, sVersion, sInternalState;
                eResult = oPrinter.PrinterDetection(oStopEvent, out sCodeName, out sCountry, out sVersionId, out sVersion, out sInternalState,
                                                    out eResponseCode, out sDescription);
                Print("PrinterDetection", eResult, eResponseCode, sDescription,
                      String.Format("code name {0}, country {1}, version id {2}, version {3}, state {4}", sCodeName, sCountry, sVersionId, sVersion, sInternalState));

                String sSerial;
                DateTime? tmWriteTime;
                eResult = oPrinter.GetPrinterSerial(oStopEvent, out sSerial, out tmWriteTime, out eResponseCode, out sDescription);
                // A null write time formats as empty text, so a failed read prints "write time"
                // with nothing after it.
                Print("GetPrinterSerial", eResult, eResponseCode, sDescription, String.Format("serial {0}, write time {1:yyyy-MM-dd HH:mm:ss}", sSerial, tmWriteTime));

                String sModel;
                eResult = oPrinter.GetPrinterModel(oStopEvent, out sModel, out eResponseCode, out sDescription);
                Print("GetPrinterModel", eResult, eResponseCode, sDescription, "model " + sModel);

                bool bChecksumOK;
                // args[2] and args[3] are the journal and flash checksums, checked with the hash
                // type parsed above; bChecksumOK is reused by the day check below.
                eResult = oPrinter.VerifyChecksum(eSHAType, args[2], args[3], oStopEvent, out bChecksumOK, out eResponseCode, out sDescription);
                Print("VerifyChecksum", eResult, eResponseCode, sDescription, "checksum OK " + bChecksumOK);

                eResult = oPrinter.VerifyDayChecksum(nDayNumber, args[5], oStopEvent, out bChecksumOK, out eResponseCode, out sDescription);
                Print("VerifyDayChecksum", eResult, eResponseCode, sDescription, "day " + nDayNumber + " checksum OK " + bChecksumOK);

                // Called before the using block disposes the printer, so that its own result can
                // be printed.
                eResult = oPrinter.CloseConnection(out eResponseCode, out sDescription);
                Print("CloseConnection", eResult, eResponseCode, sDescription, "");
            }
            return 0;
        }

        /// <summary>
        /// Prints one line per call: call name, result, response code, the quoted description, then
        /// that call's values, which are empty for calls that return none.
        /// </summary>
        private static void Print(String i_sCall, CDefs_EjPrinter.EResultCode i_eResult, CDefs_EjPrinter.EResponseCode i_eResponseCode,
                                  String i_sDescription, String i_sValues)
        {
            Console.WriteLine("{0}: {1}, response {2}, description '{3}' {4}", i_sCall, i_eResult, i_eResponseCode, i_sDescription, i_sValues);
        }
    }
}
