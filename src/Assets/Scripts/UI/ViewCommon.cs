/*
 * Opens and closes a sub-view on top of a sibling parent view using the animator's "Open" and
 * "Close" triggers, and forwards text to a sibling message box. Open activates the view and blocks
 * interaction on the parent. Close restores that interaction and raises OnViewClosed, so Open must
 * run before Close to have looked up the parent's CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ViewCommon : MonoBehaviour
{
    //下面两个变量通过外部称为 依赖注入
    public string ParentViewName = "ViewMainMenu";
    public string MessageBoxName = "MessageBox";

    private Animator animator; //views is closed or open. 
    private CanvasGroup MainMenuCanvasGroup;
    private MessageBox messageBox;

    [System.Serializable]
    public class OnViewClosedEvent : UnityEvent<bool>
    {

    }
    public OnViewClosedEvent OnViewClosed;

    private void OnEnable()
    {
        animator = GetComponent<Animator>();
        messageBox = transform.parent.Find(MessageBoxName).GetComponent<MessageBox>();
    }

    /// <summary>
    /// 打开界面
    /// </summary>
    public void Open()
    {
        // An active, enabled animator means the view is already open, so a repeated Open does
        // nothing.
        if (this.animator.isActiveAndEnabled == true)
        {
            return;
        }

        // The parent is looked up on every Open, so callers can change ParentViewName just before
        // opening.
        MainMenuCanvasGroup = this.transform.parent.Find(ParentViewName).GetComponent<CanvasGroup>();

        gameObject.SetActive(true);
        MainMenuCanvasGroup.interactable = false;
        animator.SetTrigger("Open");
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    public void Close()
    {
        AudioManager.PlayAudioButtonClick();

        animator.SetTrigger("Close");
        MainMenuCanvasGroup.interactable = true;

        //调用回调函数
        if (OnViewClosed != null)
        {
            OnViewClosed.Invoke(true);
        }
    }

    public void ShowMessageBox(string title, string message)
    {
        this.messageBox.Title = title;
        this.messageBox.Message = message;
        this.messageBox.Open();
    }
}
