/*
 * Ways to fill a scroll cell for index idx: ProvideData is the one hook, and both subclasses
 * deliver the data to the cell's components through Unity's SendMessage.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	public abstract class LoopScrollDataSource
	{
		public abstract void ProvideData(Transform transform, int idx);
	}

	public class LoopScrollSendIndexSource : LoopScrollDataSource
	{
		public static readonly LoopScrollSendIndexSource Instance = new LoopScrollSendIndexSource();

		private LoopScrollSendIndexSource()
		{
		}

		public override void ProvideData(Transform transform, int idx)
		{
			// Sends only the index, under ScrollCellIndex; there is one shared instance because
			// the constructor is private.
			transform.SendMessage("ScrollCellIndex", idx);
		}
	}

	public class LoopScrollArraySource<T> : LoopScrollDataSource
	{
		private T[] objectsToFill;

		public LoopScrollArraySource(T[] objectsToFill)
		{
			this.objectsToFill = objectsToFill;
		}

		public override void ProvideData(Transform transform, int idx)
		{
			// Sends the array element at idx under ScrollCellContent, so idx must lie within the
			// array.
			transform.SendMessage("ScrollCellContent", objectsToFill[idx]);
		}
	}
}
