/*
 * Tests the program's data classes and two of its managers against a real database. Most tests
 * open a TestPlayer in a using block around their checks. Data is reached through WithConnection,
 * which opens a connection from dbconnection, hands it to the work and closes it afterwards.
 * Stored rows are checked through the DAOs themselves or with raw SQL through TestPlayer.Scalar,
 * and TestPlayer.OpenAfter is expected to give 0 after a lookup whose connection has closed.
 * Repetition builds results with a fixed curve, so round trips can compare exact arrays, and the
 * last tests drive the Game_settings and MultilanguageManager singletons, with TestPlayer.Run
 * loading scenes.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>The program's own data classes, over the database that the first start creates.</summary>
    public class DataTests
    {
        /// <summary>
        /// Generic over the result, so a test can carry a looked-up value out of the lambda; work
        /// with nothing to return gives 0.
        /// </summary>
        static T WithConnection<T>(System.Func<IDbConnection, T> work)
        {
            IDbConnection dbconn = dbconnection.openConection();
            T result = work(dbconn);
            dbconn.Close();
            return result;
        }

        /// <summary>
        /// The values go in twice, joined with semicolons and as a list. The single curve has an
        /// out-of-pattern 666 among its values and four index lists, the first two filled and the
        /// last two empty, so a round trip shows whether every part survives storage.
        /// </summary>
        static ResultsGait Repetition(int idUser, int session, params float[] values)
        {
            var curves = new List<ParamCinem> { new ParamCinem { name = "caderaIzq", values = new[] { 0.9f, 666f, 0.8f }, index = new[] { new List<int> { 3, 40 }, new List<int> { 20 }, new List<int>(), new List<int>() } } };
            return new ResultsGait(idUser, "raw", string.Join(";", values), 0, session, values.ToList(), curves);
        }

        [Fact]
        public void FirstStartCreatesTheDatabaseAndALaterStartKeepsIt()
        {
            using (var p = new TestPlayer())
            {
                foreach (string table in new[] { "Patient", "Result", "Session", "Settings", "valoracionMarchaPatron", "valoracionMarchaGraficasPatron", "valoracionMarchaKinematics" })
                    Assert.True(dbconnection.TableExists(table), table);
                // count(*) comes back as a long, so the expected values are written 14L and 1L; an
                // int would not equal the boxed result.
                Assert.Equal(14L, TestPlayer.Scalar("SELECT count(*) FROM valoracionMarchaPatron"));
                Assert.Equal(1L, TestPlayer.Scalar("SELECT count(*) FROM Settings"));
                Assert.Equal("0;0", TestPlayer.Scalar("SELECT tobilloDer FROM valoracionMarchaKinematics WHERE anios = 10 AND tipo = 1"));
                Assert.Equal(2L, TestPlayer.Scalar("SELECT count(*) FROM valoracionMarchaGraficasPatron WHERE edad = 10"));

                // Adds one patient before the restart, so the checks after it can tell whether the
                // second start kept the data or rebuilt the database.
                WithConnection(c => { new PatientDAO(c).addPatient(new Patient("Ana", "01/02/1990", 2, "none", 160, 55, "", true)); return 0; });
                p.Restart();

                // After the restart the patient is still there and the seed counts are unchanged,
                // so a later start neither recreates the tables nor seeds them again.
                Assert.Single(WithConnection(c => new PatientDAO(c).getAll()));
                Assert.Equal(14L, TestPlayer.Scalar("SELECT count(*) FROM valoracionMarchaPatron"));
                Assert.Equal(1L, TestPlayer.Scalar("SELECT count(*) FROM Settings"));
            }
        }

        [Fact]
        public void PatientsAreStoredSearchedUpdatedAndDeactivated()
        {
            using (new TestPlayer())
            {
                WithConnection(c =>
                {
                    var dao = new PatientDAO(c);
                    dao.addPatient(new Patient("Juan", "05/03/1980", 1, "knee", 180, 80, "notes", true));
                    dao.addPatient(new Patient("Ana", "01/02/1990", 2, "hip", 160, 55, "", true));
                    // Juan is added before Ana but comes second, so getAll orders by name. The
                    // search "an" finds both: "Juan" holds it as written, and "Ana" only if case
                    // is ignored.
                    Assert.Equal(new[] { "Ana", "Juan" }, dao.getAll().Select(x => x.name));
                    Assert.Equal(2, dao.getByName("an").Count);

                    Patient juan = dao.getByName("Juan")[0];
                    juan.height = 181;
                    // Only the height changes; reading the row back shows that update keeps
                    // birthdate and gender as they were.
                    dao.update(juan);
                    Patient stored = dao.getOne(juan.idPatient);
                    Assert.Equal(181, stored.height);
                    Assert.Equal("05/03/1980", stored.birthdate);
                    Assert.Equal(1, stored.gender);

                    // Deactivation keeps the row: getOne still finds Juan, now with active false,
                    // while both Actives lookups leave him out. An id that was never stored gives
                    // null.
                    dao.setActiveFalse(stored);
                    Assert.Equal(new[] { "Ana" }, dao.getAllActives().Select(x => x.name));
                    Assert.Empty(dao.getByNameActives("Juan"));
                    Assert.False(dao.getOne(juan.idPatient).active);
                    Assert.Null(dao.getOne(999));
                    return 0;
                });
                // Found or not, a lookup leaves no handle on the database once its connection closes.
                Assert.Equal(0, TestPlayer.OpenAfter(() => WithConnection(c => { new PatientDAO(c).getOne(999); return new PatientDAO(c).getOne(1); })));
            }
        }

        [Fact]
        public void ASessionIsAddedFinishedListedAndCommented()
        {
            using (new TestPlayer())
            {
                WithConnection(c =>
                {
                    var dao = new SessionDAO(c);
                    // Three sessions are added for user 7, but none is listed until it is
                    // finished, so getAllfromOneUser returns only finished sessions.
                    Session first = dao.addSession(7);
                    Session second = dao.addSession(7);
                    dao.addSession(7);
                    Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d$", first.date);
                    Assert.Empty(dao.getAllfromOneUser(7));

                    dao.setFinished(first.idSession);
                    dao.setFinished(second.idSession);
                    // Second comes before first, so finished sessions are listed newest first; the
                    // third, never finished, stays out.
                    Assert.Equal(new[] { second.idSession, first.idSession }, dao.getAllfromOneUser(7).Select(s => s.idSession));

                    dao.addComment(7, first.idSession, "walks slowly");
                    Assert.Equal("walks slowly", dao.getOne(first.idSession, 7).comments);
                    // The right session with the wrong user (8) gives null, so getOne needs both
                    // the session and the user to match.
                    Assert.Null(dao.getOne(first.idSession, 8));
                    return 0;
                });
            }
        }

        [Fact]
        public void ResultsRoundTripWithTheirCurvesAndAreDeletedBySession()
        {
            using (new TestPlayer())
            {
                WithConnection(c =>
                {
                    var dao = new ResultUpperLimbDAO(c);
                    // Repetition takes the user first and then the session, while getSessionResult
                    // below takes the session first: (2, 3) means session 2 of user 3.
                    dao.addResultUpperLimb(Repetition(3, 1, 1.25f, 0.5f, 108f));
                    dao.addResultUpperLimb(Repetition(3, 2, 1.5f, 0.25f, 110f));

                    ResultsGait stored = dao.getSessionResult(2, 3).Single();
                    Assert.Equal(new[] { 1.5f, 0.25f, 110f }, stored.resultsList);
                    Assert.Equal(new[] { 0.9f, 666f, 0.8f }, stored.resultsParamCinem[0].values);
                    Assert.Equal(new[] { 3, 40 }, stored.resultsParamCinem[0].index[0]);
                    // The user's session numbers come back highest first: 2, then 1.
                    Assert.Equal(new[] { 2, 1 }, dao.getNumberSessionsUser(3));

                    // Removes user 3's session-2 result; session 1's result remains, as
                    // getByUserId then shows.
                    dao.delete(3, 2, 0);
                    Assert.Empty(dao.getSessionResult(2, 3));
                    Assert.Single(dao.getByUserId(3));
                    return 0;
                });
                Assert.Equal(0, TestPlayer.OpenAfter(() => WithConnection(c => { new ResultUpperLimbDAO(c).getOne(999); return new ResultUpperLimbDAO(c).getOne(1); })));
                // The same no-handle check for a lookup that returns the user's last session.
                Assert.Equal(0, TestPlayer.OpenAfter(() => WithConnection(c => new ResultUpperLimbDAO(c).getLastSessionUser(3))));
            }
        }

        [Fact]
        public void TrendlineFindsTheSlopeOfALine()
        {
            // The values sit at x = 1, 2, 3 and 4, so the slope is (9 - 3) / (4 - 1) = 2, checked
            // to four decimal places.
            var line = new Statistics().CalculateLinearRegression(new[] { 3f, 5f, 7f, 9f });
            Assert.Equal(2f, line.Slope, 4);
            Assert.Equal(new[] { 1f, 2f, 3f, 4f }, line.xAxisValues);
        }

        [Fact]
        public void NextExerciseMovesToTheNextActivatedOne()
        {
            using (new TestPlayer())
            {
                Game_settings gs = Game_settings.game_Settings;
                gs.ejerciciosActivados = new[] { true, false, true };
                gs.gs_id_exercise = 0;
                // From exercise 0, index 1 is turned off, so the next one is 2. From 2 none
                // follows, giving -1, and gs_id_exercise stays at 2.
                Assert.Equal(2, gs.nextExercise());
                Assert.Equal(-1, gs.nextExercise());
                Assert.Equal(2, gs.gs_id_exercise);
            }
        }

        [Fact]
        public void FillDataFromDBReplacesTheRepetitionsWithTheSession()
        {
            using (new TestPlayer())
            {
                WithConnection(c => { var dao = new ResultUpperLimbDAO(c); dao.addResultUpperLimb(Repetition(4, 9, 1f)); dao.addResultUpperLimb(Repetition(4, 9, 2f)); dao.addResultUpperLimb(Repetition(4, 10, 3f)); return 0; });
                Game_settings gs = Game_settings.game_Settings;
                // A stale repetition in slot 5, from another session, shows whether filling from
                // the database clears the slots first.
                gs.gs_exercise_results[5].resultRepetitionList.Add(Repetition(4, 1, 9f));

                // User 4 has two repetitions in session 9 and one in session 10. Only slot 0 is
                // reported filled, and it holds exactly the session-9 values 1 and 2, not 3; slot
                // 5 is emptied.
                bool[] done = gs.fillDataFromDB(4, 9);

                Assert.Equal(new[] { true, false, false, false, false, false, false, false }, done);
                Assert.Equal(new[] { 1f, 2f }, gs.gs_exercise_results[0].resultRepetitionList.Select(r => r.resultsList[0]));
                Assert.Empty(gs.gs_exercise_results[5].resultRepetitionList);
            }
        }

        [Fact]
        public void TextsFollowTheLanguageAndTheScene()
        {
            using (var p = new TestPlayer())
            {
                MultilanguageManager texts = MultilanguageManager.multilanguageManager;
                texts.currentLen = (int)MultilanguageManager.Languages.EN;
                Assert.Equal("Gait assessment", texts.GetTexts()[0]);
                // The "Charts" entry is one string of 13 parts separated by semicolons.
                Assert.Equal(13, texts.GetTexts("Charts").Split(';').Length);
                texts.currentLen = (int)MultilanguageManager.Languages.ES;
                Assert.Equal("Valoración de la marcha", texts.GetTexts()[0]);
                Assert.Equal("Marcha", texts.GetTexts("ExerciseNames"));

                p.Run("load S2buscarUsuario");
                // After the scene loads, GetTexts() without an argument gives that scene's texts,
                // so the default text set follows the loaded scene.
                Assert.Equal("Pacientes", texts.GetTexts()[0]);
                var labels = new TMP_Text[] { null, new GameObject("l").AddComponent<TextMeshProUGUI>() };
                // The null at index 0 is passed over without an exception, and the label at index
                // 1 gets its text.
                texts.setTexts(labels);
                Assert.Equal("Buscar por nombre", labels[1].text);
            }
        }

        [Fact]
        public void CreateUserDropdownsLeadWithPlaceholdersSoAnIndexIsItsNumber()
        {
            using (var p = new TestPlayer())
            {
                p.Run("load S2nuevoUsuario");
                var day = new GameObject("d").AddComponent<TMP_Dropdown>();
                var month = new GameObject("m").AddComponent<TMP_Dropdown>();
                var year = new GameObject("y").AddComponent<TMP_Dropdown>();
                var sex = new GameObject("s").AddComponent<TMP_Dropdown>();
                // A leftover option, which the call must clear: month ends with a placeholder and
                // twelve months, so options[3] is "March" and each index equals its month number.
                month.options.Add(new TMP_Dropdown.OptionData("old"));
                // The array only supplies three slots; each becomes a fresh label object.
                var labels = new TMP_Text[3].Select(_ => (TMP_Text)new GameObject("l").AddComponent<TextMeshProUGUI>()).ToArray();

                MultilanguageManager.multilanguageManager.setTextsCreateUser(labels, day, month, year, sex, 1);

                // Day and year get only their placeholder, and sex gets a placeholder followed by
                // Male and Female, at indices 1 and 2.
                Assert.Equal(new[] { "Day" }, day.options.Select(o => o.text));
                Assert.Equal(13, month.options.Count);
                Assert.Equal("March", month.options[3].text);
                Assert.Equal(new[] { "Year" }, year.options.Select(o => o.text));
                Assert.Equal(new[] { "Sex", "Male", "Female" }, sex.options.Select(o => o.text));
                Assert.Equal(new[] { "New patient", "Name", "Date of birth" }, labels.Select(l => l.text));
            }
        }
    }
}
