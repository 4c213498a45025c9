/*
 * Runs a resource-picking panel for three modes held in chooseType: discard (1), monopoly (2) and
 * harvest (3). PrepareView sets the title and the source buttons (Btns). ResourceClick moves one
 * unit into the paired pick button (Btn_Copys, same index), and ResourceCopyClick moves it back.
 * Both then turn Btn_Sure on or off by comparing the total picks with chooseMax. Every count lives
 * in a button's Text label and is parsed back on each click, and ChangeBtnNum is the one place
 * that writes those labels. On confirm the callback gets the mode and one 1-based resource type
 * per pick, and ResetView empties the panel again.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CatanIsland
{
    public class ViewChooseResourcesControl : MonoBehaviour
    {
        //弃牌的按钮
        public List<GameObject> Btns;
        //选择弃牌数量的按钮
        public List<GameObject> Btn_Copys;

        /// <summary>
        /// Holds one child per mode; PrepareView shows only the child at index chooseType-1, so
        /// discard shows child 0.
        /// </summary>
        public Transform titleView;
        //提示信息
        public Text text_info;
        public Button Btn_Sure;
        public Button Btn_Cancel;
        
        //选择类型
        //1 弃牌 2 垄断 3 丰收
        public int chooseType;
        
        /// <summary>
        /// Total number of picks to make: ResourceClick stops adding picks once the total equals
        /// this, and Btn_Sure becomes interactable only when the total reaches it.
        /// </summary>
        public int chooseMax;

        /// <summary>
        /// Supplies the local player's resource counts (through meSeat), the digit prefab
        /// Prefab_countNum and the digit sprites countNums that ChangeBtnNum uses.
        /// </summary>
        public GameControl gameControl;
        /// <summary>
        /// Receives chooseType and chooseResources when Sure is clicked; when it is null,
        /// confirming only resets and hides the panel.
        /// </summary>
        public Action<int, List<int>> sureBtnClickCallback;
        
        /// <summary>
        /// ComputeChoosed replaces this with a new list on every call, so a list already passed to
        /// the callback is not changed later by this class.
        /// </summary>
        private List<int> chooseResources;

        /// <summary>
        /// Needs chooseType and chooseMax set beforehand. The pick counters are not touched here,
        /// so they must already be zero, which is how ResetView leaves them.
        /// </summary>
        public void PrepareView()
        {
            var childCount = titleView.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                // Only one title child stays active; a chooseType with no matching child index
                // leaves all of them hidden.
                titleView.transform.GetChild(i).gameObject.SetActive(i == chooseType-1);
            }
            
            switch (chooseType)
            {
                //弃牌
                case 1:
                    text_info.text = "请弃掉"+chooseMax+"张资源";
                    // In discard mode the source buttons start at the local player's holdings, so
                    // a type can be discarded at most as many times as the player owns it.
                    var pc = gameControl.playerControls[gameControl.meSeat];
                    for (int i = 0; i < Btns.Count; i++)
                    {
                        // Button order fixes the mapping in discard mode: index 0 wood, 1 brick, 2
                        // sheep, 3 rice, 4 stone. The callback reports them as types 1 to 5
                        // through the paired pick buttons.
                        switch (i)
                        {
                            //木材
                            case 0:
                                ChangeBtnNum(Btns[i], pc.wood);
                                break;
                            //砖
                            case 1:
                                ChangeBtnNum(Btns[i], pc.brick);
                                break;
                            //羊
                            case 2:
                                ChangeBtnNum(Btns[i], pc.sheep);
                                break;
                            //稻米
                            case 3:
                                ChangeBtnNum(Btns[i], pc.rice);
                                break;
                            //矿石
                            case 4:
                                ChangeBtnNum(Btns[i], pc.stone);
                                break;
                        }
                    }
                    break;
                //垄断
                case 2:
                    text_info.text = "垄断";
                    // Monopoly and harvest show zero on every source button, and ResourceClick
                    // never lowers source buttons in these modes.
                    for (int i = 0; i < Btns.Count; i++)
                    {
                        ChangeBtnNum(Btns[i], 0);
                    }
                    break;
                //丰收
                case 3:
                    text_info.text = "丰收";
                    for (int i = 0; i < Btns.Count; i++)
                    {
                        ChangeBtnNum(Btns[i], 0);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes num into the label (child 1) and rebuilds the digit sprites under child 0. Old
        /// digit objects are destroyed, a tens sprite is added only when num is 10 or more, then
        /// the units sprite follows. For 12 that gives countNums[1] then countNums[2]; for 7 only
        /// countNums[7]; for 0 the label reads 0 and no sprite is shown.
        /// </summary>
        void ChangeBtnNum(GameObject btn,int num)
        {
            btn.transform.GetChild(1).GetComponent<Text>().text = "" + num;
            var numView = btn.transform.GetChild(0);
            var childCount = numView.childCount;
            for (int i = 0; i < childCount; i++)
            {
                Destroy(numView.GetChild(i).gameObject);
            }

            if (num == 0)
            {
                return;
            }

            int tenNum = 0;
            int digitNum = 0;
            tenNum = num / 10;
            digitNum = num % 10;

            if (tenNum > 0)
            {
                GameObject prefabTenNum = Instantiate(gameControl.Prefab_countNum);
                
                prefabTenNum.GetComponent<Image>().sprite = gameControl.countNums[tenNum];
                // The tens digit is parented before the units digit, so it comes first in the
                // container's child order.
                prefabTenNum.transform.SetParent(numView);
            }
            GameObject prefabDigitNum = Instantiate(gameControl.Prefab_countNum);

            prefabDigitNum.GetComponent<Image>().sprite = gameControl.countNums[digitNum];
            prefabDigitNum.transform.SetParent(numView);
        }

        /// <summary>
        /// resourceType is 1-based: a button wired with 1 acts on Btns[0] and Btn_Copys[0]. Each
        /// accepted click moves one unit.
        /// </summary>
        public void ResourceClick(int resourceType)
        {
            switch (chooseType)
            {
                //弃牌
                case 1:
                    // Once the total already equals chooseMax, further clicks are ignored. The
                    // call also refreshes chooseResources.
                    if (ComputeChoosed() == chooseMax)
                    {
                        return;
                    }

                    var btn = Btns[resourceType-1];
                    // The source count is read back from its label; at zero the decrement gives -1
                    // and the click is dropped without touching the pick counter.
                    int resourceCount = int.Parse(btn.transform.GetChild(1).GetComponent<Text>().text);
                    resourceCount -= 1;
                    if (resourceCount < 0)
                    {
                        return;
                    }
                    ChangeBtnNum(btn,resourceCount);
                    
                    var btnCopy = Btn_Copys[resourceType-1];
                    int chooseCount = int.Parse(btnCopy.transform.GetChild(1).GetComponent<Text>().text);
                    chooseCount += 1;
                    ChangeBtnNum(btnCopy,chooseCount);
                    // On the first pick, the count button is shown and slides up 100 units over
                    // 0.2 seconds. ResetView undoes the offset. An undo's slide-down that still
                    // runs is ended first, which hides the button.
                    if (chooseCount == 1)
                    {
                        // Completing the running tween first moves the button to that tween's end
                        // position, the lowered spot, and runs its hide callback. Only then is the
                        // button shown, so the hide cannot land after SetActive(true), and the
                        // raise starts from the base position.
                        btnCopy.transform.DOKill(true);
                        btnCopy.gameObject.SetActive(true);
                        var pos = btnCopy.transform.position;
                        pos.y += 100f;
                        btnCopy.transform.DOMove(pos, 0.2f);
                    }

                    // Picks rise by one per click, so Sure turns on exactly when the chooseMax-th
                    // pick is added; with chooseMax 4, picks of 1 wood and 3 stone enable it.
                    if (ComputeChoosed() == chooseMax)
                    {
                        Btn_Sure.interactable = true;
                    }

                    break;
                //垄断
                case 2:
                    // Works like discard but without the source-button decrement, so one type can
                    // be picked repeatedly until the chooseMax total.
                    if (ComputeChoosed() == chooseMax)
                    {
                        return;
                    }

                    var btnCopy2 = Btn_Copys[resourceType-1];
                    Text text = btnCopy2.transform.GetChild(1).GetComponent<Text>();
                    int num = int.Parse(text.text);
                    
                    num += 1;
                    ChangeBtnNum(btnCopy2, num);
                    
                    if (num == 1)
                    {
                        btnCopy2.transform.DOKill(true);
                        btnCopy2.gameObject.SetActive(true);
                        var pos = btnCopy2.transform.position;
                        pos.y += 100f;
                        btnCopy2.transform.DOMove(pos, 0.2f);
                    } 
                    if (ComputeChoosed() == chooseMax)
                    {
                        Btn_Sure.interactable = true;
                    }
                    break;
                //丰收
                case 3:
                    // Harvest behaves exactly like monopoly here; the two modes differ only in the
                    // prompt and title that PrepareView shows.
                    if (ComputeChoosed() == chooseMax)
                    {
                        return;
                    }

                    var btnCopy3 = Btn_Copys[resourceType-1];
                    int chooseCount3 = int.Parse(btnCopy3.transform.GetChild(1).GetComponent<Text>().text);
                    chooseCount3 += 1;
                    ChangeBtnNum(btnCopy3,chooseCount3);
                    if (chooseCount3 == 1)
                    {
                        btnCopy3.transform.DOKill(true);
                        btnCopy3.gameObject.SetActive(true);
                        var pos = btnCopy3.transform.position;
                        pos.y += 100f;
                        btnCopy3.transform.DOMove(pos, 0.2f);
                    }
                    if (ComputeChoosed() == chooseMax)
                    {
                        Btn_Sure.interactable = true;
                    }
                    break;
            }
            
            
        }

        /// <summary>
        /// Undoes one pick of the 1-based resourceType, and a counter already at zero ignores the
        /// click. When a counter drops to zero, its button slides 100 units down over 0.2 seconds
        /// and is hidden when that tween completes, reversing ResourceClick's raise.
        /// </summary>
        public void ResourceCopyClick(int resourceType)
        {
            switch (chooseType)
            {
                //弃牌
                case 1:
                    var btn = Btn_Copys[resourceType-1];
                    
                    
                    int resourceCount = int.Parse(btn.transform.GetChild(1).GetComponent<Text>().text);
                    resourceCount -= 1;
                    if (resourceCount < 0)
                    {
                        return;
                    }
                    ChangeBtnNum(btn,resourceCount);
                    
                    // In discard mode the unit goes back onto the source button, so source plus
                    // pick stays equal to the player's holding for that type.
                    var btnCopy = Btns[resourceType-1];
                    int chooseCount = int.Parse(btnCopy.transform.GetChild(1).GetComponent<Text>().text);
                    chooseCount += 1;
                    ChangeBtnNum(btnCopy,chooseCount);
                    if (resourceCount == 0)
                    {
                        var pos = btn.transform.position;
                        pos.y -= 100f;
                        btn.transform.DOMove(pos, 0.2f).onComplete=()=>{
                            btn.gameObject.SetActive(false);
                        };  
                    }

                    // After an undo the total is below chooseMax, so Sure is switched off.
                    // ComputeChoosed also rebuilds chooseResources without the removed pick.
                    if (ComputeChoosed() < chooseMax)
                    {
                        Btn_Sure.interactable = false;
                    }
                    break;
                //垄断
                case 2:
                    // Monopoly and harvest only lower the pick counter; the source buttons stay at
                    // zero.
                    var btn2 = Btn_Copys[resourceType-1];
                    Text t2 = btn2.transform.GetChild(1).GetComponent<Text>();
                    int c2 = int.Parse(t2.text);

                    c2 -= 1;
                    if (c2 < 0)
                    {
                        return;
                    }

                    ChangeBtnNum(btn2, c2);
                    
                    if (c2 == 0)
                    {
                        var pos = btn2.transform.position;
                        pos.y -= 100f;
                        btn2.transform.DOMove(pos, 0.2f).onComplete=()=>{
                            btn2.gameObject.SetActive(false);
                        };  
                    }

                    if (ComputeChoosed() < chooseMax)
                    {
                        Btn_Sure.interactable = false;
                    }
                    break;
                //丰收
                case 3:
                    var btn3 = Btn_Copys[resourceType-1];
                    
                    
                    int resourceCount3 = int.Parse(btn3.transform.GetChild(1).GetComponent<Text>().text);
                    resourceCount3 -= 1;
                    if (resourceCount3 < 0)
                    {
                        return;
                    }
                    ChangeBtnNum(btn3,resourceCount3);
                    
                    if (resourceCount3 == 0)
                    {
                        var pos = btn3.transform.position;
                        pos.y -= 100f;
                        btn3.transform.DOMove(pos, 0.2f).onComplete=()=>{
                            btn3.gameObject.SetActive(false);
                        };  
                    }

                    if (ComputeChoosed() < chooseMax)
                    {
                        Btn_Sure.interactable = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// The callback gets the mode and the picked types before ResetView clears the counters.
        /// Reset also hands discard picks back to the source buttons.
        /// </summary>
        public void Btn_sure_Click()
        {
            if (sureBtnClickCallback != null)
            {
                sureBtnClickCallback.Invoke(chooseType,chooseResources);
            }
            Btn_cancel_Click();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Counts all picks and rebuilds chooseResources in button order, with one 1-based type per
        /// pick: counters [0,2,0,1,0] give [2,2,4] and return 3. Because every click calls it, the
        /// list is current when Btn_sure_Click reads it.
        /// </summary>
        int ComputeChoosed()
        {
            chooseResources = new List<int>();
            for (int i = 0; i < Btn_Copys.Count; i++)
            {
                int count = int.Parse(Btn_Copys[i].transform.GetChild(1).GetComponent<Text>().text);
                for (int j = 0; j < count; j++)
                {
                    chooseResources.Add(i+1);
                }
            }
            return chooseResources.Count;
        }
        /// <summary>
        /// Clears the picks but leaves the panel open for a new choice.
        /// </summary>
        public void Btn_cancel_Click()
        {
            ResetView();
        }

        /// <summary>
        /// Hides first, then resets; no callback runs.
        /// </summary>
        public void CloseView()
        {
            gameObject.SetActive(false);
            ResetView();
        }

        /// <summary>
        /// In discard mode adds each picked count back onto its source button (monopoly and harvest
        /// took none from them), zeroes the picks, and lowers visible pick buttons by 100 at once.
        /// This cancels the 100-unit raise, so the next slide-up starts from the same place.
        /// </summary>
        public void ResetView()
        {
            for (int i = 0; i < Btns.Count; i++)
            {
                GameObject btn = Btns[i];
                GameObject btnCopy = Btn_Copys[i];
                // Btns and Btn_Copys are paired by index, so Btn_Copys needs at least as many
                // entries as Btns. Discard example: a source count of 3 with 2 picks becomes a
                // source count of 5 with 0 picks.
                int btnNum = int.Parse(btn.transform.GetChild(1).GetComponent<Text>().text);
                int btnCopyNum = int.Parse(btnCopy.transform.GetChild(1).GetComponent<Text>().text);
                ChangeBtnNum(btn, chooseType == 1 ? btnNum + btnCopyNum : btnNum);
                ChangeBtnNum(btnCopy,0);
                if (btnCopy.activeSelf)
                {
                    var pos = btnCopy.transform.position;
                    pos.y -= 100f;
                    btnCopy.transform.position = pos;
                    btnCopy.SetActive(false);
                }
            }
            // Nothing is picked after the reset, so Sure stays off until chooseMax picks are made
            // again.
            Btn_Sure.interactable = false;
        }
        
    }
}
