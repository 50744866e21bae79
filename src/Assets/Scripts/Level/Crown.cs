/*
 * When a collider carrying a PlayerManager hits it, plays the collect sound, reports
 * CheckpointIndex to GameManager and destroys itself; other colliders are ignored.
 */
using UnityEngine;

/// <summary>
/// 皇冠: 玩家碰到時收集並存檔
/// </summary>
public class Crown : MonoBehaviour
{
    public int CheckpointIndex; //檢查點索引

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.GetComponent<PlayerManager>() == null)
        {
            return;
        }

        AudioManager.PlayAudioCollect();
        GameManager.Instance.CollectCrown(CheckpointIndex);
        Destroy(gameObject);
    }
}
