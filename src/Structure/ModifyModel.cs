namespace ZenviNia.Structure {
  // A change written by the caller and applied to the open SAP2000 model (modifyModel, modifyBake, modifySolve).
  public abstract class ModifyModel {
    public abstract bool Apply(CSiAPIv1.cSapModel model, ref string message);
  }
}
