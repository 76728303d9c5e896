using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace DalvoDor.EGSystem
{
	/// <summary>
	/// EGGui image fxs rack - Behaviour.
	/// Draggable panel that can be reset to its start position.
	/// </summary>
	public class EGGuiImageFxsRack : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{

		private Transform myTransform;
		private Vector3 startPosition;

		private bool debug = false;

		private void Start()
		{
			myTransform = transform;
			// Captured once in Start, so ResetPosition returns the panel to where it was when
			// Start ran, even after later drags.
			startPosition = myTransform.position;
			
			debug = true;
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			
		}
		
		public void OnDrag(PointerEventData eventData)
		{
			// The pivot jumps onto the cursor, so the offset where the panel was grabbed is not
			// kept.
			myTransform.position = Input.mousePosition;	
		}
		
		public void OnEndDrag(PointerEventData eventData)
		{
			
		}

		public void ResetPosition()
		{
			myTransform.position = startPosition;
		}
	}
}
