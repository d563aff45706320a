using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenderia
{
	/// <summary>
	/// Base of the drag gestures on an object view. Subclasses turn the pointer into new positions
	/// and report them through the object view; isDragged is true while a drag they accepted runs.
	/// </summary>
	public abstract class ObjectViewDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public bool isDragged { get; protected set; }

		/// <summary>
		/// The object's height when the drag began, for gestures that move it only across the floor.
		/// </summary>
		protected float originalPositionY;

		protected ObjectView objectView
		{
			get { return GetComponent<ObjectView>(); }
		}

		public abstract void OnBeginDrag(PointerEventData eventData);

		public abstract void OnDrag(PointerEventData eventData);

		public abstract void OnEndDrag(PointerEventData eventData);

		/// <summary>
		/// Hook for gestures that place the object from the pointer alone; does nothing here.
		/// </summary>
		protected virtual void OnDragSetPosition(PointerEventData eventData)
		{
		}
	}
}
