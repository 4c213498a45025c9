/*
 * Destroys a GameObject immediately, skipping a null reference.
 */
using UnityEngine;

public static class CanvasController
{
    public static void DestoryObjImmediate(GameObject obj)
    {
        if (obj != null)
        {
            Object.DestroyImmediate(obj);
        }
    }
}
