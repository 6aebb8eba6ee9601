/*
 * Drives the patient search screen. It loads active patients from the database, builds one button
 * per patient under a scroll view, and tracks which patient is picked. A button click runs
 * selectedUser. That greys every button, highlights the clicked one and copies the matching
 * patient into Game_settings.game_Settings.patientActive, the shared state that the edit, results
 * and session code read. The action buttons stay disabled until a patient is picked. Edit and
 * results then load another scene after a short delay through Load.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Data;
using System.Collections.Generic;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;



public class buscarUsuarios : MonoBehaviour  {


    /// <summary>
    /// Full list of active patients. It stays null when the database returns none, so showUsers and
    /// the name lookup in setUserActive have nothing to work with.
    /// </summary>
    private List<Patient> patientList;
    /// <summary>
    /// Result of the last name search, filled by setFoundPatientList and drawn by Repaint.
    /// </summary>
    private List<Patient> patientListFound;
    /// <summary>
    /// Buttons currently on screen, in creation order. allGrey recolors exactly these, so each
    /// rebuild clears the list before adding new buttons.
    /// </summary>
    private List<Button> buttonList = new List<Button>();
    private Patient patientSelected;
    private string userCharged = "";
    private int lastSession;
    private IDbConnection dbconn;


    public TMP_Text inputTextBusqueda;
    public TMP_Text[] texts;
    public GameObject usuarioElement;
    public GameObject buttonSelectUserPrefab;
    public GameObject parentScroll;
    public Button bSiguiente;
    public Button bResultados;
    public Button bUpdate;
    public Button bCreate;

    public bool buttonPresed = false;

    /// <summary>
    /// Scene name read by Load when Invoke fires; it is set just before each Invoke call.
    /// </summary>
    private string scene;

    void Start() {

        // Removes a PosturographyManager object left from an earlier scene, if one exists.
        GameObject target = GameObject.Find("PosturographyManager");
        if (target != null)
        {
            Destroy(target);
        }
        getUsers();
        showUsers();
        // Clears both the local and the shared selection so no earlier patient carries over into
        // this screen.
        patientSelected = null;
        Game_settings.game_Settings.patientActive = null;
        bSiguiente.interactable = false;
        bResultados.interactable = false;
        bUpdate.interactable = false;        
        MultilanguageManager.multilanguageManager.setTexts(texts);
    }

    void Update() {

    }
        

    //Gets all users from DB
    public void getUsers() {

        dbconn = dbconnection.openConection();

        //Patient Admin Code
        PatientDAO patientAdmin = new PatientDAO(dbconn);
        List<Patient> patients = patientAdmin.getAllActives();

        // An empty result leaves patientList as it was (null on first load), so no buttons are
        // built.
        if (patients.Count != 0) {

            patientList = patients;
        }
        dbconn.Close();

    }
    //Show a list of buttons with patients in a scrolling view
    private void showUsers() {

        if (patientList != null) {

            for (int i = 0; i < patientList.Count; i++)
            {

                Patient p = patientList[i];

                // The patient name goes into the button's first TMP_Text. setUserActive later
                // reads that text back to find the patient, so the label is the only link between
                // a button and its patient.
                GameObject instance = Instantiate(buttonSelectUserPrefab);

                TMP_Text nameText = instance.GetComponentsInChildren<TMP_Text>()[0];
                nameText.text = p.name;

                // Names run ButtonSelectUser1, ButtonSelectUser2 and so on in list order.
                // SetParent with false keeps the prefab's local position and scale instead of its
                // world position.
                instance.name = "ButtonSelectUser" + (i + 1);
                instance.transform.SetParent(parentScroll.transform, false);


                Button button = instance.GetComponent<Button>();

                buttonList.Add(button);
                button.onClick.AddListener(selectedUser);
            }
        }
    }

    //Action when the user select a patient shoving it in green
    public void selectedUser() {

        // Order matters: deselectedUser clears patientSelected and disables the buttons first, and
        // then setUserActive sets the new patient. A click on a button whose name matches no
        // patient therefore leaves nothing selected.
        deselectedUser();
        allGrey();

        setUserActive();
        buttonPresed = true;
        bSiguiente.interactable = true;
        bUpdate.interactable = true;
        // Results open only if a patient was matched and has at least one stored session.
        // userStadistics relies on this when it reads the first session.
        if (patientSelected != null && SResultados.getListSession(Game_settings.game_Settings.patientActive.idPatient).Count > 0){
            bResultados.interactable = true;
        }
        else{
            bResultados.interactable = false;
        }

    }

    //Deselects the user and disables the action buttons
    public void deselectedUser() {
        buttonPresed = false;
        bSiguiente.interactable = false;
        bResultados.interactable = false;
        bUpdate.interactable = false;
        patientSelected = null;
    }
    //Change a list of buttons to grey
    void allGrey() {
        foreach (Button b in buttonList)
        {

            ColorBlock cb = b.colors;
            cb.normalColor = new Color(0.6132076f, 0.6132076f, 0.6132076f);
            b.colors = cb;

        }
    }



    //Making that the actual button is selected and changed to green
    public void setUserActive() {

        //Containt the actual Selected button 
        Button button = GameObject.Find(EventSystem.current.currentSelectedGameObject.name).GetComponent<Button>();

        // The clicked button comes from the event system's selected object, looked up again by its
        // name. The highlight goes on normalColor, the same field allGrey resets.
        ColorBlock cb = button.colors;
        cb.normalColor = new Color(0.9294118f, 0.09803922f, 0.4235294f);
        button.colors = cb;


        //Containt the actual Selected button's name
        string name = button.GetComponentsInChildren<TMP_Text>()[0].text.ToString();

        // Matches by displayed name and does not stop at the first hit, so when two patients share
        // a name the later one in patientList wins.
        for (int i = 0; i < patientList.Count; i++) {

            if (patientList[i].name.Equals(name)) {

                patientSelected = patientList[i];
                Game_settings.game_Settings.patientActive = patientSelected;               
            }
        }
    }
    public void setFoundPatientList(string name)
    {
        // The search queries the database through getByNameActives rather than filtering
        // patientList.
        dbconn = dbconnection.openConection();

        //Patient Admin Code
        PatientDAO patientAdmin = new PatientDAO(dbconn);
        patientListFound = patientAdmin.getByNameActives(name);
        dbconn.Close();
    }
    public void buscarUsuarioInput()
    {
        string name = GameObject.Find("inputBuscarNombre").GetComponent<TMP_InputField>().text;
        Debug.Log("busqueda: "+ name);

        // Only an empty box or a single space restores the full list; any other text, even several
        // spaces, is sent as a search.
        if (name.Equals(" ") || name.Equals(""))
        {
            buttonList.Clear();
            for (int i = 0; i < usuarioElement.transform.childCount; i++)
            {
                GameObject.Destroy(usuarioElement.transform.GetChild(i).gameObject);
            }
            showUsers();
        }
        else
        {
            setFoundPatientList(name);

            Repaint(patientListFound);

        }    

    }
    private void Repaint(List<Patient> lista )
    {
        // An empty search result leaves the current buttons on screen untouched.
        if(lista.Count > 0)
        {
            buttonList.Clear();
            for (int i = 0; i < usuarioElement.transform.childCount; i++)
            {
                GameObject.Destroy(usuarioElement.transform.GetChild(i).gameObject);
            }
            for (int i = 0; i < lista.Count; i++)
            {
                Patient p = lista[i];

                GameObject instance = Instantiate(buttonSelectUserPrefab);

                TMP_Text nameText = instance.GetComponentsInChildren<TMP_Text>()[0];
                nameText.text = p.name;

                instance.name = "ButtonSelectUser" + (i + 1);
                instance.transform.SetParent(parentScroll.transform, false);


                Button button = instance.GetComponent<Button>();

                buttonList.Add(button);
                button.onClick.AddListener(selectedUser);

            }

        }
    }


    /// <summary>
    /// Called by name through Invoke, so renaming it breaks the delayed scene loads without a
    /// compile error.
    /// </summary>
    private void Load()
    {
        SceneManager.LoadScene(scene);
    }


    public void buttonEditUser()
    {
        if (patientSelected != null)
        {
            this.editarUsuario();
        }
    }

    public void editarUsuario()
    {

        scene = "S2editarUsuario";
        Invoke("Load", 0.3f);

    }

    public void buttonStadistics()
    {
        if (patientSelected != null)
        {
            userStadistics();
        }
        else
        {
            bResultados.interactable = false;
        }
    }

    public void userStadistics()
    {
        List<Session> sessionResultados = SResultados.getListSession(Game_settings.game_Settings.patientActive.idPatient);

        // Takes the first session in the returned list. The list must be non-empty, which the
        // bResultados check in selectedUser provides.
        Game_settings.game_Settings.session = sessionResultados[0].idSession;


        scene = "S6Resultados";
        Invoke("Load", 0.3f);
    }
    public void CreateSession()
    {
        // Enables a single exercise, index 0, matching gs_id_exercise below.
        Game_settings.game_Settings.ejerciciosActivados = new bool[1] {
                   true
                  
            };

   


            // Needs patientActive to be set, since its idPatient becomes the owner of the new
            // session.
            Session session = createNewSession(Game_settings.game_Settings.patientActive.idPatient);

        Game_settings.game_Settings.gs_path_0 = "C:/NRHB/Records_k4a/temp";
        
        // This method only fills shared settings; it loads no scene.
        Game_settings.game_Settings.session = session.idSession ;
        Game_settings.game_Settings.gs_id_exercise = 0;

    }

    //This function creates a new Exercisession
    Session createNewSession(int idPatient)
    {

        // Opens its own connection, inserts the session through addSession and closes the
        // connection before returning the created Session.
        IDbConnection connection = dbconnection.openConection();

        SessionDAO sessionAdmin = new SessionDAO(connection);
        Session session = sessionAdmin.addSession(idPatient);
        connection.Close();

        return session;
    }
   
}
