using System;

// 恢复消息（code 100）的 body
[Serializable]
public class AlvaraBaseRecoverBean
{
    public int playerId;
}
