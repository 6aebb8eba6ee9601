/*
 * Fills each assigned text field from the scene's language texts, starting at entry 13; an
 * unassigned slot is skipped but keeps its offset.
 */
using UnityEngine;
using TMPro;

public class Translation : MonoBehaviour
{

    public TextMeshProUGUI[] texts;

    void Start()
    {
        string[] sceneTexts = MultilanguageManager.multilanguageManager.GetTexts();

        for (int i = 0; i < texts.Length; i++)
        {
            if (texts[i] == null)
                continue;
            texts[i].text = sceneTexts[i+13]; //id13
        }
    }
}
