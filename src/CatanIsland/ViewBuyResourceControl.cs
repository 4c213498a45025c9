/*
 * Runs the dialog for trading resources with the bank: the player picks one owned resource to pay
 * with and one bank resource to receive, at a rate supplied by GameControl. PrepareView must run
 * first, because it fills the five resource buttons from the local player's counts, numbered 1 to
 * 5 as wood, brick, sheep, rice and stone, and shows the reached-port icons. Choosing a pay
 * resource subtracts the rate from that button's shown count, and a later choice adds it back
 * first. The confirm button becomes interactable once both sides are chosen. Confirming passes the
 * bought type and one list entry per paid card to sureBtnClickCallback, then closes and clears the
 * selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

namespace CatanIsland
{
    public class ViewBuyResourceControl : MonoBehaviour
    {
        public List<GameObject> Btns;
        public Image img_bank;
        public Text text_percent;
        public Image img_own;
        public List<GameObject> Btn_Copys;
        public Button Btn_Sure;
        public List<GameObject> chooseIcons;

        public GameControl gameControl;

        /// <summary>
        /// Gets the bought resource type and a list that repeats the paid type once per card paid.
        /// </summary>
        public Action<int, List<int>> sureBtnClickCallback;

        /// <summary>
        /// A value of 0 means nothing chosen yet. The resource types run from 1 to 5.
        /// </summary>
        int buyResourceType = 0;
        int payResourceType = 0;
        int payNum = 0;

        /// <summary>
        /// Indexes playerControls by meSeat, so a spectator seat of -1 cannot open this view. Every
        /// chooseIcons entry except the last is shown only when reachPorts contains its index plus
        /// 1, and the last one is left as it is.
        /// </summary>
        public void PrepareView()
        {
            CatanPlayerControl playerControl = gameControl.playerControls[gameControl.meSeat];

            for (int i = 0; i < chooseIcons.Count; i++)
            {
                if (i != chooseIcons.Count - 1)
                {
                    chooseIcons[i].SetActive(playerControl.reachPorts.Contains(i + 1));
                }
            }

            for (int i = 0; i < Btn_Copys.Count; i++)
            {
                switch (i)
                {
                    case 0:
                        ChangeBtnNum(Btn_Copys[i], playerControl.wood);
                        break;
                    case 1:
                        ChangeBtnNum(Btn_Copys[i], playerControl.brick);
                        break;
                    case 2:
                        ChangeBtnNum(Btn_Copys[i], playerControl.sheep);
                        break;
                    case 3:
                        ChangeBtnNum(Btn_Copys[i], playerControl.rice);
                        break;
                    case 4:
                        ChangeBtnNum(Btn_Copys[i], playerControl.stone);
                        break;
                }
            }
        }

        /// <summary>
        /// Writes num into the Text on child 1, then rebuilds the digit images under child 0: the
        /// old ones are destroyed, a tens digit is added only when num is 10 or more, and a units
        /// digit always follows. For example, 14 gives the sprites for 1 and 4, and 7 gives only
        /// the sprite for 7. Any object passed here needs both children.
        /// </summary>
        private void ChangeBtnNum(GameObject btn, int num)
        {
            btn.transform.GetChild(1).GetComponent<Text>().text = num + "";

            Transform transfrom = btn.transform.GetChild(0);
            //首先删除已有的prefab
            int count = transfrom.childCount;
            for (int j = 0; j < count; j++)
            {
                Destroy(transfrom.GetChild(j).gameObject);
            }

            int tens = 0;
            int digits = 0;

            tens = num / 10;
            digits = num % 10;
            if (tens > 0)
            {
                GameObject tensPrefab = Instantiate(gameControl.Prefab_countNum);
                tensPrefab.GetComponent<Image>().sprite = gameControl.countNums[tens];
                tensPrefab.transform.SetParent(transfrom);
            }

            GameObject digitsPrefab = Instantiate(gameControl.Prefab_countNum);
            digitsPrefab.GetComponent<Image>().sprite = gameControl.countNums[digits];
            digitsPrefab.transform.SetParent(transfrom);

        }

        /// <summary>
        /// The bank side shows the Btns sprite for the chosen type, and confirm unlocks if a pay
        /// resource is already chosen.
        /// </summary>
        public void ResourceClick(int resourceType)
        {
            buyResourceType = resourceType;
            img_bank.sprite = Btns[resourceType - 1].GetComponent<Image>().sprite;
            img_bank.gameObject.SetActive(true);
            if (payResourceType != 0)
            {
                Btn_Sure.interactable = true;
            }
        }

        /// <summary>
        /// JudgeBuyResourcePayNum returns the number of cards to pay, or -1 when this resource
        /// can't be used to pay, and then the click is ignored. CancelChoose must run before payNum
        /// and payResourceType change, because it adds back the old amount to the old button. For
        /// example, 5 wood at rate 4 shows "4:1", wood drops to 1 and the pay image shows 4, and a
        /// later brick choice first puts wood back to 5.
        /// </summary>
        public void ResourceCopyClick(int resourceType)
        {
            int payNum = gameControl.JudgeBuyResourcePayNum(gameControl.meSeat, resourceType);
            if (payNum != -1)
            {
                CancelChoose();

                payResourceType = resourceType;
                this.payNum = payNum;


                text_percent.text = this.payNum + ":1";
                GameObject btn = Btn_Copys[payResourceType - 1];
                Text text = btn.transform.GetChild(1).GetComponent<Text>();
                ChangeBtnNum(btn, int.Parse(text.text) - this.payNum);

                img_own.sprite = Btn_Copys[resourceType - 1].GetComponent<Image>().sprite;
                ChangeBtnNum(img_own.gameObject, this.payNum);
                img_own.gameObject.SetActive(true);

                if (buyResourceType != 0)
                {
                    Btn_Sure.interactable = true;
                }
            }
        }

        /// <summary>
        /// For example, paying 3 cards of type 2 sends [2,2,2]. The view closes even when no
        /// callback is set.
        /// </summary>
        public void Btn_sure_Click()
        {
            if (sureBtnClickCallback != null)
            {
                List<int> resourceTypes = new List<int>();
                for (int i = 0; i < payNum; i++)
                {
                    resourceTypes.Add(payResourceType);
                }
                //购买指定资源数量的方法
                sureBtnClickCallback(buyResourceType, resourceTypes);
            }

            CloseView();
        }

        /// <summary>
        /// Hiding the view only clears the selection. The button counts keep their edited values
        /// until PrepareView rewrites them.
        /// </summary>
        public void CloseView()
        {
            gameObject.SetActive(false);
            ResetView();
        }

        /// <summary>
        /// Reads the shown count back from the Text and adds the previous payNum to it, undoing the
        /// subtraction from ResourceCopyClick.
        /// </summary>
        void CancelChoose()
        {
            if (payResourceType != 0)
            {
                GameObject btn = Btn_Copys[payResourceType - 1];
                Text text = btn.transform.GetChild(1).GetComponent<Text>();
                ChangeBtnNum(btn, int.Parse(text.text) + this.payNum);
            }
        }

        void ResetView()
        {
            img_bank.gameObject.SetActive(false);
            img_own.gameObject.SetActive(false);
            buyResourceType = 0;
            payResourceType = 0;
            payNum = 0;
            Btn_Sure.interactable = false;
        }
    }
}
