/*
 * Builds a sorted map of region collections on first read, through Regions or getRegionTitles.
 */
using System.Collections.Generic; //List
using System.IO; //for StreamReader
using System.Linq;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
namespace ZenviNia.SectionCatalogue
{
  public partial class StructCatalogueCollection
  {
    /// <summary>
    /// Null means the map is not yet built.
    /// </summary>
    SortedDictionary<string, StructRegCollection> settingsRegCollections = null;
    internal void Reset()
    {
    }
    internal SortedDictionary<string, StructRegCollection> Regions
    {
      get
      {
        // Fills only on the first read; later reads return the same map.
        if (settingsRegCollections == null)
          fillCatalogueCollection();
        return settingsRegCollections;
      }
    }

    /// <summary>
    /// Titles follow ascending key order, since SortedDictionary enumerates its values by key.
    /// </summary>
    public List<string> getRegionTitles() { if (settingsRegCollections == null) fillCatalogueCollection(); return settingsRegCollections.Values.Select(p => p.title).ToList(); }
  }

  
}
