/*
 * Runs on the start screen. It picks the interface language from the installed system culture,
 * sets the current culture to en-US, creates the C:/NRHB folder tree where missing, and loads the
 * translated exercise names into Game_settings. The other public methods open the FAQ PDF and show
 * or hide the support dialog.
 */
using System;
using UnityEngine;
using System.IO;
using System.Globalization;
using TMPro;
using UnityEngine.SceneManagement;

public class gameStart : MonoBehaviour {

    public GameObject dialog;
    public TMP_Text[] texts;

    // Use this for initialization
    void Start () {

        // Any installed UI culture name containing "es" selects Spanish, otherwise English.
        if (System.Globalization.CultureInfo.InstalledUICulture.Name.Contains("es"))
        {
            setLanguage((int)MultilanguageManager.Languages.ES);
        }
        else
        {
            setLanguage((int)MultilanguageManager.Languages.EN);
        }
        // Forcing en-US makes number formatting and parsing use a dot as the decimal separator,
        // whatever the system locale.
        CultureInfo.CurrentCulture = new CultureInfo("en-US");

        dialog.SetActive(false);
        createNrhbFolder();
        createNrhbDownloadFolder();
        createNrhbPosturographyFolder();
        // Exercise names arrive as one translated string split on ';', and setLanguage refreshes
        // them on each language change.
        Game_settings.game_Settings.names = MultilanguageManager.multilanguageManager.GetTexts("ExerciseNames").Split(';');

        MultilanguageManager.multilanguageManager.setTexts(texts);
    }

    public void setLanguage(int _currentLen)
    {
        MultilanguageManager.multilanguageManager.currentLen = _currentLen;
        MultilanguageManager.multilanguageManager.setTexts(texts);
        Game_settings.game_Settings.names = MultilanguageManager.multilanguageManager.GetTexts("ExerciseNames").Split(';');

    }

    // Update is called once per frame
    void Update () {
		
	}

    //Chek if the folder "NRHB" exsists in path "C:" what is the main route of the records    

    public  void createNrhbFolder()
    {

        // Each folder is created only when missing, and the three calls in Start go from parent to
        // child.
        string sourcepath = (@"C:/NRHB");
        if (!Directory.Exists(sourcepath))
        {

            Directory.CreateDirectory(sourcepath);
        }
    }

    public void createNrhbDownloadFolder()
    {

        string sourcepath = (@"C:/NRHB/Downloads/");
        if (!Directory.Exists(sourcepath))
        {

            Directory.CreateDirectory(sourcepath);
        }
    }

    public void createNrhbPosturographyFolder()
    {

        string sourcepath = (@"C:/NRHB/Downloads/Posturography");
        if (!Directory.Exists(sourcepath))
        {

            Directory.CreateDirectory(sourcepath);
        }
    }

    public void showFaq()
    {

        // Only the Spanish FAQ file is opened, and only if it exists; OpenURL hands the path to
        // the system's default viewer.
        string filepath = (Application.streamingAssetsPath + "/FAQ_sp.pdf");
        Debug.Log("filepath: "+filepath);
        if (File.Exists(filepath))
        {
            Debug.Log("entra a aplication");
            Application.OpenURL(filepath);
        }

        

    }

    public void showSupport()
    {
        dialog.SetActive(true);
    }

    public void closeDialog()
    {
        dialog.SetActive(false);
    }




}
