using System;
using UnityEngine;

// 收礼动画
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
        throw new NotImplementedException();
    }
}
