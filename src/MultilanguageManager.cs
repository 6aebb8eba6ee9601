using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The interface texts in English and Spanish, kept across scenes. StreamingAssets/Languages.json
/// holds, per language, the entries of each scene (by scene name) and of the keys ExerciseNames,
/// Charts, CSV and CSVRAW.
/// </summary>
public class MultilanguageManager : MonoBehaviour
{
    public static MultilanguageManager multilanguageManager;

    public enum Languages { EN, ES }

    public int currentLen;

    private Dictionary<string, Dictionary<string, string[]>> texts;

    void Awake()
    {
        if (multilanguageManager && multilanguageManager != this)
        {
            Destroy(gameObject);
            return;
        }
        multilanguageManager = this;
        DontDestroyOnLoad(gameObject);
        string json = File.ReadAllText(Application.streamingAssetsPath + "/Languages.json");
        texts = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string[]>>>(json);
    }

    private string[] entries(string key)
    {
        return texts[((Languages)currentLen).ToString()][key];
    }

    /// <summary>
    /// The key's entries in the current language, joined with ";".
    /// </summary>
    public string GetTexts(string key)
    {
        return string.Join(";", entries(key));
    }

    /// <summary>
    /// The active scene's entries in the current language.
    /// </summary>
    public string[] GetTexts()
    {
        return entries(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Puts entry i into text i; empty slots are skipped.
    /// </summary>
    public void setTexts(TMP_Text[] labels)
    {
        string[] sceneTexts = GetTexts();
        for (int i = 0; i < labels.Length; i++)
        {
            if (labels[i] != null)
                labels[i].text = sceneTexts[i];
        }
    }

    /// <summary>
    /// The scene's entries from first on are the 18 leading options of the date and sex dropdowns:
    /// day placeholder, month placeholder, the twelve months, year placeholder, sex placeholder,
    /// male, female, so an option's index is its day, month or gender number. The labels take the
    /// other entries in order.
    /// </summary>
    public void setTextsCreateUser(TMP_Text[] labels, TMP_Dropdown ddDia, TMP_Dropdown ddMes, TMP_Dropdown ddAnyo, TMP_Dropdown ddSexo, int first)
    {
        string[] sceneTexts = GetTexts();
        int options = 18;
        ddMes.ClearOptions();
        ddDia.options.Add(new TMP_Dropdown.OptionData(sceneTexts[first]));
        for (int i = 1; i <= 13; i++)
        {
            ddMes.options.Add(new TMP_Dropdown.OptionData(sceneTexts[first + i]));
        }
        ddAnyo.options.Add(new TMP_Dropdown.OptionData(sceneTexts[first + 14]));
        for (int i = 15; i < options; i++)
        {
            ddSexo.options.Add(new TMP_Dropdown.OptionData(sceneTexts[first + i]));
        }

        for (int i = 0; i < labels.Length; i++)
        {
            if (labels[i] != null)
                labels[i].text = sceneTexts[i < first ? i : i + options];
        }
    }
}
