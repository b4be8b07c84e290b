using System.Collections.Generic;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Structure.SAP {
  // A SAP2000 design code (the program's code name, e.g. "AISC 360-16"), steel or concrete.
  public class SAPDesignCode {
    public string Name;
    public bool Concrete;
    public SAPDesignCode(string name, bool concrete = false) { Name = name; Concrete = concrete; }
    public class SAPDesignInputs {
      public List<StructLoadCaseCombination> DeflectionCombinations = new List<StructLoadCaseCombination>();
      public List<StructLoadCaseCombination> StrengthCombinations = new List<StructLoadCaseCombination>();
    }
  }
}
