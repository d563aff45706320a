/*
 * Tracks one wall-drawing session in the planner and forwards pointer positions to
 * PlannerInterface after converting them from view to model coordinates. BeginDrawing and
 * OnStopped form a pair: the first marks drawing active and locks plan editing and floors, the
 * second undoes that. Stop only asks the planner to cancel.
 */
using UnityEngine;

namespace Zenderia.Planner
{
    public class WallDrawingManager
    {
        private PlanView planView;
        /// <summary>
        /// Kept in view coordinates, before conversion, so CloseTo compares like with like.
        /// </summary>
        private Vector2 lastPosition;

        public WallDrawingManager()
        {
            active = false;
        }

        public bool active { get; private set; }

        public void BeginDrawing(Vector2 position, PlanView planView)
        {
            active = true;
            this.planView = planView;
            if (Context.active != null)
            {
                Context.active.wallDrawingActive = true;
            }
            planView.editable = false;
            PlannerInterface.planViewModel.SetFloorsInteractive(false);
            lastPosition = position;
            VectorExtension.PositionViewToModel(ref position);
            PlannerInterface.beginDrawing(position);
            MainCamera.Instance.SendZoom();
        }

        public void UpdatePosition(Vector2 position, bool forceUpdate = false)
        {
            // Small moves are skipped unless forceUpdate is set, so the same position is not sent
            // again.
            if (forceUpdate || !position.CloseTo(lastPosition))
            {
                lastPosition = position;
                VectorExtension.PositionViewToModel(ref position);
                PlannerInterface.currentDrawingPosition(position);
            }
        }

        public void AddNode(Vector2 position)
        {
            lastPosition = position;

            VectorExtension.PositionViewToModel(ref position);
            PlannerInterface.forceNode(position);

        }

        public void Stop()
        {
            PlannerInterface.cancelDrawing();
        }

        /// <summary>
        /// Uses the planView stored by BeginDrawing, so it has to follow it.
        /// </summary>
        public void OnStopped()
        {
            active = false;
            if (Context.active != null)
            {
                Context.active.wallDrawingActive = false;
            }
            planView.editable = true;
            PlannerInterface.planViewModel.SetFloorsInteractive(true);
        }

    }
}
