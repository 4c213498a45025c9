using System;

// 房间消息外层：code 与 body（JSON 字符串）
[Serializable]
public class AlvaraBaseMessageBean
{
    public int code;
    public bool fromserver;
    public string body;
}
