/*
 * Wraps a native plan node and reads its id, position, wall count and maximum wall height through
 * PlannerInterface on each access. Positions are converted between model and view space in both
 * directions, and position3 places the 2D position on the ground plane. InitViews builds the
 * node's view from a prefab only in top orthogonal mode. It also subscribes to context events that
 * later switch the view's visibility. Remove drops those subscriptions and reports the removal
 * back to the planner.
 */
using System;
using UnityEngine;
using Zenderia.Planner;

namespace Zenderia
{
    public class NodeViewModel : PlanElementViewModel
    {
        #region cons						
        public NodeViewModel(IntPtr nativeReference, PlanViewModel planViewModel) : base(nativeReference, planViewModel)
        {

        }
        #endregion

        #region properties							
        public NodeView viewObject
        {
            get;
            protected set;
        }

        public int id
        {
            get
            {
                return PlannerInterface.getNodeId(nativeReference);
            }
        }

        /// <summary>
        /// The position is read in 3D from the native side, converted to view space in place, then
        /// reduced to a Vector2. The setter converts the incoming Vector2 to model space before
        /// writing it back.
        /// </summary>
        public Vector2 position
        {
            get
            {
                Vector3 v;
                PlannerInterface.getPlanElementPosition(nativeReference, out v);
                VectorExtension.PositionModelToView(ref v);
                return MeshUtils.V3toV2(v);
            }

            set
            {
                VectorExtension.PositionViewToModel(ref value);
				Zenderia.Planner.PlannerInterface.setPlanElementPosition(nativeReference, value);
            }
        }


		public float maxWallHeight {
			get {
				// The native height is scaled by the model-to-view factor so it matches view-space
				// positions.
				return Zenderia.Planner.PlannerInterface.getNodeMaxHeight(nativeReference) * VectorExtension.MODEL_TO_VIEW_FACTOR;
			}
		}

		public int wallCount {
			get {
				return Zenderia.Planner.PlannerInterface.getNodeWallCount(nativeReference);
			}
		}

        public bool editable {
            get {
                return true;
            }
        }
        #endregion

        #region set view						
        public void SetView(NodeView view)
        {
            viewObject = view;
        }
        #endregion

        #region views							
        /// <summary>
        /// The view object is only created when the context starts in top orthogonal mode. The
        /// event handlers are attached either way, and they do nothing while viewObject is null.
        /// </summary>
        override public void InitViews(IContext context)
		{
			if (context.viewMode == ViewMode.TopOrthogonal)
			{
                CreateViewObject(planViewModel.viewObject, planViewModel.viewObject.nodeTree, true, context.editable);
            }

            context.viewModeChanged += Context_viewModeChanged;
            context.wallDrawingActiveChanged += Context_wallDrawingActiveChanged;            
        }

        private void Context_viewModeChanged(IContext context)
        {
            if (viewObject != null)
            {
                viewObject.visible = context.viewMode == ViewMode.TopOrthogonal;
            }
        }

        /// <summary>
        /// Nodes stay visible outside top orthogonal mode while walls are being drawn.
        /// </summary>
        private void Context_wallDrawingActiveChanged(IContext Context)
        {
            if (viewObject != null)
            {
                viewObject.visible = context.wallDrawingActive || context.viewMode == ViewMode.TopOrthogonal;
            }
        }

        /// <summary>
        /// Loads the NodeView prefab from Resources and parents it without keeping its world
        /// position, so it takes the parent's local frame. View and model are linked to each other
        /// before Init, so the view already has its model while it initialises.
        /// </summary>
        private ViewBase CreateViewObject(PlanView planView, Transform parent = null, bool visible = true, bool interactive = true)
        {
            GameObject prefab = Resources.Load<GameObject>("Prefabs/NodeView");
            GameObject instance = UnityEngine.Object.Instantiate(prefab);
            instance.transform.SetParent(parent, false);
            NodeView view = instance.GetComponent<NodeView>();
            view.SetViewModel(this);
            SetView(view);
            view.Init(planView.nodeGuiTreeTranform);

            return view;
        }
        #endregion

        #region remove							
        /// <summary>
        /// Unsubscribing stops the context from holding and calling back into a removed node. The
        /// planner is told last, after base cleanup.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            if ( context != null) {              
                 context.viewModeChanged -= Context_viewModeChanged;                
                 context.wallDrawingActiveChanged -= Context_wallDrawingActiveChanged;                
            }

			Zenderia.Planner.PlannerInterface.RemoveElementCallback(this, Zenderia.Planner.PlanElementType.Node);
        }
        #endregion

        /// <summary>
        /// Maps the 2D x,y to world x,z at height zero. Setting it goes through V3toV2 and then the
        /// position setter.
        /// </summary>
        public Vector3 position3
        {
            get
            {
                Vector2 p = position;
                return new Vector3(p.x, 0, p.y);
            }

            set
            {
                position = MeshUtils.V3toV2(value);
            }
        }


    }
}
