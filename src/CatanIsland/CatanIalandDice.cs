/*
 * Displays a die face. After StartRock, Update shows a random face every frame until Stop sets the
 * final value. ShowFace draws it on a SpriteRenderer if one is present, otherwise on a UI Image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CatanIsland
{
    //骰子
    public class CatanIalandDice : MonoBehaviour
    {
        public Sprite[] faces;//1-6 点
        public int num = 1;//当前显示的点数
        bool rocking;
        /// <summary>
        /// Seeded with 0, so the rolling sequence repeats identically in each session.
        /// </summary>
        System.Random rockRandom = new System.Random(0);//不占用游戏的随机数

        public void StartRock()
        {
            rocking = true;
        }

        public void Stop(int num)
        {
            rocking = false;
            ShowFace(num);
        }

        void Update()
        {
            if (rocking)
            {
                ShowFace(rockRandom.Next(1, 7));
            }
        }

        void ShowFace(int n)
        {
            // num is stored even when no sprite can be shown for it.
            num = n;
            if (faces == null || n < 1 || n > faces.Length)
            {
                return;
            }
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                sr.sprite = faces[n - 1];
                return;
            }
            Image image = GetComponent<Image>();
            if (image != null)
            {
                image.sprite = faces[n - 1];
            }
        }
    }
}
