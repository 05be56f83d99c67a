// Stand-in for the maker's library (Telviro.Interfaces.Common.Base): what a missing resource gives.
namespace Telviro.Interfaces.Common.Base.Utils
{
    public enum ENoMessageAction
    {
        RetVoid
    }
}
