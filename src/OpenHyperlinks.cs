/*
 * On a click on its TextMeshPro text, finds the link tag under the mouse and opens that link's ID
 * as a URL. A click outside any link gives index -1 and does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
 
//Attacth to textmeshpro.
[RequireComponent(typeof(TextMeshProUGUI))]
public class OpenHyperlinks : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        TMP_Text pTextMeshPro = GetComponent<TextMeshProUGUI>();
 
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, null);
        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];
 
            //You now have the url
            Application.OpenURL(linkInfo.GetLinkID());
        }
    }
}
