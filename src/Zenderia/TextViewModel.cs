/*
 * A text element of the plan whose position and content live in the native plan and are read and
 * written through PlannerInterface on every access. It has only a 2D view, built from a prefab
 * under the plan view's text GUI tree. The view is built when the mode is top orthogonal, either
 * at InitViews or at the first switch to that mode. From then on it is shown or hidden on each
 * mode change. Remove detaches the handler and reports the removal to PlannerInterface.
 */
using System;
using UnityEngine;
using Zenderia.Planner;

namespace Zenderia
{
    public class TextViewModel : PlanElementViewModel
    {
        public TextViewModel(IntPtr nativeReference, PlanViewModel planViewModel) : base(nativeReference, planViewModel)
        {
        }

        /// <summary>
        /// Based on the selected view mode either an real 3d object or a 2d representation exits at all times
        /// By the default this is the 3d representation.
        /// </summary>
        public TextView2d view2d { get; private set; }

        /// <summary>
        /// The native position is 3D. It is converted to view space and reduced to 2D, and the
        /// setter converts back before storing.
        /// </summary>
        public Vector2 position
        {
            get
            {
                Vector3 pos;
                PlannerInterface.getPlanElementPosition(nativeReference, out pos);
                VectorExtension.PositionModelToView(ref pos);
                return pos.V3toV2();
            }
            set
            {
                value.PositionViewToModel();
                PlannerInterface.setPlanElementPosition(this.nativeReference, value);
            }
        }

        public string textContent
        {
            get { return PlannerInterface.getTextElementContent(this.nativeReference); }
            set { PlannerInterface.setTextElementContent(this.nativeReference, value); }
        }

        /// <summary>
        /// Text elements always report themselves editable.
        /// </summary>
        public bool editable { get { return true; } }

        public override void InitViews(IContext context)
        {
            if (context.viewMode == ViewMode.TopOrthogonal)
            {
                CreateView2dObject(planViewModel.viewObject, true, context.editable);
            }
            context.viewModeChanged += Context_viewModeChanged;
            // Changed fires even when no view was built, so listeners see the initial state.
            Changed();
        }

        /// <summary>
        /// Leaving top mode before a view exists does nothing. Otherwise the view is created on
        /// demand and kept active only in top orthogonal mode.
        /// </summary>
        private void Context_viewModeChanged(IContext context)
        {
            if (view2d == null)
            {
                if (context.viewMode != ViewMode.TopOrthogonal)
                    return;
                CreateView2dObject(planViewModel.viewObject, true, context.editable);
            }
            view2d.gameObject.SetActive(context.viewMode == ViewMode.TopOrthogonal);
        }

        void CreateView2dObject(PlanView planView, bool visible = true, bool interactive = true)
        {
            GameObject prefab = Resources.Load<GameObject>("Prefabs/TextView2d");
            var go = GameObject.Instantiate(prefab);
            // SetParent with false keeps the prefab's local transform under textGuiTree rather
            // than its world placement.
            go.transform.SetParent(planView.textGuiTree.transform, false);
            var tv2d = go.GetComponent<TextView2d>();
            tv2d.Init(planView);
            tv2d.SetViewModel(this);
            tv2d.visible = visible;
            tv2d.interactive = interactive;
            view2d = tv2d;
        }

        public override void Remove()
        {
            base.Remove();

            if (context != null)
            {
                context.viewModeChanged -= Context_viewModeChanged;
            }
            PlannerInterface.RemoveElementCallback(this, PlanElementType.Text);
        }

        /** world position in 3d */
        public Vector3 position3
        {
            // Puts the 2D position on the ground plane: x stays x, y becomes z and the height is
            // 0. Example: position (3,5) reads as (3,0,5).
            get
            {
                var pos = position;
                return new Vector3(pos.x, 0, pos.y);
            }
            set
            {
                position = value.V3toV2();
            }
        }
    }
}
