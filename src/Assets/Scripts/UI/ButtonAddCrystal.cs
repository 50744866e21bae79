/*
 * Each frame shows the crystal count against the free total as "count/total" and turns it red once
 * no crystals remain. It also fills the progress image with one minus AddCrystal.Remainder.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonAddCrystal : MonoBehaviour
{
    private Text textCrystalCount;
    private Image imageProgress;

    void Start()
    {
        textCrystalCount = transform.Find("Text").GetComponent<Text>();
        imageProgress = transform.Find("ImageProgress").GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        textCrystalCount.text = string.Format("{0:D}/{1:D}", GamePlayerProfile.CrystalCount, GamePlayerProfile.CrystalFreeTotalCount);

        if (GamePlayerProfile.CrystalCount <= 0)
        {
            textCrystalCount.color = Color.red;
        }
        else
        {
            textCrystalCount.color = Color.white;
        }

        imageProgress.fillAmount = 1 - AddCrystal.Remainder;
    }
}
