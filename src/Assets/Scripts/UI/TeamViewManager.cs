using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;

//Team显示界面管理
public class TeamViewManager : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Start runs only once, so the view begins hidden and later activations keep it shown.
        gameObject.SetActive(false);
    }
}
