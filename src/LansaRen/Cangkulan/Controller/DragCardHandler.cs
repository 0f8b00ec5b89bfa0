using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.Controller
{
	/// <summary>
	/// Dragging event handler for card, so it can be dropped to some
	/// place you want.
	/// </summary>
    public class DragCardHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Distance, in the card's position units, below which a release counts as a click, not a drag.
        /// </summary>
        private const float _rangeThreshold = 50f;

        public AttachMethod PutCardMethod;

        public int IndexObject;
        public Vector3 StartPosition;
        public Vector3 CurrentMousePosition;

        /// <summary>
        /// Static, so only one card across all handlers can be dragged at a time.
        /// </summary>
        public static GameObject ItemBeingDragged;

        private Vector3 _scaleOnBeginDrag = new Vector3(1.3f, 1.3f, 1);
        private Vector3 _scaleOnEndDrag = new Vector3(1f, 1f, 1);

        /// <summary>
        /// Offset keeps the card above and right of the pointer so it stays visible while dragging.
        /// </summary>
        private Vector3 _additionalOnDragPosition = new Vector3(30, 60, 0);

        /// <summary>
        /// Starts disabled and is enabled by a controller when cards may be dragged.
        /// </summary>
        public void Awake()
        {
            //otomatis akan disable,
            //di enabled sendiri pakai controlller

            this.enabled = false;
        }

		/// <summary>
		/// verify whether this card is the one being dragged
		/// </summary>
		/// <returns><c>true</c>, if this card on drag <c>false</c> otherwise.</returns>
        public bool IsThisCardOnDrag()
        {
            return ItemBeingDragged == transform.gameObject;
        }

        public void ResetCard()
        {
            transform.position = StartPosition;
            transform.localScale = _scaleOnEndDrag;
            ItemBeingDragged = null;
        }

        /// <summary>
        /// Drag Events start
        /// </summary>
        /// <param name="eventData"></param>
        public void OnBeginDrag(PointerEventData eventData)
        {
            // A second drag while another card is held is ignored here.
            if (ItemBeingDragged == null)
            {
                ItemBeingDragged = transform.gameObject;
                StartPosition = transform.position;
                transform.localScale = _scaleOnBeginDrag;
            }
        }

		/// <summary>
		/// Make card position follow mouse position with offset
		/// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnDrag(PointerEventData eventData)
        {
            if (!IsThisCardOnDrag())
            {
                return;
            }
            CurrentMousePosition = GetMousePosition();
            transform.position = new Vector3(CurrentMousePosition.x + _additionalOnDragPosition.x,
                    CurrentMousePosition.y + _additionalOnDragPosition.y,
                    transform.position.z);
			 
        }

		/// <summary>
		/// Drag events is end and invoke method to put the card
		/// </summary>
		/// <param name="eventData"></param>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (!IsThisCardOnDrag())
            {
                return;
            }
			//determine is the mouse position is can be count as drag or just click
            if (Vector3.Magnitude(GetMousePosition() - StartPosition) > _rangeThreshold)
            {
                // Play only if the card's base, minus the drag offset, ended above its start, for
                // example start y 100 and card y 200 gives 140, which plays.
                if (StartPosition.y < transform.position.y - _additionalOnDragPosition.y)
                {
                    // Card position is not reset here; PutCardMethod is left to place it.
                    PutCardMethod(IndexObject);
                    
                }
                else
                {
                    transform.position = StartPosition;
                }
            }
            else
            {
                transform.position = StartPosition;
            }

            // Scale and the shared drag slot are cleared on every outcome so another card can be
            // dragged next.
            transform.localScale = _scaleOnEndDrag;
            ItemBeingDragged = null;
        }

        private Vector3 GetMousePosition()
        {
            // Converts screen pixels to world space so drag offset and card position share units.
            return Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
    }
}
