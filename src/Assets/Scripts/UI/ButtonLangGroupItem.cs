/*
 * Highlights one language button as chosen or not. Awake caches the child named RawImage as a
 * marker, and SetSelected switches the button's Image between two shared static colors and shows
 * the marker only when selected.
 */
using UnityEngine;
using Lean.Localization;
using UnityEngine.UI;

public class ButtonLangGroupItem : MonoBehaviour
{
    private static Color ButtonLangSelected = new Color(1f, 0f, 0.55859375f, 1f);
    private static Color ButtonLangNormal = new Color(0.890625f, 0.36328125f, 0.578125f, 0.78125f);

    public SystemLanguage language; //工作时语言对应

    private GameObject ImageMarker;

    // Use this for initialization
    void Awake()
    {
        // If no child named RawImage exists, Find returns null and reading gameObject throws here.
        ImageMarker = transform.Find("RawImage").gameObject;
    }

    public void SetSelected(bool selected)
    {
        if (selected == true)
        {
            GetComponent<Image>().color = ButtonLangSelected;
            ImageMarker.SetActive(true);
        }
        else
        {
            GetComponent<Image>().color = ButtonLangNormal;
            ImageMarker.SetActive(false);
        }
    }
}
