/*
 * Exception whose message is looked up by resource key and then formatted with the given
 * arguments; one overload also wraps an inner exception.
 */
using System;

namespace Telviro.Ej.EjPrinter.Protocol.Utils
{
    /// <summary>
    /// Exception thrown when some exception arise inside LibEjProtocol library
    /// </summary>
    public class CProtocolException : System.Exception
    {
        /// <summary>
        /// Static, so every instance shares one resource manager.
        /// </summary>
        private static readonly CResourceManager_EjPrinter m_oResourceManager = new CResourceManager_EjPrinter();

        /// <summary>
        /// String.Format throws a FormatException if the resource text refers to more arguments
        /// than i_oParams holds.
        /// </summary>
        public CProtocolException(Exception i_oInnerException, String i_sMessage, params object[] i_oParams)
            : base(String.Format(m_oResourceManager.GetResourceString(i_sMessage), i_oParams), i_oInnerException)
        {
        }

        public CProtocolException(String i_sMessage, params object[] i_oParams)
            : base(String.Format(m_oResourceManager.GetResourceString(i_sMessage), i_oParams))
        {

        }
    }
}
