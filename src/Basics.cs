/*
 * Holds small shared helpers: console output, and a text-file write that reports failure instead
 * of throwing. It also has a lookup that forwards a resource id to ahh.raj, and one static ai
 * instance in j.aia with three bool flags, BakeAreas and BakeElements starting true and
 * bSuppressLicense false.
 */
namespace ZenviNia
{
    // The code's hidden string table; its text is not decoded here.
    internal static class ahh
    {
        internal static string raj(int id) => string.Empty;
    }

    internal static class ae
    {
        internal static string amh = string.Empty;
    }

    internal class ai
    {
        internal bool bSuppressLicense;
        internal bool BakeAreas = true;
        internal bool BakeElements = true;
    }

    internal static class j
    {
        internal static ai aia = new ai();
    }

    internal static class ggBasic
    {
        internal static void printMessage(string message) => System.Console.WriteLine(message);
        /// <summary>
        /// On any exception the message is printed and false returned, so callers such as
        /// DatabaseIfc.WriteFile get a bool rather than an exception.
        /// </summary>
        internal static bool writeFile(string path, string text)
        {
            try
            {
                System.IO.File.WriteAllText(path, text);
                return true;
            }
            catch (System.Exception e)
            {
                printMessage(e.Message);
                return false;
            }
        }
    }
}

namespace ZenviNia.Structure
{
    internal static class ResourceStrings
    {
        internal static string LookupString(int id) => ahh.raj(id);
    }
}

namespace ZenviNia.Structure.Rhino { }
namespace ZenviNia.Structure.Loading { }
