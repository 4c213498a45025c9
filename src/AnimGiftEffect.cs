using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 礼物效果展示
/// </summary>
public class AnimGiftEffect : MonoBehaviour
{
    /// <summary>
    /// 礼物效果开始图标
    /// </summary>
    [SerializeField]
    public Sprite startIcon;
    /// <summary>
    /// 礼物效果结束图标
    /// </summary>
    [SerializeField]
    public Sprite endIcon;
}
