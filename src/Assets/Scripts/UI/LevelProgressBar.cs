/*
 * Finds the SliderOld and SliderNew children in Awake and exposes write-only percent setters;
 * dividing by 100.0f maps 75 to 0.75 without integer truncation.
 */
using UnityEngine;
using UnityEngine.UI;

//關卡進度條: 最佳進度與本次進度
public class LevelProgressBar : MonoBehaviour
{
    private Slider sliderOld;
    private Slider sliderNew;

    void Awake()
    {
        sliderOld = transform.Find("SliderOld").GetComponent<Slider>();
        sliderNew = transform.Find("SliderNew").GetComponent<Slider>();
    }

    //最佳進度(百分比)
    public int OldProgressValue
    {
        set { sliderOld.value = value / 100.0f; }
    }

    //本次進度(百分比)
    public int NewProgressValue
    {
        set { sliderNew.value = value / 100.0f; }
    }
}
