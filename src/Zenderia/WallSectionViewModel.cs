/*
 * A plan object attached to a wall that reads its wall, its distances along that wall and its top
 * position from the native plan.
 */
using System;
using UnityEngine;
using Rapi;
using Zenderia.Planner;

namespace Zenderia {
	/// <summary>
	/// Special plan object attached to walls.
	/// </summary>
	public class WallSectionViewModel : PlanObjectViewModel {

		public WallSectionViewModel(IntPtr nativeReference, PlanViewModel planViewModel, ObjectType objectType) 
			: base(nativeReference, planViewModel, objectType) {
		}
		/// <summary>
		/// Returns the ViewModel of the corresponding wall
		/// </summary>
		/// <value>The wall</value>
		public WallViewModel wall {
			get {
				// Looked up from native on every access, so a single getter below can query it
				// several times.
				return PlannerInterface.GetPlanObjectWall(nativeReference);
			}
		}

		public override Vector4 distances {
			get {
				if (wall != null) {
					// Only z and w carry data: the section's right and left distances along the
					// wall, on the wall's preferred side, scaled to view units. x and y are
					// negative infinity, and without a wall all four components are zero.
					return new Vector4(Mathf.NegativeInfinity,Mathf.NegativeInfinity,	GetDistAlongWallOnSide(Side.Right, wall.preferredSide),		GetDistAlongWallOnSide(Side.Left, wall.preferredSide));

				}
				return new Vector4();
			}
		}

		private float GetDistAlongWallOnSide(Side objectSide, WallViewModel.Side wallSide) {
			return PlannerInterface.getDistAlongWallOnSide(nativeReference, objectSide, wallSide) * VectorExtension.MODEL_TO_VIEW_FACTOR;
		}



		public Vector3 topOfWallPosition {
			get {
				// The corner opposite position. Its height is replaced by the wall height when a
				// wall is attached.
				Vector3 topPos = position + dimensions;
				if (wall != null) {	
					topPos.y = wall.height; 
				}

				return topPos;
			}
		}

	}
}
