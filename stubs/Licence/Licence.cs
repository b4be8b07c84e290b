// Stand-in for the licence service: every check refuses; nothing here can pass it.
namespace ZenviNia
{
    internal static class dj
    {
        internal enum dk { None, Valid, LICENSE_CHECKED_OUT, SAP2000, NOT_LICENSED }
        internal static dk bod(ref string message) { message = "Not licensed."; return dk.NOT_LICENSED; }
        internal static dk boc(ref string message) => bod(ref message);
        internal static dk bnz() => dk.NOT_LICENSED;
    }
}
