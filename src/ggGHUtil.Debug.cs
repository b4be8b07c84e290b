/*
 * Writes the two parallel lists of integer lists held by the class to the Rhino command line for
 * debugging, and returns true in every case.
 */
using System.Collections.Generic;
using Rhino;
using ZenviNia.Structure;
using Rhino.Geometry;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.Loading;
using ZenviNia.Structure.SAP;

namespace ZenviNia
{
    public partial class ggGHUtil
    {
        #region Debug
        internal partial class ah
        {
            internal bool anb()
            {
                if (amv.Count > 0)
                {
                    // With exactly one entry only the size is printed, not its contents.
                    if (amv.Count == 1)
                        RhinoApp.Write("Size: 1");
                    else
                    {
                        RhinoApp.Write("Size: " + amv.Count + "\n");
                        // amu is read with the same index, so it needs at least as many entries as
                        // amv.
                        for (int j = 0; j < amv.Count; j++)
                        {
                            string nv = "", bl = "";
                            List<int> ll = amv[j];
                            for (int i = 0; i < ll.Count; i++) bl += ll[i] + ", ";
                            ll = amu[j];
                            for (int i = 0; i < ll.Count; i++) nv += ll[i] + ", ";
                            // Each row shows the index, then the amu values, then the amv values.
                            // For example, amv[j] = {1, 2} prints "1, 2, ". Rows are not separated
                            // by newlines.
                            RhinoApp.Write(j + " - " + nv + " - " + bl + " - ");
                        }
                    }
                }
                else RhinoApp.Write("\tEmpty");
                return true;
            }
        }
        #endregion
    }
}
