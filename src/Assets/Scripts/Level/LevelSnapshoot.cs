/*
 * Plain data: a checkpoint's index and position, the LevelRecord at that moment, and three last
 * create points for hills, islands and leaves.
 */
using UnityEngine;

/// <summary>
/// 檢查點存檔
/// </summary>
public struct LevelSnapshoot
{
    public int MileStoneIndex; //檢查點索引
    public Vector3 MileStonePosition; //檢查點位置
    public LevelRecord LevelRecord; //檢查點時的關卡記錄
    public Vector3 LastHillsCreatePoint;
    public Vector3 LastIslandsCreatePoint;
    public Vector3 LastLeavesCreatePoint;
}
