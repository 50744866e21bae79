/*
 * Moves the team content up and down at 20 units per second. OnEnable resets anchoredPosition to
 * zero with isUp false, so the first Update drops y just below zero, which sets isUp and starts
 * the climb. Once y exceeds the content height minus the screen height, the content turns back
 * down.
 */
using UnityEngine;
using Lean.Localization;

//Team界面人员单独部分往上滚动
public class TeamContentScroll : MonoBehaviour
{
    private static float ViewHeight { get { return Screen.height; } }

    private RectTransform rectTransform;
    private bool isUp;

    // Use this for initialization
    void OnEnable()
    {
        isUp = false;
        rectTransform = GetComponent<RectTransform>();
        rectTransform.anchoredPosition = Vector2.zero;
    }

    // Update is called once per frame
    void Update()
    {
        float dy = 20f * Time.deltaTime;

        Vector2 v2 = rectTransform.anchoredPosition;
        if (this.isUp == true)
        {
            v2.y += dy;
        }
        else
        {
            v2.y -= dy;
        }

        rectTransform.anchoredPosition = v2;

        if (v2.y <= 0)
        {
            isUp = true;
        }

        if (v2.y > rectTransform.sizeDelta.y - ViewHeight)
        {
            isUp = false;
        }
    }
}
