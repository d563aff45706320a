/*
 * Drives its RectTransform's anchors and sizeDelta so the element keeps the aspect ratio of size
 * without growing past its parent, with an optional padding margin. UpdateRect does all the work.
 * It runs when the component is enabled, when size or padding changes, when the rect's dimensions
 * change, and during the layout system's horizontal pass. While the component is enabled, the
 * tracker marks anchors and sizeDelta as driven, and it releases them on disable.
 */
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(RectTransform))]
	[AddComponentMenu("Layout/FixedSizeDownScalePaddedFitter", 1000)]
	public class FixedSizeDownScalePaddedFitter : UIBehaviour, ILayoutSelfController, ILayoutController
	{

		[SerializeField]
		private Vector2 _size = new Vector2(100, 100);

		public Vector2 size
		{
			get { return _size; }
			set
			{
				// Re-fits only on a real change, so assigning the same size does no work.
				if (value != _size)
				{
					_size = value;
					SetDirty();
				}
			}
		}


		[SerializeField]
		private float _padding = 0.0f;

		public float padding
		{
			get { return _padding; }
			set
			{
				if (value != _padding)
				{
					_padding = value;
					SetDirty();
				}
			}
		}

		[NonSerialized]
		private RectTransform m_Rect;

		private RectTransform rectTransform
		{
			get
			{
				if (m_Rect == null)
					m_Rect = GetComponent<RectTransform>();
				return m_Rect;
			}
		}

		/// <summary>
		/// Re-entrancy guard: UpdateRect writes anchors and sizeDelta, which can raise
		/// OnRectTransformDimensionsChange and call UpdateRect again before the first call
		/// finishes.
		/// </summary>
		private bool updating = false;

		private DrivenRectTransformTracker m_Tracker;

		protected FixedSizeDownScalePaddedFitter()
		{
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			m_Tracker.Clear();
			m_Tracker.Add(this, rectTransform, DrivenTransformProperties.Anchors | DrivenTransformProperties.SizeDelta);
			SetDirty();
		}

		protected override void OnDisable()
		{
			m_Tracker.Clear();
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			base.OnDisable();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			UpdateRect();
		}

		private void UpdateRect()
		{
			if (!IsActive() || updating)
				return;

			updating = true;

			var rect= new Vector2(size.x,size.y);

			var parentSize = GetParentSize();

			// A zero height yields the clamped ratio 1000 instead of infinity.
			float aspectRatio = Mathf.Clamp(size.x / size.y, 0.001f, 1000.0f);

			if ( _padding > 0.0 )
			{

				// Padding on each axis is the spare space on each side of size within the parent,
				// capped at padding. For example, a 200x100 parent, a 100x100 size and padding 30
				// give (30, 0).
				Vector2 paddingVec = new Vector2( Mathf.Clamp( ( parentSize.x - size.x ) / 2.0f, 0.0f, _padding ), Mathf.Clamp( ( parentSize.y - size.y ) / 2.0f, 0.0f, _padding ) );
				Vector2 parentSizePadded = parentSize - 2.0f * paddingVec;

				float parentRatioPadded = parentSizePadded.x / parentSizePadded.y;

				// A ratio wider than the padded parent fixes the width; otherwise the height is
				// fixed, and the other side follows from the aspect ratio. In the example, 1 <
				// 140/100, so height becomes 100 and width 100.
				if ( aspectRatio > parentRatioPadded ){
					rect.x = Mathf.Clamp( size.x, 1.0f, parentSize.x );
					rect.y = rect.x / aspectRatio;
				}else{
					rect.y = Mathf.Clamp( size.y, 1.0f, parentSize.y );
					rect.x = rect.y * aspectRatio;
				}

				// Anchors inset the stretch region by the padding fraction on each side, here
				// (0.15, 0) for 30 of 200.
				Vector2 anchorMin = new Vector2(paddingVec.x/parentSize.x,paddingVec.y/parentSize.y);

				rectTransform.anchorMin = anchorMin;
				rectTransform.anchorMax = Vector2.one - anchorMin;

				rect.x = Mathf.Round(rect.x);
				rect.y = Mathf.Round(rect.y);

				// The anchored region is the parent size times (1 - 2*anchorMin), here 140x100.
				// sizeDelta is rect minus that region, (-40, 0), so the final rect is 100x100.
				Vector2 sizeDiff = parentSize;
				sizeDiff.Scale( Vector2.one - 2.0f * anchorMin );
				sizeDiff = sizeDiff - rect;

				rectTransform.sizeDelta = -sizeDiff;

			}else{
				// Without padding, anchors stretch to the whole parent and sizeDelta is rect minus
				// parent size. For example, a 200x100 parent with size 400x100 gives ratio 4 > 2,
				// so width is clamped to 200, height becomes 50 and sizeDelta is (0, -50).
				float parentRatio = parentSize.x / parentSize.y;

				if (aspectRatio > parentRatio)
				{
					rect.x = Mathf.Clamp(size.x, 1.0f, parentSize.x);
					rect.y = rect.x / aspectRatio;
				}
				else
				{
					rect.y = Mathf.Clamp(size.y, 1.0f, parentSize.y);
					rect.x = rect.y * aspectRatio;
				}

				rectTransform.anchorMin = Vector2.zero;
				rectTransform.anchorMax = Vector2.one;

				rect.x = Mathf.Round(rect.x);
				rect.y = Mathf.Round(rect.y);

				rectTransform.sizeDelta = rect - parentSize;
			}

			updating = false;
		}

		private Vector2 GetParentSize()
		{

			RectTransform parent = rectTransform.parent as RectTransform;
			if (!parent)
				return Vector2.zero;
			return parent.rect.size;
		}

		public virtual void SetLayoutHorizontal()
		{
			UpdateRect();
		}

		/// <summary>
		/// Left empty because UpdateRect, called from the horizontal pass, already sets both axes.
		/// </summary>
		public virtual void SetLayoutVertical()
		{
		}

		protected void SetDirty()
		{
			// Nothing is recalculated while inactive; OnEnable calls SetDirty again.
			if (!IsActive())
				return;

			UpdateRect();
		}

	}
}
