using UnityEngine.UI;

// 矩形头像图片
public class RectangleImage : Image
{
}
