/*
 * A board vertex that records its occupant seat and building level and keeps links to its
 * neighbouring vertices, hexes and roads. Clicks go to whatever handler is assigned to
 * clickBuildCallback. ResetBuildControl returns the vertex to an empty, ownerless, unhighlighted
 * state for a new game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CatanIsland
{
    //建筑点
    public class BuildControl : MonoBehaviour
    {
        public List<BuildControl> buildControls = new List<BuildControl>();//相邻建筑点
        public List<PiceCoontrol> piceCoontrols = new List<PiceCoontrol>();//相邻地块
        public List<RoadControl> roadControls = new List<RoadControl>();//相连道路
        public int level;//0 空 1 房屋 2 城市
        public int playerSeat = -1;//-1 无主
        public int clickType;//0 无 1 建造 2 升级 3 掠夺
        public ChooseTagControl HightlightTagControl;
        public Action<BuildControl> clickBuildCallback;

        public void ClickBuild()
        {
            // A click does nothing until a handler has been assigned.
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

        //新一局：去掉房屋/城市
        public void ResetBuildControl()
        {
            level = 0;
            playerSeat = -1;
            clickType = 0;
            ShowTag(false);
            // Unity defers Destroy until the end of the frame, so childCount does not shrink
            // during the loop and each child is visited.
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
