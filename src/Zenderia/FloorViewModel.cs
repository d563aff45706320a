/*
 * Builds and updates the views of one floor. A 3D FloorView is always created; in top orthogonal
 * mode a FloorView2d is added, and in other modes a ceiling view is added instead. InitViews
 * subscribes to view mode changes, which swap interactivity, the ceiling and the 2D view's
 * visibility; Remove unsubscribes.
 */
using System;
using Zenderia.Planner;
using UnityEngine;

namespace Zenderia
{
    public class FloorViewModel : FloorBaseViewModel
    {
        public FloorViewModel(IntPtr nativeReference, PlanViewModel planViewModel) : base(nativeReference, planViewModel)
        {
        }

        public FloorView viewObject { get; private set; }
        public FloorView2d view2d { get; private set; }

        public override void InitViews(IContext context)
        {
            CreateViewObject(planViewModel.viewObject, planViewModel.viewObject.floorTree, true, context.editable);

            // The 2D view exists only for floors first built in top orthogonal mode; the mode
            // change handler shows or hides it but never creates it.
            if (context.viewMode == ViewMode.TopOrthogonal)
            {
                CreateView2dObject(planViewModel.viewObject, planViewModel.viewObject.floorGuiTree.transform, true, context.editable);
            }
            else
            {
                viewObject.CreateCeilingView();
            }

            // Init runs again here after the Init inside CreateViewObject, followed by InitMesh
            // and Changed so the new views get current data.
            viewObject.Init(planViewModel.viewObject);
            viewObject.InitMesh();
            Changed();

            context.viewModeChanged += Context_viewModeChanged;
        }

        private void Context_viewModeChanged(IContext context)
        {
            var viewVisible = context.viewMode == ViewMode.TopOrthogonal;
            // Always true, so only the view mode decides interactivity and visibility below.
            var staticViewVisible = true;

            if (viewObject != null)
            {
                viewObject.interactive = staticViewVisible && viewVisible;
                // Outside top orthogonal mode, a floor with no ceiling gets one, built from the
                // floor's current mesh and local position.
                if (staticViewVisible && !viewVisible && viewObject.ceiling == null)
                {
                    viewObject.CreateCeilingView();
                    viewObject.ceiling.UpdateMesh(viewObject.rMesh.mi, viewObject.transform.localPosition);
                }
                viewObject.Deselected();
            }

            if (view2d != null)
            {
                // The 2D view also requires the showArea planner setting.
                view2d.gameObject.SetActive(staticViewVisible && viewVisible && MainController.plannerSettings.showArea);
            }
        }

        private ViewBase CreateViewObject(PlanView planView, Transform parent = null, bool visible = true, bool interactive = true)
        {
            var go = new GameObject();
            go.transform.SetParent(parent, false);
            var view = go.AddComponent<FloorView>();
            view.SetViewModel(this);
            view.Init(planView);
            view.interactive = interactive;
            viewObject = view;

            return view;
        }

        private void CreateView2dObject(PlanView planView, Transform parent = null, bool visible = true, bool interactive = true)
        {
            // Loads the FloorView2d prefab from Resources and parents it without keeping its world
            // position, so it takes on the floor GUI tree's transform.
            var obj = Resources.Load<GameObject>("Prefabs/FloorView2d");
            var gameObj = UnityEngine.Object.Instantiate(obj);
            view2d = gameObj.GetComponent<FloorView2d>();
            view2d.transform.SetParent(parent, false);
            view2d.SetViewModel(this);
            view2d.ShowAreaChanged(MainController.plannerSettings.showArea);
        }

        public void UpdateMesh(Vector2[] points, int[] indices)
        {
            if(viewObject != null)
            {
                viewObject.UpdateMesh(points, indices);
            }
        }

        public override void Remove()
        {
            base.Remove();

            if (context != null)
            {
                context.viewModeChanged -= Context_viewModeChanged;
            }

            PlannerInterface.RemoveElementCallback(this, PlanElementType.Floor);
        }
    }
}
