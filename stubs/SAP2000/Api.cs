// Stand-in for the SAP2000 API (CSiAPIv1): the helper that reaches the program, the program object and the enums.
using System;
namespace CSiAPIv1;

public enum eUnits { kN_mm_C = 5, kN_m_C = 6, N_mm_C = 9, N_m_C = 10 }
public enum eItemType { Objects = 0, Group = 1 }
public enum eMatType { Steel = 1, Concrete = 2, NoDesign = 3 }
public enum eLoadPatternType { Dead = 1, Live = 3, Other = 8 }
public enum eLoadCaseType { LinearStatic = 1, NonlinearStatic = 2, Modal = 3, ResponseSpectrum = 4, Buckling = 10 }
public enum eCNameType { LoadCase = 0, LoadCombo = 1 }
public enum eConstraintAxis { X = 1, Y = 2, Z = 3, AutoAxis = 4 }
public enum eFramePropType { I = 1, Channel = 2, T = 3, Angle = 4, Box = 6, Pipe = 7, Rectangular = 8, Circle = 9, General = 10 }

public interface cHelper {
  cOAPI CreateObject(string fullPath);
  cOAPI CreateObjectProgID(string progID);
  cOAPI GetObject(string typeName);
}

public class Helper : cHelper {
  public cOAPI CreateObject(string fullPath) => new cOAPI();
  public cOAPI CreateObjectProgID(string progID) => new cOAPI();
  /// <summary>
  /// Ignores typeName and gives only the instance last started by ApplicationStart, whereas
  /// SAP2000's helper attaches to the running program.
  /// </summary>
  public cOAPI GetObject(string typeName) => cOAPI.running ?? throw new InvalidOperationException("No running instance of the program found.");
}

public class cOAPI {
  internal static cOAPI running;
  public cSapModel SapModel { get; } = new cSapModel();
  public int ApplicationStart(eUnits Units = eUnits.N_m_C, bool Visible = true, string FileName = "") {
    running = this;
    SapModel.InitializeNewModel(Units);
    return string.IsNullOrEmpty(FileName) ? SapModel.File.NewBlank() : SapModel.File.OpenFile(FileName);
  }
  public int ApplicationExit(bool FileSave) {
    if (FileSave) SapModel.File.Save();
    if (running == this) running = null;
    return 0;
  }
}
