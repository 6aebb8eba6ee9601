// The scenes, by build index: each builder makes the objects its scripts read and wires their fields
// and buttons as the editor's inspector would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ChartUtil;
using com.rfilkov.components;
using com.rfilkov.kinect;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public partial class Player
    {
        /// <summary>What a change of each input field or dropdown calls, as its On Value Changed would.</summary>
        readonly Dictionary<GameObject, Action> changeHooks = new Dictionary<GameObject, Action>();
        /// <summary>
        /// Set by the kinect command and handed to KinectManager when ExerciseScene is built. It
        /// stays null until a kinect command runs.
        /// </summary>
        string recordingFile;

        /// <summary>Values per parameter panel: the 28 values of MarchAnalysis less the 5 skipped.</summary>
        static readonly int[] valuesPerParameter = { 1, 2, 2, 2, 2, 2, 1, 2, 2, 2, 1, 2, 2 };

        /// <summary>
        /// Position is the build index: LoadScene(1) builds the new-patient form, 2 the patient
        /// search and 4 the repetitions screen. A new array is made on every read, and the
        /// constructor reads it twice in the same order.
        /// </summary>
        KeyValuePair<string, Action>[] Scenes => new[]
        {
            new KeyValuePair<string, Action>("S1login", Login),
            new KeyValuePair<string, Action>("S2nuevoUsuario", NewPatient),
            new KeyValuePair<string, Action>("S2buscarUsuario", SearchPatients),
            new KeyValuePair<string, Action>("ExerciseScene", Exercise),
            new KeyValuePair<string, Action>("S5ResultadosEntreEjercicios", Repetitions),
            new KeyValuePair<string, Action>("S2editarUsuario", EditPatient),
            new KeyValuePair<string, Action>("S6Resultados", Results),
            new KeyValuePair<string, Action>("DataTester", Tester),
        };

        void Login()
        {
            // GameSettings and MultilanguageManager keep their first instance across scenes.
            // Loading S1login again therefore adds copies that destroy themselves in Awake.
            new GameObject("GameSettings").AddComponent<Game_settings>();
            new GameObject("MultilanguageManager").AddComponent<MultilanguageManager>();
            new GameObject("Database").AddComponent<dbinitialization>();
            gameStart start = new GameObject("GameStart").AddComponent<gameStart>();
            start.texts = Labels("tTitle", "tSubtitle", "tNewPatient", "tPatients", "tFAQ", "tSupport", "tLanguage", "tEnglish", "tSpanish",
                "tNewPatientHint", "tPatientsHint", "tFAQHint", "tSupportHint");
            // The support dialog carries its own Translation for its title, link and close label,
            // and the link also gets OpenHyperlinks.
            start.dialog = Obj("SupportDialog");
            Translation translation = start.dialog.AddComponent<Translation>();
            TextMeshProUGUI link = Label("DialogLink", start.dialog);
            link.gameObject.AddComponent<OpenHyperlinks>();
            translation.texts = new[] { Label("DialogTitle", start.dialog), link, Label("DialogClose", start.dialog) };
            Btn("bClose", start.closeDialog, start.dialog);
            Btn("bFAQ", start.showFaq);
            Btn("bSupport", start.showSupport);
            // setLanguage receives 0 for English and 1 for Spanish. This is the same numbering
            // MultilanguageManager uses when it casts currentLen to Languages.
            Btn("bEnglish", () => start.setLanguage((int)MultilanguageManager.Languages.EN));
            Btn("bSpanish", () => start.setLanguage((int)MultilanguageManager.Languages.ES));
            // Build indices 1 and 2 are S2nuevoUsuario and S2buscarUsuario.
            Btn("bNewPatient", () => SceneManager.LoadScene(1));
            Btn("bPatients", () => SceneManager.LoadScene(2));
        }

        void NewPatient()
        {
            nuevoUsuario form = new GameObject("NuevoUsuario").AddComponent<nuevoUsuario>();
            // The new-patient form gets 9 labels and the edit form 16; the rest of PatientForm is
            // the same for both.
            PatientForm(form, 9);
            Btn("bGuardar", form.buttonInsertPatient);
        }

        void EditPatient()
        {
            editarUsuario form = new GameObject("EditarUsuario").AddComponent<editarUsuario>();
            PatientForm(form, 16);
            // The delete dialog's Yes and No buttons are its children. bEliminar only shows the
            // dialog.
            form.panelDialog = Obj("DeleteDialog");
            form.textDialog = Label("DialogText", form.panelDialog);
            Btn("bSi", form.deleteYes, form.panelDialog);
            Btn("bNo", form.deleteNo, form.panelDialog);
            Btn("bGuardar", form.buttonUpdatePatient);
            Btn("bEliminar", () => form.panelDialog.SetActive(true));
        }

        /// <summary>The fields that the new-patient and edit-patient forms share, by the same names.</summary>
        void PatientForm(MonoBehaviour form, int labels)
        {
            // The hooks call the form's public methods by name. Every field change runs
            // onChangeDrop, and a month or year change runs dateChange first, then onChangeDrop.
            Action changed = () => Send(form, "onChangeDrop");
            Action dateChanged = () => { Send(form, "dateChange"); changed(); };
            // Creates top-level labels Label0 up to Label(labels-1), in that order.
            Wire(form, "texts", Labels(Enumerable.Range(0, labels).Select(i => "Label" + i).ToArray()));
            Wire(form, "ddDia", Drop("DropDia", changed));
            Wire(form, "ddMes", Drop("DropMes", dateChanged));
            Wire(form, "ddAnyo", Drop("DropAnio", dateChanged));
            Wire(form, "ddSexo", Drop("DropSexo", changed));
            // Field names keep the forms' own spelling, so campoObervaciones is wired from
            // InputObervaciones.
            foreach (string field in new[] { "Nombre", "Obervaciones", "Altura", "Peso", "Patologia" })
                Wire(form, "campo" + field, Input("Input" + field, changed));
            // Each alert is an Image on an object named Alert..., which Show reports as on or off.
            foreach (string alert in new[] { "Nombre", "Sexo", "Fecha", "Patologia", "Peso", "Altura" })
                Wire(form, "imgAlert" + alert, Obj("Alert" + alert).AddComponent<Image>());
            Wire(form, "alertNombreText", Label("AlertNombreText"));
        }

        void SearchPatients()
        {
            buscarUsuarios search = new GameObject("BuscarUsuarios").AddComponent<buscarUsuarios>();
            search.texts = Labels("tTitle", "tSearchHint", "tSearch", "tNext", "tResults", "tEdit", "tCreate");
            // The search input gets no change hook, so setting it only changes its text. The
            // search itself runs on bBuscar.
            TMP_InputField input = Input("inputBuscarNombre", null);
            // The script reads the input's Text child, which Show skips because that child's
            // parent is an input field.
            search.inputTextBusqueda = Label("Text", input.gameObject);
            // The list element and the scroll parent are the same object.
            search.usuarioElement = search.parentScroll = Obj("UserList");
            search.buttonSelectUserPrefab = Obj("ButtonSelectUser");
            search.buttonSelectUserPrefab.AddComponent<Button>();
            Label("Text", search.buttonSelectUserPrefab);
            // The user-button template has a Button and a Text child. It is made inactive, so
            // GameObject.Find and Show both skip it.
            search.buttonSelectUserPrefab.SetActive(false);
            Btn("bBuscar", search.buscarUsuarioInput);
            // Next stores the session and then goes to build index 4, the repetitions screen, not
            // to ExerciseScene.
            search.bSiguiente = Btn("bSiguiente", () => { search.CreateSession(); SceneManager.LoadScene(4); });
            search.bResultados = Btn("bResultados", search.buttonStadistics);
            search.bUpdate = Btn("bUpdate", search.buttonEditUser);
            search.bCreate = Btn("bCreate", () => SceneManager.LoadScene(1));
        }

        void Exercise()
        {
            GameObject camera = Obj("KinectController");
            // The recording path comes from the last kinect command; without one, the field is
            // null.
            camera.AddComponent<KinectManager>().recordingFile = recordingFile;
            AvatarController avatar = Obj("Avatar").AddComponent<AvatarController>();
            MarchController march = Obj("MarchController").AddComponent<MarchController>();
            // Wire sets the field by reflection, so it also reaches a non-public serialized field.
            Wire(march, "avatarController", avatar);
            Btn("bStart", march.StartRecordingValues);
            Btn("bStop", march.buttonStopRecording);
        }

        void Repetitions()
        {
            ControladorUpperLimb screen = Obj("Controlador").AddComponent<ControladorUpperLimb>();
            screen.HeaderPanel = Header("HeaderPanel", null);
            screen.VariablesPanel = Parameters("VariablesPanel", null);
            GameObject lastRep = Obj("LastRepetition");
            GameObject container = Obj("LastRepetitionContainer", lastRep);
            screen.HeaderRepPanel = Header("HeaderRepPanel", container);
            screen.VariablesPanelRep = Parameters("VariablesPanelRep", container);
            // LastRepetition is deactivated after its children are built. They exist, but bConfirm
            // and bRemove cannot be found by name until a script shows the panel.
            lastRep.SetActive(false);
            screen.title = Label("ExerciseTitle");
            screen.tTexts = Labels("tConfirm", "tRemove", "tStartTest", "tContinue", "tSkip", "Reps");
            screen.chartData = NewChart("Chart", null).chartData;
            Btn("bConfirm", screen.ConfirmLastRep, lastRep);
            Btn("bRemove", screen.RemoveLastRep, lastRep);
            Btn("bStartTest", screen.StartTest);
            screen.buttonContinue = Btn("bContinue", screen.Continue);
            // Continue starts disabled, so clicking it reports that it is not interactable until a
            // script enables it.
            screen.buttonContinue.interactable = false;
            Btn("bSkip", screen.Skip);
        }

        void Results()
        {
            Obj("Main Camera").AddComponent<Camera>();
            GameObject holder = Obj("Resultados");
            SResultados results = holder.AddComponent<SResultados>();
            holder.AddComponent<pdfBuilder>();
            // Six panels: 0 holds the values, 1 the spread, and 2 to 5 the charts.
            results.panelsGO = Enumerable.Range(0, 6).Select(i => Obj("Panel" + i)).ToArray();
            results.HeaderPanels = new[] { Header("HeaderValues", results.panelsGO[0]), Header("HeaderSpread", results.panelsGO[1]) };
            results.VariablesPanel = new List<GameObject> { Parameters("ValuesPanel", results.panelsGO[0]), Parameters("SpreadPanel", results.panelsGO[1]) };
            string[] charts = { "trunkObliquity", "trunkTilt", "trunRotation", "pelvicObliquity", "pelvicTilt", "pelvicRotation", "abAdCadera",
                "caderaSagitalCinematic", "valVarRodilla", "rodillaSagitalCinematic", "cadera", "rodilla", "tobillo" };
            // The first four charts go to panel 2, and the rest go three per panel: i=4..6 to
            // panel 3, 7..9 to 4 and 10..12 to 5. For i=8, 3 + 4/3 = 4.
            for (int i = 0; i < charts.Length; i++) NewChart("Chart_" + charts[i], results.panelsGO[i < 4 ? 2 : 3 + (i - 4) / 3]);
            // Only panel 0 starts active.
            for (int i = 1; i < 6; i++) results.panelsGO[i].SetActive(false);
            results.panelsSprites = new[] { new Sprite { name = "values" }, new Sprite { name = "spread" }, new Sprite { name = "charts" } };
            results.panelImage = Obj("PanelImage").AddComponent<Image>();
            results.panelImage.sprite = results.panelsSprites[0];
            results.dSesiones = Obj("DropSesiones").AddComponent<Dropdown>();
            // Set on DropSesiones changes the legacy dropdown's value, and this hook then passes
            // that value to dropDownSelect.
            changeHooks[results.dSesiones.gameObject] = () => results.dropDownSelect(results.dSesiones.value);
            string[] patientTexts = { "Name", "Sex", "Weight", "Height", "Birthday", "Patology", "Assessment", "Observaciones", "Reps" };
            // Each patient label gets a Value child. texts holds the 9 patient labels followed by
            // the 5 button labels, 14 in all.
            results.texts = patientTexts.Select(n => { TextMeshProUGUI t = Label(n); Label("Value", t.gameObject); return t; })
                .Concat(Labels("tCsv", "tRaw", "tPdf", "tBack", "tComment")).ToArray();
            results.textToFill = new[] { Label("SavedTo") };
            results.popupSaved = Obj("PopupSaved");
            results.popupSaved.SetActive(false);
            results.Oclusion = Obj("Oclusion");
            results.Oclusion.SetActive(false);
            results.screenshotLimits = new[] { Obj("LimitLow").transform, Obj("LimitHigh").transform };
            // The two corners bound a screenshot area 1080 wide and 600 high.
            results.screenshotLimits[0].position = new Vector3(100, 60, 0);
            results.screenshotLimits[1].position = new Vector3(1180, 660, 0);
            results.PDFCamera = Obj("PDFCamera").AddComponent<Camera>();
            // The comment input has no hook. bComment reads its text at the moment it is clicked.
            TMP_InputField comment = Input("InputComment", null);
            Btn("bCsv", results.printCsvValoration);
            Btn("bRaw", results.PrintRawData);
            Btn("bPdf", () => results.buttonPrintValoration(0));
            Btn("bBack", results.Back);
            Btn("bComment", () => results.addComment(comment.text));
            Btn("bValues", () => results.ChangePanel(0));
            Btn("bSpread", () => results.ChangePanel(1));
            Btn("bCharts", () => results.ChangePanel(2));
            // The previous and next buttons are kept as objects in chartButtons and step the panel
            // by -1 and +1.
            results.chartButtons = new[] { Btn("bPrevious", () => results.ChangePanelAdd(-1)).gameObject, Btn("bNext", () => results.ChangePanelAdd(1)).gameObject };
        }

        void Tester()
        {
            DataTester tester = Obj("DataTester").AddComponent<DataTester>();
            tester.chart = new[] { NewChart("Chart", null) };
        }

        static GameObject Obj(string name, GameObject parent = null)
        {
            var go = new GameObject(name);
            // Passing false keeps the new object's local transform as created instead of
            // preserving its world position under the new parent.
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }

        static TextMeshProUGUI Label(string name, GameObject parent = null) { return Obj(name, parent).AddComponent<TextMeshProUGUI>(); }

        static TextMeshProUGUI[] Labels(params string[] names) { return names.Select(n => Label(n)).ToArray(); }

        static Button Btn(string name, Action onClick, GameObject parent = null)
        {
            Button button = Obj(name, parent).AddComponent<Button>();
            // AddListener takes a UnityAction, so the plain Action is wrapped in a lambda.
            button.onClick.AddListener(() => onClick());
            return button;
        }

        TMP_InputField Input(string name, Action changed)
        {
            TMP_InputField input = Obj(name).AddComponent<TMP_InputField>();
            // The placeholder is a child label, which Show skips.
            input.placeholder = Label("Placeholder", input.gameObject);
            // A null action leaves the field without a hook, whereas Drop always registers one.
            if (changed != null) changeHooks[input.gameObject] = changed;
            return input;
        }

        TMP_Dropdown Drop(string name, Action changed)
        {
            TMP_Dropdown drop = Obj(name).AddComponent<TMP_Dropdown>();
            changeHooks[drop.gameObject] = changed;
            return drop;
        }

        /// <summary>A header row: children 3 to 5 hold its three labels.</summary>
        static GameObject Header(string name, GameObject parent)
        {
            GameObject header = Obj(name, parent);
            // Cells 0 to 2 are bare objects, so the three labels land at child indices 3, 4 and 5.
            for (int i = 0; i < 6; i++) { GameObject cell = Obj("Cell" + i, header); if (i >= 3) cell.AddComponent<TextMeshProUGUI>(); }
            return header;
        }

        /// <summary>One child per parameter: a Title text, then a text per value.</summary>
        static GameObject Parameters(string name, GameObject parent)
        {
            GameObject panel = Obj(name, parent);
            for (int i = 0; i < valuesPerParameter.Length; i++)
            {
                // Parameter i has a Title label, then valuesPerParameter[i] labels Value0, Value1
                // and so on. For example, Parameter6 has only Title and Value0.
                GameObject parameter = Obj("Parameter" + i, panel);
                Label("Title", parameter);
                for (int v = 0; v < valuesPerParameter[i]; v++) Label("Value" + v, parameter);
            }
            return panel;
        }

        static Chart NewChart(string name, GameObject parent)
        {
            // ChartData and ChartOptions are added to the same object before Chart, which is added
            // last and returned.
            GameObject go = Obj(name, parent);
            go.AddComponent<ChartData>();
            go.AddComponent<ChartOptions>();
            return go.AddComponent<Chart>();
        }

        /// <summary>Sets a field, public or serialized, as the inspector does.</summary>
        static void Wire(object target, string field, object value)
        {
            // Including NonPublic lets it set private serialized fields as well as public ones.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        static void Send(object target, string method)
        {
            // Only a public method with that name is found, and it is called without arguments.
            target.GetType().GetMethod(method).Invoke(target, null);
        }
    }
}
