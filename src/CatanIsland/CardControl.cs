using UnityEngine;

namespace CatanIsland
{
    //卡片 prefab 上的卡片数据
    public class CardControl : MonoBehaviour
    {
        public CardBean cardBean;
    }
}
