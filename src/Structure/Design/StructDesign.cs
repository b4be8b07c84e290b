using System.Collections.Generic;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.SAP;

namespace ZenviNia.Structure.Design {
  // One design task: the members to design with a code and its combinations.
  public class StructDesign {
    public SAPDesignCode Code;
    public SAPDesignCode.SAPDesignInputs Inputs;
    public List<IStructBeam> Members;
    public StructDesign(SAPDesignCode code, SAPDesignCode.SAPDesignInputs inputs, List<IStructBeam> members) { Code = code; Inputs = inputs ?? new SAPDesignCode.SAPDesignInputs(); Members = members ?? new List<IStructBeam>(); }
  }
}
