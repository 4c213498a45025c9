/*
 * Supplies scroll cells from a named pool in SG.ResourceManager: GetObject sets the pool up on
 * first use and takes an object from it, and ReturnObject notifies the cell and puts it back.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	[Serializable]
	public class LoopScrollPrefabSource
	{
		public string prefabName;
		public int poolSize = 10;
		private bool inited;

		public virtual GameObject GetObject()
		{
			if (!inited)
			{
				// InitPool runs once per source, on the first GetObject, with poolSize and
				// PoolInflationType.DOUBLE; inited keeps it from running again.
				SG.ResourceManager.Instance.InitPool(prefabName, this.poolSize, SG.PoolInflationType.DOUBLE);
				inited = true;
			}

			return SG.ResourceManager.Instance.GetObjectFromPool(prefabName, true, 0);
		}

		public virtual void ReturnObject(Transform go)
		{
			// Cells without a ScrollCellReturn handler are allowed.
			go.SendMessage("ScrollCellReturn", SendMessageOptions.DontRequireReceiver);
			SG.ResourceManager.Instance.ReturnObjectToPool(go.gameObject);
		}
	}
}
