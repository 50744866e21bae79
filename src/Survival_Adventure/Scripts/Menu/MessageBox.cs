using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// message box to display message
/// </summary>
public class MessageBox : MonoBehaviour
{
    Text TextTitle;
    Text TextMessage;
    Button ok;

    RectTransform rectTransform;

    /// <summary>
    /// register listeners and hide the box
    /// </summary>
    void Start()
    {
        TextTitle = transform.Find("PanelContent/TextTitle").GetComponent<Text>();
        TextMessage = transform.Find("PanelContent/TextMessage").GetComponent<Text>();
        ok = transform.Find("PanelContent/ButtonOK").GetComponent<Button>();
        rectTransform = GetComponent<RectTransform>();

        ok.onClick.AddListener(OnOK);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// title to display
    /// </summary>
    public string Title
    {
        get
        {
            if(TextTitle == null)
            {
                return string.Empty;
            }
            
            return TextTitle.text;
        }
        set
        {
            if(TextTitle == null)
            {
                return;
            }

            TextTitle.text = value;
        }
    }

    /// <summary>
    /// message to display
    /// </summary>
    public string Message 
    {
        get 
        {
            if (TextMessage == null)
            {
                return string.Empty;
            }

            return TextMessage.text;
        }
        set 
        {
            if (TextMessage == null)
            {
                return;
            }

            TextMessage.text = value;
        }
    }

    /// <summary>
    /// play audio and hide the popup
    /// </summary>
    void OnOK() {
        AudioManager.PlayAudioButtonClick();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// display the pop-up
    /// </summary>
    public void Open() {
        rectTransform.anchoredPosition = Vector2.zero;
        gameObject.SetActive(true);
    }
}
