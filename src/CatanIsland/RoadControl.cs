/*
 * A board edge between two vertices, with the roads joined at each end, its owner seat and its
 * rotation. Clicks go to clickRoadCallback, ShowTag toggles the highlight, and ResetRoadControl
 * makes the edge ownerless and removes the placed road visuals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CatanIsland
{
    //道路
    public class RoadControl : MonoBehaviour
    {
        public BuildControl leftBuildControl;
        public BuildControl rightBuildControl;
        public List<RoadControl> leftRoadControls = new List<RoadControl>();//左端相连的道路
        public List<RoadControl> rightRoadControls = new List<RoadControl>();//右端相连的道路
        public int playerSeat = -1;//-1 无主
        public float rotateAngle;
        public ChooseTagControl HightlightTagControl;
        public Action<RoadControl> clickRoadCallback;

        public void ClickRoad()
        {
            if (clickRoadCallback != null)
            {
                clickRoadCallback(this);
            }
        }

        public void ShowTag(bool show)
        {
            if (HightlightTagControl != null)
            {
                HightlightTagControl.gameObject.SetActive(show);
            }
        }

        //新一局：去掉道路
        public void ResetRoadControl()
        {
            // The end vertices and adjacency lists are not touched, so they carry over into the
            // next game.
            playerSeat = -1;
            ShowTag(false);
            for (int i = 0; i < transform.childCount; i++)
            {
                // Destroy is deferred to the end of the frame, so childCount stays fixed during
                // the loop.
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
