/*
 * Shows the player's coin total on a button label and can count it up after a gain. Normally each
 * frame copies GamePlayerProfile.CoinsCount to the text. After ShowCoinAnimation, the label
 * instead climbs by two per frame from a lower start until it reaches the total.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonAddCoin : MonoBehaviour
{
    private static int maxAnimationCount = 300;

    private Text textCoinCount;

    private int fromCoinCount;
    private bool InAnimation;

    void Start()
    {
        textCoinCount = transform.Find("Text").GetComponent<Text>();
        InAnimation = false;

        GetComponent<Button>().interactable = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (InAnimation == false)
        {
            textCoinCount.text = string.Format("{0:D}", GamePlayerProfile.CoinsCount);
        }
        else
        {
            fromCoinCount += 2;

            if (GamePlayerProfile.CoinsCount <= fromCoinCount)
            {
                InAnimation = false;
            }
            else
            {
                textCoinCount.text = string.Format("{0:D}", fromCoinCount);
            }
        }
    }

    //显示Coin动画
    public void ShowCoinAnimation(int count)
    {
        // The start point is capped at 300 below the total. For example, a gain of 500 starts at
        // total minus 300 and finishes in 150 frames.
        int startCount = count > maxAnimationCount ? maxAnimationCount : count;

        InAnimation = true;
        fromCoinCount = GamePlayerProfile.CoinsCount - startCount;
    }
}
