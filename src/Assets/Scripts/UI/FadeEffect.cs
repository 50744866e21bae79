/*
 * Each frame raises the child Image's alpha toward FadeColor, from 0 to 1 over FadeTime seconds,
 * then loads SceneName once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//畫面淡出到FadeColor後讀取場景SceneName
public class FadeEffect : MonoBehaviour
{
    public string SceneName;
    public Color FadeColor;
    public float FadeTime = 0.5f;

    private Image image;
    private float elapsedTime;

    void Start()
    {
        image = GetComponentInChildren<Image>();
        elapsedTime = 0f;
    }

    // Update is called once per frame
    void Update()
    {
        if (elapsedTime > FadeTime)
        {
            return;
        }

        elapsedTime += Time.deltaTime;
        Color color = FadeColor;
        // Example: FadeTime 0.5 and elapsedTime 0.25 give alpha 0.5; Clamp01 caps the last frame's
        // overshoot at 1.
        color.a = Mathf.Clamp01(elapsedTime / FadeTime);
        image.color = color;

        // The early return above means LoadScene runs only on the frame elapsedTime crosses
        // FadeTime.
        if (elapsedTime > FadeTime)
        {
            SceneManager.LoadScene(SceneName);
        }
    }
}
