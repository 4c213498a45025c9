using UnityEngine;

namespace CatanIsland
{
    //高亮标记（地块、建筑点、道路的可选提示）
    public class ChooseTagControl : MonoBehaviour
    {
    }
}
