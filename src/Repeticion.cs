/*
 * Holds the frames of one recording and derives gait events from them. gait_Velocity and
 * gait_Sacrum each scan the left foot and then the right, comparing ankle and foot depth (z) with
 * pelvis depth frame by frame. Each returns four index lists: left heel strikes, right heel
 * strikes, left toe-offs and right toe-offs. gait_Velocity also writes the series it built to one
 * text file per foot. ToString gives one frame per line, and the min/max helpers scan left-hip
 * height.
 */
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using UnityEngine;
using System.IO;

public class Repeticion
{
    /// <summary>
    /// Shared with the caller rather than copied, so later changes to that list show here.
    /// </summary>
    public List<Frame> Frames;

    public Repeticion(List<Frame> _Frames) {
        this.Frames = _Frames;
    }

    /// <summary>
    /// Time from the first to the last frame and needs at least one frame; for example, times 2.0
    /// and 5.5 give 3.5.
    /// </summary>
    public float timeRep() {
        return this.Frames[this.Frames.Count - 1].getT() - this.Frames[0].getT();
    }

    public int Count() {
        return Frames.Count;
    }

    /// <summary>
    /// Each frame's own text followed by a newline; an empty list gives an empty string.
    /// </summary>
    public override string ToString () {
        string ret = "";
        for (int i = 0; i < Frames.Count; i++) {
            ret += Frames[i].ToString() + "\n";
        }
        return ret;
    }

    /// <summary>
    /// Returns (frame index, height) of the lowest left-hip y. The search starts at 100, so if no
    /// frame is below 100 the result is (0, 100); ties keep the first frame.
    /// </summary>
    public Vector2 MinimoY() {
        float puntoY;
        float yMinima = 100f;
        int puntoMinimo = 0;
        for (int i = 0; i < Frames.Count; i++) {
            puntoY = Frames[i].getHipL().y;
            if (puntoY < yMinima) {
                yMinima = puntoY;
                puntoMinimo = i;
            }
        }
        return new Vector2(puntoMinimo, yMinima);
    }

    /// <summary>
    /// Mirror of MinimoY with a start of 0, so if every y is 0 or below the result is (0, 0).
    /// </summary>
    public Vector2 MaximoY()
    {
        float puntoY;
        float yMaxima = 0f;
        int puntoMaximo = 0;
        for (int i = 0; i < Frames.Count; i++)
        {
            puntoY = Frames[i].getHipL().y;
            if (puntoY > yMaxima)
            {
                yMaxima = puntoY;
                puntoMaximo = i;
            }
        }
        return new Vector2(puntoMaximo, yMaxima);
    }

    public List<int>[] gait_Velocity() {

        // Thresholds on the ankle's z drop per second: a heel strike needs it below umbral1, a
        // toe-off needs it above umbral2.
        float umbral1 = .2f, umbral2 = .2f;

        // Slots 0 and 1 take left and right heel strikes, slots 2 and 3 take left and right
        // toe-offs.
        List<int>[] retindex = { new List<int>(), new List<int>(), new List<int>(), new List<int>() };

        for (int foot = 0; foot < 2; foot++)
        {
            List<float> anklePointZ = new List<float>();
            List<float> ankleOtherPointZ = new List<float>();
            List<float> footPointZ = new List<float>();
            List<float> anklePointY = new List<float>();
            List<float> spineBasePointZ = new List<float>();
            List<float> times = new List<float>();
            List<int> heelStrike = new List<int>();
            List<int> toeOff = new List<int>();

            // estadoRecuperacion stays at 100 until a heel strike sets it to 0, so no toe-off is
            // found before the first heel strike; tocado starts true so the first heel strike can
            // fire at once.
            int estadoRecuperacion = 100, count = 0;
            bool tocado = true;

            for (int i = 0; i < Frames.Count; i++)
            {
                if (foot == 0)
                {
                    anklePointZ.Add(Frames[i].getAnkleL().z);
                    ankleOtherPointZ.Add(Frames[i].getAnkleR().z);
                    anklePointY.Add(Frames[i].getAnkleL().y);
                    footPointZ.Add(Frames[i].getFootL().z);
                }
                else {
                    anklePointZ.Add(Frames[i].getAnkleR().z);
                    ankleOtherPointZ.Add(Frames[i].getAnkleL().z);
                    anklePointY.Add(Frames[i].getAnkleR().y);
                    footPointZ.Add(Frames[i].getFootR().z);
                }
                spineBasePointZ.Add(Frames[i].getSpineBase().z);
                times.Add(Frames[i].t);

                // The first frames only fill the series, so i - 1 is always valid from here on.
                if (i > 2) {

                    // Four consecutive frames with ankle z above pelvis z re-arm heel-strike
                    // detection; any other frame resets the run.
                    if (spineBasePointZ[i] < anklePointZ[i]) {
                        count++;
                        if (count > 3) {
                            tocado = true;
                            count = 0;
                        }
                    }
                    else
                    {
                        count = 0;
                    }

                    // Heel strike: ankle z is below the pelvis and the other ankle, and z falls
                    // slower than umbral1. A drop of 0.02 over 0.033 s is about 0.6 per second and
                    // does not qualify, while a rising z always does.
                    if (spineBasePointZ[i] > anklePointZ[i] && ankleOtherPointZ[i] > anklePointZ[i]
                        && ((anklePointZ[i - 1] - anklePointZ[i]) / (times[i] - times[i - 1]) < umbral1)) {

                            if (tocado) {
                                heelStrike.Add(i);
                                tocado = false;
                                estadoRecuperacion = 0;
                            }
                    }

                    // Toe-off: ankle z is above the pelvis and the other ankle while dropping
                    // faster than umbral2. estadoRecuperacion goes from 0 to 1, so only the first
                    // match after each heel strike counts.
                    if (estadoRecuperacion < 1 && spineBasePointZ[i] < anklePointZ[i] && ankleOtherPointZ[i] < anklePointZ[i]
                        && ((anklePointZ[i - 1] - anklePointZ[i]) / (times[i] - times[i - 1]) > umbral2))
                    {
                        estadoRecuperacion++;
                       
                        if (estadoRecuperacion == 1)
                        {
                            // Keeps at most one toe-off per heel strike, so toeOff never
                            // outnumbers heelStrike.
                            if (heelStrike.Count > toeOff.Count)
                            {
                                toeOff.Add(i);
                            }
                        }
                    }
                }
            }

            if (foot == 0)
            {
                retindex[0] = heelStrike;
                retindex[2] = toeOff;
            }
            else {
                retindex[1] = heelStrike;
                retindex[3] = toeOff;
            }

            // One file per foot, 0 for left and 1 for right, is rewritten on every call; it has
            // one semicolon-joined series per line.
            string doc = "C:/SELDELOR/" + foot + "_datos.txt";
            Directory.CreateDirectory("C:/SELDELOR");

            if (File.Exists(doc))
            {
                File.Delete(doc);
            }

            using (StreamWriter sw = File.CreateText(doc))
            {
                sw.WriteLine(Plot(anklePointZ));
                sw.WriteLine(Plot(ankleOtherPointZ));
                sw.WriteLine(Plot(anklePointY));
                sw.WriteLine(Plot(footPointZ));
                sw.WriteLine(Plot(spineBasePointZ));
                sw.WriteLine(Plot(times));
            }

        }

        // Logs each index list in the form "indice n: a;b;".
        for (int i = 0; i < retindex.Length; i++) {
            string toprint = "indice " + i + ": ";
            for (int j = 0; j < retindex[i].Count; j++) {
                toprint += retindex[i][j] + ";";
            }
            Debug.Log(toprint);
        }

        return retindex;
    }

    public List<int>[] gait_Sacrum() {

        // Running maxima start at -100 so that any absolute distance replaces them; they are reset
        // again for each foot.
        float dif = 0, difMaxHeelStrike = -100, difMaxToeOff = -100;
        int indexHeelStrike = 0, indexToeOff = 0;
        List<int>[] retindex = new List<int>[4];

        for (int foot = 0; foot < 2; foot++) {
            List<float> anklePointZ = new List<float>();
            List<float> footPointZ = new List<float>();

            List<float> anklePointY = new List<float>();
            List<float> footPointY = new List<float>();

            List<float> spineBasePointZ = new List<float>();

            List<int> heelStrike = new List<int>();
            List<int> takeOff = new List<int>();
            difMaxHeelStrike = -100;
            difMaxToeOff = -100;


            for (int i = 0; i < Frames.Count; i++) {

                if (foot == 0) {
                    anklePointZ.Add(Frames[i].getAnkleL().z);
                    footPointZ.Add(Frames[i].getFootL().z);

                    anklePointY.Add(Frames[i].getAnkleL().y);
                    footPointY.Add(Frames[i].getFootL().y);
                }
                else
                {
                    anklePointZ.Add(Frames[i].getAnkleR().z);
                    footPointZ.Add(Frames[i].getFootR().z);

                    anklePointY.Add(Frames[i].getAnkleR().y);
                    footPointY.Add(Frames[i].getFootR().y);
                }
                spineBasePointZ.Add(Frames[i].getSpineBase().z);


                if (i > 2) {

                    // Phase where ankle and foot z both exceed pelvis z: any pending heel-strike
                    // candidate is recorded first, then the farthest ankle frame becomes the
                    // toe-off candidate.
                    if (spineBasePointZ[i] < anklePointZ[i] && spineBasePointZ[i] < footPointZ[i])
                    {


                        // A positive maximum means the opposite phase ran since the last flush, so
                        // its farthest frame is recorded once and the maximum is reset.
                        if (difMaxHeelStrike > 0)
                        {
                            heelStrike.Add(indexHeelStrike);
                            difMaxHeelStrike = -100;
                        }

                        dif = Math.Abs(anklePointZ[i] - spineBasePointZ[i]);
                        if (dif > difMaxToeOff) {
                            difMaxToeOff = dif;
                            indexToeOff = i;
                        }

                    }

                    // Opposite phase: it records the pending toe-off candidate, then tracks the
                    // farthest ankle frame as the heel-strike candidate.
                    if (spineBasePointZ[i] > anklePointZ[i] && spineBasePointZ[i] > footPointZ[i])
                    {


                        if (difMaxToeOff > 0)
                        {
                            // Toe-offs are added only while heel strikes outnumber them, so a
                            // toe-off before the first heel strike is dropped.
                            if (heelStrike.Count > takeOff.Count)
                            {
                                takeOff.Add(indexToeOff);
                            }
                            difMaxToeOff = -100;
                        }

                        dif = Math.Abs(anklePointZ[i] - spineBasePointZ[i]);
                        if (dif > difMaxHeelStrike)
                        {
                            difMaxHeelStrike = dif;
                            indexHeelStrike = i;
                        }

                        if (footPointY[i] <= anklePointY[i])
                        {
                            indexToeOff = i;
                        }

                    }
                }

            }
            // Candidates still pending on the last frame are never recorded, so a phase that is
            // open when the recording ends adds no event.
            if (foot == 0)
            {
                retindex[0] = heelStrike;
                retindex[2] = takeOff;
            }
            else
            {
                retindex[1] = heelStrike;
                retindex[3] = takeOff;
            }
        }
        return retindex;
    }

    /// <summary>
    /// Appends ';' after every value, including the last, in the current culture's number format.
    /// </summary>
    private string Plot(List<float> valores) {
        string ret = "";
        for (int i = 0; i < valores.Count; i++) {
            ret += valores[i] + ";";
        }
        return ret;
    }
}
