using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenderia
{
	/// <summary>
	/// Brings pointer presses and taps on an object view to the view. A tap the view does not handle
	/// goes on to the scene's global event handler, as a tap on empty space would.
	/// </summary>
	public class ObjectViewClickHandler : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
	{
		public void OnPointerClick(PointerEventData eventData)
		{
			if (GetComponent<ObjectView>().OnClick())
			{
				GlobalEventHandlerBase.Instance.OnPointerClick(eventData);
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			GetComponent<ObjectView>().OnPointerDown();
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			GetComponent<ObjectView>().OnPointerUp();
		}
	}
}
