/*
 * Computes gait measurements from recorded frames of joint positions. getCurrentAction sorts
 * recent three-frame windows into a phase label through a small state machine; its state,
 * currentStep, persists between calls. Process handles a whole trial: it removes a linear vertical
 * drift from several joints, smooths the ankles and spine base with a seven-frame moving average,
 * writes both changes into the caller's Frame objects and wraps the frames in a Repeticion.
 * calculosParam turns the index lists from gait_Velocity and gait_Sacrum into two hashtables,
 * which are merged and flattened into 28 values plus a short text. calculosParamCinem turns the
 * same frames into per-frame series, paired by position with the names AddVariableLabels writes at
 * the start of Process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MarchAnalysis
{
    /// <summary>
    /// States of the getCurrentAction state machine. Each test lists the states it may start from.
    /// A right rise sets LStance and a left rise sets RStance, and only the rise tests set those
    /// two stance states.
    /// </summary>
    private enum MarchSteps { Standby, RSwing, LSwing, RStance, LStance, Bipode };
    /// <summary>
    /// Kept between calls to getCurrentAction. It starts at Standby, the enum's first member, and
    /// goes back to it when a call finds no matching window.
    /// </summary>
    private MarchSteps currentStep;
    /// <summary>
    /// Lowest y offset of either ankle seen in a window where one foot stayed exactly level. It
    /// starts at 10 and only ever goes down, because nothing in the class resets it.
    /// </summary>
    private float minVerticalPosition = 10;
    private List<Repeticion> repList = new List<Repeticion>();
    private bool primeraVez = true;

    /// <summary>
    /// Display labels filled by AddVariableLabels. GetVariablesNamesList hands out this same list
    /// instance, so it is empty before the first Process call that gets past the empty-list check,
    /// and each later call clears and refills it. Labels 0 to 16 are in the same order as the first
    /// 17 values of VariablesAMostrar.
    /// </summary>
    private List<string> listaVariables = new List<string>();
    private List<string> listaVariablesC = new List<string>();
    /// <summary>
    /// Series names paired by position with the 49 lists returned by calculosParamCinem, so entry k
    /// names results[k]. Adding or reordering a series there needs the same change here, or Process
    /// mislabels it or indexes past the end of this list.
    /// </summary>
    private List<string> listaVariablesGrap = new List<string>();

    public MarchAnalysis()
    {
    }

    public void saveFile()
    {
    }

    public void saveFileRotation()
    {
    }

    public List<string> GetVariablesNamesList()
    {
        // Returns the live list, not a copy, so a caller holding it sees the labels change
        // whenever Process refills them.
        return listaVariables;
    }

    /// <summary>
    /// Scans the frames in overlapping three-frame windows, oldest first, and returns the label of
    /// the first window that passes a test allowed for the current state, storing the matching
    /// state in currentStep. currentStep only changes on a return, so every window in one call is
    /// judged against the state left by the previous call. With fewer than three frames it returns
    /// an empty string and leaves the state as it was.
    /// </summary>
    public string getCurrentAction(List<Frame> currentFrames)
    {
        if (currentFrames.Count < 3)
            return String.Empty;
        // Window i covers frames i-2, i-1 and i. Example: five frames give windows (0,1,2),
        // (1,2,3) and (2,3,4); a match in the first window returns before the other two are looked
        // at.
        for (int i = 2; i < currentFrames.Count; ++i)
        {

            // Each ankle is taken relative to the spine of the same frame, so a whole-body shift
            // along any axis cancels out of every test below. Example: ankle (0.1, 0.05, 0.3) and
            // spine (0.0, 1.0, 0.2) give the offset (0.1, -0.95, 0.1).
            Vector3 f1Left = currentFrames[i - 2].getAnkleL() - currentFrames[i - 2].getSpine();
            Vector3 f2Left = currentFrames[i - 1].getAnkleL() - currentFrames[i - 1].getSpine();
            Vector3 f3Left = currentFrames[i].getAnkleL() - currentFrames[i].getSpine();
            Vector3 f1Right = currentFrames[i - 2].getAnkleR() - currentFrames[i - 2].getSpine();
            Vector3 f2Right = currentFrames[i - 1].getAnkleR() - currentFrames[i - 1].getSpine();
            Vector3 f3Right = currentFrames[i].getAnkleR() - currentFrames[i].getSpine();

            // Distances between the left and right ankle offsets within frames 1, 2 and 3 of the
            // window, oldest first. So ankleGap1 > ankleGap2 > ankleGap3 means the two ankles are
            // getting closer over the window.
            float ankleGap1 = Vector3.Distance(f1Left, f1Right);
            float ankleGap2 = Vector3.Distance(f2Left, f2Right);
            float ankleGap3 = Vector3.Distance(f3Left, f3Right);

            #region RecordMinVerticalPosition
            //Si los pies están a la misma altura se comprueba si es la menor alrua
            if (f1Right.y == f2Right.y && f1Right.y == f3Right.y || f1Left.y == f2Left.y && f1Left.y == f3Left.y)
            {
                // The test above groups as (right level) OR (left level), where level means the y
                // offset is exactly equal in all three frames, so it needs bit-identical floats.
                // Once either foot is level, the newest y offsets of both feet are compared
                // against the stored minimum.
                if (f3Left.y < minVerticalPosition)
                    minVerticalPosition = f3Left.y;
                if (f3Right.y < minVerticalPosition)
                    minVerticalPosition = f3Right.y;
            }
            #endregion RecordMinVerticalPosition

            #region BipodeCheck
            //Comprueba la posición de los pies para registrar un apoyo bipodal
            if (currentStep == MarchSteps.Standby || currentStep == MarchSteps.LSwing || currentStep == MarchSteps.RSwing || currentStep == MarchSteps.Bipode)
            {
                // Both newest y offsets must agree under the ratio test of IsDifferenceMinimal and
                // both must be at most 0.10. Example: 0.05 and 0.048 give 0.05 × 0.9 = 0.045 <=
                // 0.048, so the window counts as bipode. The test only runs from Standby, either
                // swing state or Bipode itself, never from a stance state.
                if (IsDifferenceMinimal(f3Left.y, f3Right.y, 0.1f) && f3Left.y <= 0.10f && f3Right.y <= 0.10f)
                {
                    // This check comes before the rise and swing checks, so a window that passes
                    // it returns Bipode even if a foot is also moving along z.
                    currentStep = MarchSteps.Bipode;
                    return "Bipode";
                }

            }
            #endregion BipodeCheck

            #region SwingRightPhases
            //Comprueba si el pie derecho comienza a subir para sacar el pie del suelo
            if (currentStep == MarchSteps.Standby || currentStep == MarchSteps.Bipode || currentStep == MarchSteps.LStance)
            {
                // Needs the right z offset to fall strictly at each step, the left y offset to
                // stay within 10% between neighbouring frames, and the ankle gap to shrink
                // strictly. Example: right z 0.30, 0.25, 0.20, left y 0.50, 0.49, 0.50 and gaps
                // 0.40, 0.35, 0.30 pass every part.
                if (f1Right.z > f2Right.z && f2Right.z > f3Right.z && IsDifferenceMinimal(f1Left.y, f2Left.y, 0.1f) && IsDifferenceMinimal(f2Left.y, f3Left.y, 0.1f) && ankleGap1 > ankleGap2 && ankleGap2 > ankleGap3)
                {
                    // A right rise moves the state to LStance, which this same test accepts. So if
                    // the same pattern appears on the next call, it returns Right Rise again, not
                    // Right Swing.
                    currentStep = MarchSteps.LStance;
                    return "Right Rise";
                }
            }

            //Comprueba si el paciente esta balanceando el pie derecho
            if (currentStep == MarchSteps.Standby || currentStep == MarchSteps.LStance || currentStep == MarchSteps.RSwing)
            {
                // The swing test is only the falling-z part of the rise test. From Standby or
                // LStance the rise test runs first, so Right Swing comes from those states only
                // when the left-foot or ankle-gap conditions fail. From RSwing only this test
                // applies, so the swing continues while z keeps falling.
                if (f3Right.z < f2Right.z && f2Right.z < f1Right.z)
                {
                    currentStep = MarchSteps.RSwing;
                    return "Right Swing";
                }
            }

            #endregion SwingRightPhases

            #region SwingLeftPhases
            //Comprueba si el pie izquierdo comienza a subir para sacar el pie del suelo
            if (currentStep == MarchSteps.Standby || currentStep == MarchSteps.Bipode || currentStep == MarchSteps.RStance)
            {
                // Mirror of the right rise test with the sides swapped. It still uses the same
                // ankle-gap values, which compare both feet. The state moves to RStance.
                if (f1Left.z > f2Left.z && f2Left.z > f3Left.z && IsDifferenceMinimal(f1Right.y, f2Right.y, 0.1f) && IsDifferenceMinimal(f2Right.y, f3Right.y, 0.1f) && ankleGap1 > ankleGap2 && ankleGap2 > ankleGap3)
                {
                    // The left tests come after the right ones, so in Standby a window where both
                    // ankles' z offsets fall is reported as a right rise or swing, never a left
                    // one.
                    currentStep = MarchSteps.RStance;
                    return "Left Rise";
                }
            }

            //Comprueba si el paciente esta balanceando el pie izquierdo
            if (currentStep == MarchSteps.Standby || currentStep == MarchSteps.RStance || currentStep == MarchSteps.LSwing)
            {
                // Same role as the right swing test: reached from RStance when the left rise
                // conditions fail, from Standby when no right test matched, and from LSwing to
                // continue the swing.
                if (f3Left.z < f2Left.z && f2Left.z < f1Left.z)
                {
                    currentStep = MarchSteps.LSwing;
                    return "Left Swing";
                }
            }
            #endregion SwingLeftPhases
        }

        // Reached only when no window matched. Every test above accepts Standby, so resetting to
        // it makes every branch available on the next call.
        currentStep = MarchSteps.Standby;
        return string.Empty;
    }

    /// <summary>
    /// process data
    /// </summary>
    /// <param name="frameList"></param>
    /// <param name="resultsInfo"></param>
    /// <param name="parameEspacioTemporales"></param>
    /// <param name="paramCinem"></param>
    /// <returns></returns>
    public bool Process(List<Frame> frameList, out string resultsInfo, out List<float> parameEspacioTemporales, out List<ParamCinem> paramCinem)
    {
        // The out values are set before any check, so a false return still gives the caller an
        // empty string and empty, non-null lists.
        resultsInfo = "";
        paramCinem = new List<ParamCinem>();
        parameEspacioTemporales = new List<float>();

        // With the limit at zero, this check rejects only an empty list.
        int minFrameListCount = 0;
        if (frameList.Count <= minFrameListCount)
        {
            return false;
        }
        
        // The labels are refilled before listaVariablesGrap is indexed in the loop at the end of
        // this method, so the pairing never sees a stale or empty name list.
        AddVariableLabels();

        // Only the list is copied; the Frame objects are shared. The detrending and smoothing
        // below therefore write into the caller's frames, and a caller that reuses frameList
        // afterwards sees the changed positions.
        List<Frame> orderedFrameList = new List<Frame>(frameList);

        //Sacamos el objeto Repeticion
        Repeticion rep = new Repeticion(MovMeanFilter(EstimateLinealRegression(orderedFrameList)));
        // Sacamos los parámetros de velocidad, espacio y tiempo
        Hashtable velocityParams = calculosParam(rep.gait_Velocity(), rep);
        // Sacamos los parámetros del sacro, tiempo de oscilación y de apoyo bipodal
        Hashtable sacrumParams = calculosParam(rep.gait_Sacrum(), rep);

        #region Juntar dos hashtable
        // The swing and double-support entries from the sacrum-based indices overwrite the
        // velocity-based ones.
        velocityParams["tOscIzq"] = sacrumParams["tOscIzq"];
        velocityParams["tOscDer"] = sacrumParams["tOscDer"];
        velocityParams["tOscIzqPor"] = sacrumParams["tOscIzqPor"];
        velocityParams["tOscDerPor"] = sacrumParams["tOscDerPor"];
        velocityParams["tApoyoBipodal1"] = sacrumParams["tApoyoBipodal1"];
        velocityParams["tApoyoBipodal2"] = sacrumParams["tApoyoBipodal2"];
        velocityParams["tApoyoBipodal"] = sacrumParams["tApoyoBipodal"];
        // Only these eight keys come from the sacrum-based table. Every other entry, including the
        // tApoyoMonopodal values, keeps the value computed from the velocity indices.
        velocityParams["tApoyoBipodalPor"] = sacrumParams["tApoyoBipodalPor"];
        #endregion Juntar dos hashtable

        if (velocityParams == null)
            return false;

        // Flattens the merged table into 28 floats in a fixed order. The text lines below rely on
        // index 0 being velocidad, 1 longZancada and 4 tZancada.
        parameEspacioTemporales = VariablesAMostrar(velocityParams);

        // The localized text for this key is split on semicolons, and parts 3, 4 and 5 become the
        // captions of the three lines. A text with fewer than six parts makes the indexing below
        // throw.
        string[] texts = MultilanguageManager.multilanguageManager.GetTexts("S5ResultadosEntreEjercicios").Split(';');

        // Each value is printed with two decimals in the current culture; for example 1.236
        // becomes 1.24. The last line has no trailing newline.
        resultsInfo += texts[3] + ": " + parameEspacioTemporales[0].ToString("F2") + "\n";
        resultsInfo += texts[4] + ": " + parameEspacioTemporales[1].ToString("F2") + "\n";
        resultsInfo += texts[5] + ": " + parameEspacioTemporales[4].ToString("F2");
        
        // The velocity index lists are requested again. This one array object is passed to
        // calculosParamCinem and also stored on every ParamCinem built below.
        List<int>[] indices = rep.gait_Velocity();

        // Returns 49 series whether or not its body threw, which keeps the loop below within the
        // bounds of listaVariablesGrap.
        List<List<float>> parametrosCinemat = calculosParamCinem(indices, rep);

        for (int i = 0; i < parametrosCinemat.Count; i++)
        {
            ParamCinem paraC = new ParamCinem();
            // Every entry shares the one indices array, so a change made through one ParamCinem
            // shows in all of them. values, by contrast, gets its own array from ToArray.
            paraC.index = indices;
            paraC.name = listaVariablesGrap[i];
            paraC.values = parametrosCinemat[i].ToArray();
            paramCinem.Add(paraC);
        }

        // Returns true even when calculosParam or calculosParamCinem caught an exception, so a
        // true result can carry zero, NaN or partial values.
        return true;
    }

    /// <summary>
    /// Each list is cleared before it is filled, so repeated Process calls leave one set of labels
    /// instead of appending duplicates.
    /// </summary>
    private void AddVariableLabels()
    {
        listaVariables.Clear();
        listaVariables.Add("Velocidad (cm/s): ");// 0
        listaVariables.Add("Longitud de la zancada (m): ");// 1
        listaVariables.Add("Longitud de la zancada izq (m): ");// 2
        listaVariables.Add("Longitud de la zancada der (m): ");// 3
        listaVariables.Add("Tiempo de la zancada (s): ");// 4
        listaVariables.Add("Tiempo de la zancada izq (s): ");// 5
        listaVariables.Add("Tiempo de la zancada der (s): ");// 6
        listaVariables.Add("Longitud de paso (m): ");// 7
        listaVariables.Add("Longitud de paso izq (m): ");// 8
        listaVariables.Add("Longitud de paso der (m): ");// 9
        listaVariables.Add("Tiempo de paso (s): ");// 10
        listaVariables.Add("Tiempo de paso izq (s): ");// 11
        listaVariables.Add("Tiempo de paso der (s): ");// 12
        listaVariables.Add("Ancho de paso (m): ");// 13
        listaVariables.Add("Ancho de paso izq (m): ");// 14
        listaVariables.Add("Ancho de paso der (m): ");// 15
        listaVariables.Add("Cadencia (pasos/min): ");// 16
        listaVariables.Add("Pie derecho en apoyo (º): ");// 17
        listaVariables.Add("Pie izquierdo en apoyo (º): ");// 18
        listaVariables.Add("Pie derecho en balanceo (º): ");// 19
        listaVariables.Add("Pie izquierdo en balanceo (º): ");// 20
        listaVariables.Add("Oscilación izquierdo (s): ");// 21
        listaVariables.Add("Oscilación derecho (s): ");// 22
        listaVariables.Add("Apoyo monopodal izquierdo (s): ");// 23
        listaVariables.Add("Apoyo monopodal derecho (s): ");// 24
        listaVariables.Add("1er tiempo de apoyo bipodal (s): ");// 25
        listaVariables.Add("2do tiempo de apoyo bipodal (s): ");// 26
        listaVariables.Add("Apoyo bipodal (s): ");// 27
        listaVariables.Add("Apoyo bipodal (%): "); // 28
        listaVariables.Add("Oscilacion izquierdo (%): "); // 29
        listaVariables.Add("Oscilacion derecho (%): "); // 30
        listaVariables.Add("Apoyo monopodal izquierdo (%): "); // 31
        listaVariables.Add("Apoyo monopodal derecho (%): "); // 32
        listaVariables.Add("Asimetría sano-parético (m): ");// 33

        listaVariablesC.Clear();
        listaVariablesC.Add("pelvicDropIzq");// 0
        listaVariablesC.Add("pelvicDropDer");// 1
        listaVariablesC.Add("pelvicRotIzq");// 2
        listaVariablesC.Add("pelvicRotDer");// 3

        // This order must match the results.Add sequence in calculosParamCinem. Index 0 is the
        // rango summary list; indices 1 to 48 are the per-frame series, left before right for each
        // measure.
        listaVariablesGrap.Clear();
        listaVariablesGrap.Add("parametrosC");// 0          
        listaVariablesGrap.Add("caderaIzq" );// 1
        listaVariablesGrap.Add("caderaDer");// 2
        listaVariablesGrap.Add("rodillaIzq" );// 3
        listaVariablesGrap.Add("rodillaDer");// 4
        listaVariablesGrap.Add("tobilloIzq");// 5
        listaVariablesGrap.Add("tobilloDer" ); // 6
        listaVariablesGrap.Add("caderaSagitalCinematicIzq" );// 7
        listaVariablesGrap.Add("caderaSagitalCinematicDer" ); // 8
        listaVariablesGrap.Add("rodillaSagitalCinematicIzq" );// 9
        listaVariablesGrap.Add("rodillaSagitalCinematicDer" );// 10
        listaVariablesGrap.Add("tobilloSagitalCinematicIzq" );// 11
        listaVariablesGrap.Add("tobilloSagitalCinematicDer" );// 12
        listaVariablesGrap.Add("caderaFrontalCinematicIzq" );// 13
        listaVariablesGrap.Add("caderaFrontalCinematicDer" );// 14
        listaVariablesGrap.Add("rodillaFrontalCinematicIzq" );// 15
        listaVariablesGrap.Add("rodillaFrontalCinematicDer" );// 16
        listaVariablesGrap.Add("tobilloFrontalCinematicIzq" );// 17
        listaVariablesGrap.Add("tobilloFrontalCinematicDer" );// 18
        listaVariablesGrap.Add("tiempoIzq" );// 19
        listaVariablesGrap.Add("tiempoDer" );// 20
        listaVariablesGrap.Add("abAdCaderaIzq" );// 21
        listaVariablesGrap.Add("abAdCaderaDer" );// 22
        listaVariablesGrap.Add("valVarRodillaIzq" );// 23
        listaVariablesGrap.Add("valVarRodillaDer" );// 24
        listaVariablesGrap.Add("caderaTransversalCinematicIzq");// 25
        listaVariablesGrap.Add("caderaTransversalCinematicDer");// 26
        listaVariablesGrap.Add("rodillaTransversalCinematicIzq");// 27
        listaVariablesGrap.Add("rodillaTransversalCinematicDer");// 28
        listaVariablesGrap.Add("tobilloTransversalCinematicIzq");// 29
        listaVariablesGrap.Add("tobilloTransversalCinematicDer");// 30
        listaVariablesGrap.Add("trunkObliquityIzq");// 31
        listaVariablesGrap.Add("trunkObliquityDer");// 32
        listaVariablesGrap.Add("trunkTiltIzq");// 33
        listaVariablesGrap.Add("trunkTiltDer");// 34
        listaVariablesGrap.Add("trunRotationIzq");// 35
        listaVariablesGrap.Add("trunRotationDer");// 36
        listaVariablesGrap.Add("pelvicObliquityIzq");// 37
        listaVariablesGrap.Add("pelvicObliquityDer");// 38
        listaVariablesGrap.Add("pelvicTiltIzq");// 39
        listaVariablesGrap.Add("pelvicTiltDer");// 40
        listaVariablesGrap.Add("pelvicRotationIzq");// 41
        listaVariablesGrap.Add("pelvicRotationDer");// 42
        listaVariablesGrap.Add("caderaRotIzq");// 43
        listaVariablesGrap.Add("caderaRotDer");// 44
        listaVariablesGrap.Add("rodillaRotIzq");// 45
        listaVariablesGrap.Add("rodillaRotDer");// 46
        listaVariablesGrap.Add("cifosisIzq");// 47
        listaVariablesGrap.Add("cifosisDer");// 48
    }

    /// <summary>
    /// devuelve parámetros temporales estrchament a partir de la Hashtable
    /// </summary>
    /// <param name="hashtable"></param>
    /// <returns></returns>
    private List<float> VariablesAMostrar(Hashtable hashtable)
    {
        // Every key read here is added by calculosParam as a boxed float, so each cast unboxes
        // directly. A key missing from the table would return null, and the cast to float would
        // throw.
        List<float> listaRetorno;

        listaRetorno = new List<float>();

        listaRetorno.Add((float)hashtable["velocidad"]);
        listaRetorno.Add((float)hashtable["longZancada"]);
        listaRetorno.Add((float)hashtable["longZancadaIzq"]);
        listaRetorno.Add((float)hashtable["longZancadaDer"]);
        listaRetorno.Add((float)hashtable["tZancada"]);
        listaRetorno.Add((float)hashtable["tZancadaIzq"]);
        listaRetorno.Add((float)hashtable["tZancadaDer"]);
        listaRetorno.Add((float)hashtable["longPaso"]);
        listaRetorno.Add((float)hashtable["longPasoIzq"]);
        listaRetorno.Add((float)hashtable["longPasoDer"]);
        listaRetorno.Add((float)hashtable["tPaso"]);
        listaRetorno.Add((float)hashtable["tPasoIzq"]);
        listaRetorno.Add((float)hashtable["tPasoDer"]);
        listaRetorno.Add((float)hashtable["anchoPaso"]);
        listaRetorno.Add((float)hashtable["anchoPasoIzq"]);
        listaRetorno.Add((float)hashtable["anchoPasoDer"]);
        listaRetorno.Add((float)hashtable["cadencia"]);

        // Indices 17 to 22 come from the entries Process copied over from the sacrum-based table.
        listaRetorno.Add((float)hashtable["tApoyoBipodal"]);
        listaRetorno.Add((float)hashtable["tApoyoBipodalPor"]);
        listaRetorno.Add((float)hashtable["tOscIzq"]);
        listaRetorno.Add((float)hashtable["tOscDer"]);
        listaRetorno.Add((float)hashtable["tOscIzqPor"]);
        listaRetorno.Add((float)hashtable["tOscDerPor"]);

        // Index 23 is the absolute difference between the left and right step lengths.
        listaRetorno.Add((float)hashtable["asimetriaSanoPar"]);

        // Indices 24 to 27 are the four inclination angles, in degrees, from the foot-angle
        // section of calculosParam.
        listaRetorno.Add((float)hashtable["angPasoDer"]);
        listaRetorno.Add((float)hashtable["angPasoIzq"]);
        listaRetorno.Add((float)hashtable["angPasoDerBal"]);
        listaRetorno.Add((float)hashtable["angPasoIzqBal"]);



        return listaRetorno;
    }


    #region MetodosParaDetectarEtapa
    /// <summary>
    /// PApara esta entre mínimos esta bien
    /// </summary>
    /// <param name="value1"></param>
    /// <param name="value2"></param>
    /// <param name="max_diff"></param>
    /// <returns></returns>
    private bool IsDifferenceMinimal(float value1, float value2, float max_diff)
    {
        // Ratio test: the larger value scaled by 1 - max_diff must not exceed the smaller. Example
        // with 0.1: 0.50 and 0.46 give 0.45 <= 0.46, true; 0.50 and 0.44 give 0.45 > 0.44, false.
        // Equal values, and NaN inputs, which fail both comparisons, return true. When either
        // value is zero or negative, only equal values pass: -0.90 and -0.91 give -0.81 <= -0.91,
        // false.
        float perc_diff = 1.0f - max_diff;
        if (value1 > value2)
        {
            if (value1 * perc_diff <= value2)
                return true;
            else
                return false;
        }
        else if (value1 < value2)
        {
            if (value1 >= value2 * perc_diff)
                return true;
            else
                return false;
        }
        else return true;
    }
    #endregion MetodosParaDetectarEtapa

    #region EstimacionDeValoresSacroFiltradoCadera

    /// <summary>
    /// Removes a linear drift from the vertical coordinate of eleven joints.
    /// Statistics.CalculateLinearRegression fits each joint's y series, and slope × xAxisValues[i]
    /// is subtracted from sample i. The intercept is not subtracted, so the level stays and only
    /// the trend goes. Example: slope 0.002 and an x value of 50 lower that sample by 0.1. The x
    /// and z coordinates are left as they were, and so are joints not listed here, such as the
    /// chest and upper arms.
    /// </summary>
    private List<Frame> EstimateLinealRegression(List<Frame> frameList)
    {
        float[] hipL = new float[frameList.Count];
        float[] kneeL = new float[frameList.Count];
        float[] ankleL = new float[frameList.Count];
        float[] footL = new float[frameList.Count];
        float[] hipR = new float[frameList.Count];
        float[] kneeR = new float[frameList.Count];
        float[] ankleR = new float[frameList.Count];
        float[] footR = new float[frameList.Count];
        float[] spineBase = new float[frameList.Count];
        float[] spineMid = new float[frameList.Count];
        float[] CoM = new float[frameList.Count];

        // All raw y values are copied out before any frame is written, so every regression is
        // fitted to data that has not been detrended yet.
        for (int i = 0; i < frameList.Count; i++)
        {
            hipL[i] = frameList[i].getHipL().y;
            kneeL[i] = frameList[i].getKneeL().y;
            ankleL[i] = frameList[i].getAnkleL().y;
            footL[i] = frameList[i].getFootL().y;
            hipR[i] = frameList[i].getHipR().y;
            kneeR[i] = frameList[i].getKneeR().y;
            ankleR[i] = frameList[i].getAnkleR().y;
            footR[i] = frameList[i].getFootR().y;
            spineBase[i] = frameList[i].getSpineBase().y;
            spineMid[i] = frameList[i].getSpineMid().y;
            CoM[i] = frameList[i].getCoM().y;
        }

        Statistics stat = new Statistics();
        Trendline tHipL = stat.CalculateLinearRegression(hipL);
        Trendline tKneeL = stat.CalculateLinearRegression(kneeL);
        Trendline tAnkleL = stat.CalculateLinearRegression(ankleL);
        Trendline tFootL = stat.CalculateLinearRegression(footL);
        Trendline tHipR = stat.CalculateLinearRegression(hipR);
        Trendline tKneeR = stat.CalculateLinearRegression(kneeR);
        Trendline tAnkleR = stat.CalculateLinearRegression(ankleR);
        Trendline tFootR = stat.CalculateLinearRegression(footR);
        Trendline tSpineBase = stat.CalculateLinearRegression(spineBase);
        Trendline tSpineMid = stat.CalculateLinearRegression(spineMid);
        Trendline tCoM = stat.CalculateLinearRegression(CoM);

        // Writes straight into the fields of the shared Frame objects and returns the same list,
        // so the caller's frames carry the detrended values.
        for (int i = 0; i < frameList.Count; i++)
        {
            frameList[i].hipL.y = hipL[i] - (tHipL.Slope * tHipL.xAxisValues[i]);
            frameList[i].kneeL.y = kneeL[i] - (tKneeL.Slope * tKneeL.xAxisValues[i]);
            frameList[i].ankleL.y = ankleL[i] - (tAnkleL.Slope * tAnkleL.xAxisValues[i]);
            frameList[i].footL.y = footL[i] - (tFootL.Slope * tFootL.xAxisValues[i]);
            frameList[i].hipR.y = hipR[i] - (tHipR.Slope * tHipR.xAxisValues[i]);
            frameList[i].kneeR.y = kneeR[i] - (tKneeR.Slope * tKneeR.xAxisValues[i]);
            frameList[i].ankleR.y = ankleR[i] - (tAnkleR.Slope * tAnkleR.xAxisValues[i]);
            frameList[i].footR.y = footR[i] - (tFootR.Slope * tFootR.xAxisValues[i]);
            frameList[i].spineBase.y = spineBase[i] - (tSpineBase.Slope * tSpineBase.xAxisValues[i]);
            frameList[i].spineMid.y = spineMid[i] - (tSpineMid.Slope * tSpineMid.xAxisValues[i]);
            frameList[i].CoM.y = CoM[i] - (tCoM.Slope * tCoM.xAxisValues[i]);
        }
        return frameList;
    }

    /// <summary>
    /// Seven-point centred moving average of the left ankle, right ankle and spine base only. The
    /// first and last three frames keep their raw values, and a list of fewer than seven frames
    /// passes through unchanged. Frame is a reference type, so the copied list holds the same
    /// objects as frameList and each write also changes frameList; the windows therefore read the
    /// raw positions kept aside before the pass.
    /// </summary>
    private List<Frame> MovMeanFilter(List<Frame> frameList)
    {
        List<Frame> orderedFrameList = new List<Frame>(frameList);
        // Vector3 is a struct, so these arrays hold copies, and the writes in the loop below do
        // not change them.
        Vector3[] ankleL = frameList.Select(f => f.ankleL).ToArray();
        Vector3[] ankleR = frameList.Select(f => f.ankleR).ToArray();
        Vector3[] spineBase = frameList.Select(f => f.spineBase).ToArray();
        // Only indices with three neighbours on each side are averaged. Example: ten frames give i
        // = 3 to 6, and frames 0 to 2 and 7 to 9 stay as they were.
        for (int i = 3; i < frameList.Count - 3; i++)
        {
            // Each component is the mean of seven samples. Example: z values 0, 1, 2, 3, 4, 5, 6
            // centred on i give 3 for frame i.
            orderedFrameList[i].ankleL = (ankleL[i - 3] + ankleL[i - 2] + ankleL[i - 1] + ankleL[i] + ankleL[i + 1] + ankleL[i + 2] + ankleL[i + 3]) / 7;
            orderedFrameList[i].ankleR = (ankleR[i - 3] + ankleR[i - 2] + ankleR[i - 1] + ankleR[i] + ankleR[i + 1] + ankleR[i + 2] + ankleR[i + 3]) / 7;
            orderedFrameList[i].spineBase = (spineBase[i - 3] + spineBase[i - 2] + spineBase[i - 1] + spineBase[i] + spineBase[i + 1] + spineBase[i + 2] + spineBase[i + 3]) / 7;
        }
        return orderedFrameList;
    }
    #endregion

    #region EstimacionDeParametros
    /// <summary>
    /// Builds the spatiotemporal table from four index lists. indices[0] and indices[1] hold left
    /// and right frame numbers into rep.Frames; indices[2] and indices[3] are the spread lists used
    /// for timing and angles. Each position i pairs entry i-1 of both sides with the following
    /// entries, adds distances and times to totals, and the totals are averaged after the loop. The
    /// array needs at least four entries, but the spread lists may be null. An exception inside the
    /// try is swallowed, and the table gets whatever the locals hold at that point, including sums
    /// not yet divided.
    /// </summary>
    private Hashtable calculosParam(List<int>[] indices, Repeticion rep)
    {

        List<int> calcaneL = indices[0];
        List<int> calcaneR = indices[1];
        List<int> spread = indices[2];
        List<int> spread1 = indices[3];
        Hashtable resultsTable = new Hashtable();

        // size is the count of the longer list. Example: five left and four right entries give
        // size 5 and pie false. At i = 4 any read of calcaneR[4] throws, which ends the loop
        // through the catch and keeps what was gathered so far.
        int size = 0;
        if (calcaneL.Count > calcaneR.Count)
        {
            size = calcaneL.Count;
        }
        else
        {
            size = calcaneR.Count;
        }
        bool pie = true;
        // pie is true only when both lists have the same count. It decides whether the last
        // position adds a closing step from the final pair and, when size is 1, whether the
        // calculation runs at all.
        if (calcaneL.Count == calcaneR.Count) { pie = true; } else { pie = false; }
        float apoyo = 0, apoyoT = 0;
        float zancada = 0, zancadaIzq = 0, zancadaDer = 0;
        float zancadaT = 0, zancadaIzqT = 0, zancadaDerT = 0;
        float paso = 0, pasoizq = 0, pasoder = 0;
        float tiempounpaso = 0, tiempounpasoizq = 0, tiempounpasoder = 0;
        float ancho = 0, anchoIzq = 0, anchoDer = 0;
        float velocidad = 0;
        float cadencia = 0;
        float tOscIzq = 0, tOscDer = 0;
        float tOscIzqPor = 0, tOscDerPor = 0;
        float tApoyoBipodal = 0, tApoyoBipodalPor = 0;
        float tApoyoBipodal1 = 0, tApoyoBipodal2 = 0;
        float tOscIzqSuma = 0, tOscDerSuma = 0, tApoyoBipodal1Suma = 0, tApoyoBipodal2Suma = 0;
        float tApoyoMonopodalIzq = 0, tApoyoMonopodalDer = 0;
        float tApoyoMonopodalIzqPor = 0, tApoyoMonopodalDerPor = 0;
        float auxSuma = 0;
        float dif = 0;
        int pasoIzqCont = 0, pasoDerCont = 0;
        int zancadaIzqCont = 0, zancadaDerCont = 0;
        // These counters start at 1, and the averages divide by count - 1, which equals the number
        // of samples added. With no samples the float division is 0 / 0, which gives NaN.
        int contOscDer = 1, contOscIzq = 1;
        int contBipodal1 = 1, contBipodal2 = 1;
        int paso1, paso2;
        int limite, indice;

        Vector3 posAnkle, posFoot;
        float dx = 0, dz = 0;
        float inclinIzq = 0, inclinDer = 0;
        float angPasoIzq = 0, angPasoDer = 0;
        float angPasoIzqBal = 0, angPasoDerBal = 0;
        try
        {
            // Runs when the longer list has two or more entries, or exactly one with unequal
            // counts. In the single-entry case the loop body never runs: all totals stay 0,
            // cadencia is set to 0, and velocidad = 0 / 0 gives NaN.
            if (size > 1 || (size == 1 && !pie))
            {
                for (int i = 1; i < size; i++)
                {
                    // Picks the pairing order from entry i-1. When the left frame index is later
                    // than the right one and neither is zero, the first branch treats the right
                    // entry as the earlier contact; any other case, including a zero index on
                    // either side, takes the second branch. Example: left [40, 100] and right [10,
                    // 70] give 40 > 10 at i = 1, so the first branch runs.
                    if (calcaneL[i - 1] > calcaneR[i - 1] && calcaneL[i - 1] != 0 && calcaneR[i - 1] != 0)
                    {
                        // z distance between the two ankles, each read at its own contact frame.
                        // Example: right ankle z 2.0 at frame 10 and left ankle z 1.4 at frame 40
                        // add 0.6 to pasoizq.
                        apoyo = rep.Frames[calcaneR[i - 1]].ankleR.z - rep.Frames[calcaneL[i - 1]].ankleL.z;
                        pasoizq += apoyo;
                        pasoIzqCont++;

                        // The right total pairs left entry i-1 with the following right entry i,
                        // so this reads calcaneR[i], and that entry must exist.
                        apoyo = rep.Frames[calcaneL[i - 1]].ankleL.z - rep.Frames[calcaneR[i]].ankleR.z;
                        pasoder += apoyo;
                        pasoDerCont++;

                        // Lateral distance between the ankles, each measured from the spine base
                        // of its own frame. Example: right ankle x 0.15 with spine base x 0.00,
                        // and left ankle x -0.10 with spine base x 0.02, give 0.15 - (-0.12) =
                        // 0.27.
                        apoyo = rep.Frames[calcaneR[i - 1]].ankleR.x - rep.Frames[calcaneR[i - 1]].spineBase.x - (rep.Frames[calcaneL[i - 1]].ankleL.x - rep.Frames[calcaneL[i - 1]].spineBase.x);
                        anchoIzq += apoyo;
                        apoyo = rep.Frames[calcaneR[i]].ankleR.x - rep.Frames[calcaneR[i]].spineBase.x - (rep.Frames[calcaneL[i - 1]].ankleL.x - rep.Frames[calcaneL[i - 1]].spineBase.x);
                        anchoDer += apoyo;

                        // Times come from each frame's t. The left time runs from right contact
                        // i-1 to left contact i-1, and the right time runs from there to the next
                        // right contact.
                        apoyoT = rep.Frames[calcaneL[i - 1]].t - rep.Frames[calcaneR[i - 1]].t;
                        tiempounpasoizq += apoyoT;
                        apoyoT = rep.Frames[calcaneR[i]].t - rep.Frames[calcaneL[i - 1]].t;
                        tiempounpasoder += apoyoT;

                        // zancadaDer takes the left ankle's z at two consecutive right entries.
                        // Its time is the gap between those two right frames.
                        apoyo = rep.Frames[calcaneR[i - 1]].ankleL.z - rep.Frames[calcaneR[i]].ankleL.z;
                        zancadaDer += apoyo;
                        zancadaDerCont++;
                        apoyoT = rep.Frames[calcaneR[i]].t - rep.Frames[calcaneR[i - 1]].t;
                        zancadaDerT += apoyoT;

                        // The left total also needs a left entry at i, which the shorter list may
                        // lack when the counts differ.
                        if (calcaneL.Count > i)
                        {
                            apoyo = rep.Frames[calcaneL[i - 1]].ankleR.z - rep.Frames[calcaneL[i]].ankleR.z;
                            zancadaIzq += apoyo;
                            zancadaIzqCont++;
                            apoyoT = rep.Frames[calcaneL[i]].t - rep.Frames[calcaneL[i - 1]].t;
                            zancadaIzqT += apoyoT;
                            // With equal counts, the final position also adds one left step, width
                            // and time from the last pair, because no later iteration would cover
                            // it. This width uses raw ankle x without the spine base.
                            if (pie && calcaneL.Count == i + 1)
                            {
                                apoyo = rep.Frames[calcaneR[i]].ankleR.z - rep.Frames[calcaneL[i]].ankleL.z;
                                pasoizq += apoyo;
                                pasoIzqCont++;

                                apoyo = rep.Frames[calcaneR[i]].ankleR.x - rep.Frames[calcaneL[i]].ankleL.x;
                                anchoIzq += apoyo;
                                apoyoT = rep.Frames[calcaneL[i]].t - rep.Frames[calcaneR[i]].t;
                                tiempounpasoizq += apoyoT;
                            }
                        }

                        // Swing and double-support timing runs only when both spread lists exist;
                        // otherwise these values stay 0.
                        if (spread1 != null && spread != null)
                        {
                            // spread1 needs an entry at i-1. The first right entry after that
                            // frame closes a right swing interval. Example: spread1[0] = 30 and
                            // right entries [10, 70] add t[70] - t[30] to tOscDerSuma.
                            if (spread1.Count != 0 && spread1.Count >= i)
                            {
                                paso1 = spread1[i - 1];
                                foreach (int ix in calcaneR)
                                {
                                    if (ix > paso1)
                                    {
                                        paso2 = ix;
                                        tOscDerSuma += rep.Frames[paso2].t - rep.Frames[paso1].t;
                                        contOscDer++;
                                        // auxLeft ends as the last left entry, in list order, that
                                        // lies before paso1. An entry of 0, or no such entry,
                                        // leaves it 0 and skips the first double-support sample.
                                        int auxLeft = 0;
                                        foreach (int ixLeft in calcaneL)
                                        {
                                            if (ixLeft < paso1)
                                            {
                                                auxLeft = ixLeft;
                                            }
                                        }
                                        if (auxLeft != 0)
                                        {
                                            tApoyoBipodal1Suma += rep.Frames[paso1].t - rep.Frames[auxLeft].t;
                                            contBipodal1++;
                                        }

                                        // The first spread frame after the right contact closes
                                        // the second double-support interval, and the break keeps
                                        // one sample per position.
                                        foreach (int ixspread in spread)
                                        {
                                            if (ixspread > paso2)
                                            {
                                                tApoyoBipodal2Suma += rep.Frames[ixspread].t - rep.Frames[paso2].t;
                                                contBipodal2++;
                                                break;
                                            }
                                        }
                                        // Only the first right entry after paso1 is used, so each
                                        // position adds at most one swing sample.
                                        break;
                                    }
                                }
                            }

                            // Left swing interval: from spread[i-1] to the first left entry after
                            // it. This branch takes no double-support sample on this side.
                            if (spread.Count != 0 && spread.Count >= i)
                            {
                                paso1 = spread[i - 1];
                                foreach (int ix in calcaneL)
                                {
                                    if (ix > paso1)
                                    {
                                        paso2 = ix;
                                        tOscIzqSuma += rep.Frames[paso2].t - rep.Frames[paso1].t;
                                        contOscIzq++;
                                        break;
                                    }
                                }
                            }

                            // The averages are recomputed from the running sums on every pass, so
                            // after the loop they cover all positions processed. Example: a sum of
                            // 0.9 with contOscDer 4 gives 0.3.
                            tOscDer = tOscDerSuma / (contOscDer - 1);
                            tOscIzq = tOscIzqSuma / (contOscIzq - 1);
                            tApoyoBipodal1 = tApoyoBipodal1Suma / (contBipodal1 - 1);
                            tApoyoBipodal2 = tApoyoBipodal2Suma / (contBipodal2 - 1);
                            // Each side's single-support time is set to the other side's swing
                            // time.
                            tApoyoMonopodalIzq = tOscDer;
                            tApoyoMonopodalDer = tOscIzq;
                            // If either double-support part is 0, the other is doubled instead of
                            // added. Example: 0.12 and 0.10 give 0.22; 0 and 0.10 give 0.20; both
                            // 0 give 0.
                            tApoyoBipodal = tApoyoBipodal1 + tApoyoBipodal2;
                            tApoyoBipodal = tApoyoBipodal1 == 0 ? tApoyoBipodal2 * 2 : tApoyoBipodal;
                            tApoyoBipodal = tApoyoBipodal2 == 0 ? tApoyoBipodal1 * 2 : tApoyoBipodal;
                            // Percentages are relative to the sum of the four phases. Example: 0.1
                            // + 0.4 + 0.1 + 0.4 = 1.0, so a tOscIzq of 0.4 becomes 40.
                            auxSuma = tApoyoBipodal1 + tOscDer + tApoyoBipodal2 + tOscIzq;
                            // Percentages are set only when tOscIzq is non-zero. Each swing
                            // percentage also needs more than one entry on its side; otherwise it
                            // keeps its earlier value, which starts at 0.
                            if (tOscIzq != 0)
                            {
                                if (calcaneL.Count > 1)
                                    tOscIzqPor = tOscIzq / auxSuma * 100;
                                if (calcaneR.Count > 1)
                                    tOscDerPor = tOscDer / auxSuma * 100;

                                tApoyoBipodalPor = tApoyoBipodal / auxSuma * 100;
                                tApoyoMonopodalIzqPor = tOscDerPor;
                                tApoyoMonopodalDerPor = tOscIzqPor;
                            }
                        }
                    }
                    else
                    {
                        // Mirror of the first branch with the left entry as the earlier contact.
                        // The right total uses the pair at i-1, and the left total pairs right
                        // entry i-1 with left entry i.
                        apoyo = rep.Frames[calcaneL[i - 1]].ankleL.z - rep.Frames[calcaneR[i - 1]].ankleR.z;
                        pasoder += apoyo;
                        pasoDerCont++;

                        apoyo = rep.Frames[calcaneR[i - 1]].ankleR.z - rep.Frames[calcaneL[i]].ankleL.z;
                        pasoizq += apoyo;
                        pasoIzqCont++;

                        // In this branch both widths are raw ankle x differences, right minus
                        // left, with no spine base subtracted.
                        apoyo = rep.Frames[calcaneR[i - 1]].ankleR.x - rep.Frames[calcaneL[i - 1]].ankleL.x;
                        anchoDer += apoyo;
                        apoyo = rep.Frames[calcaneR[i - 1]].ankleR.x - rep.Frames[calcaneL[i]].ankleL.x;
                        anchoIzq += apoyo;

                        apoyoT = rep.Frames[calcaneR[i - 1]].t - rep.Frames[calcaneL[i - 1]].t;
                        tiempounpasoder += apoyoT;
                        apoyoT = rep.Frames[calcaneL[i]].t - rep.Frames[calcaneR[i - 1]].t;
                        tiempounpasoizq += apoyoT;

                        // Here zancadaIzq takes the left ankle's own z at two consecutive left
                        // entries, while the first branch reads the right ankle's z at the left
                        // entries.
                        apoyo = rep.Frames[calcaneL[i - 1]].ankleL.z - rep.Frames[calcaneL[i]].ankleL.z;
                        zancadaIzq += apoyo;
                        zancadaIzqCont++;
                        apoyoT = rep.Frames[calcaneL[i]].t - rep.Frames[calcaneL[i - 1]].t;
                        zancadaIzqT += apoyoT;

                        // The right total needs a right entry at i. With equal counts, the final
                        // position also adds one right step, width and time from the last pair.
                        if (calcaneR.Count > i)
                        {
                            apoyo = rep.Frames[calcaneR[i - 1]].ankleR.z - rep.Frames[calcaneR[i]].ankleR.z;
                            zancadaDer += apoyo;
                            zancadaDerCont++;
                            apoyoT = rep.Frames[calcaneR[i]].t - rep.Frames[calcaneR[i - 1]].t;
                            zancadaDerT += apoyoT;
                            if (pie && calcaneR.Count == i + 1)
                            {
                                apoyo = rep.Frames[calcaneL[i]].ankleL.z - rep.Frames[calcaneR[i]].ankleR.z;
                                pasoder += apoyo;
                                pasoDerCont++;

                                apoyo = rep.Frames[calcaneR[i]].ankleR.x - rep.Frames[calcaneL[i]].ankleL.x;
                                anchoDer += apoyo;
                                apoyoT = rep.Frames[calcaneR[i]].t - rep.Frames[calcaneL[i]].t;
                                tiempounpasoder += apoyoT;
                            }
                        }

                        if (spread1 != null && spread != null)
                        {
                            // With the left entry first, spread starts the left swing and supplies
                            // the double-support samples, and spread1 closes the second
                            // double-support interval. These roles are the reverse of the first
                            // branch.
                            if (spread.Count != 0 && spread.Count >= i)
                            {
                                paso1 = spread[i - 1];
                                foreach (int ix in calcaneL)
                                {
                                    if (ix > paso1)
                                    {
                                        paso2 = ix;
                                        tOscIzqSuma += rep.Frames[paso2].t - rep.Frames[paso1].t;
                                        contOscIzq++;
                                        int auxRigth = 0;
                                        foreach (int ixRight in calcaneR)
                                        {
                                            if (ixRight < paso1)
                                            {
                                                auxRigth = ixRight;
                                            }
                                        }
                                        if (auxRigth != 0)
                                        {
                                            tApoyoBipodal1Suma += rep.Frames[paso1].t - rep.Frames[auxRigth].t;
                                            contBipodal1++;
                                        }

                                        foreach (int ixspread in spread1)
                                        {
                                            if (ixspread > paso2)
                                            {
                                                tApoyoBipodal2Suma += rep.Frames[ixspread].t - rep.Frames[paso2].t;
                                                contBipodal2++;
                                                break;
                                            }

                                        }
                                        break;
                                    }
                                }
                            }

                            // Right swing interval: from spread1[i-1] to the first right entry
                            // after it.
                            if (spread1.Count != 0 && spread1.Count >= i)
                            {
                                paso1 = spread1[i - 1];
                                foreach (int ix in calcaneR)
                                {
                                    if (ix > paso1)
                                    {
                                        paso2 = ix;
                                        tOscDerSuma += rep.Frames[paso2].t - rep.Frames[paso1].t;
                                        contOscDer++;
                                        break;
                                    }
                                }
                            }

                            // Same averaging and combination as in the first branch.
                            tOscDer = tOscDerSuma / (contOscDer - 1);
                            tOscIzq = tOscIzqSuma / (contOscIzq - 1);
                            tApoyoBipodal1 = tApoyoBipodal1Suma / (contBipodal1 - 1);
                            tApoyoBipodal2 = tApoyoBipodal2Suma / (contBipodal2 - 1);
                            tApoyoMonopodalIzq = tOscDer;
                            tApoyoMonopodalDer = tOscIzq;
                            tApoyoBipodal = tApoyoBipodal1 + tApoyoBipodal2;
                            tApoyoBipodal = tApoyoBipodal1 == 0 ? tApoyoBipodal2 * 2 : tApoyoBipodal;
                            tApoyoBipodal = tApoyoBipodal2 == 0 ? tApoyoBipodal1 * 2 : tApoyoBipodal;

                            auxSuma = tApoyoBipodal1 + tOscDer + tApoyoBipodal2 + tOscIzq;
                            if (tOscIzq != 0)
                            {
                                if (calcaneL.Count > 1)
                                    tOscIzqPor = tOscIzq / auxSuma * 100;
                                if (calcaneR.Count > 1)
                                    tOscDerPor = tOscDer / auxSuma * 100;

                                tApoyoBipodalPor = tApoyoBipodal / auxSuma * 100;
                                tApoyoMonopodalIzqPor = tOscDerPor;
                                tApoyoMonopodalDerPor = tOscIzqPor;
                            }
                        }
                    }

                    // The foot-angle ranges use the spread lists only when both exist and each has
                    // at least i entries. Otherwise the whole-trial scan further down runs, and
                    // only at i = 1.
                    if (spread != null && spread1 != null && spread.Count >= i && spread1.Count >= i)
                    {
                        // Left fallback: when spread is empty or starts after the last left entry,
                        // every frame from the first to the last left entry is scanned. The
                        // largest inclination is stored as angPasoIzqBal, and angPasoIzq is set to
                        // 0 each time a larger one is found.
                        if (spread.Count == 0 || (calcaneL.Count <= i && spread.Count <= (i - 1)) || spread[0] > calcaneL[(calcaneL.Count - 1)])
                        {
                            for (int k = calcaneL[0]; k < calcaneL[(calcaneL.Count - 1)]; k++)
                            {
                                posAnkle = rep.Frames[k].getAnkleL();
                                posFoot = rep.Frames[k].getFootL();
                                dx = Math.Abs(posFoot.x - posAnkle.x);
                                dz = Math.Abs(posAnkle.z - posFoot.z);
                                // Inclination, in degrees, of the ankle-to-foot segment from the z
                                // axis in the x–z plane. Example: dx 0.03 and dz 0.10 give
                                // atan(0.3) ≈ 16.7. With dz 0 the ratio is infinite and gives 90;
                                // with both 0 it is NaN, which fails the comparison below and is
                                // skipped.
                                inclinIzq = (float)Math.Atan(dx / dz) * Mathf.Rad2Deg;
                                // Only a larger magnitude replaces the stored angle. On the left
                                // side the sign is negative when the foot has greater x than the
                                // ankle; the right-side blocks use the opposite test.
                                if (inclinIzq > Math.Abs(angPasoIzqBal))
                                {
                                    if (posFoot.x > posAnkle.x)
                                    {
                                        angPasoIzqBal = -inclinIzq;
                                        angPasoIzq = 0;
                                    }
                                    else
                                    {
                                        angPasoIzqBal = inclinIzq;
                                        angPasoIzq = 0;
                                    }
                                }
                            }
                        }
                        else if (calcaneL.Count > i && spread.Count > (i - 1))
                        {
                            // limite is the first left entry, from position i on, that is not
                            // before spread[i-1]. That is entry i when it is later; otherwise the
                            // search steps forward. If every later entry is still earlier, the
                            // index runs past the list, and the exception ends the calculation
                            // through the catch.
                            if (spread[i - 1] < calcaneL[i])
                            {
                                limite = calcaneL[i];
                            }
                            else
                            {
                                indice = i;
                                while (spread[i - 1] > calcaneL[indice])
                                {
                                    if (indice < calcaneL.Count)
                                    {
                                        indice++;
                                    }
                                }
                                limite = calcaneL[indice];
                            }

                            // Frames from spread[i-1] up to, but not including, limite feed
                            // angPasoIzqBal.
                            for (int j = spread[i - 1]; j < limite; j++)
                            {
                                posAnkle = rep.Frames[j].getAnkleL();
                                posFoot = rep.Frames[j].getFootL();
                                dx = Math.Abs(posFoot.x - posAnkle.x);
                                dz = Math.Abs(posAnkle.z - posFoot.z);
                                inclinIzq = (float)Math.Atan(dx / dz) * Mathf.Rad2Deg;
                                if (inclinIzq > Math.Abs(angPasoIzqBal))
                                {
                                    if (posFoot.x > posAnkle.x)
                                    {
                                        angPasoIzqBal = -inclinIzq;
                                    }
                                    else
                                    {
                                        angPasoIzqBal = inclinIzq;
                                    }
                                }
                            }

                            // The second range runs from left entry i-1 to the first spread frame
                            // that is not before it, found the same way, and feeds angPasoIzq.
                            if (calcaneL[i - 1] < spread[i - 1])
                            {
                                limite = spread[i - 1];
                            }
                            else
                            {
                                indice = i;
                                while (calcaneL[i - 1] > spread[indice - 1])
                                {
                                    if (indice < spread.Count)
                                    {
                                        indice++;
                                    }
                                }
                                limite = spread[indice - 1];
                            }

                            for (int j = calcaneL[i - 1]; j < limite; j++)
                            {
                                posAnkle = rep.Frames[j].getAnkleL();
                                posFoot = rep.Frames[j].getFootL();
                                dx = Math.Abs(posFoot.x - posAnkle.x);
                                dz = Math.Abs(posAnkle.z - posFoot.z);
                                inclinIzq = (float)Math.Atan(dx / dz) * Mathf.Rad2Deg;
                                if (inclinIzq > Math.Abs(angPasoIzq))
                                {
                                    if (posFoot.x > posAnkle.x)
                                    {
                                        angPasoIzq = -inclinIzq;
                                    }
                                    else
                                    {
                                        angPasoIzq = inclinIzq;
                                    }
                                }
                            }
                        }

                        // Right fallback: taken when spread1 is empty, has fewer than i entries,
                        // or starts after the last right entry, or when the right list has no
                        // entry at i. Unlike the left test, a missing right entry at i is enough
                        // on its own to choose this scan.
                        if (spread1.Count == 0 || calcaneR.Count <= i || spread1.Count <= i - 1 || spread1[0] > calcaneR[(calcaneR.Count - 1)])
                        {
                            for (int k = calcaneR[0]; k < calcaneR[(calcaneR.Count - 1)]; k++)
                            {
                                posAnkle = rep.Frames[k].getAnkleR();
                                posFoot = rep.Frames[k].getFootR();
                                dx = Math.Abs(posFoot.x - posAnkle.x);
                                dz = Math.Abs(posAnkle.z - posFoot.z);
                                inclinDer = (float)Math.Atan(dx / dz) * Mathf.Rad2Deg;
                                if (inclinDer > Math.Abs(angPasoDerBal))
                                {
                                    if (posFoot.x < posAnkle.x)
                                    {
                                        angPasoDerBal = -inclinDer;
                                        angPasoDer = 0;
                                    }
                                    else
                                    {
                                        angPasoDerBal = inclinDer;
                                        angPasoDer = 0;
                                    }
                                }
                            }
                        }
                        else if (calcaneR.Count > i && spread1.Count > (i - 1))
                        {
                            // Mirror of the left swing range for the right foot, using spread1 and
                            // the right entries to bound angPasoDerBal.
                            if (spread1[i - 1] < calcaneR[i])
                            {
                                limite = calcaneR[i];
                            }
                            else
                            {
                                indice = i;
                                while (spread1[i - 1] > calcaneR[indice])
                                {
                                    if (indice < calcaneR.Count)
                                    {
                                        indice++;
                                    }
                                }
                                limite = calcaneR[indice];
                            }

                            for (int j = spread1[i - 1]; j < limite; j++)
                            {
                                posAnkle = rep.Frames[j].getAnkleR();
                                posFoot = rep.Frames[j].getFootR();
                                dx = Math.Abs(posFoot.x - posAnkle.x);
                                dz = Math.Abs(posAnkle.z - posFoot.z);
                                inclinDer = (float)Math.Atan(dx / dz) * Mathf.Rad2Deg;
                                if (inclinDer > Math.Abs(angPasoDerBal))
                                {
                                    if (posFoot.x < posAnkle.x)
                                    {
                                        angPasoDerBal = -inclinDer;
                                    }
                                    else
                                    {
                                        angPasoDerBal = inclinDer;
                                    }
                                }
                            }

                            if (calcaneR[i - 1] < spread1[i - 1])
                            {
                                limite = spread1[i - 1];
                            }
                            else
                            {
                                indice = i;
                                while (calcaneR[i - 1] > spread1[indice - 1])
                                {
                                    if (indice < spread1.Count)
                                    {
                                        indice++;
                                    }
                                }
                                limite = spread1[indice - 1];
                            }

                            // Right range from right entry i-1 to the next spread1 frame, feeding
                            // angPasoDer.
                            for (int j = calcaneR[i - 1]; j < limite; j++)
                            {
                                posAnkle = rep.Frames[j].getAnkleR();
                                posFoot = rep.Frames[j].getFootR();
                                dx = Math.Abs(posFoot.x - posAnkle.x);
                                dz = Math.Abs(posAnkle.z - posFoot.z);
                                inclinDer = (float)Math.Atan(dx / dz) * Mathf.Rad2Deg;
                                if (inclinDer > Math.Abs(angPasoDer))
                                {
                                    if (posFoot.x < posAnkle.x)
                                    {
                                        angPasoDer = -inclinDer;
                                    }
                                    else
                                    {
                                        angPasoDer = inclinDer;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without usable spread lists, the scan runs once, at i = 1, over both
                        // feet. It starts at 10% of the frame count plus 2 and stops before the
                        // last frame. Example: 200 frames give Round(20) + 2 = 22, so frames 22 to
                        // 198 are scanned.
                        if (i < 2)
                        {
                            for (int k = (int)Math.Round(rep.Frames.Count * 0.1f) + 2; k < rep.Frames.Count - 1; k++)
                            {
                                posAnkle = rep.Frames[k].getAnkleL();
                                posFoot = rep.Frames[k].getFootL();
                                dx = Math.Abs(posFoot.x - posAnkle.x);
                                dz = Math.Abs(posAnkle.z - posFoot.z);
                                inclinIzq = (float)Math.Atan(dx / dz) * Mathf.Rad2Deg;
                                if (inclinIzq > Math.Abs(angPasoIzqBal))
                                {
                                    if (posFoot.x > posAnkle.x)
                                    {
                                        angPasoIzqBal = -inclinIzq;
                                        angPasoIzq = 0;
                                    }
                                    else
                                    {
                                        angPasoIzqBal = inclinIzq;
                                        angPasoIzq = 0;
                                    }
                                }
                                posAnkle = rep.Frames[k].getAnkleR();
                                posFoot = rep.Frames[k].getFootR();
                                dx = Math.Abs(posFoot.x - posAnkle.x);
                                dz = Math.Abs(posAnkle.z - posFoot.z);
                                inclinDer = (float)Math.Atan(dx / dz) * Mathf.Rad2Deg;
                                if (inclinDer > Math.Abs(angPasoDerBal))
                                {
                                    if (posFoot.x < posAnkle.x)
                                    {
                                        angPasoDerBal = -inclinDer;
                                        angPasoDer = 0;
                                    }
                                    else
                                    {
                                        angPasoDerBal = inclinDer;
                                        angPasoDer = 0;
                                    }
                                }
                            }

                        }
                    }
                }

                // Lengths and times are divided by their own counts. A side with a single entry
                // never adds a sample, so its totals stay 0.
                if (calcaneL.Count > 1)
                {
                    zancadaIzq /= zancadaIzqCont;
                    zancadaIzqT /= zancadaIzqCont;
                }
                if (calcaneR.Count > 1)
                {
                    zancadaDer /= zancadaDerCont;
                    zancadaDerT /= zancadaDerCont;
                }
                // Step length, step time and width share one count per side.
                if (pasoIzqCont > 0)
                {
                    pasoizq /= pasoIzqCont;
                    tiempounpasoizq /= pasoIzqCont;
                    anchoIzq /= pasoIzqCont;
                }
                if (pasoDerCont > 0)
                {
                    pasoder /= pasoDerCont;
                    tiempounpasoder /= pasoDerCont;
                    anchoDer /= pasoDerCont;
                }
                // Each combined value is the mean of both sides, or the non-zero side when one
                // side is 0. Example: 1.2 and 1.3 give 1.25; 0 and 1.3 give 1.3.
                zancada = (zancadaIzq + zancadaDer) / 2;
                zancada = zancadaIzq == 0 ? zancadaDer : zancada;
                zancada = zancadaDer == 0 ? zancadaIzq : zancada;

                zancadaT = (zancadaIzqT + zancadaDerT) / 2;
                zancadaT = zancadaIzqT == 0 ? zancadaDerT : zancadaT;
                zancadaT = zancadaDerT == 0 ? zancadaIzqT : zancadaT;

                paso = (pasoizq + pasoder) / 2;
                paso = pasoizq == 0 ? pasoder : paso;
                paso = pasoder == 0 ? pasoizq : paso;

                tiempounpaso = (tiempounpasoizq + tiempounpasoder) / 2;
                tiempounpaso = tiempounpasoizq == 0 ? tiempounpasoder : tiempounpaso;
                tiempounpaso = tiempounpasoder == 0 ? tiempounpasoizq : tiempounpaso;

                ancho = (anchoIzq + anchoDer) / 2;
                ancho = (anchoIzq == 0) ? anchoDer : ancho;
                ancho = (anchoDer == 0) ? anchoIzq : ancho;
                // cadencia is 120 divided by zancadaT, or 0 when zancadaT is 0 or NaN. Example:
                // zancadaT 1.2 gives 100.
                if (zancadaT == 0 || float.IsNaN(zancadaT))
                {
                    cadencia = 0;
                }
                else
                {
                    cadencia = 120 / zancadaT;
                }
                // velocidad = zancada / zancadaT; for example 1.2 / 1.0 = 1.2. With zancadaT 0 the
                // result is infinite, or NaN when zancada is also 0.
                velocidad = zancada / zancadaT;
                // Absolute difference between the two step lengths. Example: 0.62 and 0.55 give
                // 0.07.
                dif = (pasoder - pasoizq) > 0 ? (pasoder - pasoizq) : pasoizq - pasoder;
            }
            else
            {
                // Too few entries: nothing is computed, and every value in the table stays 0.
                UnityEngine.Debug.Log("Prueba con errores de valoración, repetir");
            }
        }
        catch (Exception)
        {
        }

        // All 34 keys are added on every path, including after an exception, and each value is a
        // boxed float that VariablesAMostrar unboxes by key.
        resultsTable.Add("velocidad", velocidad);
        resultsTable.Add("longZancada", zancada);
        resultsTable.Add("longZancadaIzq", zancadaIzq);
        resultsTable.Add("longZancadaDer", zancadaDer);
        resultsTable.Add("tZancada", zancadaT);
        resultsTable.Add("tZancadaIzq", zancadaIzqT);
        resultsTable.Add("tZancadaDer", zancadaDerT);
        resultsTable.Add("longPaso", paso);
        resultsTable.Add("longPasoIzq", pasoizq);
        resultsTable.Add("longPasoDer", pasoder);
        resultsTable.Add("tPaso", tiempounpaso);
        resultsTable.Add("tPasoIzq", tiempounpasoizq);
        resultsTable.Add("tPasoDer", tiempounpasoder);
        resultsTable.Add("anchoPaso", ancho);
        resultsTable.Add("anchoPasoIzq", anchoIzq);
        resultsTable.Add("anchoPasoDer", anchoDer);
        resultsTable.Add("cadencia", cadencia);
        resultsTable.Add("tApoyoBipodal", tApoyoBipodal);
        resultsTable.Add("tApoyoBipodalPor", tApoyoBipodalPor);

        resultsTable.Add("tOscIzq", tOscIzq);
        resultsTable.Add("tOscDer", tOscDer);
        resultsTable.Add("tOscIzqPor", tOscIzqPor);
        resultsTable.Add("tOscDerPor", tOscDerPor);
        resultsTable.Add("asimetriaSanoPar", dif);
        resultsTable.Add("angPasoDer", angPasoDer);
        resultsTable.Add("angPasoIzq", angPasoIzq);
        resultsTable.Add("angPasoDerBal", angPasoDerBal);
        resultsTable.Add("angPasoIzqBal", angPasoIzqBal);
        resultsTable.Add("tApoyoMonopodalIzq", tApoyoMonopodalIzq);
        resultsTable.Add("tApoyoMonopodalDer", tApoyoMonopodalDer);
        resultsTable.Add("tApoyoMonopodalIzqPor", tApoyoMonopodalIzqPor);
        resultsTable.Add("tApoyoMonopodalDerPor", tApoyoMonopodalDerPor);
        resultsTable.Add("tApoyoBipodal1", tApoyoBipodal1);
        resultsTable.Add("tApoyoBipodal2", tApoyoBipodal2);

        return resultsTable;

    }


    /// <summary>
    /// Builds the per-frame series. The left loop walks every frame from the first to the last left
    /// entry, and the right loop does the same with the right entries; each frame adds coordinates
    /// and angles to that side's lists. The result has 49 entries in the order of
    /// listaVariablesGrap, the summary list first. An exception stops the loops, and the catch
    /// returns the lists as they stood, with a nine-value summary instead of five.
    /// </summary>
    private List<List<float>> calculosParamCinem(List<int>[] indices, Repeticion rep)
    {
        List<float> rango = new List<float>();
        List<List<float>> results = new List<List<float>>();
        primeraVez = true;

        // Only the first two index lists are used here; the spread lists play no part.
        List<int> calcaneL = indices[0];
        List<int> calcaneR = indices[1];

        List<float> caderaIzq = new List<float>();
        List<float> caderaDer = new List<float>();
        List<float> rodillaIzq = new List<float>();
        List<float> rodillaDer = new List<float>();
        List<float> tobilloIzq = new List<float>();
        List<float> tobilloDer = new List<float>();

        List<float> caderaSagitalIzq = new List<float>();
        List<float> caderaSagitalDer = new List<float>();
        List<float> rodillaSagitalIzq = new List<float>();
        List<float> rodillaSagitalDer = new List<float>();
        List<float> tobilloSagitalIzq = new List<float>();
        List<float> tobilloSagitalDer = new List<float>();

        List<float> caderaFrontalIzq = new List<float>();
        List<float> caderaFrontalDer = new List<float>();
        List<float> rodillaFrontalIzq = new List<float>();
        List<float> rodillaFrontalDer = new List<float>();
        List<float> tobilloFrontalIzq = new List<float>();
        List<float> tobilloFrontalDer = new List<float>();

        List<float> abAdCaderaIzq = new List<float>();
        List<float> abAdCaderaDer = new List<float>();
        List<float> valVarRodillaIzq = new List<float>();
        List<float> valVarRodillaDer = new List<float>();

        List<float> caderaTransversalIzq = new List<float>();
        List<float> caderaTransversalDer = new List<float>();
        List<float> rodillaTransversalIzq = new List<float>();
        List<float> rodillaTransversalDer = new List<float>();
        List<float> tobilloTransversalIzq = new List<float>();
        List<float> tobilloTransversalDer = new List<float>();

        List<float> trunkObliquityIzq = new List<float>();
        List<float> trunkObliquityDer = new List<float>();
        List<float> trunkTiltIzq = new List<float>();
        List<float> trunkTiltDer = new List<float>();
        List<float> trunkRotationIzq = new List<float>();
        List<float> trunkRotationDer = new List<float>();
        List<float> cifosisIzq = new List<float>();
        List<float> cifosisDer = new List<float>();

        List<float> pelvicObliquityIzq = new List<float>();
        List<float> pelvicObliquityDer = new List<float>();
        List<float> pelvicTiltIzq = new List<float>();
        List<float> pelvicTiltDer = new List<float>();
        List<float> pelvicRotationIzq = new List<float>();
        List<float> pelvicRotationDer = new List<float>();

        List<float> caderaRotIzq = new List<float>();
        List<float> caderaRotDer = new List<float>();
        List<float> rodillaRotIzq = new List<float>();
        List<float> rodillaRotDer = new List<float>();

        List<float> tiempoIzq = new List<float>();
        List<float> tiempoDer = new List<float>();

        float rangoMax = 0;
        float rangoMaxDer = 0;
        float difPelvis = 0;
        float difPelvisMax = 0;
        float difPelvisMaxDer = 0;
        float abAdMaxIzq = 0;
        float abAdMaxDer = 0;
        float valVarMaxIzq = 0;
        float valVarMaxDer = 0;

        Vector3 punto1;
        Vector3 vertice;
        Vector3 punto2;
        float productoEscalar;
        float productoModulos;
        float vectorA1;
        float vectorB1;
        float vectorA2;
        float vectorB2;

        // aux is the position of the next entry to watch for. It starts at 1 because the loop
        // begins at entry 0.
        int aux = 1;
        try
        {
            // The last entry is excluded. Example: left entries [10, 50, 90] give frames 10 to 89,
            // so each left list gets 80 samples plus one 666 entry added when i reaches 50. An
            // empty list throws on calcaneL[0], and the catch returns empty series.
            for (int i = calcaneL[0]; i < calcaneL[(calcaneL.Count - 1)]; i++)
            {
                // At each later entry, a 666 entry goes into the left lists and also into
                // cifosisDer, abAdCaderaDer, valVarRodillaDer and the right transversal lists, so
                // those right lists also carry entries placed at left frames.
                if (calcaneL[aux] == i)
                {
                    caderaIzq.Add(666);
                    rodillaIzq.Add(666);
                    tobilloIzq.Add(666);
                    caderaFrontalIzq.Add(666);
                    caderaSagitalIzq.Add(666);
                    tobilloFrontalIzq.Add(666);
                    tobilloSagitalIzq.Add(666);
                    rodillaSagitalIzq.Add(666);
                    rodillaFrontalIzq.Add(666);
                    tiempoIzq.Add(666);
                    trunkObliquityIzq.Add(666);
                    trunkTiltIzq.Add(666);
                    trunkRotationIzq.Add(666);
                    pelvicObliquityIzq.Add(666);
                    pelvicTiltIzq.Add(666);
                    pelvicRotationIzq.Add(666);
                    caderaRotIzq.Add(666);
                    rodillaRotIzq.Add(666);
                    cifosisIzq.Add(666);
                    cifosisDer.Add(666);
                    abAdCaderaIzq.Add(666);
                    abAdCaderaDer.Add(666);
                    valVarRodillaIzq.Add(666);
                    valVarRodillaDer.Add(666);
                    caderaTransversalIzq.Add(666);
                    caderaTransversalDer.Add(666);
                    rodillaTransversalIzq.Add(666);
                    rodillaTransversalDer.Add(666);
                    tobilloTransversalIzq.Add(666);
                    tobilloTransversalDer.Add(666);
                    aux++;
                }
                // Coordinates go in as they stand after the filters: y is detrended, and the ankle
                // is also smoothed if it had three neighbours on each side.
                caderaIzq.Add(rep.Frames[i].hipL.y);
                rodillaIzq.Add(rep.Frames[i].kneeL.y);
                tobilloIzq.Add(rep.Frames[i].ankleL.y);
                caderaFrontalIzq.Add(rep.Frames[i].hipL.x);
                rodillaFrontalIzq.Add(rep.Frames[i].kneeL.x);
                tobilloFrontalIzq.Add(rep.Frames[i].ankleL.x);
                caderaTransversalIzq.Add(rep.Frames[i].hipL.z);
                rodillaTransversalIzq.Add(rep.Frames[i].kneeL.z);
                tobilloTransversalIzq.Add(rep.Frames[i].ankleL.z);

                // Every angle block below works the same way: two 2D vectors from vertice to
                // punto1 and to punto2 in one plane, the angle from acos(dot product / product of
                // lengths) in degrees, and a sign from a position test. Here punto2 is the spine
                // base raised to the chest's height, so the reference vector is vertical in the
                // x–y plane. Example: rise 0.5 and sideways offset 0.05 give about 5.7.
                punto1 = rep.Frames[i].getChest();
                vertice = rep.Frames[i].getSpineBase();
                punto2 = rep.Frames[i].getSpineBase();
                punto2.y = punto1.y;
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.x - vertice.x;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.x - vertice.x;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                // If either vector has zero length the product is 0, and the division gives NaN,
                // which is stored as the angle.
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                // Positive when the chest has smaller x than the spine base; the right loop
                // reverses this test.
                if (punto1.x < vertice.x)
                {
                    trunkObliquityIzq.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    trunkObliquityIzq.Add(-(float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }

                // Trunk lean in the y–z plane. punto2 is the chest moved to the spine base's z,
                // which gives a vertical reference. The value is positive when the spine base has
                // the larger z.
                punto1 = rep.Frames[i].getChest();
                vertice = rep.Frames[i].getSpineBase();
                punto2 = rep.Frames[i].getChest();
                punto2.z = vertice.z;
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (vertice.z > punto1.z)
                {
                    trunkTiltIzq.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    trunkTiltIzq.Add(-(float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }

                // Angle at spineMid between spineBase and chest in the y–z plane, reported as 180
                // minus it, so a straight line gives 0 and an angle of 170 gives 10. The sign
                // depends on whether spineMid or spineBase has the larger z.
                punto1 = rep.Frames[i].getSpineBase();
                vertice = rep.Frames[i].getSpineMid();
                punto2 = rep.Frames[i].getChest();
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (vertice.z > punto1.z)
                {
                    cifosisIzq.Add(180 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    cifosisIzq.Add(-(180 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg));
                }

                // Angle at the chest between the left upper arm and the x direction in the x–z
                // plane; punto2 takes the arm's x at the chest's z. Example: x offset 0.2 and z
                // offset 0.02 give about 5.7. The value is positive when the arm has smaller z
                // than the chest.
                punto1 = rep.Frames[i].getLeftUpperArm();
                vertice = rep.Frames[i].getChest();
                punto2 = rep.Frames[i].getChest();
                punto2.x = punto1.x;
                vectorA1 = punto1.x - vertice.x;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.x - vertice.x;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (punto1.z < vertice.z)
                {
                    trunkRotationIzq.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    trunkRotationIzq.Add(-(float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }

                // Angle at the spine base between the left hip and the x direction in the x–y
                // plane; positive when the hip is higher than the spine base.
                punto1 = rep.Frames[i].getHipL();
                vertice = rep.Frames[i].getSpineBase();
                punto2 = rep.Frames[i].getSpineBase();
                punto2.x = punto1.x;
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.x - vertice.x;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.x - vertice.x;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (punto1.y > vertice.y)
                {
                    pelvicObliquityIzq.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    pelvicObliquityIzq.Add(-(float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }

                // The same hip vector in the y–z plane, measured against the z direction; negative
                // when the spine base is higher than the hip. If hip and spine base share z, the
                // reference vector has zero length and the value is NaN.
                punto1 = rep.Frames[i].getHipL();
                vertice = rep.Frames[i].getSpineBase();
                punto2 = rep.Frames[i].getSpineBase();
                punto2.z = punto1.z;
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (vertice.y > punto1.y)
                {
                    pelvicTiltIzq.Add(-(float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    pelvicTiltIzq.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }

                // Hip vector in the x–z plane, measured against the x direction; positive when the
                // hip has smaller z than the spine base.
                punto1 = rep.Frames[i].getHipL();
                vertice = rep.Frames[i].getSpineBase();
                punto2 = rep.Frames[i].getSpineBase();
                punto2.x = punto1.x;
                vectorA1 = punto1.x - vertice.x;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.x - vertice.x;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (punto1.z < vertice.z)
                {
                    pelvicRotationIzq.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    pelvicRotationIzq.Add(-(float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }

                abAdMaxIzq = 0;
                // Angle at the hip between the thigh and the vertical in the x–y plane, with
                // punto1 the hip lowered to the knee's height. Positive when the knee has smaller
                // x than the hip; the right loop reverses the test.
                punto1 = rep.Frames[i].getHipL();
                vertice = rep.Frames[i].getHipL();
                punto2 = rep.Frames[i].getKneeL();
                punto1.y = punto2.y;
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.x - vertice.x;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.x - vertice.x;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (punto2.x < vertice.x)
                {
                    abAdCaderaIzq.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    abAdCaderaIzq.Add(-(float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }

                // Angle at the hip between spineMid and knee in the y–z plane, reported as 180
                // minus it, so a straight trunk-to-thigh line gives 0. The value is positive when
                // the hip has larger z than the knee.
                punto1 = rep.Frames[i].getSpineMid();
                vertice = rep.Frames[i].getHipL();
                punto2 = rep.Frames[i].getKneeL();
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (vertice.z > punto2.z)
                {
                    caderaSagitalIzq.Add(180 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    caderaSagitalIzq.Add(-(180 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg));
                }

                // Thigh direction against the z axis in the x–z plane, with punto1 taken at the
                // knee's z. No sign is applied, so the value is never negative. Example: x offset
                // 0.02 and z offset 0.2 give about 5.7.
                punto1 = rep.Frames[i].getHipL();
                vertice = rep.Frames[i].getHipL();
                punto2 = rep.Frames[i].getKneeL();
                punto1.z = punto2.z;
                vectorA1 = punto1.x - vertice.x;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.x - vertice.x;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                caderaRotIzq.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);

                valVarMaxDer = 0;
                // Angle at the knee between hip and ankle in the x–y plane, reported as 180 minus
                // it, so a straight leg gives 0. The value is positive when the knee has larger x
                // than the hip.
                punto1 = rep.Frames[i].getHipL();
                vertice = rep.Frames[i].getKneeL();
                punto2 = rep.Frames[i].getAnkleL();
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.x - vertice.x;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.x - vertice.x;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (vertice.x > punto1.x)
                {
                    valVarRodillaIzq.Add(180 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    valVarRodillaIzq.Add(-(180 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg));
                }

                // The same three joints in the y–z plane, without a sign: a straight leg gives 0,
                // and an angle of 120 at the knee gives 60.
                punto1 = rep.Frames[i].getHipL();
                vertice = rep.Frames[i].getKneeL();
                punto2 = rep.Frames[i].getAnkleL();
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                rodillaSagitalIzq.Add(180 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);

                // Shank direction against the z axis in the x–z plane, with punto1 the ankle moved
                // to the knee's x. Positive when the ankle has smaller x than the knee.
                punto1 = rep.Frames[i].getAnkleL();
                vertice = rep.Frames[i].getKneeL();
                punto2 = rep.Frames[i].getAnkleL();
                punto1.x = vertice.x;
                vectorA1 = punto1.x - vertice.x;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.x - vertice.x;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (punto2.x < vertice.x)
                {
                    rodillaRotIzq.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    rodillaRotIzq.Add(-(float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }

                // Angle at the ankle between knee and foot in the y–z plane, reported as 90 minus
                // it, so a right angle gives 0. Example: 100 gives -10, which the sign test below
                // flips to 10 when the ankle is higher than the foot.
                punto1 = rep.Frames[i].getKneeL();
                vertice = rep.Frames[i].getAnkleL();
                punto2 = rep.Frames[i].getFootL();
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (vertice.y > punto2.y)
                {
                    tobilloSagitalIzq.Add(-(90 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg));
                }
                else
                {
                    tobilloSagitalIzq.Add(90 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                // rangoMax is the largest left hip y over the loop. It starts at 0, so it stays 0
                // if every value is at or below 0.
                if (rep.Frames[i].hipL.y > rangoMax)
                {
                    rangoMax = rep.Frames[i].hipL.y;
                }
                // Lateral hip separation |hipL.x - hipR.x| for this frame; difPelvisMax keeps the
                // largest.
                difPelvis = rep.Frames[i].hipL.x - rep.Frames[i].hipR.x;
                difPelvis = difPelvis > 0 ? difPelvis : -difPelvis;
                difPelvisMax = difPelvis > difPelvisMax ? difPelvis : difPelvisMax;
                // tiempoIzq gets the same 666 entries and one time per frame, so it matches
                // caderaIzq entry for entry.
                tiempoIzq.Add(rep.Frames[i].t);
            }
            // aux is reset so the right loop watches the right entries from position 1.
            aux = 1;
            // Mirror of the left loop for the right side, using the right upper arm and right
            // joints. The sign tests for trunk obliquity, hip abduction, knee alignment in x–y and
            // knee rotation are reversed.
            for (int j = calcaneR[0]; j < calcaneR[(calcaneR.Count - 1)]; j++)
            {
                // At right entries, the 666 entry also goes into the left abAdCadera,
                // valVarRodilla and transversal lists, while cifosisDer gets none here.
                if (calcaneR[aux] == j)
                {
                    caderaDer.Add(666);
                    rodillaDer.Add(666);
                    tobilloDer.Add(666);
                    caderaFrontalDer.Add(666);
                    caderaSagitalDer.Add(666);
                    tobilloFrontalDer.Add(666);
                    tobilloSagitalDer.Add(666);
                    rodillaSagitalDer.Add(666);
                    rodillaFrontalDer.Add(666);
                    rodillaRotDer.Add(666);
                    caderaRotDer.Add(666);
                    pelvicRotationDer.Add(666);
                    pelvicTiltDer.Add(666);
                    pelvicObliquityDer.Add(666);
                    trunkRotationDer.Add(666);
                    trunkTiltDer.Add(666);
                    trunkObliquityDer.Add(666);
                    tiempoDer.Add(666);
                    abAdCaderaIzq.Add(666);
                    abAdCaderaDer.Add(666);
                    valVarRodillaIzq.Add(666);
                    valVarRodillaDer.Add(666);
                    caderaTransversalIzq.Add(666);
                    caderaTransversalDer.Add(666);
                    rodillaTransversalIzq.Add(666);
                    rodillaTransversalDer.Add(666);
                    tobilloTransversalIzq.Add(666);
                    tobilloTransversalDer.Add(666);
                    aux++;
                }
                caderaDer.Add(rep.Frames[j].hipR.y);
                rodillaDer.Add(rep.Frames[j].kneeR.y);
                tobilloDer.Add(rep.Frames[j].ankleR.y);
                caderaFrontalDer.Add(rep.Frames[j].hipR.x);
                rodillaFrontalDer.Add(rep.Frames[j].kneeR.x);
                tobilloFrontalDer.Add(rep.Frames[j].ankleR.x);
                caderaTransversalDer.Add(rep.Frames[j].hipR.z);
                rodillaTransversalDer.Add(rep.Frames[j].kneeR.z);
                tobilloTransversalDer.Add(rep.Frames[j].ankleR.z);

                punto1 = rep.Frames[j].getChest();
                vertice = rep.Frames[j].getSpineBase();
                punto2 = rep.Frames[j].getSpineBase();
                punto2.y = punto1.y;
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.x - vertice.x;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.x - vertice.x;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (punto1.x > vertice.x)
                {
                    trunkObliquityDer.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    trunkObliquityDer.Add(-(float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }

                punto1 = rep.Frames[j].getChest();
                vertice = rep.Frames[j].getSpineBase();
                punto2 = rep.Frames[j].getChest();
                punto2.z = vertice.z;
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (vertice.z > punto1.z)
                {
                    trunkTiltDer.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    trunkTiltDer.Add(-(float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }

                punto1 = rep.Frames[j].getSpineBase();
                vertice = rep.Frames[j].getSpineMid();
                punto2 = rep.Frames[j].getChest();
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (vertice.z > punto1.z)
                {
                    cifosisDer.Add(180 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    cifosisDer.Add(-(180 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg));
                }

                punto1 = rep.Frames[j].getRightUpperArm();
                vertice = rep.Frames[j].getChest();
                punto2 = rep.Frames[j].getChest();
                punto2.x = punto1.x;
                vectorA1 = punto1.x - vertice.x;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.x - vertice.x;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (punto1.z < vertice.z)
                {
                    trunkRotationDer.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    trunkRotationDer.Add(-(float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }

                punto1 = rep.Frames[j].getHipR();
                vertice = rep.Frames[j].getSpineBase();
                punto2 = rep.Frames[j].getSpineBase();
                punto2.x = punto1.x;
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.x - vertice.x;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.x - vertice.x;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (punto1.y > vertice.y)
                {
                    pelvicObliquityDer.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    pelvicObliquityDer.Add(-(float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }

                punto1 = rep.Frames[j].getHipR();
                vertice = rep.Frames[j].getSpineBase();
                punto2 = rep.Frames[j].getSpineBase();
                punto2.z = punto1.z;
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (vertice.y > punto1.y)
                {
                    pelvicTiltDer.Add(-(float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    pelvicTiltDer.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }

                punto1 = rep.Frames[j].getHipR();
                vertice = rep.Frames[j].getSpineBase();
                punto2 = rep.Frames[j].getSpineBase();
                punto2.x = punto1.x;
                vectorA1 = punto1.x - vertice.x;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.x - vertice.x;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (punto1.z < vertice.z)
                {
                    pelvicRotationDer.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    pelvicRotationDer.Add(-(float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }

                abAdMaxDer = 0;
                punto1 = rep.Frames[j].getHipR();
                vertice = rep.Frames[j].getHipR();
                punto2 = rep.Frames[j].getKneeR();
                punto1.y = punto2.y;
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.x - vertice.x;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.x - vertice.x;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (punto2.x > vertice.x)
                {
                    abAdCaderaDer.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    abAdCaderaDer.Add(-(float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }

                punto1 = rep.Frames[j].getSpineMid();
                vertice = rep.Frames[j].getHipR();
                punto2 = rep.Frames[j].getKneeR();
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (vertice.z > punto2.z)
                {
                    caderaSagitalDer.Add(180 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    caderaSagitalDer.Add(-(180 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg));
                }

                punto1 = rep.Frames[j].getHipR();
                vertice = rep.Frames[j].getHipR();
                punto2 = rep.Frames[j].getKneeR();
                punto1.z = punto2.z;
                vectorA1 = punto1.x - vertice.x;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.x - vertice.x;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                caderaRotDer.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);

                valVarMaxDer = 0;
                punto1 = rep.Frames[j].getHipR();
                vertice = rep.Frames[j].getKneeR();
                punto2 = rep.Frames[j].getAnkleR();
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.x - vertice.x;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.x - vertice.x;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (vertice.x < punto1.x)
                {
                    valVarRodillaDer.Add(180 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    valVarRodillaDer.Add(-(180 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg));
                }

                punto1 = rep.Frames[j].getHipR();
                vertice = rep.Frames[j].getKneeR();
                punto2 = rep.Frames[j].getAnkleR();
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                rodillaSagitalDer.Add(180 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);

                punto1 = rep.Frames[j].getAnkleR();
                vertice = rep.Frames[j].getKneeR();
                punto2 = rep.Frames[j].getAnkleR();
                punto1.x = vertice.x;
                vectorA1 = punto1.x - vertice.x;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.x - vertice.x;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (punto2.x > vertice.x)
                {
                    rodillaRotDer.Add((float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                else
                {
                    rodillaRotDer.Add(-(float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }

                punto1 = rep.Frames[j].getKneeR();
                vertice = rep.Frames[j].getAnkleR();
                punto2 = rep.Frames[j].getFootR();
                vectorA1 = punto1.y - vertice.y;
                vectorA2 = punto1.z - vertice.z;
                vectorB1 = punto2.y - vertice.y;
                vectorB2 = punto2.z - vertice.z;
                productoEscalar = vectorA2 * vectorB2 + vectorA1 * vectorB1;
                productoModulos = (float)Math.Sqrt(Math.Pow(vectorA1, 2) + Math.Pow(vectorA2, 2)) * (float)Math.Sqrt(Math.Pow(vectorB1, 2) + Math.Pow(vectorB2, 2));
                if (vertice.y > punto2.y)
                {
                    tobilloSagitalDer.Add(-(90 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg));
                }
                else
                {
                    tobilloSagitalDer.Add(90 - (float)Math.Acos(productoEscalar / productoModulos) * Mathf.Rad2Deg);
                }
                if (rep.Frames[j].hipR.y > rangoMaxDer)
                {
                    rangoMaxDer = rep.Frames[j].hipR.y;
                }
                difPelvis = rep.Frames[j].hipL.x - rep.Frames[j].hipR.x;
                difPelvis = difPelvis > 0 ? difPelvis : -difPelvis;
                difPelvisMaxDer = difPelvis > difPelvisMaxDer ? difPelvis : difPelvisMaxDer;
                tiempoDer.Add(rep.Frames[j].t);
            }
            // rango holds the two hip-height maxima, then difPelvis as the last right-loop frame
            // left it, then the two separation maxima.
            rango.Add(rangoMax);
            rango.Add(rangoMaxDer);
            rango.Add(difPelvis);
            rango.Add(difPelvisMax);
            rango.Add(difPelvisMaxDer);
            // The add order below must match listaVariablesGrap, which names each list by
            // position.
            results.Add(rango);
            results.Add(caderaIzq);
            results.Add(caderaDer);
            results.Add(rodillaIzq);
            results.Add(rodillaDer);
            results.Add(tobilloIzq);
            results.Add(tobilloDer);
            results.Add(caderaSagitalIzq);
            results.Add(caderaSagitalDer);
            results.Add(rodillaSagitalIzq);
            results.Add(rodillaSagitalDer);
            results.Add(tobilloSagitalIzq);
            results.Add(tobilloSagitalDer);
            results.Add(caderaFrontalIzq);
            results.Add(caderaFrontalDer);
            results.Add(rodillaFrontalIzq);
            results.Add(rodillaFrontalDer);
            results.Add(tobilloFrontalIzq);
            results.Add(tobilloFrontalDer);
            results.Add(tiempoIzq);
            results.Add(tiempoDer);
            results.Add(abAdCaderaIzq);
            results.Add(abAdCaderaDer);
            results.Add(valVarRodillaIzq);
            results.Add(valVarRodillaDer);
            results.Add(caderaTransversalIzq);
            results.Add(caderaTransversalDer);
            results.Add(rodillaTransversalIzq);
            results.Add(rodillaTransversalDer);
            results.Add(tobilloTransversalIzq);
            results.Add(tobilloTransversalDer);
            results.Add(trunkObliquityIzq);
            results.Add(trunkObliquityDer);
            results.Add(trunkTiltIzq);
            results.Add(trunkTiltDer);
            results.Add(trunkRotationIzq);
            results.Add(trunkRotationDer);
            results.Add(pelvicObliquityIzq);
            results.Add(pelvicObliquityDer);
            results.Add(pelvicTiltIzq);
            results.Add(pelvicTiltDer);
            results.Add(pelvicRotationIzq);
            results.Add(pelvicRotationDer);
            results.Add(caderaRotIzq);
            results.Add(caderaRotDer);
            results.Add(rodillaRotIzq);
            results.Add(rodillaRotDer);
            results.Add(cifosisIzq);
            results.Add(cifosisDer);
        }
        catch (Exception)
        {
            // On an exception the summary gets four more values, and the series hold whatever was
            // added before the throw. The list still has 49 entries, which Process relies on.
            rango.Add(rangoMax);
            rango.Add(rangoMaxDer);
            rango.Add(difPelvis);
            rango.Add(difPelvisMax);
            rango.Add(difPelvisMaxDer);
            rango.Add(abAdMaxIzq);
            rango.Add(abAdMaxDer);
            rango.Add(valVarMaxIzq);
            rango.Add(valVarMaxDer);
            results.Add(rango);
            results.Add(caderaIzq);
            results.Add(caderaDer);
            results.Add(rodillaIzq);
            results.Add(rodillaDer);
            results.Add(tobilloIzq);
            results.Add(tobilloDer);
            results.Add(caderaSagitalIzq);
            results.Add(caderaSagitalDer);
            results.Add(rodillaSagitalIzq);
            results.Add(rodillaSagitalDer);
            results.Add(tobilloSagitalIzq);
            results.Add(tobilloSagitalDer);
            results.Add(caderaFrontalIzq);
            results.Add(caderaFrontalDer);
            results.Add(rodillaFrontalIzq);
            results.Add(rodillaFrontalDer);
            results.Add(tobilloFrontalIzq);
            results.Add(tobilloFrontalDer);
            results.Add(tiempoIzq);
            results.Add(tiempoDer);
            results.Add(abAdCaderaIzq);
            results.Add(abAdCaderaDer);
            results.Add(valVarRodillaIzq);
            results.Add(valVarRodillaDer);
            results.Add(caderaTransversalIzq);
            results.Add(caderaTransversalDer);
            results.Add(rodillaTransversalIzq);
            results.Add(rodillaTransversalDer);
            results.Add(tobilloTransversalIzq);
            results.Add(tobilloTransversalDer);
            results.Add(trunkObliquityIzq);
            results.Add(trunkObliquityDer);
            results.Add(trunkTiltIzq);
            results.Add(trunkTiltDer);
            results.Add(trunkRotationIzq);
            results.Add(trunkRotationDer);
            results.Add(pelvicObliquityIzq);
            results.Add(pelvicObliquityDer);
            results.Add(pelvicTiltIzq);
            results.Add(pelvicTiltDer);
            results.Add(pelvicRotationIzq);
            results.Add(pelvicRotationDer);
            results.Add(caderaRotIzq);
            results.Add(caderaRotDer);
            results.Add(rodillaRotIzq);
            results.Add(rodillaRotDer);
            results.Add(cifosisIzq);
            results.Add(cifosisDer);
        }

        return results;
    }
    #endregion
}
