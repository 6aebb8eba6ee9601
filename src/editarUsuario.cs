/*
 * Edits one patient. It fills a form from Game_settings.game_Settings.patientActive and checks the
 * input. It then either writes the changed patient back with PatientDAO.update or marks it
 * inactive, and returns to the search scene. Start builds the day and year dropdowns before
 * chargePatientEdit selects the stored date, so that order must be kept. Dropdown index 0 counts
 * as nothing chosen, and the day and month indexes double as the day and month numbers when the
 * date string is rebuilt. The static string fields hold copies of the latest form values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class editarUsuario : MonoBehaviour  {


    /// <summary>
    /// Opened and closed around each database call; it is not kept open between calls.
    /// </summary>
    IDbConnection dbconn;
    /// <summary>
    /// Patient being edited; its idPatient decides which stored row update overwrites.
    /// </summary>
    public Patient patientCharged;

    private string scene;
    private string formatDia = "";
    private string formatMes = "";
    private string anioText = "";
    public Text[] tTextos;
    public Dropdown[] dDropdowns;
    public TMP_Dropdown ddDia;
    public TMP_Dropdown ddMes;
    public TMP_Dropdown ddAnyo;
    public TMP_Dropdown ddSexo;
    public TMP_InputField campoNombre;
    public TMP_InputField campoObervaciones;
    public TMP_InputField campoAltura;
    public TMP_InputField campoPeso;
    public TMP_InputField campoPatologia;
    /// <summary>
    /// Static, so the last values read from the form are reachable without an instance. They are
    /// rewritten on each load and validation.
    /// </summary>
    public static string nombreUsuario = "";
    public static string sexoUsuario = "";
    public static string patologia = "";
    public static string observaciones = "";
    public static string altura = "";
    public static string peso = "";
    public static string diaNac = "";
    public static string mesNac = "";
    public static string anyoNac = "";


    public static string mes;


    public Image imgAlertNombre;
    public Image imgAlertSexo;
    public Image imgAlertFecha;
    public Image imgAlertPatologia;
    public Image imgAlertPeso;
    public Image imgAlertAltura;

    public TMP_Text alertNombreText;

    private bool visuales;
    private bool vestibulares;
    private bool articulares;
    private bool cerebrales;
    private bool activo;
    private Patient paciente;

    public GameObject panelDialog;
    public TMP_Text textDialog;
    public TMP_Text[] texts;

    void Start() {
        // These two dropdowns are found by object name, replacing whatever the inspector assigned.
        ddDia = GameObject.Find("DropDia").GetComponent<TMP_Dropdown>();
        ddAnyo = GameObject.Find("DropAnio").GetComponent<TMP_Dropdown>();
        imgAlertNombre.enabled = false;
        imgAlertSexo.enabled = false;
        imgAlertFecha.enabled = false;
        imgAlertPatologia.enabled = false;
        imgAlertPeso.enabled = false;
        imgAlertAltura.enabled = false;


        // Month options are not cleared here; day, year and sex are rebuilt from scratch.
        ddDia.ClearOptions();
        ddAnyo.ClearOptions();
        ddSexo.ClearOptions();
        panelDialog.SetActive(false);
        string placeholderText="";

        // Any language other than English gets the Spanish placeholder.
        if (MultilanguageManager.multilanguageManager.currentLen == (int)MultilanguageManager.Languages.EN){
            placeholderText = "Click here to edit";
        }
        else {
            placeholderText= "Pulsa aqui para editar";
        }
        // The same placeholder goes into all five text fields.
        campoNombre.placeholder.GetComponent<TextMeshProUGUI>().text = placeholderText;
        campoAltura.placeholder.GetComponent<TextMeshProUGUI>().text = placeholderText;
        campoObervaciones.placeholder.GetComponent<TextMeshProUGUI>().text = placeholderText;
        campoPatologia.placeholder.GetComponent<TextMeshProUGUI>().text = placeholderText;
        campoPeso.placeholder.GetComponent<TextMeshProUGUI>().text = placeholderText;
        MultilanguageManager.multilanguageManager.setTextsCreateUser(texts, ddDia, ddMes, ddAnyo, ddSexo, 5);
        textDialog.text = MultilanguageManager.multilanguageManager.GetTexts()[34];

        // Days 1 to 31, and years from the current year down to 1900, are appended after whatever
        // setTextsCreateUser placed first. The newest year comes first.
        for (int d = 1; d <= 31; d++)
        {
            ddDia.options.Add(new TMP_Dropdown.OptionData(d.ToString ()));
        }
        for (int a = DateTime.Now.Year; a >= 1900; a--)
        {
            ddAnyo.options.Add(new TMP_Dropdown.OptionData(a.ToString()));
        }

        // Runs last because it selects options by text and index, and those options exist only
        // after the loops above.
        chargePatientEdit();
        
    }

    void Update() {
        // Escape goes to the login scene at once, without saving the form.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("S1login");
        }
    }
    public void dateChange()
    {

        // Both values are option indexes. The month index is compared as a month number, while the
        // year is read from its option text.
        int mes = ddMes.value;
        int año = ddAnyo.value;

        // With year index 0 (no year chosen) the day list is left as it is.
        if (año != 0)
        {
            int anyoReal = int.Parse(ddAnyo.options[año].text);
            if (mes == 2 && año != 0)
            {
          
                clearDay();
                // Gregorian leap rule: 2000 is divisible by 400 and gets 29 days, 1900 is
                // divisible by 100 but not 400 and gets 28, and 2024 is divisible by 4 only and
                // gets 29.
                if ((anyoReal % 4 == 0 && anyoReal % 100 != 0) || (anyoReal % 400 == 0))
                {
                    for (int d = 1; d <= 29; d++)
                    {
                        ddDia.options.Add(new TMP_Dropdown.OptionData(d.ToString()));
                    }
                }
                else
                {
                    for (int d = 1; d <= 28; d++)
                    {
                        ddDia.options.Add(new TMP_Dropdown.OptionData(d.ToString()));
                    }
                }


            }
            else
            {

                // Months 4, 6, 9 and 11 get 30 days, and any other month index, including 0, gets
                // 31. Every branch calls clearDay, so a day chosen earlier is reset.
                switch (mes)
                {
                    case 4:
                    case 6:
                    case 9:
                    case 11:
                        {
                            clearDay();
                            for (int d = 1; d <= 30; d++)
                            {
                                ddDia.options.Add(new TMP_Dropdown.OptionData(d.ToString()));
                            }
                        }
                        break;
                    default:
                        {
                            clearDay();
                            for (int d = 1; d <= 31; d++)
                            {

                                ddDia.options.Add(new TMP_Dropdown.OptionData(d.ToString()));
                            }
                        }
                        break;
                }
            }
        }

    }
    public void clearDay()
    {
        Debug.Log("entran en clearDay");
        ddDia.ClearOptions();
        // Puts the placeholder back at index 0 so each day option's index equals its day number,
        // which updatePatient depends on.
        ddDia.options.Add(new TMP_Dropdown.OptionData("Día"));
        // Resetting to 0 means the day must be picked again after a month or year change.
        ddDia.value = 0;
    }

    public bool validateValues()
    {
        Debug.Log("entra en validate values");
        int diaNac = ddDia.value;
        int mesNac = ddMes.value;
        int añoNac = ddAnyo.value;
        int sexoUser = ddSexo.value;
       
        nombreUsuario = campoNombre.text;
        observaciones = campoObervaciones.text;
        altura = campoAltura.text;
        peso = campoPeso.text;
        patologia = campoPatologia.text;
       
        Debug.Log("nombre" + nombreUsuario + " " + altura + " " + peso+ " dia "+ diaNac+ " mes "+ mesNac+ " año "+ añoNac+ " sexo "+ sexoUser+ " patologia "+ patologia);
        // Every check runs even after a failure, so all wrong fields show their alerts together.
        bool correctValues = true;

      
        // Index 0 of each dropdown counts as not chosen.
        if (sexoUser == 0)
        {
            correctValues = false;
            imgAlertSexo.enabled = true;
        }

        if (diaNac == 0 || mesNac == 0 || añoNac == 0)
        {
            correctValues = false;
            imgAlertFecha.enabled = true;
        }

        // Only the empty string and a single space count as blank; two spaces pass.
        if ((patologia.Equals("")) || (patologia.Equals(" ")) || (patologia == null))
        {
            correctValues = false;
            imgAlertPatologia.enabled = true;
        }

        if ((nombreUsuario.Equals("")) || (nombreUsuario.Equals(" ")) || (nombreUsuario == null))
        {
            correctValues = false;
            imgAlertNombre.enabled = true;
        }

        if (altura.Equals("") || (altura.Equals(" ")) || (altura == null))
        {
            correctValues = false;
            imgAlertAltura.enabled = true;
        }
        else
        {

            // Every character must be a digit, so values such as "72.5" or "-3" are rejected. This
            // lets updatePatient convert them with Convert.ToInt32.
            foreach (char c in altura)
            {
                if (!Char.IsDigit(c))
                {
                    correctValues = false;
                    imgAlertAltura.enabled = true;
                }

            }
        }

        if (peso.Equals("") || (peso.Equals(" ")) || (peso == null))
        {
            correctValues = false;
            imgAlertPeso.enabled = true;
        }
        else
        {
            foreach (char c in peso)
            {
                if (!Char.IsDigit(c))
                {
                    correctValues = false;
                    imgAlertPeso.enabled = true;
                }
            }
        }
        return correctValues;
    }

    public void updatePatient(bool goodValue)
    {
        Debug.Log("entra a updatepatient");
        if (goodValue)
        {

            // Day and month indexes are used as the numbers themselves, padded to two digits:
            // index 7 gives "07", index 12 gives "12".
            if (ddDia.value < 10)
            {
                formatDia = "0" + ddDia.value;
            }
            else
            {
                formatDia = ddDia.value.ToString();
            }

            if (ddMes.value < 10)
            {

                formatMes = "0" + ddMes.value;

            }
            else
            {
                formatMes = ddMes.value.ToString();
            }
            int añoNac = ddAnyo.value;
            // The year is taken from the option text, not the index, because year options run from
            // newest down.
            anioText = ddAnyo.options[añoNac].text;

            int sexoUser = ddSexo.value;
            // The sex option text is kept in the static field, but the Patient stores the index
            // sexoUser, which chargePatientEdit later puts straight back into ddSexo.value.
            sexoUsuario = ddSexo.options[sexoUser].text;
            Debug.Log("sexo " + sexoUsuario);


            nombreUsuario = campoNombre.text;
            observaciones = campoObervaciones.text;
            altura = campoAltura.text;
            peso = campoPeso.text;
            patologia = campoPatologia.text;

            int alturaInt = Convert.ToInt32(altura);
            int pesoInt = Convert.ToInt32(peso);



            // Builds day/month/year with slashes. For example, day 7 and month 3 give "07/03/"
            // followed by the year text. chargeDdateDropdown splits this same layout.
            string fecha = formatDia + "/" + formatMes + "/" + anioText;

            Debug.Log("fecha: " + formatDia + "/" + formatMes + "/" + anioText);

            int id = patientCharged.idPatient;

            // An edited patient is always saved as active.
            activo = true;


            Debug.Log("Nombre " + nombreUsuario + " fecha: " + fecha + " Sexo: "+ sexoUsuario + " patologia: "+ patologia + " observaciones "+ observaciones);
            paciente = new Patient(id, nombreUsuario, fecha, sexoUser, patologia, alturaInt, pesoInt, observaciones, activo);

            dbconn = dbconnection.openConection();

 
            PatientDAO patAdmin = new PatientDAO(dbconn);
            // Uses the existing idPatient, so the stored row is replaced rather than a new one
            // added.
            patAdmin.update(paciente);
            dbconn.Close();

            // Returns to the search scene only after a save. On invalid input the form stays open
            // with its alerts shown.
            BuscarUsuario();

        }

    }

    /// <summary>
    /// Hides every alert, including the name alert text, whenever a field changes.
    /// </summary>
    public void onChangeDrop()
    {
        alertNombreText.enabled = false;
        imgAlertNombre.enabled = false;
        imgAlertSexo.enabled = false;
        imgAlertFecha.enabled = false;
        imgAlertPatologia.enabled = false;
        imgAlertPeso.enabled = false;
        imgAlertAltura.enabled = false;
    }


    /// <summary>
    /// Called by name through Invoke from BuscarUsuario.
    /// </summary>
    private void Load()
    {
        SceneManager.LoadScene(scene);
    }

    public void BuscarUsuario()
    {
        scene = "S2buscarUsuario";
        Invoke("Load", 0.3f);
    }

    public void buttonUpdatePatient()
    {
        // Validation must run first; updatePatient does nothing unless it passed.
        bool correctValues = validateValues();
        updatePatient(correctValues);

    }

    public void chargePatientEdit()
    {
        // Requires a patient selected on the search screen; the form and the static copies are
        // filled from that shared object.
        patientCharged = Game_settings.game_Settings.patientActive;

        nombreUsuario = campoNombre.text = patientCharged.name;
        observaciones = campoObervaciones.text = patientCharged.description;
        altura = campoAltura.text = patientCharged.height.ToString();
        peso = campoPeso.text = patientCharged.weight.ToString();
        patologia = campoPatologia.text = patientCharged.pathology.ToString();

        ddSexo.value = (patientCharged.gender);
        chargeDdateDropdown();
    }

    public void chargeDdateDropdown()
    {
        // Expects the day/month/year layout written by updatePatient, with at least one character
        // in each part.
        string[] birthdate = patientCharged.birthdate.Split('/');

        Debug.Log("dia "+birthdate[1].Substring(0, 1));

        // One leading zero is stripped, so "07" becomes "7" and matches the day option text. The
        // month gets the same treatment before it is parsed.
        if (birthdate[0].Substring(0, 1).Contains("0"))
        {         
            
            birthdate[0] = birthdate[0].Remove(0, 1);
            
        }

        if (birthdate[1].Substring(0, 1).Contains("0"))
        {
            Debug.Log("mes "+birthdate[1].Substring(0, 1));
            
            

            birthdate[1] = birthdate[1].Remove(0, 1);

        }



        // Day and year are matched by option text and the month by index, so month 3 selects
        // option 3.
        for (int i = 0; i < ddDia.options.Count; i++)
        {
            if (ddDia.options[i].text.Equals(birthdate[0]))
            {

                ddDia.value = i;
            }
        }

        for (int i = 0; i < ddMes.options.Count; i++)
        {
            if (i == int.Parse(birthdate[1]))
            {
                ddMes.value = i;

            }
        }

        for (int i = 0; i < ddAnyo.options.Count; i++)
        {
            if (ddAnyo.options[i].text.Equals(birthdate[2]))
            {
                ddAnyo.value = i;

            }
        }

    }

    public void deleteYes()
    {

        // Works on the shared active patient, then goes back to the search scene, which lists
        // patients from getAllActives.
        patientCharged = Game_settings.game_Settings.patientActive;
        
        dbconn = dbconnection.openConection();

        PatientDAO admin = new PatientDAO(dbconn);
        // The patient is passed to setActiveFalse rather than removed.
        admin.setActiveFalse(patientCharged);
        dbconn.Close();

        BuscarUsuario();


    }
    public void deleteNo()
    {
        // Closing the dialog keeps the patient and the form unchanged.
        panelDialog.SetActive(false);

    }
}
