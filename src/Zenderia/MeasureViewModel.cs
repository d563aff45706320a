/*
 * Models a distance measurement between two plan points held by the native element, exposed in
 * view units. Only a 2D MeasureView2d is drawn. It is created from a prefab the first time top
 * orthogonal mode is active and shown or hidden on later view mode changes. Its active state
 * depends on both the context's editability and the interactive flag.
 */
using System;
using System.Collections.Generic;
using Zenderia.Planner;
using UnityEngine;

namespace Zenderia
{
    public class MeasureViewModel : PlanElementViewModel
    {
        /// <summary>
        /// Combined with context.editable when the 2D view is created; the interactive setter later
        /// passes it on alone.
        /// </summary>
        public bool _interactive = true;

        public MeasureViewModel(IntPtr nativeReference, PlanViewModel planViewModel) : base(nativeReference, planViewModel)
        {
        }

        public MeasureView2d view2d { get; private set; }

        public Vector2 point1
        {
            get
            {
                Vector2 p;
                PlannerInterface.getMeasurePoint1(nativeReference, out p);
                VectorExtension.PositionModelToView(ref p);
                return p;
            }
            set
            {
                // Points are converted to model units before being written, matching the
                // model-to-view conversion in the getter.
                value.PositionViewToModel();
                PlannerInterface.setMeasurePoint1(nativeReference, value);
            }
        }

        public Vector2 point2
        {
            get
            {
                Vector2 p;
                PlannerInterface.getMeasurePoint2(nativeReference, out p);
                VectorExtension.PositionModelToView(ref p);
                return p;
            }
            set
            {
                value.PositionViewToModel();
                PlannerInterface.setMeasurePoint2(nativeReference, value);
            }
        }

        public bool editable
        {
            get
            {
                return true;
            }
        }

        public bool interactive
        {
            get
            {
                return _interactive;
            }
            set
            {
                _interactive = value;

                if (view2d != null)
                {
                    view2d.isActive = _interactive;
                }
            }
        }

        public override void InitViews(IContext context)
        {
            if (context.viewMode == ViewMode.TopOrthogonal)
            {
                // In 3D mode no view is created, since EnsureView does nothing.
                EnsureView2d(context);
            }
            else
            {
                EnsureView(context);
            }
            context.viewModeChanged += ContextViewModeChanged;
        }

        private void EnsureView(IContext context)
        {
        }

        private void EnsureView2d(IContext context)
        {
            bool orthogonalViewMode = context.viewMode == ViewMode.TopOrthogonal;

            // The 2D view is created at most once; after that it is only activated or deactivated
            // to match the mode.
            if (view2d == null && orthogonalViewMode)
            {
                CreateView2dObject(planViewModel.viewObject, true, context.editable);
            }

            if (view2d != null)
            {
                view2d.gameObject.SetActive(orthogonalViewMode);
            }
        }

        private void ContextViewModeChanged(IContext context)
        {
            if (context.viewMode == ViewMode.TopOrthogonal)
            {
                // Any 3D view object is hidden in top orthogonal mode.
                if (viewObject != null)
                {
                    viewObject.visible = false;
                }
                EnsureView2d(context);
            }
            else
            {
                // Leaving top orthogonal mode deactivates the 2D view without destroying it, so it
                // is reused when the mode returns.
                if (view2d != null)
                {
                    view2d.gameObject.SetActive(false);
                }
                EnsureView(context);
            }
        }

        private ViewBase CreateViewObject(PlanView planView, Transform parent = null, bool visible = true, bool interactive = true)
        {
            return null;
        }

        private void CreateView2dObject(PlanView planView, bool visible = true, bool interactive = true)
        {
            var obj = Resources.Load<GameObject>("Prefabs/MeasureView2d");
            var gameObj = UnityEngine.Object.Instantiate(obj);
            // Parents the instantiated prefab under the plan view's measure GUI tree without
            // keeping its world position.
            gameObj.transform.SetParent(planView.measureGuiTree.transform, false);
            var view = gameObj.GetComponent<MeasureView2d>();
            view.SetViewModel(this);
            view.Init(planViewModel.viewObject);
            // Active only when both the creation flag and _interactive are true; context.editable
            // false gives an inactive view even when _interactive is true.
            view.isActive = interactive && _interactive;
            view2d = view;
        }

        public override void Remove()
        {
            base.Remove();

            // Unsubscribes so the removed model no longer makes views on later view-mode changes.
            if (context != null)
            {
                context.viewModeChanged -= ContextViewModeChanged;
            }
            PlannerInterface.RemoveElementCallback(this, PlanElementType.Measure);
        }
    }
}
