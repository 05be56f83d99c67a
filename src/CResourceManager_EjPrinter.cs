/*
 * Loads the printer module's message strings from the resource set named in the base call, inside
 * the executing assembly, with p_bCascadeResource turned on.
 */
using System.Reflection;
using Telviro.Common.Base.Utils;
using Telviro.Interfaces.Common.Base.Utils;

namespace Telviro.Ej.EjPrinter
{
    public class CResourceManager_EjPrinter : CResourceManagerEx
    {
        public CResourceManager_EjPrinter()
            : base("Telviro.Ej.EjPrinter.Defs_EjPrinter.EjPrinter", Assembly.GetExecutingAssembly(), ENoMessageAction.RetVoid)
        {
            this.p_bCascadeResource = true;
        }
    }
}
