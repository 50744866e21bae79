/*
 * Like the crown but without an index: a hit from a PlayerManager object plays the collect sound,
 * counts a diamond and removes the object.
 */
using UnityEngine;

/// <summary>
/// 寶石: 玩家碰到時收集
/// </summary>
public class Diamond : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.GetComponent<PlayerManager>() == null)
        {
            return;
        }

        AudioManager.PlayAudioCollect();
        GameManager.Instance.CollectDiamond();
        Destroy(gameObject);
    }
}
