/*
 * Drives the start, registration, search, edit and delete screens through a TestPlayer that runs
 * scripted commands such as "click", "set", "point" and "wait" against the live scenes. After each
 * step it checks scene objects, the settings singleton and the patient rows read back from the
 * database. Every test opens its own TestPlayer in a using block. The two helpers open and close a
 * fresh connection on each call, so a read sees what the screens have just written. One test
 * instead starts the built program as a child process under a chosen locale and reads the screen
 * it prints.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The start screen and the patient screens, run from the start as a user would.</summary>
    public class PatientScreensTests
    {
        /// <summary>
        /// Reads every patient row through PatientDAO and copies it into an array before the
        /// connection closes, so the result stays usable afterwards. Inactive patients are
        /// included, which is how the delete test reads back a deactivated row.
        /// </summary>
        static Patient[] StoredPatients()
        {
            IDbConnection dbconn = dbconnection.openConection();
            Patient[] patients = new PatientDAO(dbconn).getAll().ToArray();
            dbconn.Close();
            return patients;
        }

        /// <summary>
        /// Inserts the patients in argument order over one shared connection, with a new PatientDAO
        /// for each, then closes it. With no arguments it only opens and closes the connection.
        /// </summary>
        static void Store(params Patient[] patients)
        {
            IDbConnection dbconn = dbconnection.openConection();
            foreach (Patient patient in patients) new PatientDAO(dbconn).addPatient(patient);
            dbconn.Close();
        }

        /// <summary>
        /// True when the named alert image is shown; the form screens flag each invalid field by
        /// enabling its image.
        /// </summary>
        static bool Alert(string name) { return TestPlayer.Find<Image>(name).enabled; }

        [Fact]
        public void StartScreenSwitchesLanguageMakesFoldersAndOpensFaqAndSupport()
        {
            using (var p = new TestPlayer())
            {
                // Constructing the player is expected to have created the database file and the
                // download folder before any click.
                Assert.True(File.Exists(dbconnection.getFileLocation()));
                Assert.True(Directory.Exists("C:/NRHB/Downloads/Posturography"));
                Assert.Null(GameObject.Find("SupportDialog"));

                // Switching language must rewrite both the visible title and the exercise names
                // held in the settings singleton. English is read back through getExerciseName,
                // not the array, so both accessors are covered.
                p.Run("click bSpanish");
                Assert.Equal("Valoración de la marcha", TestPlayer.Find<TMP_Text>("tTitle").text);
                Assert.Equal("Marcha", Game_settings.game_Settings.names[0]);
                p.Run("click bEnglish");
                Assert.Equal("Gait assessment", TestPlayer.Find<TMP_Text>("tTitle").text);
                Assert.Equal("Gait", Game_settings.game_Settings.getExerciseName(0));

                // Cleared so that Single below sees only the URL opened by the FAQ button.
                Application.openedURLs.Clear();
                p.Run("click bFAQ", "click bSupport");
                Assert.EndsWith("StreamingAssets/FAQ_sp.pdf", Application.openedURLs.Single());
                Assert.Equal("Support", TestPlayer.Find<TMP_Text>("DialogTitle").text);

                // Points at two positions along the dialog link. The count of two below means only
                // one of them opens a URL, added after the FAQ document.
                p.Run("point DialogLink 5", "point DialogLink 25");
                Assert.Equal("mailto:support@example.org", Application.openedURLs.Last());
                Assert.Equal(2, Application.openedURLs.Count);

                p.Run("click bClose");
                Assert.Null(GameObject.Find("SupportDialog"));
            }
        }

        [Theory]
        [InlineData("es_ES.UTF-8", "tNewPatient: \"Nuevo paciente\"")]
        [InlineData("en_US.UTF-8", "tNewPatient: \"New patient\"")]
        public void TheStartScreenSpeaksTheLanguageOfTheMachine(string locale, string label)
        {
            using (var p = new TestPlayer())
            {
                // Runs the built program under mono as a separate process in the player's folder,
                // so it reads the LANG set here at start-up instead of the test process's locale.
                var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe") + "\"")
                { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = p.Folder };
                info.EnvironmentVariables["LANG"] = locale;
                using (Process start = Process.Start(info))
                {
                    // The "show" command makes the program print its screen. Closing standard
                    // input ends its input so it can exit, which lets ReadToEnd return.
                    start.StandardInput.WriteLine("show");
                    start.StandardInput.Close();
                    Assert.Contains(label, start.StandardOutput.ReadToEnd());
                }
            }
        }

        [Fact]
        public void RegisteringAPatientValidatesTheFormAndStoresIt()
        {
            using (var p = new TestPlayer())
            {
                // Saving an empty form must raise the name, sex and date alerts and store nothing.
                p.Run("click bSpanish", "click bNewPatient", "click bGuardar");
                Assert.True(Alert("AlertNombre") && Alert("AlertSexo") && Alert("AlertFecha"));
                // The label reads in Spanish because bSpanish was clicked first on this run.
                Assert.Equal("Nombre", TestPlayer.Find<TMP_Text>("Label1").text);
                Assert.Empty(StoredPatients());

                // Index of 2004 in the year dropdown, whose entry 1 is the current year Y counting
                // down, so 2004 sits at Y − 2003; the stored birthdate below confirms it.
                int leapYear = System.DateTime.Now.Year - 2004 + 1;
                p.Run("set InputNombre Ana", "set DropMes 2", "set DropAnio " + leapYear);
                Assert.False(Alert("AlertNombre"));
                // February of leap year 2004 gives 30 options: 29 days plus the leading entry at
                // index 0, as the day-list test shows.
                Assert.Equal(30, TestPlayer.Find<TMP_Dropdown>("DropDia").options.Count);
                // Height is set but weight is not, so the stored weight stays 0. The half-second
                // wait lets the change to the search scene complete.
                p.Run("set DropDia 29", "set DropSexo 2", "set InputAltura 160", "set InputPatologia cadera", "click bGuardar", "wait 0.5");

                Patient ana = StoredPatients().Single();
                Assert.Equal("29/02/2004", ana.birthdate);
                Assert.Equal(2, ana.gender);
                Assert.Equal(0, ana.weight);
                Assert.Equal("S2buscarUsuario", SceneManager.GetActiveScene().name);

                // A second patient with an existing name must be refused: the name alert text
                // appears and the table still holds one row.
                p.Run("click bCreate", "set InputNombre Ana", "set DropDia 3", "set DropMes 4", "set DropAnio 30", "set DropSexo 1", "click bGuardar", "wait 0.5");
                Assert.True(TestPlayer.Find<TMP_Text>("AlertNombreText").enabled);
                Assert.Single(StoredPatients());
            }
        }

        [Fact]
        public void TheDayListFollowsTheMonthAndLeapYears()
        {
            using (var p = new TestPlayer())
            {
                // Index of 1900, counted the same way as the 2004 index in the registration test.
                int year1900 = System.DateTime.Now.Year - 1900 + 1;
                p.Run("click bNewPatient", "set DropMes 2", "set DropAnio " + year1900);
                TMP_Dropdown days = TestPlayer.Find<TMP_Dropdown>("DropDia");
                // 1900 is divisible by 100 but not by 400, so February has 28 days; with the
                // leading entry that makes 29 options.
                Assert.Equal(29, days.options.Count);
                p.Run("set DropMes 4");
                // Index n holds day n, so April's 30 days give 31 options and index 30 reads "30";
                // May then gives 32.
                Assert.Equal(31, days.options.Count);
                Assert.Equal("30", days.options[30].text);
                p.Run("set DropMes 5");
                Assert.Equal(32, days.options.Count);
            }
        }

        [Fact]
        public void PatientsAreListedSearchedAndSelected()
        {
            using (var p = new TestPlayer())
            {
                // Eva is stored inactive and must not appear. Ana is listed before Juan although
                // Juan was stored first.
                Store(new Patient("Juan", "05/03/1980", 1, "knee", 180, 80, "", true), new Patient("Ana", "01/02/1990", 2, "hip", 160, 55, "", true), new Patient("Eva", "01/02/1990", 2, "hip", 160, 55, "", false));
                p.Run("click bPatients");
                Assert.Equal(new[] { "Ana", "Juan" }, UserButtons());

                // "ua" matches inside "Juan", so the search filters on part of the name. An empty
                // search then restores the full list.
                p.Run("set inputBuscarNombre ua", "click bBuscar");
                Assert.Equal(new[] { "Juan" }, UserButtons());
                p.Run("set inputBuscarNombre", "click bBuscar");
                Assert.Equal(new[] { "Ana", "Juan" }, UserButtons());

                // Selecting the second button makes Juan the active patient, changes the button's
                // colour and enables Next and Update. Results stays disabled while he has no
                // finished session.
                p.Run("click ButtonSelectUser2");
                Assert.Equal("Juan", Game_settings.game_Settings.patientActive.name);
                // Only the red channel of the normal colour is compared, to four decimal places.
                Assert.Equal(0.9294118f, TestPlayer.Find<Button>("ButtonSelectUser2").colors.normalColor.r, 4);
                Assert.True(TestPlayer.Find<Button>("bSiguiente").interactable && TestPlayer.Find<Button>("bUpdate").interactable);
                Assert.False(TestPlayer.Find<Button>("bResultados").interactable);

                // Adds a session for Juan and marks it finished directly in the database.
                // Selecting him again re-reads this, which enables Results.
                IDbConnection dbconn = dbconnection.openConection();
                var sessions = new SessionDAO(dbconn);
                sessions.setFinished(sessions.addSession(Game_settings.game_Settings.patientActive.idPatient).idSession);
                dbconn.Close();
                p.Run("click ButtonSelectUser2");
                Assert.True(TestPlayer.Find<Button>("bResultados").interactable);

                p.Run("click bUpdate", "wait 0.5");
                Assert.Equal("S2editarUsuario", SceneManager.GetActiveScene().name);
            }
        }

        static string[] UserButtons()
        {
            // Texts of the buttons under UserList, in hierarchy order. The Where uses Unity's bool
            // conversion, which is false for destroyed objects, so rows removed on a refresh are
            // not counted.
            return GameObject.Find("UserList").GetComponentsInChildren<Button>().Where(b => b).Select(b => b.GetComponentInChildren<TMP_Text>().text).ToArray();
        }

        [Fact]
        public void EditingAPatientShowsTheStoredValuesAndValidatesThem()
        {
            using (var p = new TestPlayer())
            {
                // The edit screen must open filled from the stored row. "05/03/1980" selects day
                // index 5 and month index 3. The year is checked through the selected option's
                // text because its index depends on the current year.
                Store(new Patient("Juan", "05/03/1980", 1, "knee", 180, 80, "notes", true));
                p.Run("click bPatients", "click ButtonSelectUser1", "click bUpdate", "wait 0.5");
                Assert.Equal("Juan", TestPlayer.Find<TMP_InputField>("InputNombre").text);
                Assert.Equal("notes", TestPlayer.Find<TMP_InputField>("InputObervaciones").text);
                Assert.Equal(5, TestPlayer.Find<TMP_Dropdown>("DropDia").value);
                Assert.Equal(3, TestPlayer.Find<TMP_Dropdown>("DropMes").value);
                Assert.Equal("1980", TestPlayer.Find<TMP_Dropdown>("DropAnio").options[TestPlayer.Find<TMP_Dropdown>("DropAnio").value].text);
                Assert.Equal(1, TestPlayer.Find<TMP_Dropdown>("DropSexo").value);

                // "18O" ends in a letter O, not a zero, and weight 8.5 is refused too. Both alerts
                // show, and the stored height stays 180.
                p.Run("set InputAltura 18O", "set InputPeso 8.5", "click bGuardar", "wait 0.5");
                Assert.True(Alert("AlertAltura") && Alert("AlertPeso"));
                Assert.Equal(180, StoredPatients()[0].height);

                // Valid values overwrite the row, the untouched birth date stays as stored, and
                // the screen returns to the search list.
                p.Run("set InputAltura 182", "set InputPeso 79", "set DropSexo 2", "click bGuardar", "wait 0.5");
                Patient juan = StoredPatients()[0];
                Assert.Equal(new[] { 182, 79, 2 }, new[] { juan.height, juan.weight, juan.gender });
                Assert.Equal("05/03/1980", juan.birthdate);
                Assert.Equal("S2buscarUsuario", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void DeletingDeactivatesThePatientAfterTheDialog()
        {
            using (var p = new TestPlayer())
            {
                Store(new Patient("Juan", "05/03/1980", 1, "knee", 180, 80, "", true));
                // Delete opens a confirmation dialog. Answering no closes it and leaves the
                // patient active.
                p.Run("click bPatients", "click ButtonSelectUser1", "click bUpdate", "wait 0.5", "click bEliminar");
                Assert.Equal("Do you want to delete this patient?", TestPlayer.Find<TMP_Text>("DialogText").text);
                p.Run("click bNo");
                Assert.Null(GameObject.Find("DeleteDialog"));
                Assert.True(StoredPatients()[0].active);

                // Yes marks the row inactive instead of removing it. The row remains with active
                // false, and the list is empty because inactive patients are not shown.
                p.Run("click bEliminar", "click bSi", "wait 0.5");
                Assert.Equal("S2buscarUsuario", SceneManager.GetActiveScene().name);
                Assert.Empty(UserButtons());
                Assert.False(StoredPatients().Single().active);
            }
        }
    }
}
