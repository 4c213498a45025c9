/*
 * Holds one player seat: the UI references set in the scene, the hand of five resource counts,
 * piece counts, ports, roads and development cards. ResourceCount and allScore are recomputed on
 * every read. ChangeCardStatus toggles which cards may be played, and ResetPlayerControl clears
 * all game data plus the turn, timer and skin visuals for a new game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CatanIsland
{
    //玩家座位
    public class CatanPlayerControl : MonoBehaviour
    {
        //界面（场景中设置）
        public Text nicknameLabel;
        public Image headIconImage;
        public GameObject vip;
        public GameObject onlineFlag;//离线标记
        public GameObject speakIcon;
        public Transform skin;
        public Text scoreLabel;
        public Text resourceLabel;
        public Text roadCountLabel;
        public Text riderCountLabel;
        public GameObject turnBg;
        public Image turnImage;
        public GameObject timeView;
        public Transform flag;//资源飞入/飞出的位置
        public Transform dices;//使用卡片的位置
        public Transform dice1;
        public Transform dice2;
        public GameObject riderFlag;//最多侠客标记的位置
        public GameObject roadFlag;//最长道路标记的位置

        public int playerId;
        public List<string> skinUrlList = new List<string>();

        //资源
        public int wood;
        public int brick;
        public int sheep;
        public int rice;
        public int stone;

        public int score;//公开得分（不含分数卡）
        public int Builded1Num;//房屋数
        public int Builded2Num;//城市数
        public int RoadedNum;//道路数
        public int roadLength;//最长道路长度
        public int riderNum;//已使用的侠客卡数
        /// <summary>
        /// The AI's trade planner reads ids 1-5 as 2:1 ports for that resource type and 6 as the
        /// 3:1 port.
        /// </summary>
        public List<int> reachPorts = new List<int>();
        public List<RoadControl> buildedRoadsList = new List<RoadControl>();
        public List<CardBean> cards = new List<CardBean>();
        /// <summary>
        /// Type 1-9 maps to index 0-8.
        /// </summary>
        public int[] useCardTypes = new int[9];//按 cardType-1

        public Action<CatanPlayerControl> clickCallback;

        public int ResourceCount
        {
            // Used for the discard size on a seven and when checking whether a player has anything
            // to rob.
            get { return wood + brick + sheep + rice + stone; }
        }

        //得分加上手中的分数卡（5-9）
        public int allScore
        {
            get
            {
                // score excludes point cards, so one is added for each card of type 5-9 in hand.
                int n = score;
                foreach (CardBean card in cards)
                {
                    if (card.cardType >= 5 && card.cardType <= 9)
                    {
                        n++;
                    }
                }
                return n;
            }
        }

        public void ClickPlayer()
        {
            if (clickCallback != null)
            {
                clickCallback(this);
            }
        }

        //UseCard 已把用掉的那张卡从 cards 里拿走，这里不能再拿第二张
        public void ReduceCardNum(int cardType)
        {
        }

        //只有发展卡（1-4）可以使用，分数卡（5-9）始终不可用
        public void ChangeCardStatus(bool canUse)
        {
            foreach (CardBean card in cards)
            {
                // Example: ChangeCardStatus(true) on [road card, point card] makes only the road
                // card usable, and false disables every card.
                card.canUse = canUse && card.cardType >= 1 && card.cardType <= 4;
            }
        }

        //新一局：清空数据（标签由 GameControl.RefreshPlayerInfo 刷新）
        public void ResetPlayerControl()
        {
            wood = 0;
            brick = 0;
            sheep = 0;
            rice = 0;
            stone = 0;
            score = 0;
            Builded1Num = 0;
            Builded2Num = 0;
            RoadedNum = 0;
            roadLength = 0;
            riderNum = 0;
            // New lists are assigned rather than cleared, so the new game does not share lists
            // with the old one.
            reachPorts = new List<int>();
            buildedRoadsList = new List<RoadControl>();
            cards = new List<CardBean>();
            useCardTypes = new int[9];
            turnBg.SetActive(false);
            turnImage.gameObject.SetActive(false);
            timeView.SetActive(false);
            // Destroy is deferred to the end of the frame, so childCount stays fixed and every
            // child is reached.
            for (int i = 0; i < timeView.transform.childCount; i++)
            {
                Destroy(timeView.transform.GetChild(i).gameObject);
            }
            //SetUpPlayers 会重新加皮肤
            for (int i = 0; i < skin.childCount; i++)
            {
                Destroy(skin.GetChild(i).gameObject);
            }
        }
    }
}
