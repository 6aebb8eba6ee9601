/*
 * Runs a gait session from the search screen through recording, confirmation, removal and the
 * repetition chart. It also tests the analysis and averaging classes directly on frames and
 * results built in memory. StartSession leaves the app on the between-exercises scene. Each Record
 * call or F5 press adds a repetition to the first exercise's result list in the settings
 * singleton, which the helpers here read. Database effects are checked with TestPlayer.Scalar
 * counts. The last four tests call MarchAnalysis and Exercise.Average without clicking through any
 * screen.
 */
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using ChartUtil;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>A session started from the search screen, a recorded walk, and the review of each repetition.</summary>
    public class RecordingTests
    {
        /// <summary>
        /// The repetitions of exercise 0, the only exercise a session enables, in recording order.
        /// </summary>
        static List<ResultsGait> Repetitions() { return Game_settings.game_Settings.gs_exercise_results[0].resultRepetitionList; }

        static string[] Values(string panel)
        {
            // Texts of every TMP_Text under the panel except the one named Title, in hierarchy
            // order, so index 0 is the first value shown.
            return GameObject.Find(panel).GetComponentsInChildren<TMP_Text>().Where(t => t.name != "Title").Select(t => t.text).ToArray();
        }

        [Fact]
        public void NextOnTheSearchScreenStartsASession()
        {
            using (var p = new TestPlayer())
            {
                // Next on the search screen opens an unfinished session for the active patient and
                // enables only exercise 0. No repetition exists yet, so LastRepetition is absent.
                p.StartSession();
                Assert.Equal("S5ResultadosEntreEjercicios", SceneManager.GetActiveScene().name);
                Game_settings gs = Game_settings.game_Settings;
                Assert.Equal(1L, TestPlayer.Scalar("SELECT count(*) FROM Session WHERE finished = 0 AND idSession = " + gs.session + " AND idPatient = " + gs.patientActive.idPatient));
                Assert.Equal(0, gs.gs_id_exercise);
                Assert.Equal(new[] { true }, gs.ejerciciosActivados);
                Assert.Null(GameObject.Find("LastRepetition"));
            }
        }

        [Fact]
        public void ARecordedWalkIsAnalysedIntoValuesAndCurves()
        {
            using (var p = new TestPlayer())
            {
                p.StartSession();
                // Record returns the controller that captured the walk. After the analysis it has
                // left Running, and the between-exercises scene is active again.
                MarchController march = p.Record();

                Assert.Equal("S5ResultadosEntreEjercicios", SceneManager.GetActiveScene().name);
                Assert.NotEqual(MarchController.ExerciseState.Running, march.currentState);
                ResultsGait walk = Repetitions().Single();
                // Each repetition holds 28 scalar results and 49 kinematic curves. Indices 0, 1
                // and 16 are checked against ranges expected for the sample walk.
                Assert.Equal(28, walk.resultsList.Count);
                Assert.InRange(walk.resultsList[0], 0.9f, 1.1f);     // speed, m/s
                Assert.InRange(walk.resultsList[1], 1.1f, 1.3f);     // stride length, m
                Assert.InRange(walk.resultsList[16], 90f, 110f);     // cadence, steps/min
                Assert.Equal(Game_settings.game_Settings.session, walk.session);
                Assert.Equal(49, walk.resultsParamCinem.Count);
                float[] hip = walk.resultsParamCinem.First(c => c.name == "caderaSagitalCinematicIzq").values;
                // A curve may contain 666 at some positions; more than 60 other samples must
                // remain, and the comparisons below use only those.
                Assert.Contains(666f, hip);
                Assert.True(hip.Count(v => v != 666f) > 60);
                float[] Curve(string name) { return walk.resultsParamCinem.First(c => c.name == name).values.Where(v => v != 666f).ToArray(); }
                // Every remaining sample of the left transverse knee curve must equal the z
                // coordinate of the left knee in some recorded frame.
                Assert.All(Curve("rodillaTransversalCinematicIzq"), z => Assert.Contains(z, march.frameList.Select(f => f.kneeL.z)));
                // The left and right kyphosis curves must differ, so the right side is not a copy
                // of the left.
                Assert.NotEqual(Curve("cifosisIzq"), Curve("cifosisDer"));
                // The walk is symmetric about x = 0, and so is its centre of mass.
                Assert.All(march.frameList, f => Assert.Equal(0f, f.CoM.x, 4));
                // The stored camera data holds one line per captured row, between 120 and 140 for
                // this walk.
                Assert.InRange(walk.cameraData.Split('\n').Length, 120, 140);
                Assert.Equal(walk.resultsList[0].ToString("0.00"), Values("VariablesPanelRep")[0]);
                // Carriage returns are stripped so the check holds whatever line ending was
                // printed. The printed speed uses F2, the same two decimals as the panel.
                Assert.Contains("Speed (m/s): " + walk.resultsList[0].ToString("F2") + "\nStride length (m): ", p.Output.ToString().Replace("\r", ""));
            }
        }

        [Fact]
        public void AWalkTwoStridesLongerHasTheSameSwingAndDoubleSupportTimes()
        {
            using (var p = new TestPlayer())
            {
                // The walk repeats every 36 rows (1.2 s), 1.2 m closer to the camera.
                string[] rows = File.ReadAllLines(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "walk.csv"));
                // Header names decide which columns move: column 0 is time, and names ending in
                // ".z" are depths.
                string[] header = rows[0].Split(',');
                List<string> longer = rows.ToList();
                // Each new row copies the row 36 back, adds 1.2 to its time and subtracts 1.2 from
                // every z. The source may itself be a copy, so shifts accumulate: a copy of an
                // original row gets +1.2 s, and the copy of that copy 36 rows later gets +2.4 s
                // and 2.4 m less depth. 72 rows add two periods.
                for (int k = 0; k < 72; k++)
                    longer.Add(string.Join(",", longer[longer.Count - 36].Split(',').Select((cell, i) =>
                        (double.Parse(cell, CultureInfo.InvariantCulture) + (i == 0 ? 1.2 : header[i].EndsWith(".z") ? -1.2 : 0)).ToString(CultureInfo.InvariantCulture))));
                // Written to the working folder, then passed to Record by its full path.
                File.WriteAllLines("longer.csv", longer);

                p.StartSession();
                p.Record();
                // This second recording becomes repetition 1, and the default walk stays
                // repetition 0.
                p.Record(Path.GetFullPath("longer.csv"), 6.4);

                List<float> walk = Repetitions()[0].resultsList, longerWalk = Repetitions()[1].resultsList;
                // Each timing must match within 0.04 s, since adding two identical strides should
                // not change per-stride timings.
                foreach (int i in new[] { 17, 19, 20 })   // double support, left and right swing (s)
                    Assert.InRange(longerWalk[i], walk[i] - 0.04f, walk[i] + 0.04f);
            }
        }

        [Fact]
        public void ConfirmStoresTheRepetitionAndFinishesTheSession()
        {
            using (var p = new TestPlayer())
            {
                p.StartSession();
                p.Record();
                // Before confirming, Continue is disabled and every value in the averages panel is
                // blank.
                Assert.False(TestPlayer.Find<Button>("bContinue").interactable);
                Assert.All(Values("VariablesPanel"), v => Assert.Equal("", v));

                // Confirm stores the repetition as a Result row, finishes the session and fills
                // the panel with the average. For one repetition the average equals its own value.
                p.Run("click bConfirm");

                Assert.True(TestPlayer.Find<Button>("bContinue").interactable);
                Assert.Equal(Repetitions()[0].resultsList[0].ToString("0.00"), Values("VariablesPanel")[0]);
                Assert.Equal(1L, TestPlayer.Scalar("SELECT count(*) FROM Result"));
                Assert.Equal(1L, TestPlayer.Scalar("SELECT count(*) FROM Session WHERE finished = 1"));
                // The finished session is now listed for the patient.
                Assert.Single(SResultados.getListSession(Game_settings.game_Settings.patientActive.idPatient));

                p.Run("click bContinue");
                Assert.Equal("S6Resultados", SceneManager.GetActiveScene().name);
                // Shown again with no new repetition, the average counts the confirmed one.
                p.Run("load S5ResultadosEntreEjercicios");
                Assert.Equal(Repetitions()[0].resultsList[0].ToString("0.00"), Values("VariablesPanel")[0]);
            }
        }

        [Fact]
        public void RemoveDropsTheLastRepetitionAndSkipDeletesTheStoredOnes()
        {
            using (var p = new TestPlayer())
            {
                p.StartSession();
                // Two recordings with a confirm between them. The first is stored in the database;
                // the second exists only in memory.
                p.Run("key F5", "click bConfirm", "key F5");
                Assert.Equal(2, Repetitions().Count);
                Assert.Equal("Repetitions: 2", TestPlayer.Find<TMP_Text>("Reps").text);

                // Remove drops the in-memory last repetition and leaves the stored row.
                p.Run("click bRemove");
                Assert.Single(Repetitions());
                Assert.Equal(1L, TestPlayer.Scalar("SELECT count(*) FROM Result"));

                // Skip deletes the stored result rows and moves on to the final results scene.
                p.Run("click bSkip");
                Assert.Equal(0L, TestPlayer.Scalar("SELECT count(*) FROM Result"));
                Assert.Equal("S6Resultados", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void TheChartShowsTheLastFiveRepetitions()
        {
            using (var p = new TestPlayer())
            {
                p.StartSession();
                // Seven recordings, so the five-entry chart must leave out repetitions 1 and 2.
                for (int i = 0; i < 7; i++) p.Run("key F5");
                Assert.True(GameObject.Find("LastRepetition") != null);
                var screen = TestPlayer.Find<ControladorUpperLimb>("Controlador");
                ChartData chart = TestPlayer.Find<ChartData>("Chart");

                // Called directly with two series names. Series 1 plots resultsList[1] of each of
                // the last five repetitions.
                screen.drawGraphicEz(Repetitions(), chart, new List<string> { "speed", "stride" });

                Assert.Equal(new[] { "Repetition 3", "Repetition 4", "Repetition 5", "Repetition 6", "Repetition 7" }, chart.categories);
                Assert.Equal(new[] { "speed", "stride" }, chart.series.Select(s => s.name));
                Assert.Equal(Repetitions().Skip(2).Select(r => r.resultsList[1]), chart.series[1].data.Select(d => d.value));
            }
        }

        [Fact]
        public void ARisingRightFootIsLabelledLive()
        {
            // Builds a frame whose pelvis and left ankle are fixed; only the right ankle's depth
            // and height vary.
            Frame Step(float rightZ, float rightY)
            {
                var f = new Frame(0);
                f.spineBase = new Vector3(0, 0.9f, 2f);
                f.ankleL = new Vector3(-0.1f, 0.08f, 1.8f);
                f.ankleR = new Vector3(0.1f, rightY, rightZ);
                return f;
            }
            var analysis = new MarchAnalysis();
            // Two frames are too few to name an action, so the result is empty.
            Assert.Equal("", analysis.getCurrentAction(new List<Frame> { Step(2.3f, 0.2f), Step(2.2f, 0.2f) }));
            // With three frames, the right ankle held 0.2 m up and moving 0.1 m closer per frame
            // is labelled a right rise. The same analysis object is reused after the two-frame
            // call.
            Assert.Equal("Right Rise", analysis.getCurrentAction(new List<Frame> { Step(2.3f, 0.2f), Step(2.2f, 0.2f), Step(2.1f, 0.2f) }));
            // A fresh analysis with both ankles still at 0.08 m height reports "Bipode".
            Assert.Equal("Bipode", new MarchAnalysis().getCurrentAction(new List<Frame> { Step(2.3f, 0.08f), Step(2.3f, 0.08f), Step(2.3f, 0.08f) }));
        }

        [Fact]
        public void TheAverageCountsPositiveValuesAndCanLeaveTheLastOut()
        {
            using (new TestPlayer())
            {
                var exercise = new Exercise(0);
                // Four repetitions of two values each; Average reads only their resultsList.
                foreach (float[] values in new[] { new[] { 4f, 0f }, new[] { 0f, 0f }, new[] { 6f, 0f }, new[] { 100f, 3f } })
                    exercise.resultRepetitionList.Add(new ResultsGait(1, "", "", 0, 1, values.ToList(), null));
                // With true, the last repetition is left out and only positive values count.
                // Column 0 averages 4 and 6 to 5; column 1 has no positive value and gives 0.
                Assert.Equal(new[] { 5f, 0f }, exercise.Average(true));
                // With false, all four count: column 0 is (4 + 6 + 100) / 3, and column 1 is 3
                // alone.
                Assert.Equal(new[] { 110f / 3, 3f }, exercise.Average(false));
                // One repetition is left. Leaving it out leaves nothing to average, and the result
                // is empty rather than zeros.
                exercise.resultRepetitionList.RemoveRange(1, 3);
                Assert.Empty(exercise.Average(true));
            }
        }

        [Fact]
        public void TheAnalysisRemovesTheDriftOfHeights()
        {
            using (new TestPlayer())
            {
                // Twenty frames at 30 per second, moving toward the camera at 1 m/s. Hip height
                // climbs 0.01 per frame from 0.90 to 1.09, while the spine base stays at 0.95.
                var frames = new List<Frame>();
                for (int i = 0; i < 20; i++)
                {
                    var f = new Frame(i / 30f);
                    f.hipL = new Vector3(-0.1f, 0.9f + 0.01f * i, 3f - i / 30f);
                    f.spineBase = new Vector3(0, 0.95f, 3f - i / 30f);
                    frames.Add(f);
                }
                // Process rewrites the frames in place. The linear climb is removed and the hip
                // settles at a constant 0.89, while the flat spine base is unchanged.
                Assert.True(new MarchAnalysis().Process(frames, out string info, out List<float> values, out List<ParamCinem> curves));
                Assert.All(frames, f => Assert.Equal(0.89f, f.hipL.y, 4));
                Assert.All(frames, f => Assert.Equal(0.95f, f.spineBase.y, 4));
            }
        }
    }
}
