/*
 * Plays one gift icon's flight across the Canvas, swaps it to its end sprite on arrival, enlarges
 * it and then destroys it, all within a single DOTween sequence.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// 收礼动画：礼物（Prefabs/Gift/gift{giftid}，带 AnimGiftEffect）从送礼处飞到收礼人，落地换成结束图标
public class GiftAnimUtil
{
    private static GiftAnimUtil instance;
    public static GiftAnimUtil Instance()
    {
        if (instance == null)
        {
            instance = new GiftAnimUtil();
        }
        return instance;
    }

    public void PlayReceiveGiftAnim(Vector3 fromPosition, Vector3 toPosition, int giftid)
    {
        GameObject gift = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Gift/gift" + giftid));
        gift.transform.SetParent(GameObject.Find("Canvas").transform, false);
        // Set after parenting, as a world position, so the gift starts exactly at fromPosition.
        gift.transform.position = fromPosition;
        // The prefab must have both an AnimGiftEffect and an Image component.
        AnimGiftEffect effect = gift.GetComponent<AnimGiftEffect>();
        Image image = gift.GetComponent<Image>();
        image.sprite = effect.startIcon;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(gift.transform.DOMove(toPosition, 0.8f));
        sequence.AppendCallback(() =>
        {
            image.sprite = effect.endIcon;
        });
        sequence.Append(gift.transform.DOScale(1.5f, 0.5f));
        sequence.AppendInterval(0.5f);
        // The flight takes 0.8 s, the growth to 1.5× scale 0.5 s and the hold 0.5 s, so the gift
        // is destroyed after 1.8 s.
        sequence.onComplete = () =>
        {
            Object.Destroy(gift);
        };
    }
}
