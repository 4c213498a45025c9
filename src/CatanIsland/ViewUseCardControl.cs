/*
 * Shows the local player's cards in a row of slot transforms (showCardViews), and the card in slot
 * 3 is the selected one. PrepareView builds a card object for each CardBean, puts the first four
 * in slots 3 to 6 and keeps the rest hidden. Btn_Left_Click and Btn_Right_Click shift every shown
 * card by one slot and swap cards between the end slots and the hidden lists leftCards and
 * rightCards. cardIndex tracks where the centre card sits in the player's cards. Sure is enabled
 * only on the player's own turn for a usable centre card, and its callback gets cardIndex before
 * CloseView destroys the card objects.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CatanIsland
{
    public class ViewUseCardControl : MonoBehaviour
    {
        public Button Btn_Sure;
        public GameControl gameControl;
        public Action<int> sureBtnClickCallback;
        /// <summary>
        /// Index of the centre-slot card within the local player's cards; it starts at 0 and moves
        /// by one with each arrow click.
        /// </summary>
        private int cardIndex;
        /// <summary>
        /// Slot 3 is the centre slot, and each slot is treated as holding one card, read as its
        /// first child.
        /// </summary>
        public List<Transform> showCardViews;
        /// <summary>
        /// Scale for a card in the slot with the same index; cards tween to it as they move between
        /// slots.
        /// </summary>
        public List<Vector3> showCardScales;
        public Button Btn_Left;
        public Button Btn_Right;

        /// <summary>
        /// Hidden cards that have passed the slot-0 end, with the nearest one last; they are
        /// parented to this view.
        /// </summary>
        private List<GameObject> leftCards = new List<GameObject>();
        /// <summary>
        /// Hidden cards waiting beyond the last slot, with the nearest one first.
        /// </summary>
        private List<GameObject> rightCards = new List<GameObject>();
        
        /// <summary>
        /// Needs empty slots and lists, which ResetView provides. With one card, slot 4 stays empty
        /// and the right arrow is disabled. With no cards, Sure is left in its current state.
        /// </summary>
        public void PrepareView()
        {
            leftCards = new List<GameObject>();
            rightCards = new List<GameObject>();
            CatanPlayerControl playerControl = gameControl.playerControls[gameControl.meSeat];
            for (int i = 0; i < playerControl.cards.Count; i++)
            {
                CardBean card = playerControl.cards[i];
                GameObject temp = Instantiate(gameControl.Prefab_UseCard);
                // cardType is 1-based against CardImgs.
                temp.GetComponent<Image>().sprite = gameControl.CardImgs[card.cardType-1];
                temp.GetComponent<CardControl>().cardBean = card;
                // The first four cards fill slots 3 to 6, with the first card in the centre slot.
                // The rest wait hidden under this view in rightCards.
                if (i < 4)
                {
                    temp.transform.SetParent(showCardViews[i+3],false);
                    temp.transform.localScale = showCardScales[i + 3];
                }
                else
                {
                    temp.transform.SetParent(transform,false);
                    temp.SetActive(false);
                    rightCards.Add(temp);
                }
            }

            if (showCardViews[4].childCount == 0)
            {
                Btn_Right.interactable = false;
            }

            cardIndex = 0;
            if (gameControl.turnSeat == gameControl.meSeat && playerControl.cards.Count > 0 && playerControl.cards[cardIndex].canUse)
            {
                Btn_Sure.interactable = true;
            }
        }

        public void Btn_Left_Click()
        {

            // Runs from the last slot down, so each card moves into a slot whose own card has
            // already moved on. The last slot's card is hidden at the front of rightCards, and
            // slot 0 is refilled from the end of leftCards.
            for (int i = showCardViews.Count-1; i >= 0; i--)
            {
                var showCardView = showCardViews[i];
                if (i == showCardViews.Count-1)
                {
                    if (showCardView.childCount > 0)
                    {
                        var cardView = showCardView.GetChild(0);
                        cardView.SetParent(transform,true);
                        cardView.gameObject.SetActive(false);
                        rightCards.Insert(0, cardView.gameObject);
                    }
                    
                }
                else
                {
                    if (showCardView.childCount > 0)
                    {
                        var cardUpView = showCardViews[i+1];
                        var cardView = showCardView.GetChild(0);
                        // Keeping the world position on reparenting leaves the card where it is on
                        // screen, so the tween animates it from its old slot to the new one.
                        cardView.SetParent(cardUpView,true);
                        DOTween.Sequence().Join(cardView.DOMove(cardUpView.position, 0.2f)).Join(cardView.DOScale(showCardScales[i+1], 0.2f));
                    }

                    if (i == 0 && leftCards.Count > 0)
                    {
                        var cardObj = leftCards[leftCards.Count - 1];
                        cardObj.SetActive(true);
                        leftCards.RemoveAt(leftCards.Count - 1);
                        // Cards taken from a hidden list snap into place with no tween.
                        cardObj.transform.SetParent(showCardView,false);
                        cardObj.transform.localPosition = Vector3.zero;
                        cardObj.transform.localScale = showCardScales[i];
                    }
                }

            }

            Btn_Right.interactable = true;

            // An empty slot 2 means no card lies before the centre one, so left is disabled.
            if (showCardViews[2].childCount == 0)
            {
                Btn_Left.interactable = false;
            }

            // Example: from cardIndex 2, a left click puts card 1 in the centre, and Sure is
            // re-checked for that card.
            cardIndex--;
            var playerControl = gameControl.playerControls[gameControl.meSeat];
            if (gameControl.turnSeat == gameControl.meSeat && playerControl.cards[cardIndex].canUse)
            {
                Btn_Sure.interactable = true;
            }
            else
            {
                Btn_Sure.interactable = false;
            }
        }
        
        
        public void Btn_Right_Click()
        {

            // Mirror of Btn_Left_Click: it runs upward, slot 0's card goes hidden to the end of
            // leftCards, and the last slot is refilled from the front of rightCards.
            for (int i = 0; i < showCardViews.Count; i++)
            {
                var showCardView = showCardViews[i];
                if (i == 0)
                {
                    if (showCardView.childCount > 0)
                    {
                        var cardView = showCardView.GetChild(0);
                        cardView.SetParent(transform,true);
                        cardView.gameObject.SetActive(false);
                        leftCards.Add(cardView.gameObject);
                    }
                    
                }
                else
                {
                    if (showCardView.childCount > 0)
                    {
                        var cardUpView = showCardViews[i-1];
                        var cardView = showCardView.GetChild(0);
                        cardView.SetParent(cardUpView,true);
                        DOTween.Sequence().Join(cardView.DOMove(cardUpView.position, 0.2f)).Join(cardView.DOScale(showCardScales[i-1], 0.2f));
                    }

                    if (i == showCardViews.Count-1 && rightCards.Count > 0)
                    {
                        var cardObj = rightCards[0];
                        cardObj.SetActive(true);
                        rightCards.RemoveAt(0);
                        cardObj.transform.SetParent(showCardView,false);
                        cardObj.transform.localPosition = Vector3.zero;
                        cardObj.transform.localScale = showCardScales[i];
                    }
                }

            }

            Btn_Left.interactable = true;

            // An empty slot 4 means no card follows the centre one.
            if (showCardViews[4].childCount == 0)
            {
                Btn_Right.interactable = false;
            }


            cardIndex++;
            var playerControl = gameControl.playerControls[gameControl.meSeat];
            if (gameControl.turnSeat == gameControl.meSeat && playerControl.cards[cardIndex].canUse)
            {
                Btn_Sure.interactable = true;
            }
            else
            {
                Btn_Sure.interactable = false;
            }
        }

        /// <summary>
        /// Passes the centre card's index into the player's cards, then closes the view, which
        /// destroys the card objects.
        /// </summary>
        public void Btn_sure_Click()
        {
            if (sureBtnClickCallback != null)
            {
                sureBtnClickCallback.Invoke(cardIndex);
            }
            CloseView();
        }

        public void CloseView()
        {
            gameObject.SetActive(false);
            ResetView();
        }

        /// <summary>
        /// Destroys the card shown in each slot and the hidden cards, then clears the hidden-card
        /// lists and puts the buttons back to their opening state.
        /// </summary>
        public void ResetView()
        {
            foreach (var showCardView in showCardViews)
            {
                if (showCardView.childCount > 0)
                {
                    Destroy(showCardView.GetChild(0).gameObject);
                }
            }
            leftCards.ForEach(Destroy);
            rightCards.ForEach(Destroy);
            leftCards = new List<GameObject>();
            rightCards = new List<GameObject>();

            cardIndex = 0;
            Btn_Right.interactable = true;
            Btn_Left.interactable = false;
            Btn_Sure.interactable = false;
        }
    }
}
