/*
 * Keeps one static link between the structure model and the active Rhino document, plus shared
 * settings. attach finds or makes the layer named LayerName once and stores its index. Bake then
 * replaces an object by deleting the old one and adding new geometry on that layer, unless a layer
 * is given.
 */
using System;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace ZenviNia.Structure
{
    public class StructureModel
    {
        /// <summary>
        /// Ties a model to the active CAD document and bakes its objects on the model's layer.
        /// </summary>
        internal class DocumentLink
        {
            internal bool Attached;
            internal ObjectAttributes Attributes = new ObjectAttributes();
            internal void attach(StructureAnalysisModel model, bool makeLayer, bool b)
            {
                if (Attached) return;
                RhinoDoc doc = RhinoDoc.ActiveDoc;
                int index = -1;
                for (int i = 0; i < doc.Layers.Count; i++)
                    if (doc.Layers.FindIndex(i).Name == LayerName) index = i;
                if (index < 0 && makeLayer) index = doc.Layers.AddLayer(LayerName, System.Drawing.Color.Black);
                Attributes.LayerIndex = Math.Max(0, index);
                Attached = true;
            }
            internal Guid Bake(RhinoDoc doc, Guid old, GeometryBase g, int layer = -1)
            {
                // The old object is deleted before g is checked, so a null g only removes it and
                // returns Guid.Empty.
                if (old != Guid.Empty) doc.Objects.Delete(old);
                if (g == null) return Guid.Empty;
                ObjectAttributes a = new ObjectAttributes { LayerIndex = layer >= 0 ? layer : Attributes.LayerIndex };
                return doc.Objects.Add(g, a);
            }
        }
        internal const string LayerName = "ZenviNia";
        internal static DocumentLink Document = new DocumentLink();
        internal static ai Settings = new ai();
    }
}
