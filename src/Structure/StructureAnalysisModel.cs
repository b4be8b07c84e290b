/*
 * Reads load cases, response combinations and applied loads from the model behind
 * ApiHandle.SapModel and rebuilds them as objects in the ModelRegistry managers. readLoadCases
 * turns each case into a linear static, nonlinear static, buckling, modal Ritz, modal eigen or
 * response spectrum case. readLoadCombinations then links each combination to cases and other
 * combinations by cGUID, resolving case names only against what LoadCaseManager already holds.
 * readLoads pulls joint, area and frame loads from groups named by resource strings, scaling
 * forces, moments and distances by the ScaleFactors passed in. All three methods return true
 * whatever the API calls report.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using CSiAPIv1;
using ZenviNia.Structure;
using ZenviNia.Structure.SAP;
using ZenviNia.Structure.StructLoads;
using System.Windows.Forms;
using Rhino;

namespace ZenviNia.Structure
{
    public partial class StructureAnalysisModel : StructureModel
    {
        /// <summary>
        /// Walks every load case name the API reports and rebuilds each one as a case object in
        /// LoadCaseManager, chosen by case type and, for modal cases, by subtype. Each case is
        /// added as soon as it is built, so a later case in the same loop can find an earlier one
        /// by name as its initial or modal case. An exception while reading one case is caught and
        /// dropped, so that case is skipped and the loop goes on with the next name.
        /// </summary>
        bool readLoadCases(ScaleFactors scale, StructObj.STATUS statLoadCases)
        {
            // The one-element array is only a starting value; when GetNameList returns 0, the
            // API's success code, it sets count and replaces stringArray with the full name list.
            string[] stringArray = new string[1];
            int count = 0;
            string name = "";
            // On a nonzero return no case is read, and the method still returns true.
            if (ApiHandle.SapModel.LoadCases.GetNameList(ref count, ref stringArray) == 0)
            {
                for (int j = 0; j < count; j++)
                {
                    name = (string)stringArray.GetValue(j);
                    try
                    {
                        // GetTypeOAPI writes both the case type and a subtype; only the modal
                        // branch reads subType, where 2 selects the Ritz reader and any other
                        // value the eigen reader.
                        eLoadCaseType SapLoadCaseType = default(eLoadCaseType);
                        int subType = 0;
                        ApiHandle.SapModel.LoadCases.GetTypeOAPI(name, ref SapLoadCaseType, ref subType);
                        int loadCount = 0;
                        // These empty arrays are shared by the GetLoads call of whichever branch
                        // runs, and each call replaces them with arrays sized for that case.
                        string[] loadTypes = new string[0];
                        string[] loadNames = new string[0];
                        double[] scaleFactors = new double[0];
                        List<SAPLoadPattern> patterns = new List<SAPLoadPattern>();
                        List<double> patternFactors = new List<double>();
                        if (SapLoadCaseType == eLoadCaseType.LinearStatic)
                        {
                            ApiHandle.SapModel.LoadCases.StaticLinear.GetLoads(name, ref loadCount, ref loadTypes, ref loadNames, ref scaleFactors);
                            patterns = new List<SAPLoadPattern>();
                            patternFactors = new List<double>();
                            // Entries with a null pattern name are skipped, and patterns and
                            // patternFactors stay index-aligned because each kept entry adds to
                            // both. Pattern names resolve only against what LoadPatternManager
                            // already holds.
                            for (int k = 0; k < loadNames.Length; k++)
                            {
                                if (loadNames[k] != null)
                                {
                                    patterns.Add(ModelRegistry.LoadPatternManager.getByName(loadNames[k]));
                                    patternFactors.Add(scaleFactors[k]);
                                }
                            }
                            SAPLoadCase staticCase = new SAPLoadCaseStatic(name, patterns, patternFactors);
                            // Every case in this method asks generateNewGuid with 1, unlike
                            // readLoads, which passes the previous id back in.
                            staticCase.cGUID = ModelRegistry.LoadCaseManager.generateNewGuid(1);
                            staticCase.Status = statLoadCases;
                            // Status comes from the caller, so all cases read in one call share
                            // it.
                            ModelRegistry.LoadCaseManager.Add(staticCase);
                        }
                        // This chain starts with its own if, so a linear static case also runs
                        // through these tests and matches none of them.
                        if (SapLoadCaseType == eLoadCaseType.NonlinearStatic)
                        {
                            int nonLinearity = 0;
                            ApiHandle.SapModel.LoadCases.StaticNonlinear.GetGeometricNonlinearity(name, ref nonLinearity);
                            // The integer from the API is cast to SAPGeometricNonLinearity with no
                            // offset, unlike the DOF and hinge values below.
                            SAPGeometricNonLinearity geometricNonLinearity = (SAPGeometricNonLinearity)nonLinearity;
                            int loadControl = 0;
                            int dispType = 0;
                            double displ = 0;
                            int monitor = 0;
                            int dof = 0;
                            string monitorNode = "";
                            string generalDispl = "";
                            ApiHandle.SapModel.LoadCases.StaticNonlinear.GetLoadApplication(name, ref loadControl, ref dispType, ref displ, ref monitor, ref dof, ref monitorNode, ref generalDispl);
                            // The API counts DOF from 1 while the enum is zero-based, hence dof -
                            // 1; dof 3, for example, becomes enum value 2. The monitor node is
                            // resolved by name through NodeManager.
                            SAPFullLoadApplicationControl fullLoad = new SAPFullLoadApplicationControl(ModelRegistry.NodeManager.getByName(monitorNode), (SAPFullLoadApplicationControl.DOF)(dof - 1));
                            int maxTotalSteps = 0;
                            int maxNullSteps = 0;
                            int maxIterations = 0;
                            int maxIterationsCS = 0;
                            double minConvTolerance = 0;
                            bool negativePivotCheck = false;
                            double numberEventsAllowed = 0;
                            int limitPivotType = 0;
                            double minLimitTolerance = 0;
                            double stiffnessScaleFactor = 0;
                            ApiHandle.SapModel.LoadCases.StaticNonlinear.GetSolControlParameters(name, ref maxTotalSteps, ref maxNullSteps, ref maxIterations, ref maxIterationsCS, ref minConvTolerance, ref negativePivotCheck, ref numberEventsAllowed, ref limitPivotType, ref minLimitTolerance, ref stiffnessScaleFactor);
                            SAPNonLinearSolutionOptions nonLinearSolutionOptions = new SAPNonLinearSolutionOptions(maxTotalSteps, maxNullSteps, maxIterations, maxIterationsCS, minConvTolerance, negativePivotCheck, numberEventsAllowed, limitPivotType, minLimitTolerance, stiffnessScaleFactor);
                            double targetForce = 0;
                            int directionUsed = 0;
                            double loadErrorTolerance = 0;
                            bool adjustStiffness = false;
                            ApiHandle.SapModel.LoadCases.StaticNonlinear.GetTargetForceParameters(name, ref targetForce, ref directionUsed, ref loadErrorTolerance, ref adjustStiffness);
                            SAPTargetForceOptions targetForceOptions = new SAPTargetForceOptions(targetForce, directionUsed, loadErrorTolerance, adjustStiffness);
                            int hingeUnloading = 0;
                            ApiHandle.SapModel.LoadCases.StaticNonlinear.GetHingeUnloading(name, ref hingeUnloading);
                            // Same one-based to zero-based shift as the DOF: an unloading code of
                            // 1 becomes enum value 0.
                            SAPHingeUnloading unloading = (SAPHingeUnloading)(hingeUnloading - 1);
                            string initialCase = "";
                            ApiHandle.SapModel.LoadCases.StaticNonlinear.GetInitialCase(name, ref initialCase);
                            // The load list is read after the solution settings, reusing the
                            // shared arrays and the same null-skipping filter as the linear case.
                            ApiHandle.SapModel.LoadCases.StaticNonlinear.GetLoads(name, ref loadCount, ref loadTypes, ref loadNames, ref scaleFactors);
                            patterns = new List<SAPLoadPattern>();
                            patternFactors = new List<double>();
                            for (int k = 0; k < loadNames.Length; k++)
                            {
                                if (loadNames[k] != null)
                                {
                                    patterns.Add(ModelRegistry.LoadPatternManager.getByName(loadNames[k]));
                                    patternFactors.Add(scaleFactors[k]);
                                }
                            }
                            // The initial case is looked up by name and cast with as, so a name
                            // that resolves to a case of another kind yields null rather than an
                            // exception.
                            SAPLoadCaseNonLinear nonLinearCase = new SAPLoadCaseNonLinear(name, geometricNonLinearity, initialCase == null ? null : ModelRegistry.LoadCaseManager.getByName(initialCase) as SAPLoadCaseNonLinear, fullLoad, nonLinearSolutionOptions, targetForceOptions, unloading, patterns, patternFactors);
                            nonLinearCase.cGUID = ModelRegistry.LoadCaseManager.generateNewGuid(1);
                            nonLinearCase.Status = statLoadCases;
                            ModelRegistry.LoadCaseManager.Add(nonLinearCase);
                        }
                        else if (SapLoadCaseType == eLoadCaseType.Buckling)
                        {
                            // The 20 is only an initial value; GetParameters writes the mode count
                            // over it by ref.
                            int numberModes = 20;
                            string initialCase = "";
                            double maxEigenvalue = 0;
                            ApiHandle.SapModel.LoadCases.Buckling.GetLoads(name, ref loadCount, ref loadTypes, ref loadNames, ref scaleFactors);
                            ApiHandle.SapModel.LoadCases.Buckling.GetInitialCase(name, ref initialCase);
                            ApiHandle.SapModel.LoadCases.Buckling.GetParameters(name, ref numberModes, ref maxEigenvalue);
                            patterns = new List<SAPLoadPattern>();
                            patternFactors = new List<double>();
                            for (int k = 0; k < loadNames.Length; k++)
                            {
                                if (loadNames[k] != null)
                                {
                                    patterns.Add(ModelRegistry.LoadPatternManager.getByName(loadNames[k]));
                                    patternFactors.Add(scaleFactors[k]);
                                }
                            }
                            // Unlike the nonlinear case, the initial case is passed as getByName
                            // returns it, with no type check.
                            SAPLoadCaseBuckling bucklingCase = new SAPLoadCaseBuckling(name, patterns, patternFactors, numberModes, maxEigenvalue, initialCase == null ? null : ModelRegistry.LoadCaseManager.getByName(initialCase));
                            bucklingCase.cGUID = ModelRegistry.LoadCaseManager.generateNewGuid(1);
                            bucklingCase.Status = statLoadCases;
                            ModelRegistry.LoadCaseManager.Add(bucklingCase);
                        }
                        else if (SapLoadCaseType == eLoadCaseType.Modal)
                        {
                            if (subType == 2)
                            {
                                double[] mass = new double[0];
                                int[] maxCycles = new int[0];
                                string initialCase = "";
                                int numBaseReact = 0;
                                int improvedResults = 0;
                                // For Ritz cases GetLoads returns max cycles and mass ratios per
                                // load in place of scale factors, and the loop below is bounded by
                                // loadCount rather than by an array length.
                                ApiHandle.SapModel.LoadCases.ModalRitz.GetLoads(name, ref loadCount, ref loadTypes, ref loadNames, ref maxCycles, ref mass);
                                ApiHandle.SapModel.LoadCases.ModalRitz.GetInitialCase(name, ref initialCase);
                                // GetNumberModes fills the two counts held in numBaseReact and
                                // improvedResults, which go to the Ritz constructor in that order.
                                ApiHandle.SapModel.LoadCases.ModalRitz.GetNumberModes(name, ref numBaseReact, ref improvedResults);
                                List<SAPModalCaseAppliedLoad> modalCases = new List<SAPModalCaseAppliedLoad>();
                                for (int k = 0; k < loadCount; k++)
                                {
                                    SAPResponseAnalysisAppliedLoad.SAPAPPLIEDLOADTYPE loadType = SAPResponseAnalysisAppliedLoad.SAPAPPLIEDLOADTYPE.Accel;
                                    // If the type string does not parse, TryParse sets loadType to
                                    // the enum's zero value, writing over the Accel set above.
                                    Enum.TryParse(loadTypes[k], out loadType);
                                    string loadPattern = "";
                                    SAPResponseAnalysisAppliedLoad.DIRECTION direction = SAPResponseAnalysisAppliedLoad.DIRECTION.U1;
                                    // The load name is read as an axis for Accel entries and kept
                                    // as a pattern name for Load entries; the field not used keeps
                                    // U1 or the empty string.
                                    if (loadType == SAPResponseAnalysisAppliedLoad.SAPAPPLIEDLOADTYPE.Accel)
                                        direction = SAPResponseAnalysisAppliedLoad.ReadAxisNotation(loadNames[k]);
                                    else if (loadType == SAPResponseAnalysisAppliedLoad.SAPAPPLIEDLOADTYPE.Load)
                                        loadPattern = loadNames[k];
                                    // Ritz loads take their max cycles and mass ratio from the API
                                    // arrays and pass a literal true for the static correction
                                    // flag.
                                    modalCases.Add(new SAPModalCaseAppliedLoad(loadType, direction, loadPattern, maxCycles[k], true, mass[k]));
                                }
                                SAPLoadCaseModalRitz ritzCase = new SAPLoadCaseModalRitz(name, numBaseReact, improvedResults, initialCase == null ? null : ModelRegistry.LoadCaseManager.getByName(initialCase), modalCases);
                                ritzCase.cGUID = ModelRegistry.LoadCaseManager.generateNewGuid(1);
                                ritzCase.Status = statLoadCases;
                                ModelRegistry.LoadCaseManager.Add(ritzCase);
                            }
                            else
                            {
                                // Eigen cases report a lost-mass percentage and a static
                                // correction flag per load instead of scale factors.
                                double[] lostMassPcts = new double[0];
                                bool[] staticCorrections = new bool[0];
                                string initialCase = "";
                                double cutOffFreq = 0;
                                double maxFreq = 0;
                                double massTol = 0;
                                int solverType = 0;
                                int maxModes = 0;
                                int minModes = 0;
                                ApiHandle.SapModel.LoadCases.ModalEigen.GetLoads(name, ref loadCount, ref loadTypes, ref loadNames, ref lostMassPcts, ref staticCorrections);
                                ApiHandle.SapModel.LoadCases.ModalEigen.GetInitialCase(name, ref initialCase);
                                ApiHandle.SapModel.LoadCases.ModalEigen.GetParameters(name, ref cutOffFreq, ref maxFreq, ref massTol, ref solverType);
                                ApiHandle.SapModel.LoadCases.ModalEigen.GetNumberModes(name, ref maxModes, ref minModes);
                                List<SAPModalCaseAppliedLoad> appliedLoads = new List<SAPModalCaseAppliedLoad>();
                                for (int k = 0; k < loadCount; k++)
                                {
                                    SAPResponseAnalysisAppliedLoad.SAPAPPLIEDLOADTYPE loadType = SAPResponseAnalysisAppliedLoad.SAPAPPLIEDLOADTYPE.Accel;
                                    Enum.TryParse(loadTypes[k], out loadType);
                                    string loadPattern = "";
                                    SAPResponseAnalysisAppliedLoad.DIRECTION direction = SAPResponseAnalysisAppliedLoad.DIRECTION.U1;
                                    if (loadType == SAPResponseAnalysisAppliedLoad.SAPAPPLIEDLOADTYPE.Accel)
                                        direction = SAPResponseAnalysisAppliedLoad.ReadAxisNotation(loadNames[k]);
                                    else if (loadType == SAPResponseAnalysisAppliedLoad.SAPAPPLIEDLOADTYPE.Load)
                                        loadPattern = loadNames[k];
                                    // Eigen loads pass a fixed 0 in the max cycles slot that Ritz
                                    // loads fill from the API, and take their correction flag and
                                    // lost-mass value from the arrays.
                                    appliedLoads.Add(new SAPModalCaseAppliedLoad(loadType, direction, loadPattern, 0, staticCorrections[k], lostMassPcts[k]));
                                }
                                // solverType is reduced to a bool: 0 gives false and any other
                                // code true.
                                SAPLoadCaseModalEigen eigenCase = new SAPLoadCaseModalEigen(name, maxModes, minModes, cutOffFreq, maxFreq, massTol, solverType != 0, initialCase == null ? null : ModelRegistry.LoadCaseManager.getByName(initialCase), appliedLoads);
                                eigenCase.cGUID = ModelRegistry.LoadCaseManager.generateNewGuid(1);
                                eigenCase.Status = statLoadCases;
                                ModelRegistry.LoadCaseManager.Add(eigenCase);
                            }
                        }
                        else if (SapLoadCaseType == eLoadCaseType.ResponseSpectrum)
                        {
                            // These initial values are written over by the Get calls below, which
                            // all write by ref.
                            string[] functions = new string[0];
                            string[] coordSystems = new string[0];
                            double[] angles = new double[0];
                            string modalCaseName = "";
                            int modalComb = 1;
                            int dirComb = 1;
                            double dirCombScale = 1;
                            double eccentricity = 0;
                            double freq1 = 1;
                            double freq2 = 0;
                            double td = 60;
                            double damping = 0.05;
                            // For response spectrum cases loadNames holds direction names, parsed
                            // below, and functions holds the spectrum function of each load, both
                            // aligned by index with scaleFactors and angles.
                            ApiHandle.SapModel.LoadCases.ResponseSpectrum.GetLoads(name, ref loadCount, ref loadNames, ref functions, ref scaleFactors, ref coordSystems, ref angles);
                            ApiHandle.SapModel.LoadCases.ResponseSpectrum.GetModalCase(name, ref modalCaseName);
                            ApiHandle.SapModel.LoadCases.ResponseSpectrum.GetModalComb(name, ref modalComb, ref freq1, ref freq2, ref td);
                            ApiHandle.SapModel.LoadCases.ResponseSpectrum.GetDampConstant(name, ref damping);
                            ApiHandle.SapModel.LoadCases.ResponseSpectrum.GetDirComb(name, ref dirComb, ref dirCombScale);
                            ApiHandle.SapModel.LoadCases.ResponseSpectrum.GetEccentricity(name, ref eccentricity);
                            // Modal and directional combination codes from the API start at 1 and
                            // the enums at 0, so modalComb 1 maps to enum value 0 and dirComb 2 to
                            // value 1.
                            SAPResponseSpectrumModalCombOptions combOptions = new SAPResponseSpectrumModalCombOptions((SAPResponseSpectrumModalCombOptions.ModalCombType)(modalComb - 1), freq1, freq2, td, (SAPResponseSpectrumModalCombOptions.DirectionalCombination)(dirComb - 1), dirCombScale);
                            List<SAPResponseSpectrumAppliedLoad> spectrumLoads = new List<SAPResponseSpectrumAppliedLoad>();
                            for (int k = 0; k < loadCount; k++)
                            {
                                SAPResponseAnalysisAppliedLoad.DIRECTION direction;
                                // A direction name that fails to parse leaves direction at the
                                // enum's zero value.
                                Enum.TryParse(loadNames[k], out direction);
                                // A function name not found in ResponseSpectraManager yields an
                                // empty spectrum name rather than a null reference.
                                ResponseSpectra spectra = ModelRegistry.ResponseSpectraManager.getByName(functions[k]);
                                string spectraName = spectra == null ? "" : spectra.Name;
                                spectrumLoads.Add(new SAPResponseSpectrumAppliedLoad(spectraName, scaleFactors[k], angles[k], direction));
                            }
                            SAPLoadCaseModal modalCase = null;
                            // modalCase stays null unless the named case is already in
                            // LoadCaseManager and is a SAPLoadCaseModal.
                            if (modalCaseName != null)
                                modalCase = ModelRegistry.LoadCaseManager.getByName(modalCaseName) as SAPLoadCaseModal;
                            // Eccentricity and damping are passed as read, with no ScaleFactors
                            // applied.
                            SAPLoadCaseResponseSpectrum spectrumCase = new SAPLoadCaseResponseSpectrum(name, combOptions, modalCase, spectrumLoads, eccentricity, damping);
                            spectrumCase.cGUID = ModelRegistry.LoadCaseManager.generateNewGuid(1);
                            spectrumCase.Status = statLoadCases;
                            ModelRegistry.LoadCaseManager.Add(spectrumCase);
                        }
                    }
                    catch { }
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds response combinations in two passes over the API's name list. The first pass
        /// makes each name exist in LoadCaseCombinationManager, so the second pass can resolve a
        /// combination that refers to another one listed after it. The second pass fills each
        /// entry's cases, nested combinations, factors, type, note and status; an entry the manager
        /// still cannot return is left untouched.
        /// </summary>
        bool readLoadCombinations(ScaleFactors scale, StructObj.STATUS statComb)
        {
            string[] stringArray = new string[1];
            int count = 0;
            string name = "";
            if (ApiHandle.SapModel.RespCombo.GetNameList(ref count, ref stringArray) == 0)
            {
                for (int j = 0; j < count; j++)
                {
                    name = (string)stringArray.GetValue(j);
                    ModelRegistry.LoadCaseCombinationManager.establishByName(name);
                }
                for (int j = 0; j < count; j++)
                {
                    name = (string)stringArray.GetValue(j);
                    StructLoadCaseCombination combination = ModelRegistry.LoadCaseCombinationManager.getByName(name);
                    if (combination != null)
                    {
                        int comboType = 0;
                        string note = "";
                        // GetTypeOAPI and GetNote write the type code and the description text by
                        // ref.
                        ApiHandle.SapModel.RespCombo.GetTypeOAPI(name, ref comboType);
                        ApiHandle.SapModel.RespCombo.GetNote(name, ref note);
                        int counter = 0;
                        eCNameType[] caseTypes = new eCNameType[1];
                        string[] caseNames = new string[1];
                        double[] scaleFactors = new double[1];
                        // The returned list mixes load cases and other combinations, told apart by
                        // caseTypes; the loop runs over the length of the returned arrays.
                        if (ApiHandle.SapModel.RespCombo.GetCaseList(name, ref counter, ref caseTypes, ref caseNames, ref scaleFactors) == 0)
                        {
                            List<SAPLoadCase> loadCases = new List<SAPLoadCase>();
                            List<double> caseFactors = new List<double>();
                            List<StructLoadCaseCombination> combinations = new List<StructLoadCaseCombination>();
                            List<double> comboFactors = new List<double>();
                            for (int k = 0; k < caseTypes.Length; k++)
                            {
                                string caseName = caseNames[k];
                                // Load case names resolve only against what LoadCaseManager
                                // already holds, such as the cases readLoadCases adds. An unknown
                                // name is reported through printMessage and dropped with its
                                // factor, which keeps the case and factor lists aligned.
                                if (caseTypes[k] == eCNameType.LoadCase)
                                {
                                    SAPLoadCase loadCase = ModelRegistry.LoadCaseManager.getByName(caseName);
                                    if (loadCase != null)
                                    {
                                        loadCases.Add(loadCase);
                                        caseFactors.Add(scaleFactors[k]);
                                    }
                                    else
                                    {
                                        ggBasic.printMessage(ResourceStrings.LookupString(50632) + name + ResourceStrings.LookupString(50409) + caseName);
                                    }
                                }
                                else
                                {
                                    // Every entry that is not a load case is treated as a
                                    // combination and looked up among the names registered by the
                                    // first pass.
                                    StructLoadCaseCombination subCombination = ModelRegistry.LoadCaseCombinationManager.getByName(caseName);
                                    if (subCombination != null)
                                    {
                                        combinations.Add(subCombination);
                                        comboFactors.Add(scaleFactors[k]);
                                    }
                                    else
                                    {
                                        ggBasic.printMessage(ResourceStrings.LookupString(50632) + name + ResourceStrings.LookupString(76700) + caseName);
                                    }
                                }
                            }
                            // The combination stores ids, not objects: matched cases map to their
                            // cGUIDs in list order, so mSAPLoadCases[i] pairs with
                            // mFactorsCases[i]. For example, cases with cGUIDs 4 and 7 and factors
                            // 1.2 and 1.5 give [4, 7] and [1.2, 1.5].
                            combination.mSAPLoadCases = loadCases.ConvertAll(new Converter<SAPLoadCase, int>(x => x.cGUID));
                            combination.mFactorsCases = caseFactors;
                            combination.mSAPLoadCasesCombinations = combinations.ConvertAll(new Converter<StructLoadCaseCombination, int>(x => x.cGUID));
                            combination.mFactorsCombos = comboFactors;
                            // comboType is cast to the enum with no offset, unlike the one-based
                            // codes shifted in readLoadCases.
                            combination.mType = (StructLoadCaseCombination.Type)comboType;
                            combination.mDescription = note;
                            combination.Status = statComb;
                        }
                    }
                }
            }
            // The name cache is rebuilt once, after both passes, and also when the name list could
            // not be read.
            ModelRegistry.LoadCaseCombinationManager.refreshNameCache();
            return true;
        }

        /// <summary>
        /// Reads the loads assigned to objects of groups whose names come from resource strings,
        /// one API call per load kind: joint forces, uniform area loads, frame distributed loads,
        /// frame point loads and frame temperature loads. The count and output arrays are reused by
        /// every call, each call replacing them. Each load is tied to its pattern and host object
        /// by cGUID, given a new id and added to LoadManager; a block whose call does not return 0
        /// adds nothing.
        /// </summary>
        bool readLoads(ScaleFactors scale, StructObj.STATUS rels)
        {
            string[] stringArray = new string[1];
            int count = 0;
            string name = "";
            cSapModel _sapModel = ApiHandle.SapModel;
            string[] uniqueName = new string[1];
            string[] loadPat = new string[1];
            int[] steps = new int[1];
            int[] numberItems = new int[1];
            double[] f1 = new double[1];
            double[] f2 = new double[1];
            double[] f3 = new double[1];
            double[] m1 = new double[1];
            double[] m2 = new double[1];
            double[] m3 = new double[1];
            // tag holds the last id handed out and is passed to each generateNewGuid call, so the
            // ids of all five load kinds come from one running value.
            int tag = 1;
            // Cache of pattern lookups for this call, shared by all five blocks through
            // getOrCreate.
            Dictionary<string, SAPLoadPattern> loadPatterns = new Dictionary<string, SAPLoadPattern>();
            if (_sapModel.PointObj.GetLoadForce(ResourceStrings.LookupString(77047), ref count, ref stringArray, ref uniqueName, ref steps, ref loadPat, ref f1, ref f2, ref f3, ref m1, ref m2, ref m3, eItemType.Group) == 0)
            {
                for (int j = 0; j < count; j++)
                {
                    name = (string)stringArray.GetValue(j);
                    // The j-th entry of uniqueName is used as the load pattern name and that of
                    // stringArray as the point name.
                    SAPLoadPattern lp = getOrCreate((string)uniqueName.GetValue(j), loadPatterns);
                    // The point is looked up by name in NodeManager, and its cGUID is what the
                    // load stores.
                    SAPNode structNode = ModelRegistry.NodeManager.getByName(name);
                    // Forces are scaled by ForceScale. Moment components are multiplied by
                    // ForceScale * LengthScale.
                    StructLoadNode node = new StructLoadNode(lp.cGUID, structNode.cGUID, scale.ForceScale * new Vector3d((double)f1.GetValue(j), (double)f2.GetValue(j), (double)f3.GetValue(j)), scale.ForceScale * scale.LengthScale * new Vector3d((double)m1.GetValue(j), (double)m2.GetValue(j), (double)m3.GetValue(j)));
                    tag = node.cGUID = ModelRegistry.LoadManager.generateNewGuid(tag);
                    ModelRegistry.LoadManager.Add(node);
                }
            }
            if (_sapModel.AreaObj.GetLoadUniform(ResourceStrings.LookupString(77010), ref count, ref stringArray, ref uniqueName, ref loadPat, ref numberItems, ref f1, eItemType.Group) == 0)
            {
                // A uniform area load is force per area, so the force scale is divided by the
                // length scale twice; ForceScale 1000 and LengthScale 1000, for example, give 1000
                // / 1000 / 1000 = 0.001.
                double forceScale = scale.ForceScale / scale.LengthScale / scale.LengthScale;
                for (int j = 0; j < count; j++)
                {
                    name = (string)stringArray.GetValue(j);
                    SAPLoadPattern lp = getOrCreate((string)uniqueName.GetValue(j), loadPatterns);
                    SAPArea plate = ModelRegistry.PlateManager.getByName(name);
                    // numberItems holds each item's direction code here, which the branches below
                    // turn into an axis reference, axis, sign and projection flag.
                    int dirType = (int)numberItems.GetValue(j);
                    AxisReference axisReference = AxisReference.GLOBAL;
                    int axisIndex;
                    switch (dirType)
                    {
                        case 1:
                            axisIndex = 0;
                            break;
                        case 2:
                            axisIndex = 1;
                            break;
                        default:
                            axisIndex = 2;
                            break;
                    }
                    CARTAXIS cartaxis = ((CARTAXIS)axisIndex);
                    double FSign = 1;
                    bool projected = false;
                    // Codes 1 to 3 pick local axes, 4 to 6 global X, Y and Z, 7 to 9 the same
                    // global axes projected, and 10 global Z with the sign flipped. Any other
                    // code, 11 included, gives projected global Z with the sign flipped; code 10
                    // with a value of 2, for example, stores -2 times forceScale.
                    if (dirType == 1)
                    {
                        axisReference = AxisReference.LOCAL;
                        cartaxis = CARTAXIS.X;
                    }
                    else if (dirType == 2)
                    {
                        axisReference = AxisReference.LOCAL;
                        cartaxis = CARTAXIS.Y;
                    }
                    else if (dirType == 3)
                    {
                        axisReference = AxisReference.LOCAL;
                        cartaxis = CARTAXIS.Z;
                    }
                    else if (dirType == 4)
                    {
                        cartaxis = CARTAXIS.X;
                    }
                    else if (dirType == 5)
                    {
                        cartaxis = CARTAXIS.Y;
                    }
                    else if (dirType == 6)
                    {
                        cartaxis = CARTAXIS.Z;
                    }
                    else if (dirType == 7)
                    {
                        cartaxis = CARTAXIS.X;
                        projected = true;
                    }
                    else if (dirType == 8)
                    {
                        cartaxis = CARTAXIS.Y;
                        projected = true;
                    }
                    else if (dirType == 9)
                    {
                        cartaxis = CARTAXIS.Z;
                        projected = true;
                    }
                    else if (dirType == 10)
                    {
                        cartaxis = CARTAXIS.Z;
                        FSign = -1;
                    }
                    else
                    {
                        cartaxis = CARTAXIS.Z;
                        FSign = -1;
                        projected = true;
                    }
                    // The value is scaled and signed here, while the plate and pattern are stored
                    // by cGUID.
                    SAPLoadAreaUniform areaLoad = new SAPLoadAreaUniform(plate.cGUID, lp.cGUID, forceScale * (double)f1.GetValue(j) * FSign, axisReference, projected, cartaxis);
                    tag = areaLoad.cGUID = ModelRegistry.LoadManager.generateNewGuid(tag);
                    ModelRegistry.LoadManager.Add(areaLoad);
                }
            }
            // The frame calls fill these; below, distStart and distEnd are read as relative
            // positions and distOne and distTwo as absolute ones.
            int[] l = new int[0];
            double[] distOne = new double[0];
            double[] distTwo = new double[0];
            double[] distStart = new double[0];
            double[] distEnd = new double[0];
            if (_sapModel.FrameObj.GetLoadDistributed(ResourceStrings.LookupString(77010), ref count, ref stringArray, ref uniqueName, ref l, ref loadPat, ref numberItems, ref distStart, ref distEnd, ref distOne, ref distTwo, ref f1, ref f2, eItemType.Group) == 0)
            {
                for (int j = 0; j < count; j++)
                {
                    name = (string)stringArray.GetValue(j);
                    SAPLoadPattern lp = getOrCreate((string)uniqueName.GetValue(j), loadPatterns);
                    SAPFrame mSAPFrame = ModelRegistry.FrameManager.getByName(name);
                    int dirType = (int)numberItems.GetValue(j);
                    bool projected = false;
                    AxisReference ar = AxisReference.GLOBAL;
                    DIRECTION direction = DIRECTION.X;
                    double FSign = 1;
                    // l holds the load type of each item; type 2 marks a moment and changes both
                    // the scaling and the direction below.
                    int loadType = (int)l.GetValue(j);
                    // A line load is force per length, so the force scale is divided by the length
                    // scale once (1000 / 1000 = 1). A line moment (load type 2) is moment per
                    // length, so the force scale alone applies.
                    double autoSizeMemberSizing = loadType == 2 ? scale.ForceScale : scale.ForceScale / scale.LengthScale;
                    // Same direction codes as for areas, except that a code outside 1 to 11 lands
                    // in the projected branch and keeps the X default with a positive sign.
                    if (dirType == 1)
                    {
                        ar = AxisReference.LOCAL;
                        direction = DIRECTION.X;
                    }
                    else if (dirType == 2)
                    {
                        ar = AxisReference.LOCAL;
                        direction = DIRECTION.Y;
                    }
                    else if (dirType == 3)
                    {
                        ar = AxisReference.LOCAL;
                        direction = DIRECTION.Z;
                    }
                    else if (dirType == 4)
                    {
                        direction = DIRECTION.X;
                    }
                    else if (dirType == 5)
                    {
                        direction = DIRECTION.Y;
                    }
                    else if (dirType == 6)
                    {
                        direction = DIRECTION.Z;
                    }
                    else if (dirType == 10)
                    {
                        direction = DIRECTION.Z;
                        FSign = -1;
                    }
                    else
                    {
                        projected = true;
                        if (dirType == 7)
                            direction = DIRECTION.X;
                        else if (dirType == 8)
                            direction = DIRECTION.Y;
                        else if (dirType == 9)
                            direction = DIRECTION.Z;
                        else if (dirType == 11)
                        {
                            direction = DIRECTION.Z;
                            FSign = -1;
                        }
                    }
                    // For a moment the translational direction is swapped for its rotational
                    // counterpart, so X becomes XX, Y becomes YY and Z becomes ZZ.
                    if (loadType == 2)
                    {
                        if (direction == DIRECTION.X)
                            direction = DIRECTION.XX;
                        else if (direction == DIRECTION.Y)
                            direction = DIRECTION.YY;
                        else if (direction == DIRECTION.Z)
                            direction = DIRECTION.ZZ;
                    }
                    StructLoad beamLoad = null;
                    double uDL = (double)distOne.GetValue(j);
                    double udl1 = (double)distTwo.GetValue(j);
                    double distOneRel = (double)distStart.GetValue(j);
                    double distTwoRel = (double)distEnd.GetValue(j);
                    double f11 = (double)f1.GetValue(j);
                    double f22 = (double)f2.GetValue(j);
                    // A load counts as uniform over the whole member when it starts at relative 0,
                    // ends at relative 1 and its end values match within 1E-5; 0 to 1 at 5 and 5,
                    // for example, gives a UDL of 5 times the scale. Anything else, such as 0 to
                    // 0.5, becomes a trapezoidal load.
                    if (distOneRel < 1E-9 && Math.Abs(distTwoRel - 1) < 1E-9 && Math.Abs(f11 - f22) < 1E-5)
                    {
                        // The UDL constructor takes the pattern object and then the frame id, in a
                        // different order from the other beam loads, which take the pattern's
                        // cGUID first.
                        beamLoad = new StructLoadBeamUDL(mSAPFrame.cGUID, lp, ar, projected, direction, autoSizeMemberSizing * f11 * FSign);
                    }
                    else
                    {
                        // The end positions are absolute distances times LengthScale, and both end
                        // values are scaled like the UDL and share one sign.
                        beamLoad = new StructLoadBeamTrapezoidal(lp.cGUID, mSAPFrame.cGUID, ar, projected, direction, uDL * scale.LengthScale, autoSizeMemberSizing * f11 * FSign, udl1 * scale.LengthScale, autoSizeMemberSizing * f22 * FSign);
                    }
                    tag = beamLoad.cGUID = ModelRegistry.LoadManager.generateNewGuid(tag);
                    ModelRegistry.LoadManager.Add(beamLoad);
                }
            }
            if (_sapModel.FrameObj.GetLoadPoint(ResourceStrings.LookupString(77010), ref count, ref stringArray, ref uniqueName, ref l, ref loadPat, ref numberItems, ref distStart, ref distOne, ref f1, eItemType.Group) == 0)
            {
                for (int j = 0; j < count; j++)
                {
                    name = (string)stringArray.GetValue(j);
                    SAPLoadPattern lp = getOrCreate((string)uniqueName.GetValue(j), loadPatterns);
                    SAPFrame mSAPFrame = ModelRegistry.FrameManager.getByName(name);
                    int dirType = (int)numberItems.GetValue(j);
                    bool projected = false;
                    AxisReference ar = AxisReference.GLOBAL;
                    DIRECTION direction = DIRECTION.X;
                    int loadType = (int)l.GetValue(j);
                    // Point forces are plain forces, so only ForceScale applies; a point moment
                    // (load type 2) takes ForceScale * LengthScale. The position is scaled by
                    // LengthScale.
                    double autoSizeMemberSizing = loadType == 2 ? scale.ForceScale * scale.LengthScale : scale.ForceScale;
                    double FSign = 1;
                    if (dirType == 1)
                    {
                        ar = AxisReference.LOCAL;
                        direction = DIRECTION.X;
                    }
                    else if (dirType == 2)
                    {
                        ar = AxisReference.LOCAL;
                        direction = DIRECTION.Y;
                    }
                    else if (dirType == 3)
                    {
                        ar = AxisReference.LOCAL;
                        direction = DIRECTION.Z;
                    }
                    else if (dirType == 4)
                    {
                        direction = DIRECTION.X;
                    }
                    else if (dirType == 5)
                    {
                        direction = DIRECTION.Y;
                    }
                    else if (dirType == 6)
                    {
                        direction = DIRECTION.Z;
                    }
                    else if (dirType == 10)
                    {
                        direction = DIRECTION.Z;
                        FSign = -1;
                    }
                    else
                    {
                        // In the else branch, any code other than 7 or 8 falls back to projected
                        // global Z; the projected gravity direction (11) points down.
                        projected = true;
                        if (dirType == 7)
                            direction = DIRECTION.X;
                        else if (dirType == 8)
                            direction = DIRECTION.Y;
                        else
                            direction = DIRECTION.Z;
                        if (dirType == 11)
                            FSign = -1;
                    }
                    if (loadType == 2)
                    {
                        if (direction == DIRECTION.X)
                            direction = DIRECTION.XX;
                        else if (direction == DIRECTION.Y)
                            direction = DIRECTION.YY;
                        else if (direction == DIRECTION.Z)
                            direction = DIRECTION.ZZ;
                    }
                    // The absolute distance from the call sets the load position.
                    double pos = (double)distOne.GetValue(j);
                    double f11 = (double)f1.GetValue(j);
                    StructLoadBeamPoint pointLoad = new StructLoadBeamPoint(lp.cGUID, mSAPFrame.cGUID, ar, projected, direction, pos * scale.LengthScale, autoSizeMemberSizing * f11 * FSign);
                    tag = pointLoad.cGUID = ModelRegistry.LoadManager.generateNewGuid(tag);
                    ModelRegistry.LoadManager.Add(pointLoad);
                }
            }
            string[] distFunc = new string[0];
            // Temperature loads reuse l for the temperature type and f1 for the value.
            if (_sapModel.FrameObj.GetLoadTemperature(ResourceStrings.LookupString(77010), ref count, ref stringArray, ref uniqueName, ref l, ref f1, ref distFunc, eItemType.Group) == 0)
            {
                for (int j = 0; j < count; j++)
                {
                    name = (string)stringArray.GetValue(j);
                    SAPLoadPattern lp = getOrCreate((string)uniqueName.GetValue(j), loadPatterns);
                    SAPFrame mSAPFrame = ModelRegistry.FrameManager.getByName(name);
                    // The temperature value is stored as read, with no ScaleFactors applied.
                    double F1 = (double)f1.GetValue(j);
                    int tempType = (int)l.GetValue(j);
                    // Type 1 maps to Gradient_Y, 2 to Gradient_Z and every other code to Uniform.
                    StructLoadBeamTemp.TYPE type = ((tempType == 1) ? StructLoadBeamTemp.TYPE.Gradient_Y : ((tempType == 2) ? StructLoadBeamTemp.TYPE.Gradient_Z : StructLoadBeamTemp.TYPE.Uniform));
                    StructLoadBeamTemp tempLoad = new StructLoadBeamTemp(lp.cGUID, mSAPFrame.cGUID, F1, type);
                    tag = tempLoad.cGUID = ModelRegistry.LoadManager.generateNewGuid(tag);
                    ModelRegistry.LoadManager.Add(tempLoad);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the pattern for a name from the cache, asking LoadPatternManager on first use
        /// and caching whatever it returns, so each distinct name is looked up once per readLoads
        /// call. It never creates a pattern itself.
        /// </summary>
        SAPLoadPattern getOrCreate(string name, Dictionary<string, SAPLoadPattern> loadPatterns)
        {
            if (!loadPatterns.TryGetValue(name, out SAPLoadPattern result))
            {
                result = ModelRegistry.LoadPatternManager.getByName(name);
                loadPatterns[name] = result;
            }
            return result;
        }
    }
}
