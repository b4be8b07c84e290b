using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Rhino;
using Rhino.Display;
using ZenviNia.Structure;
using ZenviNia.Ifc;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.Design;
using ZenviNia.Structure.SAP;
using ZenviNia.GGRhino;
using StructLoads = ZenviNia.Structure.StructLoads;

/// <summary>
/// Helper class that exposes a high-level API to users of API methods
/// </summary>
namespace ZenviNia
{
   public partial class ggGHUtil
   {
      /// <summary>
      /// Creates a SpringProp using the model level
      /// </summary>
      /// <param name="loid">Preferred ID, will modified if already in use</param>
      /// <param name="name">Name of property</param>
      /// <param name="col">Display colour of property</param>
      /// <param name="axis">If 0 property generated is in local CS else in global CS</param>
      /// <param name="type">Defines whether a spring has both positive and negative stiffness (LINEAR), or only compression (COMPRESSION) or only tension (TENSION) stiffness</param>
      /// <param name="stiffness">Stiffness of linear spring</param>
      /// <param name="damping">Damping factor for linear and compression/tension ‑only spring types</param>
      public static StructObj allocateSpringProp(int loid, string name, Color col, int axis, StructPropSpring.AXIALTYPE type, double stiffness, double damping)
      {
         allocateModel();
         // generateNewGuid picks a free id starting from the preferred one, so the returned property may carry
         // a different id from loid.
         int id = gModel.ModelRegistry.SpringManager.generateNewGuid(loid);
         // The three-way AXIALTYPE choice maps to the matching TYPE; any value other than LINEAR
         // or COMPRESSION becomes TENSION.
         StructPropSpring p = new StructPropSpring(id, string.IsNullOrEmpty(name) ? "SpringProp" + id.ToString() : name, col, axis, type == StructPropSpring.AXIALTYPE.LINEAR ? StructPropSpring.TYPE.LINEAR : (type == StructPropSpring.AXIALTYPE.COMPRESSION ? StructPropSpring.TYPE.COMPRESSION : StructPropSpring.TYPE.TENSION), stiffness, damping);
         gModel.ModelRegistry.SpringManager.Add(p);
         return p;
      }
      /// <summary>
      /// Creates a SpringProp using the model level
      /// </summary>
      /// <param name="loid">Preferred ID, will modified if already in use</param>
      /// <param name="name">Name of property</param>
      /// <param name="col">Display colour of property</param>
      /// <param name="axis">If 0 property generated is in local CS else in global CS</param>
      /// <param name="translational">If true, property will have some translational capacity in local CS, else rotational</param>
      /// <param name="x">Translational stiffness in: x unless translational is false</param>
      /// <param name="y">Translational stiffness in: y unless translational is false, else ryy rotational stiffness in local axes</param>
      /// <param name="z">Translational stiffness in: z unless translational is false, else rzz rotational stiffness in local axes</param>
      /// <param name="damping">Damping factor for the spring</param>
      public static StructObj allocateSpringProp(int loid, string name, Color col, int axis, bool translational, double x, double y, double z, double damping)
      {
         allocateModel();
         int id = gModel.ModelRegistry.SpringManager.generateNewGuid(loid);
         // Zeros are passed into the alternating slots next to each stiffness, so only x, y and z
         // are set.
         StructPropSpring p = new StructPropSpring(id, string.IsNullOrEmpty(name) ? "SpringProp" + id.ToString() : name, col, axis, translational, 0, x, 0, y, 0, z, damping);
         gModel.ModelRegistry.SpringManager.Add(p);
         return p;
      }
      /// <summary>
      /// Creates a Generaral SpringProp using the model level
      /// </summary>
      /// <param name="loid">Preferred ID, will modified if already in use</param>
      /// <param name="name">Name of property</param>
      /// <param name="col">Display colour of property</param>
      /// <param name="axis">If 0 property generated is in local CS else in global CS</param>
      /// <param name="x">Stifness in: x</param>
      /// <param name="y">Stifness in: y</param>
      /// <param name="z">Stifness in: z</param>
      /// <param name="xx">Stifness in: xx</param>
      /// <param name="yy">Stifness in: yy</param>
      /// <param name="zz">Stifness in: zz</param>
      public static StructObj allocateSpringPropGeneral(int loid, string name, Color col, int axis, double x, double y, double z, double xx, double yy, double zz, double damping)
      {
         allocateModel();
         int id = gModel.ModelRegistry.SpringManager.generateNewGuid(loid);
         // Only the six main stiffnesses are set; each alternating slot is zero, so there is no
         // coupling between directions.
         StructPropSpring p = new StructPropSpring(id, string.IsNullOrEmpty(name) ? "SpringProp" + id.ToString() : name, col, axis, StructPropSpring.TYPE.GENERAL, x, 0, y, 0, z, 0, xx, 0, yy, 0, zz, 0, damping);
         gModel.ModelRegistry.SpringManager.Add(p);
         return p;
      }
      /// <summary>
      /// Releases a SpringProp from the model
      /// </summary>
      /// <param name="id">ID of the SpringProp to release</param>
      public static void releaseSpringProperty(int id)
      {
         gModel.ModelRegistry.SpringManager.Remove(id, false);
      }
      /// <summary>
      /// Allocates a StructMaterial to the model, the ID of the StructMaterial will be changed if the ID is already in use
      /// </summary>
      /// <param name="sm">The StructMaterial to be added to the model, with a different ID possibly if ID is already in use</param>
      /// <param name="isReference">Material is defined in the model and is required for definition, not generated by the method. On exported to SAP model, it will be added as a STEEL or CONCRETE which stipulate minimal capacity parameters</param>
      public static int allocateMaterial(StructMaterial sm, bool isReference = false)
      {
         allocateModel();
         int id = sm.cGUID;
         // An id of 0 means no id was chosen, and a free one is found starting from 1; a non-zero
         // id is added unchanged.
         if (id == 0)
            sm.cGUID = gModel.ModelRegistry.MaterialManager.generateNewGuid(1);
         gModel.ModelRegistry.MaterialManager.Add(sm);
         if (isReference)
             sm.Status = StructObj.STATUS.EXTERNAL;
          return sm.cGUID;
      }
      /// <summary>
      /// Releases a StructMaterial from the model
      /// </summary>
      /// 
      /// <param name="id">ID of the StructMaterial to release</param>
      public static void releaseMaterial(int id)
      {
         gModel.ModelRegistry.MaterialManager.Remove(id, false);
      }
      public static int allocate2dProp(SAPShell p, int loID)
      {
         allocateModel();
         // The preferred id is replaced by a free one, and the shell's own id is overwritten.
         int id = gModel.ModelRegistry.Prop2DManager.generateNewGuid(loID);
         p.cGUID = id;
         gModel.ModelRegistry.Prop2DManager.Add(p);
         return id;
      }
      public static void allocate2dProp(SAPShell p)
      {
         allocateModel();
         int id = p.cGUID;
         // Same rule as allocateMaterial: only an id of 0 gets a new one.
         if (id == 0)
            p.cGUID = gModel.ModelRegistry.Prop2DManager.generateNewGuid(1);
         gModel.ModelRegistry.Prop2DManager.Add(p);
      }
      /// <summary>
      /// Creates a reference 2dProp
      /// </summary>
      /// <param name="name">Name for the SAP2dProp</param>
      public static SAPShell allocate2dPropByRef(string name)
      {
         allocateModel();
         SAPShell p = new SAPShell(gModel.ModelRegistry.Prop2DManager.generateNewGuid(1), name);
         // Marked external so the property refers to a definition in the analysis model rather
         // than one generated here.
         p.Status = StructObj.STATUS.EXTERNAL;
         gModel.ModelRegistry.Prop2DManager.Add(p);
         return p;
      }
      /// <summary>
      /// Releases a SAP2dProp from the model
      /// </summary>
      /// <param name="id">ID of the SAP2dProp to release</param>
      public static void release2dProp(int id)
      {
         gModel.ModelRegistry.Prop2DManager.Remove(id, false);
      }
      /// <summary>
      /// Releases a SAP3dProp from the model
      /// </summary>
      /// <param name="id">ID of the SAP3dProp to release</param>
      public static void release3dProp(int id)
      {
         gModel.ModelRegistry.SolidPropManager.Remove(id, false);
      }
      /// <summary>
      /// Releases a SAPSolid from the model
      /// </summary>
      /// <param name="id">ID of the SAPSolid to release</param>
      public static void releaseSolid(int id)
      {
         // Indexer lookup may return null for an unknown id; the null check below covers that
         // case, so a missing solid is not an error here.
         SAPSolid s = gModel.ModelRegistry.SolidManager[id];
         List<int> ids = new List<int>();
         if (s != null)
         {
            // Node ids are copied before the solid is removed, so the list stays usable even if
            // removal clears or changes NodeIDs.
            ids.AddRange(s.NodeIDs);
            gModel.ModelRegistry.removeSolid(s, false);
            for (int index = 0; index < ids.Count; ++index)
            {
               var sn = gModel.ModelRegistry.NodeManager[ids[index]];
               if (sn != null)
                  gModel.ModelRegistry.releaseNode(sn);
            }
         }
         // This second call with true runs even when s is null, so it must tolerate a missing
         // solid.
         gModel.ModelRegistry.removeSolid(s, true);
      }
      /// <summary>
      /// Sets the Units for base model units
      /// </summary>
      public static StructureAnalysisModel.UNITS Units
      {
         get { return gModel.Units; }
         // Setting the units also updates the cached _Units, so both always hold the same value.
         set { _Units = gModel.Units = value; }
      }
      public static bool UpdateTag
      {
         get { return gModel.UpdateTag; }
         set { gModel.UpdateTag = value; }
      }
      /// <summary>
      /// Sets the Path to SAP2000 executable
      /// </summary>
      public static string ApplicationPath
      {
         set { gModel.ApplicationPath = value; }
      }
      /// <summary>
      /// Solves the model with the load cases required by the design inputs, runs the design and optionally extracts results.
      /// </summary>
      public static bool Design(string filePath, bool newModel, bool bake, StructureAnalysisModel.SolveOptions options, List<ResultsExtract> extractResults, List<List<object>> results, List<ResultsExtract> extractResultsD, List<List<object>> resultsD, SAPDesignCode design, SAPDesignCode.SAPDesignInputs inputs, ref string log)
      {
         // Starts from the load cases already chosen for solving; list keeps the ids so each case
         // is added at most once.
         List<int> list = options.Cases.ConvertAll(x => x.ID);
         // Every case used by a deflection or strength combination must be solved before the
         // design can check it, so missing cases are added.
         foreach (StructLoads.StructLoadCaseCombination sdci in inputs.DeflectionCombinations)
         {
            foreach (int lc in sdci.mSAPLoadCases)
            {
               if (!list.Contains(lc))
               {
                  list.Add(lc);
                  options.Cases.Add(gModel.ModelRegistry.LoadCaseManager[lc]);
               }
            }
         }
         foreach (StructLoads.StructLoadCaseCombination sdci in inputs.StrengthCombinations)
         {
            foreach (int lc in sdci.mSAPLoadCases)
            {
               if (!list.Contains(lc))
               {
                  list.Add(lc);
                  options.Cases.Add(gModel.ModelRegistry.LoadCaseManager[lc]);
               }
            }
         }
         // Cases that results will be extracted from are added as well, so the query does not ask
         // for unsolved cases.
         foreach (ResultsExtract s in extractResults)
         {
            int ci = s.CaseID;
            if (!list.Contains(ci))
            {
               list.Add(ci);
               options.Cases.Add(gModel.ModelRegistry.LoadCaseManager[ci]);
            }
         }
         // The solve comes before design, and the solve also extracts the analysis results; design
         // results are queried afterwards.
         solve(new StructureAnalysisModel.BakeOptions() { DocumentPath = filePath, NewFile = newModel }, bake, options, extractResults, results, ref log);
         // The design pass or fail is returned even when the later result query logs problems.
         bool pass = gModel.runDesign(design, inputs);
         if (extractResultsD != null && extractResultsD.Count > 0)
            query(extractResultsD, resultsD, ref log);
         return pass;
      }
      /// <summary>
      /// /Applies modifications to current SAPIntegratedModel
      /// </summary>
      /// <param name="modifications">A list of modifications to apply</param>
      /// <param name="savefileName">The file name to save changes to model as, leave blank for no save</param>
      /// <param name="save">Flag with model should be saved after modifications</param>
      public static bool modifyModel(List<ModifyModel> modifications, string savefileName, bool save, ref string log)
      {
         gModel.unlockAndModify(modifications, ref log);
         if (save)
            gModel.saveSAP(savefileName);
         return true;
      }
      /// <summary>
      /// /Applies modifications to current SAPIntegratedModel
      /// </summary>
      /// <param name="modifications">A list of modifications to apply</param>
      /// <param name="savefileName">The file name to save changes to model as, leave blank for no save</param>
      /// <param name="save">Flag with model should be saved after modifications</param>
      public static bool modifyDesignModel(List<ModifyModel> modifications, string savefileName, bool save, ref string log)
      {
         gModel.applyModifications(modifications, ref log);
         if (save)
            gModel.saveSAP(savefileName);
         return true;
      }
      /// <summary>
      /// Applies modifications to SAP2000 model before attempting to save with bake
      /// </summary>
      public static bool modifyBake(List<ModifyModel> modifications, string templateFileName, string solveFileName, bool save, ref string log)
      {
         // With no target file name, saving is turned off instead of writing to an empty path.
         if (string.IsNullOrEmpty(solveFileName))
            save = false;
         gModel.startSession();
         // A missing template closes the session startSession started before returning.
         if (!File.Exists(templateFileName))
         {
            gModel.endSession();
            return false;
         }
         gModel.openFile(templateFileName);
         gModel.unlockAndModify(modifications, ref log);
         if (save)
            gModel.saveSAP(solveFileName);
         // endSession closes the session opened by startSession once the modifications and save are done.
         gModel.endSession();
         return true;
      }
      /// <summary>
      /// Applies modifications to SAP2000 model before attempting to save with modification
      /// </summary>
      /// <param name="modifications">A list of modifications to apply</param>
      /// <param name="templateFileName">The file name of the model to modify</param>
      /// <param name="solveFileName">The file name to save changes as, if blank no save is attempted</param>
      /// <param name="options">Options for solve</param>
      /// <param name="extractResults">A list of result locations to extract</param>
      /// <param name="results">An empty list object for results to be returned in</param>
      public static bool modifySolve(List<ModifyModel> modifications, string templateFileName, string solveFileName, StructureAnalysisModel.SolveOptions options, List<ResultsExtract> extractResults, List<List<object>> results, ref string log)
      {
         if (!File.Exists(templateFileName))
            return false;
         {
            // Saving happens only when a file name is given; the solve itself runs either way.
            bool save = !string.IsNullOrEmpty(solveFileName);
            gModel.startSession();
            gModel.openFile(templateFileName);
            gModel.unlockAndModify(modifications, ref log);
            gModel.runAnalysis(solveFileName, save, options, ref log);
            if (extractResults != null && extractResults.Count > 0)
               query(extractResults, results, ref log);
            // Results are queried before endSession, since extraction needs the open session.
            gModel.endSession();
         }
         return true;
      }
      /// <summary>
      /// Optionally write file and bake, then solve a file using SAP2000 and extract results
      /// </summary>
      /// <param name="bakeOptions">Options for bake for writing a .e2k file for bake</param>
      /// <param name="bake">True if .e2k file needs to be written and baked before solving and extracting results</param>
      /// <param name="options">Options for solve</param>
      /// <param name="extractResults">A list of result locations to extract</param>
      /// <param name="results">An empty list object for results to be returned in</param>
      public static bool solve(StructureAnalysisModel.BakeOptions bakeOptions, bool bake, StructureAnalysisModel.SolveOptions options, List<ResultsExtract> extractResults, List<List<object>> results, ref string log)
      {
         if (bake)
            gModel.bakeToSAP(bakeOptions);

         // The solve always saves to the document path, whether or not a bake was done.
         gModel.runAnalysis(bakeOptions.DocumentPath, true, options, ref log);
         if (extractResults != null && extractResults.Count > 0)
            query(extractResults, results, ref log);
         // Any caller that wants more results, such as Design, must query again after this.
         gModel.endSession();
         return true;
      }
      /// <summary>
      /// Extract Results and return back the values to a List<object>
      /// </summary>
      /// <param name="results">A Empty list of the correct size to the extractResults size</param>
      public static bool query(List<ResultsExtract> extractResults, List<List<object>> results, ref string log)
      {
         // results must already hold one inner list per extract request; readResults fills them by
         // position.
         gModel.readResults(extractResults, results, ref log);
         for (int resultsIterator = 0; resultsIterator < results.Count; resultsIterator++)
         {
            foreach (object o in results[resultsIterator])
            {
               GeometryBase g = o as GeometryBase;
               if (g != null)
               {
                  // Returned geometry is in analysis coordinates and is moved back into CAD
                  // coordinates in place.
                  g.Transform(GGRhino.GGRhino.mXformToCAD);
                  continue;
               }
               ResultSet2dElementsPrincipalStress set = o as ResultSet2dElementsPrincipalStress;
               if (set != null)
               {
                  for (int i = 0; i < set.mLocations.Count; ++i)
                  {
                     // Point3d is a struct, so each point is changed on a copy and written back to
                     // the list.
                     Point3d pt = set.mLocations[i];
                     pt.Transform(GGRhino.GGRhino.mXformToCAD);
                     set.mLocations[i] = pt;
                  }
               }
            }
         }
         return true;
      }
      /// <summary>
      /// Optionally write file and bake, then solve a file using SAP2000, then do design, extract results
      /// </summary>
      public static bool Design(StructureAnalysisModel.BakeOptions bakeOptions, bool bake, StructureAnalysisModel.SolveOptions options, List<ResultsExtract> extractResults, List<List<object>> results, ref string log, List<StructDesign> designTasks, List<string> failed, List<string> notChecked, List<IStructBeam> designed)
      {
         // Results are not extracted during the solve; they are queried after the design.
         if (!solve(bakeOptions, bake, options, null, results, ref log))
            return false;
         gModel.runDesignTasks(designTasks, failed, notChecked, designed);
         query(extractResults, results, ref log);
         return true;
      }
      /// <summary>
      /// Creates a SAPResultsExtractSectionCut object, required for Global Results on 1d elements
      /// </summary>
      public static SAPResultsExtractSectionCut createResultSectionCutForces(List<int> elements, int resultcase, bool combo)
      {
         return new SAPResultsExtractSectionCut(elements, resultcase, combo, gModel);
      }
      /// <summary>
      /// Creates a SAPResultsExtractDatabaseTable object, required to extract multiple result case types from given elements
      /// </summary>
      public static SAPResultsExtractDatabaseTable createResultDatabaseTable(string key, List<string> resultCases, List<bool> combos)
      {
         return new SAPResultsExtractDatabaseTable(key, resultCases, combos, gModel);
      }
      /// <summary>
      /// Creates a ResultsExtractReaction object, required for Base Reactions for a global reaction
      /// </summary>
      public static ResultsExtractBaseReaction createResultGlobalReaction(string resultcase, bool combo)
      {
         return new ResultsExtractBaseReaction(resultcase, combo, gModel);
      }
      /// <summary>
      /// Creates a ResultsExtractNodeDisplacement object object, required for Displacements
      /// </summary>
      public static ResultsExtractNodeDisplacement createResultNodeDisp(List<int> elements, int resultcase, bool combo)
      {
         return new ResultsExtractNodeDisplacement(elements, resultcase, combo, gModel);
      }
      /// <summary>
      /// Creates a ResultsExtractNodeReactionF object, required for SAP2000 Reactions.
      /// For base reactions, first create a group in SAP2000 using selection of points at base as required and populate ids parameter with ids of all base level nodes
      /// </summary>
      public static ResultsExtractNodeReactionF createResultNodeReactionF(List<int> ids, string resultcase, bool combo)
      {
         return new ResultsExtractNodeReactionF(ids, resultcase, combo, gModel);
      }
      public static ResultsExtractNodeReactionM createResultNodeReactionM(List<int> ids, int resultcase, bool combo)
      {
         return new ResultsExtractNodeReactionM(ids, resultcase, combo, gModel);
      }

      public static ResultsExtractNodeVelocity createResultNodeVelocity(List<int> ids, int resultcase, bool combo)
      {
         return new ResultsExtractNodeVelocity(ids, resultcase, combo, gModel);
      }
      public static ResultsExtractNodeAcceleration createResultNodeAcceleration(List<int> ids, int resultcase, bool combo)
      {
         return new ResultsExtractNodeAcceleration(ids, resultcase, combo, gModel);
      }
      /// <summary>
      /// Creates a ResultsExtract1dForce object, required for requried for 1d forces and moments
      /// </summary>
      public static ResultsExtract1dForce createResultForce1d(List<int> elements, int resultcase, bool Fx, bool Fy, bool Fz, bool Mxx, bool Myy, bool mZZ, Results1DOption opt, bool combo)
      {
         return new ResultsExtract1dForce(elements, resultcase, Fx, Fy, Fz, Mxx, Myy, mZZ, opt, combo, gModel);
      }

      /// <summary>
      /// Creates a ResultsExtract1dForces object, required for requried for 1d forces and moments
      /// </summary>
      public static ResultsExtract1dForces createResultForces1d(List<int> elements, int resultcase, Results1DOption opt, bool combo)
      {
         return new ResultsExtract1dForces(elements, resultcase, opt, combo, gModel);
      }
      /// <summary>
      /// Creates a ResultsExtract2dProjectForces object, required for requried for projected 2d element forces and moments
      /// </summary>
      public static ResultsExtract2dProjectForces createResult2dProjectForces(List<int> elements, int resultcase, bool f11, bool f22, bool f12, bool m11, bool m22, bool m12, bool v13, bool v23, Results2DOption opt, bool combo)
      {
         return new ResultsExtract2dProjectForces(elements, resultcase, f11, f22, f12, m11, m22, m12, v13, v23, opt, combo, gModel);
      }
      /// <summary>
      /// Creates a ResultsExtract2dDerivedForces object, required for requried for derived 2d element forces and moments
      /// </summary>
      public static ResultsExtract2dDerivedForces createResult2dDerivedForces(List<int> elements, int resultcase, bool fmax, bool fmin, bool fvm, bool mmax, bool mmin, bool vmax, Results2DOption opt, bool combo)
      {
         return new ResultsExtract2dDerivedForces(elements, resultcase, fmax, fmin, fvm, mmax, mmin, vmax, opt, combo, gModel);
      }

      public static ResultsExtract2dPrincipalStress createResult2dPrincipalStress(List<int> elements, int resultcase, Results2DOption opt, bool combo)
      {
         return new ResultsExtract2dPrincipalStress(elements, resultcase, opt, combo, gModel);
      }
      /// <summary>
      /// Creates a ResultsExtract2dProjectStress object, required for requried for projected 2d element forces and moments
      /// </summary>
      public static ResultsExtract2dProjectStress createResult2dProjectStress(List<int> elements, int resultcase, bool s11, bool s22, bool s12, bool s13, bool s23, Results2DOption opt, bool combo)
      {
         return new ResultsExtract2dProjectStress(elements, resultcase, s11, s22, s12, s13, s23, opt, combo, gModel);
      }
      /// <summary>
      /// Creates a ResultsExtract2dDerivedStress object, required for requried for derived 2d element forces and moments
      /// </summary>
      public static ResultsExtract2dDerivedStress createResult2dDerivedStress(List<int> elements, int resultcase, bool max, bool min, bool vm, bool shear, Results2DOption opt, bool combo)
      {
         return new ResultsExtract2dDerivedStress(elements, resultcase, max, min, vm, shear, opt, combo, gModel);
      }
      /// <summary>
      /// Creates a ResultsExtract2dProjectStrain object, required for requried for projected 2d element forces and moments
      /// </summary>
      public static ResultsExtract2dProjectStrain createResult2dProjectStrain(List<int> elements, int resultcase, bool e11, bool e22, bool g12, bool g13, bool g23, Results2DOption opt, bool combo)
      {
         return new ResultsExtract2dProjectStrain(elements, resultcase, e11, e22, g12, g13, g23, opt, combo, gModel);
      }
      /// <summary>
      /// Creates a ResultsExtract2dDerivedStrain object, required for requried for derived 2d element forces and moments
      /// </summary>
      public static ResultsExtract2dDerivedStrain createResult2dDerivedStrain(List<int> elements, int resultcase, bool max, bool min, bool vm, bool shear, Results2DOption opt, bool combo)
      {
         return new ResultsExtract2dDerivedStrain(elements, resultcase, max, min, vm, shear, opt, combo, gModel);
      }
      /// <summary>
      /// Creates a ResultsExtractSteelUtilisationis object, required to extract steel utilisation summary results
      /// </summary>
      public static SAPResultsExtractSteelUtilisationSummarySet createResultSteelUtilisationSummary(List<int> ids)
      {
         return new SAPResultsExtractSteelUtilisationSummarySet(ids, gModel);
      }
      /// <summary>
      /// Creates a ResultsExtractConcBeamUtilisationis object, required to extract concrete utilisation summary results
      /// </summary>
      public static SAPResultsExtractConcBeamUtilisationSummarySet createResultConcBeamUtilisationSummary(List<int> ids)
      {
         return new SAPResultsExtractConcBeamUtilisationSummarySet(ids, gModel);
      }
      /// <summary>
      /// Creates a ResultsExtractConcColumnUtilisationis object, required to extract concrete utilisation summary results
      /// </summary>
      public static SAPResultsExtractConcColumnUtilisationSummarySet createResultConcColumnUtilisationSummary(List<int> ids)
      {
         return new SAPResultsExtractConcColumnUtilisationSummarySet(ids, gModel);
      }
      /// <summary>
      /// Convert analysis file to IFC
      /// </summary>
      /// <param name="filepath">Make sure string passes has back slashes escaped with preceeding back slashes (double back slashes)</param>
      public static IfcStructuralAnalysisModel ModelToIFC(string filepath)
      {
         string path = "";
         // Conversion only works when the SAP2000 host is detected; otherwise the path text is
         // shown to the user and null is returned.
         if (dj.bod(ref path) != dj.dk.SAP2000)
         {
            ggBasic.printMessage(path);
            return null;
         }
         StructureAnalysisModel model = new StructureAnalysisModel();
         // A file that fails to load gives null and not an exception.
         if (!model.openAndRead(filepath))
            return null;
         StructureAnalysisModel.ConvertToIfcOptions opts = new StructureAnalysisModel.ConvertToIfcOptions();
         opts.GenerateStructureAnalysis = true;
         // Exports with the IFC4 design transfer view and returns the structural analysis model
         // found under the project root.
         return model.toIfc(Ifc.ModelView.Ifc4DesignTransfer, opts).Project.RootElement().FindStructAnalysisModel(true);
      }

      public static StructObj allocateAutoSelect(string name, List<StructPropSec> candidates, int initialIndex, string notes, SAPAutoSelect.Type type)
      {
         // Auto-select sections exist only in SAP2000; under another host the state is reset when
         // aml is set and the call fails.
         if (dj.bnz() != dj.dk.SAP2000)
         {
            if (aml)
               amo();
            throw new Exception("Not available under ETABS " + ae.amh);
         }
         int id = gModel.ModelRegistry.SectionManager.generateNewGuid(1);
         SAPAutoSelect asp = new SAPAutoSelect(name, candidates, initialIndex, notes, type);
         asp.cGUID = id;
         gModel.ModelRegistry.SectionManager.Add(asp);
         return asp;
      }

      /// <summary>
      /// Allocated SAPLink for the client, generating the required Nodes
      /// </summary>

      public static IStructBeam allocateLink(StructPropSec prop, int nodeIDOne, int nodeIDTwo, Point3d nPt1, Point3d nPt2,
       Curve cl, 
       int nodeIDOrient, int loNodeID, int loElemID, double coincNodeTol)
      {
         // Links are only created under SAP2000; other hosts get an exception after the same reset
         // as for auto-select.
         if (dj.bnz() != dj.dk.SAP2000)
         {
            if (aml)
               amo();
            throw new Exception("Not available under ETABS " + ae.amh);
         }
         // Node ids start at 1, so a preferred id of 0 or below is raised to 1 before the search
         // for a free id.
         int loidNode = Math.Max(1, loNodeID);

         StructNode sn1 = null;
         StructNode sn2 = null;
         {
            if (nodeIDOne <= 0)
            {
               if (nPt1 != Point3d.Unset)
               {
                  sn1 = allocateNode(nPt1, null, Plane.Unset, loidNode, 0, coincNodeTol, true);
                  nodeIDOne = sn1.cGUID;
               }
            }
            else
            {
               sn1 = gModel.ModelRegistry.NodeManager[nodeIDOne];
               if (sn1 != null)
                  ++sn1.UseCount;
            }
            if (nodeIDTwo <= 0)
            {
               if (nPt2 != Point3d.Unset)
               {
                  sn2 = allocateNode(nPt2, null, Plane.Unset, loidNode, 0, coincNodeTol, true);
                  nodeIDTwo = sn2.cGUID;
               }
            }
            else
            {
               sn2 = gModel.ModelRegistry.NodeManager[nodeIDTwo];
               if (sn2 != null)
                  ++sn2.UseCount;
            }
            // Two unset points leave both ids at zero or below, which also lands here and is
            // reported as coincident nodes.
            if (nodeIDOne == nodeIDTwo)
            {
               StructNode sn3 = gModel.ModelRegistry.NodeManager[nodeIDOne];
               string s = "";
               if (sn3 != null)
                  s = sn3.Point.ToString();
               // An end given by a non-positive id with an unset point has no node to lower.
               if (sn1 != null)
                  --sn1.UseCount;
               if (sn2 != null)
                  --sn2.UseCount;
               throw new Exception("Internal configuration error Nodes are at the same location " + nodeIDOne.ToString() + " " + s);
            }
         }
         // As with nodes, the preferred element id is kept at 1 or more, then moved to a free id
         // if already taken.
         int index = gModel.ModelRegistry.FrameManager.generateNewGuid(Math.Max(1, loElemID));
         SAPLink elem = new SAPLink(index, prop.ID, nodeIDOne, nodeIDTwo)
         {
            Name = "Link" + index.ToString()
         };
         // The end node ids are stored again as the element's node list, in the same order as the
         // constructor arguments.
         elem.NodeIDs = new int[2] { nodeIDOne, nodeIDTwo };
         {
            gModel.ModelRegistry.addFrame(elem);
            return elem;
         }
      }
      public static IStructBeam allocateTendon(List<SAPTendonLayoutPoint> layoutPoints, SAPTendonAtts atts, int prop, int nodeIDOne, int nodeIDTwo, Point3d nPt1, Point3d nPt2, Curve cl, 
      int nodeIDOrient, Point3d ptOrient, double ang)
      {
         // allocateBeam returns a tendon only for tendon attributes; otherwise the cast gives null
         // and the layout data is not applied.
         SAPTendon t = allocateBeam(atts, prop, nodeIDOne, nodeIDTwo, nPt1, nPt2, cl, nodeIDOrient, ptOrient, ang) as SAPTendon;
         if (t != null)
         {
            // The caller's list is stored by reference, so later changes to it show up in the
            // tendon.
            t.mLayoutPoints = layoutPoints;
            t.mGroupLoadedByTendon = atts.mGroupLoadedByTendon;
            t.mDiscretization = atts.mDiscretization;
         }
         return t;
      }
   }
}
