using UnityEngine;

/// <summary>
/// 關卡記錄
/// </summary>
public struct LevelRecord
{
    public bool IsNewRecord; //是否新記錄
    public int AddCoinNum; //增加的金幣
    public int CrownCollectionNum; //收集的皇冠
    public int DiamondCollectionNum; //收集的寶石
    public int JumpingCount; //跳躍次數
    public Vector3 PlayerPosition; //玩家位置
    public float LevelProgress; //關卡進度
}
