/*
 * A board hex holding its dice number, its resource type (0 for desert) and its six vertices.
 * Clicks go to clickBuildCallback, ShowTag toggles its highlight, and ResetPiceControl clears the
 * number, type and child visuals for a new game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CatanIsland
{
    //地块
    public class PiceCoontrol : MonoBehaviour
    {
        public List<BuildControl> buildControls = new List<BuildControl>();//地块的6个建筑点
        public int num;//点数
        public int resourceType;//资源类型 0 沙漠
        public ChooseTagControl HightlightTagControl;
        public Action<PiceCoontrol> clickBuildCallback;

        public void ClickPice()
        {
            if (clickBuildCallback != null)
            {
                clickBuildCallback(this);
            }
        }

        public void ShowTag(bool show)
        {
            if (HightlightTagControl != null)
            {
                HightlightTagControl.gameObject.SetActive(show);
            }
        }

        //新一局：去掉地块上的资源图片
        public void ResetPiceControl()
        {
            // A zeroed number gives 0 pips in the AI's scoring, so a reset hex is worth nothing
            // until it is reassigned.
            num = 0;
            resourceType = 0;
            ShowTag(false);
            for (int i = 0; i < transform.childCount; i++)
            {
                // Destroy is deferred, so the index loop still reaches every child.
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
