using UnityEngine;

namespace CatanIsland
{
    //地图缩放（开关由 GameControl 设置）
    public class MapScaler : MonoBehaviour
    {
        public bool isOpen;
    }
}
