/*
 * Base for floor view models. Material, area, a random interior point and ceiling height are read
 * live from PlannerInterface through the native reference, with positions and heights converted
 * into view units. Floors compare by area, so sorting puts larger floors first.
 */
using System;
using Zenderia.Planner;
using UnityEngine;

namespace Zenderia
{
	public abstract class FloorBaseViewModel : PlanElementViewModel, IComparable
	{
		public FloorBaseViewModel(IntPtr nativeReference, PlanViewModel planViewModel) : base(nativeReference, planViewModel)
		{
		}

		public virtual Vector4 lightmapScaleOffset
        {
            // A fixed scale of one half with zero offset, which subclasses can override.
            get { return new Vector4(0.5f, 0.5f, 0.0f, 0.0f); }
        }

		public MaterialSourceType materialSourceType {
            get {
                return PlannerInterface.getFloorMaterialSourceType (nativeReference);
            }
        }

		public string materialCatalogItemId {
            get {
                return PlannerInterface.getFloorMaterialCatalogItemId(nativeReference);
            }
        }

		public string materialCombinedId {
            get {
                return PlannerInterface.getFloorMaterialId(nativeReference);
            }
        }

		public int materialRgbValue {
            get {
				return PlannerInterface.getFloorMaterialRgbValue(nativeReference);
            }
        }

		public Vector2 materialScale {
            get {
                Vector2 scale;
				PlannerInterface.getFloorMaterialScale(nativeReference, out scale);
                return scale;
            }
        }

		public float materialRotation {
            get {
				return PlannerInterface.getFloorMaterialRotation(nativeReference);
            }
        }

		public float area
		{
			get
			{
				return PlannerInterface.getFloorArea(nativeReference);
			}
		}

		public Vector2 randomPositionInside
		{
			get
			{
				Vector2 position;
				PlannerInterface.getFloorRandomPointInside(nativeReference, out position);
				VectorExtension.PositionModelToView(ref position);
				return position;
			}
		}

		public float ceilingHeight
		{
			get
			{
				// The native height is multiplied by the model-to-view factor so it matches
				// view-space positions.
				return PlannerInterface.getCeilingHeight(nativeReference) * VectorExtension.MODEL_TO_VIEW_FACTOR;
			}
		}

		public int CompareTo(object obj)
		{
			// Orders by descending area: this.area 10 against floor.area 20 returns 1, so the
			// larger floor sorts ahead. Any object that is not a floor also gets 1.
			if (obj is FloorBaseViewModel)
			{
				var floor = (FloorBaseViewModel)obj;
				if (floor.area == this.area)
					return 0;
				else
					return floor.area > area ? 1 : -1;
			}

			return 1;
		}
	}
}
