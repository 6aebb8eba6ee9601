/*
 * Checks the final results scene and what it produces: patient details, percentile-banded values,
 * session switching, comments, panel navigation, the assessment and raw-data CSV files, the PDF
 * report and the synthetic data tester. OpenResults seeds the database with a patient, a finished
 * session and result rows. It then points the settings singleton at them and loads the results
 * scene, so a test can start there without recording. Other tests reach the scene by recording
 * through StartSession and Record. Each export is found as the single file in its folder. The PDF
 * is inspected by running the pdfinfo and pdftotext command-line programs through Run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ChartUtil;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The final results screen, its exports and report, and the synthetic gait cycles.</summary>
    public class ResultsTests
    {
        /// <summary>
        /// Thirteen chart bases. OpenResults appends "Izq" and "Der" to each, giving 26 curves of
        /// seven samples with 666 at index 3.
        /// </summary>
        static readonly string[] ChartNames = { "trunkObliquity", "trunkTilt", "trunRotation", "pelvicObliquity", "pelvicTilt", "pelvicRotation", "abAdCadera",
            "caderaSagitalCinematic", "valVarRodilla", "rodillaSagitalCinematic", "cadera", "rodilla", "tobillo" };

        /// <summary>Stores a patient with a finished session holding these repetitions, and opens its results.</summary>
        static Patient OpenResults(TestPlayer p, string birthdate, params float[][] repetitions)
        {
            IDbConnection dbconn = dbconnection.openConection();
            var patients = new PatientDAO(dbconn);
            patients.addPatient(new Patient("Eva", birthdate, 2, "hip", 170, 65, "", true));
            // The last row of getAll is taken to be the patient just added, so this relies on the
            // listing ending with the newest row.
            Patient eva = patients.getAll().Last();
            Session session = new SessionDAO(dbconn).addSession(eva.idPatient);
            new SessionDAO(dbconn).setFinished(session.idSession);
            var curves = ChartNames.SelectMany(n => new[] { n + "Izq", n + "Der" }).Select(n => new ParamCinem { name = n, values = new[] { 1f, 2f, 3f, 666f, 2f, 3f, 4f } }).ToList();
            // One result row per given array. The raw text is fixed, the second text field is the
            // values joined by ';', and every row shares the same curves.
            foreach (float[] values in repetitions)
                new ResultUpperLimbDAO(dbconn).addResultUpperLimb(new ResultsGait(eva.idPatient, "raw\n", string.Join(";", values), 0, session.idSession, values.ToList(), curves));
            dbconn.Close();
            // The results scene reads the active patient and session from the settings singleton,
            // so both must be set before it loads.
            Game_settings.game_Settings.patientActive = eva;
            Game_settings.game_Settings.session = session.idSession;
            p.Run("load S6Resultados");
            return eva;
        }

        /// <summary>
        /// Reads the text of the first child under the labelled object, where each field shows its
        /// value.
        /// </summary>
        static string Value(string label) { return GameObject.Find(label).transform.GetChild(0).GetComponent<TMP_Text>().text; }

        static string[] Values(string panel)
        {
            return GameObject.Find(panel).GetComponentsInChildren<TMP_Text>().Where(t => t.name != "Title").Select(t => t.text).ToArray();
        }

        /// <summary>
        /// Fails unless the folder holds exactly one file, so each export test must write exactly
        /// one.
        /// </summary>
        static string Only(string folder) { return Directory.GetFiles(folder).Single(); }

        [Fact]
        public void TheFinalResultsShowThePatientTheValuesTheSpreadAndTheCharts()
        {
            using (var p = new TestPlayer())
            {
                p.StartSession();
                p.Record();
                // Confirm, then Continue, reaches the results scene with the recorded patient and
                // session still active.
                p.Run("click bConfirm", "click bContinue");

                Assert.Equal("S6Resultados", SceneManager.GetActiveScene().name);
                // The patient seeded by StartSession is read field by field; Value maps each label
                // to the text under it.
                Assert.Equal(new[] { "Ana", "Female", "60 kg", "165 cm", "knee" }, new[] { "Name", "Sex", "Weight", "Height", "Patology" }.Select(Value));
                Assert.Equal(SResultados.getSession(Game_settings.game_Settings.patientActive.idPatient, Game_settings.game_Settings.session).date, Value("Assessment"));
                Assert.Equal("Repetitions: 1", TestPlayer.Find<TMP_Text>("Reps").text);
                string speed = Values("ValuesPanel")[0];
                // A value cell is the number to two decimals, a line break, then a coloured band
                // label with the percentile in parentheses.
                Assert.StartsWith(Game_settings.game_Settings.gs_exercise_results[0].resultRepetitionList[0].resultsList[0].ToString("0.00") + "\n<color=", speed);
                Assert.Contains("(PR ", speed);
                p.Run("click bSpread");
                // With one repetition, the spread shown is 0.
                Assert.Equal("0.000", Values("SpreadPanel")[0]);

                p.Run("click bCharts");
                Chart[] charts = GameObject.Find("Panel2").GetComponentsInChildren<Chart>();
                Assert.Equal("Trunk obliquity", charts[0].chartOptions.title.mainTitle);
                // The second chart has five series of 100 samples each, and a LineChartShade is
                // drawn under it.
                Assert.Equal(5, charts[1].chartData.series.Count);
                Assert.All(charts[1].chartData.series, s => Assert.Equal(100, s.data.Count));
                Assert.NotEqual(0f, charts[1].chartData.series[0].data[50].value);
                Assert.NotNull(charts[1].GetComponentInChildren<LineChartShade>());
                Assert.Equal(0, TestPlayer.OpenAfter(() => TestPlayer.Find<SResultados>("Resultados").getPatternValues(10, "cadera")));
            }
        }

        [Fact]
        public void SessionsCommentsPanelsAndBack()
        {
            using (var p = new TestPlayer())
            {
                Patient eva = OpenResults(p, "15/06/1990", new[] { 1.2f });
                IDbConnection dbconn = dbconnection.openConection();
                var sessions = new SessionDAO(dbconn);
                // A second finished session for Eva gives the dropdown two entries once the scene
                // is reloaded.
                Session newer = sessions.addSession(eva.idPatient);
                sessions.setFinished(newer.idSession);
                dbconn.Close();
                int older = Game_settings.game_Settings.session;

                p.Run("load S6Resultados");
                Dropdown list = TestPlayer.Find<Dropdown>("DropSesiones");
                Assert.Equal(2, list.options.Count);
                // Index 1 selects the newer session, which has no repetitions. Selecting index 1
                // again returns to the older one, so after a switch the other session sits at
                // index 1.
                p.Run("set DropSesiones 1");
                Assert.Equal(newer.idSession, Game_settings.game_Settings.session);
                Assert.Equal("Repetitions: 0", TestPlayer.Find<TMP_Text>("Reps").text);
                p.Run("set DropSesiones 1");
                Assert.Equal(older, Game_settings.game_Settings.session);

                // The comment is saved to the session being shown, the older one.
                p.Run("set InputComment steady", "click bComment");
                Assert.Equal("steady", SResultados.getSession(eva.idPatient, older).comments);

                // Previous from the charts panel goes to Panel5, and two Next clicks from there
                // reach Panel3.
                p.Run("click bCharts", "click bPrevious");
                Assert.True(GameObject.Find("Panel5") != null && GameObject.Find("Panel2") == null);
                p.Run("click bNext", "click bNext");
                Assert.True(GameObject.Find("Panel3") != null);

                // Back returns to the login scene and clears the active patient.
                p.Run("click bBack");
                Assert.Equal("S1login", SceneManager.GetActiveScene().name);
                Assert.Null(Game_settings.game_Settings.patientActive);
            }
        }

        [Fact]
        public void ValuesAreBandedByPercentileAgainstTheNormsOfTheAgeBand()
        {
            using (var p = new TestPlayer())
            {
                // Band 20: speed 1.150 ± 0.142, left stride 1.323 ± 0.118, right stride 1.279 ± 0.105.
                string birthdate = DateTime.Today.AddYears(-25).ToString("dd/MM/yyyy");
                // Index 1 is one that the panel steps over, whatever its value.
                OpenResults(p, birthdate, new[] { 1.15f, 0f, 1.5f, 3f }.Concat(new float[24]).ToArray());
                // The input has 28 entries: 1.15, a 0 the panel skips, 1.5, 3, then 24 zeros, so
                // panel entries 1 and 2 come from inputs 2 and 3. 1.15 sits on the speed mean,
                // near 50. 1.5 lies (1.5 − 1.323) / 0.118 = 1.5 deviations above the left-stride
                // mean, about 6.6 beyond it. 3.0 is far above the right-stride mean, giving 0.0.
                // The next input is 0 and shows "-".
                string[] values = Values("ValuesPanel");
                Assert.Equal("1.15\n<color=#308446ff>NA (PR 50.1) </color>", values[0]);
                Assert.Equal("1.50\n<color=#f59622ff>A (PR 6.6)  </color>", values[1]);
                Assert.Equal("3.00\n<color=#e61919>VA (PR 0.0) </color>", values[2]);
                Assert.Equal("-", values[3]);
                Assert.Equal(0, TestPlayer.OpenAfter(() => TestPlayer.Find<SResultados>("Resultados").getOneValueByRange(25, 0, 0)));

                // From 70 on, the last band (">70": speed 0.938 ± 0.186) holds.
                foreach (int age in new[] { 85, 92 })
                {
                    // Ages 85 and 92 both use the last band; 0.94 is just above its 0.938 mean, so
                    // the percentile is just under 50.
                    OpenResults(p, DateTime.Today.AddYears(-age).ToString("dd/MM/yyyy"), new[] { 0.94f });
                    Assert.Equal("0.94\n<color=#308446ff>NA (PR 49.5) </color>", Values("ValuesPanel")[0]);
                }
            }
        }

        [Fact]
        public void TheAgeCountsWholeYearsFromTheBirthDate()
        {
            using (var p = new TestPlayer())
            {
                OpenResults(p, DateTime.Today.AddYears(-30).ToString("dd/MM/yyyy"), new[] { 1f });
                Assert.Equal("30", Value("Birthday"));
                // Born one day later, the thirtieth birthday is still ahead, so the whole years
                // are 29.
                OpenResults(p, DateTime.Today.AddYears(-30).AddDays(1).ToString("dd/MM/yyyy"), new[] { 1f });
                Assert.Equal("29", Value("Birthday"));
            }
        }

        [Fact]
        public void TheAssessmentCsvHasTheHeaderARowPerRepetitionAndThePatient()
        {
            using (var p = new TestPlayer())
            {
                OpenResults(p, "15/06/1990", new[] { 1.25f, 0.5f }, new[] { 1.5f, 0.75f });
                // Writes the assessment CSV into its report folder and shows that folder on
                // screen.
                p.Run("click bCsv");

                string[] lines = File.ReadAllLines(Only("C:/SELDELOR/Gait/Reports_Excel"));
                // The file begins with a byte order mark, trimmed before the header is compared
                // with the localised CSV text.
                Assert.Equal(MultilanguageManager.multilanguageManager.GetTexts("CSV"), lines[0].TrimStart('\uFEFF'));
                // Each repetition row opens with four blank cells, then the stored values, then 30
                // blank cells for the remaining columns. After the repetition rows comes one row
                // with name, birthdate, weight and height.
                Assert.Equal(" ; ; ; ;1.25;0.5;" + string.Concat(Enumerable.Repeat(" ;", 30)), lines[1]);
                Assert.StartsWith(" ; ; ; ;1.5;0.75;", lines[2]);
                Assert.Equal("Eva;15/06/1990;65;170", lines[3]);
                Assert.Equal("Saved to C:/SELDELOR/Gait/Reports_Excel", TestPlayer.Find<TMP_Text>("SavedTo").text);
            }
        }

        [Fact]
        public void TheRawDataCsvOfARecordedWalkHasACellUnderEachHeaderEntry()
        {
            using (var p = new TestPlayer())
            {
                p.StartSession();
                p.Record();
                // Raw export needs a recorded walk, since OpenResults stores only placeholder raw
                // text.
                p.Run("click bConfirm", "click bContinue", "click bRaw");

                string[] lines = File.ReadAllLines(Only("C:/SELDELOR/Gait/Reports_RawData"));
                // The header is the localised CSVRAW text, and columns 8 and 9 are time and spine
                // base.
                string[] header = lines[0].TrimStart('\uFEFF').Split(';');
                Assert.Equal(MultilanguageManager.multilanguageManager.GetTexts("CSVRAW"), string.Join(";", header));
                Assert.Equal(new[] { "Time", "SpineBase (x,y,z)" }, header.Skip(8).Take(2));
                // Each frame's cells end with ';'.
                string[][] rows = lines.Skip(1).Select(l => l.TrimEnd(';').Split(';')).ToArray();
                Assert.True(rows.Length > 100);
                Assert.All(rows, r => Assert.Equal(header.Length, r.Length));
                // Zip pairs each time with the next, and every step must be positive, so times
                // strictly increase.
                float[] times = rows.Select(r => float.Parse(r[8])).ToArray();
                Assert.All(times.Zip(times.Skip(1), (t, next) => next - t), step => Assert.True(step > 0));
                // Column 9 holds x, y and z joined by commas inside one cell; its y must be 0.9 in
                // every frame.
                Assert.All(rows, r => Assert.Equal(0.9f, float.Parse(r[9].Split(',')[1])));   // the pelvis height of the walk
            }
        }

        [Fact]
        public void ThePdfReportHasAPagePerPanelAndOpens()
        {
            using (var p = new TestPlayer())
            {
                OpenResults(p, "15/06/1990", new[] { 1f });
                p.Run("click bPdf");
                // An overlay covers the screen while the report is built, and nine seconds are
                // allowed for it to finish.
                Assert.True(GameObject.Find("Oclusion") != null);
                p.Run("wait 9");

                string pdf = Only("C:/SELDELOR/Gait/Reports_PDF");
                // The finished PDF is opened as a file: URL.
                Assert.Equal("file:C:/SELDELOR/Gait/Reports_PDF/" + Path.GetFileName(pdf), Application.openedURLs.Last());
                // Six images are rendered, matching the six pages checked below.
                Assert.Equal(6, TestPlayer.Files(Path.Combine(Application.persistentDataPath, "Imagenes")).Length);
                Assert.True(GameObject.Find("PopupSaved") != null && GameObject.Find("Oclusion") == null && GameObject.Find("bNext") != null);
                Assert.Contains("Pages:           6", Run("pdfinfo", pdf));
                Assert.Contains("Title:           Gait assessment", Run("pdfinfo", pdf));
                Assert.Contains("Gait assessment report", Run("pdftotext", "\"" + pdf + "\" -"));
                // The title's text is not drawn in the colour of its cell.
                Match title = Regex.Match(File.ReadAllText(pdf, Encoding.GetEncoding("ISO-8859-1")), @"(\S+ \S+ \S+) rg\n[^\n]* re f\nBT [^\n]* Tf (\S+ \S+ \S+) rg\n[^\n]*\(Gait assessment report\)");
                Assert.True(title.Success);
                Assert.NotEqual(title.Groups[1].Value, title.Groups[2].Value);
            }
        }

        static string Run(string program, string arguments)
        {
            // Wraps the argument in quotes unless it is already quoted, so a path with spaces
            // stays one argument. A caller passing more than a path quotes the path itself, as the
            // pdftotext call does.
            if (!arguments.StartsWith("\"")) arguments = "\"" + arguments + "\"";
            var info = new ProcessStartInfo(program, arguments) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                // Any text on standard error fails the test. Standard output is read to the end
                // first, then the exit is awaited.
                Assert.Equal("", process.StandardError.ReadToEnd());
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void TheTesterDrawsTheReferenceCurvesAndTheMeanCyclesOfItsSyntheticData()
        {
            using (var p = new TestPlayer())
            {
                // The tester scene loads its own synthetic data and draws a single chart.
                p.Run("load DataTester");
                DataTester tester = TestPlayer.Find<DataTester>("DataTester");
                List<Series> series = TestPlayer.Find<ChartData>("Chart").series;
                // Four series of 100 samples: the reference curves at indices 0 and 3, and the
                // mean left and right cycles at 1 and 2.
                Assert.Equal(4, series.Count);
                Assert.All(series, s => Assert.Equal(100, s.data.Count));
                // The reference curves are the placeholder "0;0" of age band 10.
                Assert.All(series[0].data.Concat(series[3].data), d => Assert.Equal(0f, d.value));

                // The mean left cycle, then the mean right one: resampling keeps each cycle's first
                // and last sample, and each cycle rises to its middle.
                float[] data = tester.fullData.ToArray();
                // Two left and two right cycles are found. The first sample of each mean cycle is
                // the average of the data at the Despegue indices. The last is the average of the
                // sample just before each end index.
                Assert.Equal(2, tester.indexL.Count);
                Assert.Equal(2, tester.indexR.Count);
                Assert.Equal(tester.indexLDespegue.Average(i => data[i]), series[1].data[0].value, 1e-9);
                Assert.Equal(tester.indexL.Average(i => data[i - 1]), series[1].data[99].value, 1e-9);
                Assert.Equal(tester.indexRDespegue.Average(i => data[i]), series[2].data[0].value, 1e-9);
                Assert.Equal(tester.indexR.Average(i => data[i - 1]), series[2].data[99].value, 1e-9);
                // The middle sample must exceed the cycle's end samples, as each synthetic cycle
                // rises to its middle.
                Assert.True(series[1].data[50].value > series[1].data[0].value && series[2].data[50].value > series[2].data[99].value);
            }
        }
    }
}
