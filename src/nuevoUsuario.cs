/*
 * Drives a form that registers a new patient. It fills the day and year dropdowns, keeps the day
 * list matched to the chosen month and year, validates the fields, writes the patient through
 * PatientDAO and then moves to the user search scene. The button handler calls validateValues and
 * then insertPatient, which does nothing unless validation passed, while onChangeDrop hides every
 * alert again. Some of the static fields take the last form values and, being static, outlive the
 * scene load that follows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class nuevoUsuario : MonoBehaviour
{
    /// <summary>
    /// Shared by patientIsInBD and insertPatient, each of which opens and closes its own connection
    /// in it.
    /// </summary>
    IDbConnection dbconn;
    string scene;
    public Text[] tTextos;
    public Dropdown[] dDropdowns;
    public TMP_Dropdown ddDia, ddMes, ddAnyo, ddSexo;
    public TMP_InputField campoNombre, campoObervaciones, campoAltura, campoPeso, campoPatologia;
    // MANTENEMOS VARIABLES ESTÁTICAS PARA GESTIONAR EL USUARIO RECIENTEMENTE CREADO
    static public string nombreUsuario = "";
    static public string sexoUsuario = "";
    static public string patologia = "";
    static public string observaciones = "";
    static public string altura = "";
    static public string peso = "";
    static public string diaNac = "";
    static public string mesNac = "";
    static public string anyoNac = "";
    static public string mes;
    public Image imgAlertNombre, imgAlertSexo, imgAlertFecha, imgAlertPatologia, imgAlertPeso, imgAlertAltura;
    public TMP_Text alertNombreText;
    bool visuales, vestibulares, articulares, cerebrales, activo;
    string formatDia = "";
    string formatMes = "";
    string anioText = "";
    Patient paciente;
    
    public TMP_Text[]texts;

	void Start()
    {
        // The day and year dropdowns are looked up by object name, replacing whatever the
        // inspector assigned, so the scene must contain objects named DropDia and DropAnio that
        // carry a TMP_Dropdown.
        ddDia = GameObject.Find("DropDia").GetComponent<TMP_Dropdown>();
        ddAnyo = GameObject.Find("DropAnio").GetComponent<TMP_Dropdown>();
        //ALERTAS DE VALIDACIÓN DE DATOS
        imgAlertNombre.enabled = false;
        imgAlertSexo.enabled = false;
        imgAlertFecha.enabled = false;
        imgAlertPatologia.enabled = false;
        imgAlertPeso.enabled = false;
        imgAlertAltura.enabled = false;
        //borramos las opciones en los desplegables, para poder mostrar el texto multi-idioma
        ddDia.ClearOptions();
        ddAnyo.ClearOptions();
        ddSexo.ClearOptions();
        string placeHolder = "";
        // Any language other than EN gets the Spanish placeholder.
        if (MultilanguageManager.multilanguageManager.currentLen == (int)MultilanguageManager.Languages.EN)
        {
            placeHolder = "Click here to edit";
        }
        else
        {
            placeHolder = "Pulsa aqui para editar";
        }
        campoNombre.placeholder.GetComponent<TextMeshProUGUI>().text = placeHolder;
        campoAltura.placeholder.GetComponent<TextMeshProUGUI>().text = placeHolder;
        campoObervaciones.placeholder.GetComponent<TextMeshProUGUI>().text = placeHolder;
        campoPatologia.placeholder.GetComponent<TextMeshProUGUI>().text = placeHolder;
        campoPeso.placeholder.GetComponent<TextMeshProUGUI>().text = placeHolder;
        MultilanguageManager.multilanguageManager.setTextsCreateUser(texts, ddDia, ddMes, ddAnyo, ddSexo, 1);
        //rellenamos dropdowns
        for (int i = 1; i <= 31; i++)
        {
            ddDia.options.Add(new TMP_Dropdown.OptionData(i.ToString()));
        }
        // Years are listed newest first after the placeholder, so option index 1 is the current
        // year and anyoSel == 0 is an empty choice.
        for (int i = DateTime.Now.Year; i >= 1900; i--)
        {
            ddAnyo.options.Add(new TMP_Dropdown.OptionData(i.ToString()));
        }
    }
    void Update()
    {
        // Escape leaves the form without saving and returns to the login scene.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SceneManager.LoadScene("S1login");
        }
    }
    public void dateChange()
    {
        // 2 is February only if index 0 of the month dropdown is a placeholder and January is 1.
        int mesSel = ddMes.value;
        int anyoSel = ddAnyo.value;
        // With no year chosen the day list is left as it is, so picking February before a year
        // keeps the current days until a year is chosen.
        if (anyoSel != 0)
        {
            int AnyoSelected = int.Parse(ddAnyo.options[anyoSel].text);
            if (mesSel == 2 && anyoSel != 0)
            {
                // Every rebuild goes through clearDay, so changing month or year discards the
                // chosen day and the user must pick it again.
                clearDay();
                // Gregorian leap rule: 2000 is divisible by 400 and gets 29 days, 1900 is
                // divisible by 100 but not by 400 and gets 28, and 2024 gets 29.
                if ((AnyoSelected % 4 == 0) && (AnyoSelected % 100 != 0) || AnyoSelected % 400 == 0)
                {
                    for (int i = 1; i <= 29; i++)
                    {
                        ddDia.options.Add(new TMP_Dropdown.OptionData(i.ToString()));
                    }
                }
                else
                {
                    for (int i = 1; i <= 28; i++)
                    {
                        ddDia.options.Add(new TMP_Dropdown.OptionData(i.ToString()));
                    }
                }
            }
            else
            {
                // April, June, September and November get 30 days; every other month index,
                // including 0 for no month, gets 31.
                switch (mesSel)
                {
                    case 4:
                    case 6:
                    case 9:
                    case 11:
                        clearDay();
                        for (int i = 1; i <= 30; i++)
                        {
                            ddDia.options.Add(new TMP_Dropdown.OptionData(i.ToString()));
                        }
                        break;
                    default:
                        clearDay();
                        for (int i = 1; i <= 31; i++)
                        {
                            ddDia.options.Add(new TMP_Dropdown.OptionData(i.ToString()));
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Resetting the value to 0 after clearing keeps the selection inside the new, possibly shorter
    /// list. A placeholder at index 0 keeps day numbers at their own index, as insertPatient reads
    /// them.
    /// </summary>
    public void clearDay()
    {
        ddDia.ClearOptions();
        ddDia.options.Add(new TMP_Dropdown.OptionData("Día"));
        ddDia.value = 0;
    }

    public bool validateValues()
    {
        // Index 0 in each dropdown counts as no choice, so the checks below treat value 0 as
        // missing.
        int dia = ddDia.value;
        int mes = ddMes.value;
        int anyo = ddAnyo.value;
        int sexo = ddSexo.value;
        // cogemos el valor de campos de entrada de texto
        nombreUsuario = campoNombre.text;
        observaciones = campoObervaciones.text;
        altura = campoAltura.text;
        peso = campoPeso.text;
        patologia = campoPatologia.text;
        UnityEngine.Debug.Log("nombre" + nombreUsuario + " " + altura + " " + peso + " dia " + dia + " mes " + mes + " año " + anyo + " sexo " + sexo + " patologia " + patologia);
        // The database lookup runs before the checks, even when the name is empty.
        bool existeUsuario = patientIsInBD(nombreUsuario);
        bool todoCorrecto = true;
        //validamos campos
        if (sexo == 0)
        {
            todoCorrecto = false;
            imgAlertSexo.enabled = true;
        }
        if (dia == 0 || mes == 0 || anyo == 0)
        {
            todoCorrecto = false;
            imgAlertFecha.enabled = true;
        }
        if (nombreUsuario.Equals("") || nombreUsuario.Equals(" ") || nombreUsuario == null)
        {
            todoCorrecto = false;
            imgAlertNombre.enabled = true;
        }else if (existeUsuario)
        {
            // A duplicate name shows the text alert rather than the image, with a fixed Spanish
            // message; onChangeDrop hides it again.
            todoCorrecto = false;
            alertNombreText.text = "El usuario ya existe";
            alertNombreText.enabled = true;
        }
        // True only when none of the checks failed; each failed check turns on its own alert, so
        // several can be visible at once.
        return todoCorrecto;
    }

    public void insertPatient(bool goodValue)
    {
        if (goodValue)
        {
            // The day index doubles as the day number because of the placeholder at index 0; day 7
            // becomes "07", so the date reads dd/mm/yyyy, for example 07/03/1985.
            if (ddDia.value < 10)
            {
                formatDia = "0" + ddDia.value.ToString();
            }
            else
            {
                formatDia = ddDia.value.ToString();
            }
            if (ddMes.value < 10)
            {
                formatMes = "0" + ddMes.value.ToString();
            }
            else
            {
                formatMes = ddMes.value.ToString();
            }
            int anio = ddAnyo.value;
            // The year is read from the option text rather than the index, since years are listed
            // newest first.
            anioText = ddAnyo.options[anio].text;
            // Patient receives the sex as the dropdown index, while sexoUsuario keeps its
            // displayed text.
            int sexo = ddSexo.value;
            sexoUsuario = ddSexo.options[sexo].text;
            patologia = campoPatologia.text;
            nombreUsuario = campoNombre.text;
            //cogemos valores del formulario
            observaciones = campoObervaciones.text;
            altura = campoAltura.text;
            peso = campoPeso.text;
            // Empty height or weight is stored as 0; any other text that is not an integer makes
            // Convert.ToInt32 throw FormatException before anything is written.
            if (altura == "")
                altura = "0";
            if (peso == "")
                peso = "0";

            int alturaInt = Convert.ToInt32(altura);
            int pesoInt = Convert.ToInt32(peso);

            activo = true;
            string fechaNac = formatDia + "/" + formatMes + "/" + anioText;
            paciente = new Patient(nombreUsuario, fechaNac, sexo, patologia, alturaInt, pesoInt, observaciones, activo);
            dbconn = dbconnection.openConection();
            PatientDAO daoPatient = new PatientDAO(dbconn);
            daoPatient.addPatient(paciente);
            dbconn.Close();
            // The move to the search scene happens only after an insert; a failed validation keeps
            // the user on the form.
            BuscarUsuario();
        }
    }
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

    private void Load()
    {
        SceneManager.LoadScene(scene);
    }
    public void BuscarUsuario()
    {
        scene = "S2buscarUsuario";
        // Invoke finds the method by its name string, so renaming Load breaks the scene change
        // without a compile error; Load runs 0.3 seconds later and reads scene at that moment.
        this.Invoke("Load", 0.3f);
    }
    public void buttonInsertPatient()
    {
        bool goodValues = validateValues();
        insertPatient(goodValues);
    }

    public bool patientIsInBD(string name){
        UnityEngine.Debug.Log("paciente encontrado?"+name);
        bool encontrado = false;
        dbconn = dbconnection.openConection();
        PatientDAO daoPatient = new PatientDAO(dbconn);
        List<Patient> coincidencias=daoPatient.getByName(name);
        dbconn.Close();
        // The name counts as taken when getByName returns at least one patient.
        if (coincidencias.Count > 0){
            encontrado = true;
        }
        return encontrado;
    }
}
