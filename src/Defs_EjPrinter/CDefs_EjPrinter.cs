/*
 * Holds the two enums the printer API hands back: EResultCode for how a call ended, and
 * EResponseCode for the status reported alongside it.
 */
namespace Telviro.Ej.EjPrinter.Defs_EjPrinter
{
    public abstract class CDefs_EjPrinter
    {
        protected CDefs_EjPrinter()
        {
        }

        /// <summary>
        /// CEjPrinter returns eExecutionTimeout when the worker task is not finished after the
        /// wait, and eException when the wait itself throws.
        /// </summary>
        public enum EResultCode
        {
            eOK,
            eStop,
            eBadParam,
            eNoInit,
            eExecutionTimeout,
            eNoConnection,
            eConnectionError,
            eCommunicationTimeout,
            eDecline,
            eError,
            eException
        };

        public enum EResponseCode
        {
            eOK,
            eIncorrectCommunicationParam,
            eNoSerialPortInit,
            eException,
            eOperationNotSupported,
            eConnectionExists,
            eTimeout
        }
    }
}
