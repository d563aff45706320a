/*
 * Models a reference image placed in the plan. Position, size and rotation are read from and
 * written to the native element through PlannerInterface, with view/model unit conversion. Scale,
 * default and original sizes and load state are kept in this object. InitViews creates an
 * ImageView that loads from base64String and subscribes to view mode changes; Remove unsubscribes.
 */
using System;
using Zenderia.Planner;
using UnityEngine;

namespace Zenderia
{
	public class ImageViewModel : PlanElementViewModel, IPlanImageViewModel
	{
        /// <summary>
        /// Size properties pass through DimensionModelToView on read and DimensionViewToModel on
        /// write, so each getter and setter is a paired conversion.
        /// </summary>
        private Vector2 _defaultSize = new Vector2(1000.0f, 1000.0f);
        private Vector2 _originalSize;
        private bool _isLoaded;
		private Vector3 _scale = Vector3.one;
        public string base64String = string.Empty;

		public ImageViewModel(IntPtr reference, PlanViewModel planViewModel) : base(reference, planViewModel)
		{ }

        public bool initialized { get; set; }

        public Vector2 defaultSize
        {
            get {
                Vector2 size = _defaultSize;
                size.DimensionModelToView();
                return size;
            }
            set {
                value.DimensionViewToModel();
                _defaultSize = value;
            }
        }

		public Vector2 originalSize
        {
            get {
                Vector2 size = _originalSize;
                size.DimensionModelToView();
                return size;
            }
            set {
                value.DimensionViewToModel();
                _originalSize = value;
            }
        }

		public bool isLoaded {
			get {
                return _isLoaded;
            }
            set {
                _isLoaded = value;
            }
		}
		public Vector3 scale
		{
			get
			{
				return _scale;
			}
			set
			{
				// Changed fires only when the value differs, so writing the same scale raises no
				// update.
				if (value != _scale)
				{
					_scale = value;
					Changed();
				}
			}
		}

        /// <summary>
        /// Only the x component of scale is exposed.
        /// </summary>
        public float persistedScale => scale.x;

        public Vector3 position {
			get {
				Vector3 p;
				PlannerInterface.getImagePosition(nativeReference, out p);
				VectorExtension.PositionModelToView(ref p);
				// The z axis is negated after conversion on read and before conversion on write,
				// so the setter mirrors the getter.
				p.z *= -1.0f;
				return p;
			}
			set {
				value.z *= -1.0f;
				VectorExtension.PositionViewToModel(ref value);
				PlannerInterface.setPlanElementPosition(nativeReference, value);
			}
		}

		public Vector3 size {
			get {
                Vector3 s;
				PlannerInterface.getImageSize(nativeReference, out s);
				s.DimensionModelToView();
                return s;
			}
			set {
				Vector3 s = value;
				s.DimensionViewToModel();
				PlannerInterface.setImageSize(nativeReference, s);
			}
		}

		public Vector3 calcSize
		{
			get
			{
				// Scales the original size in the ground plane with the height fixed at 1:
				// originalSize (2,3) with scale (0.5,1,0.5) gives (1,1,1.5).
				return new Vector3(originalSize.x * scale.x, 1.0f, originalSize.y * scale.z);
			}
		}

		public Vector3 rotation {
			get {
				Vector3 r;
				PlannerInterface.getImageRotation(nativeReference, out r);
				r = r.ZenderiaEulerModelToView();
                return r;
            }
            set {
				value = value.ZenderiaEulerViewToModel();
				// The native setter receives radians after the view-to-model Euler conversion.
				value *= Mathf.Deg2Rad;
				PlannerInterface.setImageRotation(nativeReference, value);
            }
        }

		public string imageUrl
        {
            get {
                 return PlannerInterface.getImageUrl(nativeReference);
            }
        }

        public ImageView viewObject { get; protected set; }

        public bool viewCreated {
            get {
                return viewObject != null;
            }
        }

        public ImageView view {
            get {
                return viewObject;
            }
        }

		public override void InitViews(IContext context)
		{
            CreateViewObject(planViewModel.viewObject, planViewModel.viewObject.imagesTree, true, context.editable);

            context.viewModeChanged += Context_viewModeChanged;
		}

		private void Context_viewModeChanged(IContext context)
        {
            bool visible = true;
            bool orthogonalViewVisible = context.viewMode == ViewMode.TopOrthogonal;

            if (viewCreated)
            {
                var viewVisible = visible && orthogonalViewVisible;
                viewObject.visible = viewVisible;
                viewObject.interactive = viewVisible;
                // editable can only be kept or cleared here. After a switch away from top
                // orthogonal it is false, and switching back leaves it false.
                viewObject.editable = viewVisible && viewObject.editable;
            }
        }

        private ViewBase CreateViewObject(PlanView planView, Transform parent, bool visible = true, bool interactive = false)
        {
            var go = new GameObject();
            go.transform.SetParent(parent, false);
            var view = go.AddComponent<ImageView>();
            view.SetViewModel(this);
            view.Init(planView);
            view.interactive = interactive;
            viewObject = view;

            // base64String must be set before InitViews, because the view is initialised with it
            // and loaded straight away.
            view.Init(parent, base64String);
            view.Load();

            return view;
		}

        public virtual Vector3 GetGizmoPosition()
        {
            return position;
        }

        public override void Remove()
        {
            base.Remove();

            if(context != null)
            {
                context.viewModeChanged -= Context_viewModeChanged;
            }

            PlannerInterface.RemoveElementCallback(this, PlanElementType.Image);
        }
	}
}
