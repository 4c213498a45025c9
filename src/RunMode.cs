public enum RunMode
{
    /// <summary>
    /// First member, so a RunMode field that is never assigned holds None.
    /// </summary>
    None,
    Single,     //单机
    Online,     //联网
    Watch,      //观战
    Replay,     //回放
    Tutorial,   //新手引导
}
