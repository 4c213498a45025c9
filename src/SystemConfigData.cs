using System;

// 服务器下发的系统配置
[Serializable]
public class SystemConfigData
{
    public bool isOpenGame;
    public string updateInfo; // null: no update to show
}
