/*
 * Bridges the managed planner view models and the native planner library loaded as PLANNER_DLL.
 * Calls into native code add, query and change plan elements by native pointer. Native code calls
 * back into the static methods marked Expose to report added, changed, removed and re-meshed
 * elements. Each managed view model is tied to its native element by a GCHandle: SetReference
 * allocates it and stores it on the native side, and later callbacks turn that stored value back
 * into the view model. Every callback goes to the single static planViewModel, so LoadPlanXml must
 * set it before native code starts reporting elements.
 */
using AOT;
using System;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Zenderia.Planner
{
    /// <summary>
    /// Holds only static members, so one plan at a time is bridged. Native element pointers and
    /// GCHandle values are both passed as IntPtr. PlanElementAdded receives the native element
    /// pointer. PlanElementChanged, PlanElementRemoved, PlanCleared and UpdateMesh2d receive the
    /// handle value that SetReference stored. Mixing the two up resolves the wrong object.
    /// </summary>
    public class PlannerInterface
    {
        /// <summary>
        /// Library name shared by every DllImport below; the same native library serves both
        /// directions of the bridge.
        /// </summary>
        public const string PLANNER_DLL = "ZenderiaCoreJNI";

        /// <summary>
        /// Returns the native plan pointer; LoadPlanXml binds it to the new PlanViewModel through a
        /// GCHandle.
        /// </summary>
        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr loadPlanXml(string xml);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern void clearPlan();

        /// <summary>
        /// Stores a managed GCHandle value on a native element; getReference reads the same value
        /// back, which AddNode, AddWall and AddImage cast to GCHandle.
        /// </summary>
        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern void setReference(IntPtr planElement, IntPtr reference);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr getReference(IntPtr planElement);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern void onPlanElementSelected(IntPtr reference);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void setPlanElementPosition(IntPtr reference, Vector3 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void getPlanElementPosition(IntPtr reference, out Vector3 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int getNodeId(IntPtr reference);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int getNodeWallCount(IntPtr reference);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern float getNodeMaxHeight(IntPtr reference);

        /// <summary>
        /// Returns the native element pointer, or IntPtr.Zero on failure, which AddNode checks
        /// before resolving the view model.
        /// </summary>
        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr addNode(Vector2 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr addWall(IntPtr fromNode, IntPtr toNode);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr addText(string textContent, Vector2 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr addMeasure(Vector2 point1, Vector2 point2);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr addImage(string imageUrl, Vector3 center, Vector3 size, Vector3 rotation);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void removeElement(IntPtr planElement);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void duplicatePlanObject(IntPtr planObject, uint quantity);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void getWallCornerFromLeft(IntPtr wall, out Vector2 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void getWallCornerFromRight(IntPtr wall, out Vector2 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void getWallCornerToLeft(IntPtr wall, out Vector2 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void getWallCornerToRight(IntPtr wall, out Vector2 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr getWallFrom(IntPtr wall);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr getWallTo(IntPtr wall);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern float getWallHeight(IntPtr wall);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern float getWallThickness(IntPtr wall);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern float getWallAngle(IntPtr wall);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void getWallCenter(IntPtr wall, out Vector2 center);

        /// <summary>
        /// Used together with getWallAttachedPlanObjects: the count sizes the array, and the second
        /// call fills it in place.
        /// </summary>
        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern int getWallAttachedPlanObjectsCount(IntPtr wall);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool getWallAttachedPlanObjects(IntPtr wall, [In][Out] IntPtr[] planObjects);

        /// <summary>
        /// Material queries exist per wall side and for floors; the source type tells which of the
        /// catalog id, material id or RGB value applies.
        /// </summary>
        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern MaterialSourceType getWallLeftMaterialSourceType(IntPtr wall);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern string getWallLeftMaterialCatalogItemId(IntPtr wall);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern string getWallLeftMaterialId(IntPtr wall);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int getWallLeftMaterialRgbValue(IntPtr wall);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern MaterialSourceType getWallRightMaterialSourceType(IntPtr wall);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern string getWallRightMaterialCatalogItemId(IntPtr wall);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern string getWallRightMaterialId(IntPtr wall);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int getWallRightMaterialRgbValue(IntPtr wall);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern WallViewModel.Side getWallPreferredSide(IntPtr wall);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern float getWallLength(IntPtr wall, WallViewModel.Side side);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int getWallCount();

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void requestWallMesh2d(IntPtr wall);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void requestFloorMesh2d(IntPtr floor);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern MaterialSourceType getFloorMaterialSourceType(IntPtr floor);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern string getFloorMaterialCatalogItemId(IntPtr floor);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern string getFloorMaterialId(IntPtr floor);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int getFloorMaterialRgbValue(IntPtr floor);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void getFloorMaterialScale(IntPtr floor, out Vector2 scale);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern float getFloorMaterialRotation(IntPtr floor);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern float getFloorArea(IntPtr floor);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern float getFloorRandomPointInside(IntPtr floor, out Vector2 point);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern float getCeilingHeight(IntPtr floor);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool getPlanObjectIsConstruction(IntPtr planObject);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getPlanElementIsValid(IntPtr planObject);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getPlanElementIsLocked(IntPtr planObject);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern string getPlanObjectObjectType(IntPtr planObject);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getPlanObjectConfigurable(IntPtr planObject);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int getPlanObjectConfigurationId(IntPtr planObject);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getPlanObjectConfigurationLoaded(IntPtr planObject);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern string getPlanObjectCatalogItemId(IntPtr planObject);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr getPlanObjectWall(IntPtr planObject);

        /// <summary>
        /// Callers pass dimensions and position already converted to model units and the rotation
        /// in radians.
        /// </summary>
        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        [ExposeDifferentiated(InWebGLIntegrated = false)]
        private static extern IntPtr addPlanObject(string itemId, string type, Vector3 dimensions, Vector3 position, float rotation);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        [ExposeDifferentiated(InWebGLIntegrated = false)]
        private static extern IntPtr addConfiguration(string configuration, string type, Vector3 dimensions, Vector3 position, float rotation);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern float getPlanObjectRotation(IntPtr planObject);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void setPlanObjectRotation(IntPtr planObject, float angle);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void getPlanObjectDimensions(IntPtr planObject, out Vector3 dimensions);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getPlanObjectFlipX(IntPtr planObject);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getPlanObjectFlipY(IntPtr planObject);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void setPlanObjectFlipX(IntPtr planObject, bool flipX);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void setPlanObjectFlipY(IntPtr planObject, bool flipY);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void setPlanObjectSize(IntPtr planObject, Vector3 dimensions, Anchor anchor);

        /// <summary>
        /// A negative result means the object has no color of its own; GetPlanObjectColor maps it
        /// to null.
        /// </summary>
        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern int getPlanObjectColor(IntPtr planObject);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        [ExposeDifferentiated(InWebGLIntegrated = false)]
        public static extern void setPlanObjectColor(IntPtr planObject, int color);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern string getTextElementContent(IntPtr reference);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void setTextElementContent(IntPtr reference, string content);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void getMeasurePoint1(IntPtr reference, out Vector2 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void getMeasurePoint2(IntPtr reference, out Vector2 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void setMeasurePoint1(IntPtr reference, Vector2 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void setMeasurePoint2(IntPtr reference, Vector2 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern string getImageUrl(IntPtr reference);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void getImagePosition(IntPtr reference, out Vector3 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void getImageSize(IntPtr reference, out Vector3 size);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void setImageSize(IntPtr reference, Vector3 size);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void getImageRotation(IntPtr reference, out Vector3 rotation);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void setImageRotation(IntPtr reference, Vector3 rotation);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int getImageCount();

        /// <summary>
        /// Wall drawing entry points; their int results are returned to callers unchanged.
        /// </summary>
        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int beginDrawing(Vector2 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int currentDrawingPosition(Vector2 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int forceNode(Vector2 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int endDrawing(Vector2 position);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int cancelDrawing();

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void getPlanBounds(IntPtr plan, out Vector3 origin, out Vector3 size);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern void requestInspector(IntPtr planElement);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void deactivateAllSnappingActivity();

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void reactivateAllSnappingActivity();

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void setViewSnapDist(float snapDistance);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void setZoomFactor(float zoomFactor);

        /// <summary>
        /// Formatting and parsing helpers take the target Unit explicitly, so callers choose the
        /// unit rather than reading it from the planner settings.
        /// </summary>
        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern string formatMMValueToUnitString(float value, Unit unit, UnitFormatType formatType);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern string formatMMValueWithReqMaxLength(float value, Unit unit, int reqMaxSize);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern string formatSquareMMValueToUnitString(float aValue, Unit aUnit);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern float getMaxDistToBorderForPlanObject(IntPtr planElement);

		[DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern float getDistToNextWallOnSide(IntPtr planElement, PlanObjectViewModel.Side side, float maxDist);

		[DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern float getDistAlongWallOnSide(IntPtr planElement, PlanObjectViewModel.Side objectSide, WallViewModel.Side wallSide);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool isParseableUnitString(string value, Unit unit);

		[DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern float parseMMValueFromUnitString(string value, Unit unit);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void endInteraction();

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        [Expose]
        private static extern void requestIsolationMode(IntPtr planObject);

        [DllImport(PLANNER_DLL, CallingConvention = CallingConvention.Cdecl)]
        [Expose]
        private static extern void requestQuitIsolation();

        /// <summary>
        /// Shared log text for every entry point that rejects an IntPtr.Zero argument.
        /// </summary>
        private const string ERROR_MSG_NULL_REFERENCE = "Reference is null!";

        /// <summary>
        /// The plan every callback works on. LoadPlanXml assigns it, and PlanCleared resets it to
        /// null when the current plan is cleared. Callbacks that use it without a null check expect
        /// a loaded plan.
        /// </summary>
        public static PlanViewModel planViewModel { get; private set; }


        #region Interface to C++
        public static void Init()
        {
        }

        /// <summary>
        /// Creates the view model first, so the static planViewModel is already in place for any
        /// PlanElementAdded callbacks raised while loadPlanXml parses the XML. It then binds the
        /// native plan pointer both ways: the view model keeps the pointer, and the native plan
        /// keeps a GCHandle to the view model. PlanCleared later frees that handle. Only after
        /// binding does it attach the view object and run InitPlan with the context's editable
        /// flag.
        /// </summary>
        public static PlanViewModel LoadPlanXml(string planXml, IContext context, Transform parent = null, int activeObjectIndex = -1)
        {
            planViewModel = new PlanViewModel(parent, context);
            IntPtr reference = loadPlanXml(planXml);
            planViewModel.SetReference(reference);
            SetReference(reference, planViewModel);
            planViewModel.viewObject.SetViewModel(planViewModel);
            planViewModel.InitPlan(context.editable);
            // PlanMain may not exist, for example outside the planning scene, so Instance is only
            // touched behind this check.
            if (PlanMain.exists)
            {
                PlanMain.Instance.firstWallWithSingleClick = true; // set on first PlanInit
            }

            // PlanElementChanged and PlanElement3dMeshChanged reload catalog items only once
            // planViewModel.initialized is set. A single reload here follows the whole load.
            Rapi.Interface.LoadCatalogItems();
            return planViewModel;
        }

        public static void ClearPlan(PlanViewModel planToDelete)
        {
            // Compares references, so a call for a plan that is no longer current does nothing on
            // the native side.
            if (planViewModel == planToDelete)
            {
                clearPlan();
            }
        }

        /// <summary>
        /// Relies on PlanElementAdded having built the NodeViewModel and stored its handle during
        /// addNode. getReference fetches that handle, and the cast turns it back into the view
        /// model. The result is null if the native add fails or if the target is not a
        /// NodeViewModel.
        /// </summary>
        public static NodeViewModel AddNode(Vector2 position)
        {
            IntPtr planElement = addNode(position);
            if (planElement == IntPtr.Zero)
            {
                Debug.LogError("Couldn't add node");
                return null;
            }
            IntPtr reference = getReference(planElement);
            GCHandle handle = (GCHandle)reference;
            return handle.Target as NodeViewModel;
        }

        /// <summary>
        /// Both nodes must already be bound to native elements, since only their nativeReference
        /// values are passed. The new wall's view model is resolved the same way as in AddNode.
        /// </summary>
        public static WallViewModel AddWall(NodeViewModel fromNode, NodeViewModel toNode)
        {
            IntPtr planElement = addWall(fromNode.nativeReference, toNode.nativeReference);
            if (planElement == IntPtr.Zero)
            {
                Debug.LogError("Couldn't add wall");
                return null;
            }
            IntPtr reference = getReference(planElement);
            GCHandle handle = (GCHandle)reference;
            return handle.Target as WallViewModel;
        }

        public static PlanObjectViewModel AddPlanObject(ItemParameter item, Vector3? position = null, float rotation = 0, Rapi.ObjectType objectType = Rapi.ObjectType.Default)
        {
            // A null item.dimensions falls back to Constants.defaultDimensions, and a null
            // position falls back to the origin.
            Vector3 realDimensions = (item.dimensions != null) ? item.dimensions.Value : Constants.defaultDimensions;
            // Dimensions and position are converted to model units in place before the native
            // call, as AddPlanObjectConfiguration does.
            realDimensions.DimensionViewToModel();
            Vector3 realPosition = (position != null) ? position.Value : Vector3.zero;
            VectorExtension.PositionViewToModel(ref realPosition);
            // Rotation arrives in degrees and is sent in radians; for example 90 becomes about
            // 1.5708. The object type is sent as its XML string form.
            IntPtr planElement = addPlanObject(item.id, Rapi.ObjectTypeHelper.ToXmlString(objectType), realDimensions, realPosition, rotation * Mathf.Deg2Rad);
            if (planElement == IntPtr.Zero)
            {
                Debug.LogError(ERROR_MSG_NULL_REFERENCE);
                return null;
            }
            try
            {
                // Unlike AddNode, the pointer returned here is turned into the handle directly,
                // without getReference. An ArgumentException raised while resolving it is logged
                // and becomes a null result.
                GCHandle handle = (GCHandle)planElement;
                Debug.Assert(handle.Target is PlanObjectViewModel);
                return handle.Target as PlanObjectViewModel;
            }
            catch (ArgumentException exception)
            {
                Debug.LogException(exception);
                return null;
            }
        }

        /// <summary>
        /// Same path as AddPlanObject, but it passes a configuration string instead of a catalog
        /// item id, and the dimensions come from the argument instead of an ItemParameter.
        /// </summary>
        public static PlanObjectViewModel AddPlanObjectConfiguration(string configuration, Vector3? dimensions = null, Vector3? position = null, float rotation = 0, Rapi.ObjectType objectType = Rapi.ObjectType.Default)
        {
            Vector3 realDimensions = (dimensions != null) ? dimensions.Value : Constants.defaultDimensions;
            Vector3 realPosition = (position != null) ? position.Value : Vector3.zero;

            realDimensions.DimensionViewToModel();
            VectorExtension.PositionViewToModel(ref realPosition);
            IntPtr planElement = addConfiguration(configuration, Rapi.ObjectTypeHelper.ToXmlString(objectType), realDimensions, realPosition, rotation * Mathf.Deg2Rad);
            if (planElement == IntPtr.Zero)
            {
                Debug.LogError(ERROR_MSG_NULL_REFERENCE);
                return null;
            }
            try
            {
                GCHandle handle = (GCHandle)planElement;
                Debug.Assert(handle.Target is PlanObjectViewModel);
                return handle.Target as PlanObjectViewModel;
            }
            catch (ArgumentException exception)
            {
                Debug.LogException(exception);
                return null;
            }
        }

        /// <summary>
        /// Position, scale and rotation are passed to native code as given, with no view-to-model
        /// conversion. The view model is resolved through getReference, as for nodes.
        /// </summary>
        public static ImageViewModel AddImage(string imageUrl, Vector3 position, Vector3 scale, Vector3 rotation)
        {
            IntPtr planElement = addImage(imageUrl, position, scale, rotation);
            if (planElement == IntPtr.Zero)
            {
                Debug.LogError("Couldn't add image");
                return null;
            }
            IntPtr reference = getReference(planElement);
            GCHandle handle = (GCHandle)reference;
            return handle.Target as ImageViewModel;
        }

        /// <summary>
        /// Forwards to the current plan, so a plan must be loaded when this runs.
        /// </summary>
        public static void RemoveElementCallback(ViewModelBase element, PlanElementType type)
        {
            planViewModel.RemoveElementCallback(element, type);
        }

        public static void RequestInspector(NativeViewModel element)
        {
            requestInspector(element.nativeReference);
        }

        public static void OnPlanElementSelected(PlanElementViewModel planElement)
        {
        }

        /// <summary>
        /// Only PlanObjectViewModel instances carry the native reference needed for isolation. Any
        /// other IObjectViewModel is logged as a mismatch and ignored.
        /// </summary>
        public static void RequestIsolationMode(IObjectViewModel planObject)
        {
            PlanObjectViewModel objectViewModel = planObject as PlanObjectViewModel;
            if (objectViewModel != null)
            {
                requestIsolationMode(objectViewModel.nativeReference);
            }
            else
            {
                Debug.LogError("RequestIsolationMode type mismatch");
            }
        }

        public static void RequestQuitIsolation()
        {
            // Takes no element, so it leaves whatever isolation is active without naming the
            // object.
            requestQuitIsolation();
        }

        #endregion

        #region Interface to C#

        /// <summary>
        /// MonoPInvokeCallback marks these static methods as callable from native code under
        /// ahead-of-time compilation. This one forwards native log lines with "PlannerKernel" as
        /// their source.
        /// </summary>
        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_SI))]
        public static void NativeLog(string logMessage, int logLevel)
        {
            Logging.NativeLog(logMessage, logLevel, "PlannerKernel");
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_PI))]
        public static void PlanElementAdded(IntPtr reference, int typeId)
        {
            // The integer is cast straight to the enum. A value with no case lands in default, is
            // logged, and gets no view model or handle.
            PlanElementType type = (PlanElementType)typeId;
            switch (type)
            {
                case PlanElementType.Node:
                    {
                        NodeViewModel node = new NodeViewModel(reference, planViewModel);
                        SetReference(reference, node);
                        planViewModel.AddNode(node);
                        break;
                    }
                case PlanElementType.Wall:
                    {
                        WallViewModel wall = new WallViewModel(reference, planViewModel);
                        SetReference(reference, wall);
                        planViewModel.AddWall(wall);
                        break;
                    }
                case PlanElementType.Floor:
                    {
                        FloorViewModel floor = new FloorViewModel(reference, planViewModel);
                        SetReference(reference, floor);
                        planViewModel.AddFloor(floor);
                        break;
                    }
                case PlanElementType.Text:
                    {
                        TextViewModel text = new TextViewModel(reference, planViewModel);
                        SetReference(reference, text);
                        planViewModel.AddText(text);
                        break;
                    }
                case PlanElementType.Measure:
                    {
                        MeasureViewModel measure = new MeasureViewModel(reference, planViewModel);
                        SetReference(reference, measure);
                        planViewModel.AddMeasure(measure);
                        break;
                    }
                case PlanElementType.Image:
                    {
                        ImageViewModel image = new ImageViewModel(reference, planViewModel);
                        SetReference(reference, image);
                        planViewModel.AddImage(image);
                        break;
                    }
                // Ceilings get no view model and no handle, so later callbacks for them have no
                // managed target.
                case PlanElementType.Ceiling:
                    {
                        break;
                    }
                case PlanElementType.Object:
                    {
                        PlanObjectViewModel planObject;
						// Any object type other than Default becomes a WallSectionViewModel, which
						// is the type GetWallAttachedPlanObjects expects to find on walls.
						Rapi.ObjectType objectType = GetPlanObjectType(reference);
						if (objectType != Rapi.ObjectType.Default)
                        {
							planObject = new WallSectionViewModel(reference, planViewModel, objectType);
                        }
                        else
                        {
							planObject = new PlanObjectViewModel(reference, planViewModel, objectType);
                        }
                        SetReference(reference, planObject);
                        planViewModel.AddPlanObject(planObject);
                        break;
                    }
                default:
                    {
                        Debug.LogWarningFormat("PlanElementType {0} is not supported!", type);
                        break;
                    }
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_P))]
        public static void PlanElementChanged(IntPtr reference)
        {
            if (reference == IntPtr.Zero)
            {
                Debug.LogError(ERROR_MSG_NULL_REFERENCE);
                return;
            }
            GCHandle handle = (GCHandle)reference;
            Debug.Assert(handle.Target is PlanElementViewModel);
            (handle.Target as PlanElementViewModel).Changed();
            if (planViewModel.initialized)
            {
                Rapi.Interface.LoadCatalogItems();
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_P))]
        public static void PlanElement3dMeshChanged(IntPtr reference)
        {
            if (reference == IntPtr.Zero)
            {
                Debug.LogError(ERROR_MSG_NULL_REFERENCE);
                return;
            }
            // Targets that are not PlanElementMeshViewModel are ignored without a log. Mesh
            // updates that arrive before initialization are also dropped rather than queued.
            try
            {
                GCHandle handle = (GCHandle)reference;
                if (handle.Target is PlanElementMeshViewModel)
                {
                    PlanElementMeshViewModel planElementMeshViewModel = handle.Target as PlanElementMeshViewModel;
                    if (planViewModel.initialized)
                    {
                        planElementMeshViewModel.MeshChanged();
                        Rapi.Interface.LoadCatalogItems();
                    }
                }
            }
            catch (ArgumentException exception)
            {
                Debug.LogException(exception);
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_PB))]
        public static void PlanObjectConfigurationLoaded(IntPtr reference, bool success)
        {
            if (reference == IntPtr.Zero)
            {
                Debug.LogError(ERROR_MSG_NULL_REFERENCE);
                return;
            }
            GCHandle handle = (GCHandle)reference;
            if (handle.Target is PlanObjectViewModel)
            {
                PlanObjectViewModel planObject = handle.Target as PlanObjectViewModel;
                Configurator.ConfiguratorInterface.RegisterComponentPlanObject(planObject);
                if (planViewModel.initialized)
                {
                    Configurator.IConfigurationViewModel configObject;
                    if (Configurator.ConfiguratorInterface.GetPlanObjectByConfigurationId(planObject.configurationId, out configObject))
                    {
                        // An object of another type with the same configuration id gets no
                        // notification; it is only logged.
                        if (configObject is PlanObjectViewModel)
                        {
                            (configObject as PlanObjectViewModel).OnConfigurationLoaded(success);
                        }
                        else
                        {
                            Debug.LogErrorFormat("PlanObjectConfigurationLoaded called on non-plan object with id {0}!", configObject.configurationId);
                        }
                    }
                }
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_P))]
        public static void PlanElementRemoved(IntPtr reference)
        {
            if (reference == IntPtr.Zero)
            {
                Debug.LogError(ERROR_MSG_NULL_REFERENCE);
                return;
            }

            try
            {
                GCHandle handle = (GCHandle)reference;
                // the handle is freed here rather than in RemoveElementCallback, since the view model still needs its reference there
                ViewModelBase viewModelBase = handle.Target as ViewModelBase;
                viewModelBase.Remove();
                handle.Free();
            }
            catch (ArgumentException exception)
            {
                Debug.LogException(exception);
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V))]
        public static void StartedDrawing()
        {
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V))]
        public static void StoppedDrawing()
        {
            if (PlanMain.exists)
            {
                PlanMain.Instance.OnWallDrawingStopped();
            }
            planViewModel.ApplyBounds();
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_Pv3v3))]
        public static void PlanBoundsChanged(IntPtr reference, Vector3 position, Vector3 dimensions)
        {
            // Bounds are always stored. They are applied right away only when PlanMain is the
            // current app main and no interaction is running. Otherwise they wait for a later
            // ApplyBounds, such as the one in StoppedDrawing.
            planViewModel.SetBounds(position, dimensions);
            if (MainController.currentAppMain is PlanMain && !(MainController.currentAppMain as PlanMain).IsInteractionActive())
            {
                planViewModel.ApplyBounds();
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_P))]
        public static void PlanCleared(IntPtr reference)
        {
            if (reference == IntPtr.Zero)
            {
                Debug.LogError(ERROR_MSG_NULL_REFERENCE);
                return;
            }

            try
            {
                GCHandle handle = (GCHandle)reference;
                PlanViewModel plan = handle.Target as PlanViewModel;
                if (plan != null)
                {
                    plan.Remove();
                }
                if (planViewModel == plan)
                {
                    planViewModel = null;
                }
                handle.Free();
            }
            catch (ArgumentException exception)
            {
                Debug.LogException(exception);
            }
        }

        [Expose]
        public static void UpdateMesh2d(IntPtr reference, Vector2[] vertices, int[] indices)
        {
            if (reference == IntPtr.Zero)
            {
                Debug.LogError(ERROR_MSG_NULL_REFERENCE);
                return;
            }

            // Each vertex is scaled by MODEL_TO_VIEW_FACTOR; for a factor F, the vertex (x, y)
            // becomes (x·F, y·F). A null or empty array is passed on untouched.
            if (vertices != null && vertices.Length > 0)
            {
                for (int i = 0; i < vertices.Length; i++)
                {
                    //transform to world coordinates
                    vertices[i].x = vertices[i].x * VectorExtension.MODEL_TO_VIEW_FACTOR;
                    vertices[i].y = vertices[i].y * VectorExtension.MODEL_TO_VIEW_FACTOR;
                }
            }

            // intend: revert visibility of right and left side
            if (indices != null && indices.Length > 0)
            {
                // Each step swaps the second and third index of one triangle, so the length must
                // be a multiple of three. For example, [0,1,2, 2,1,3] becomes [0,2,1, 2,3,1].
                for (int i = 0; i < indices.Length; i += 3)
                {
                    int swap = indices[i + 2];
                    indices[i + 2] = indices[i + 1];
                    indices[i + 1] = swap;
                }
            }

            GCHandle handle = (GCHandle)reference;
            // A direct cast is used, so a target that is not a ViewModelBase throws here instead
            // of reaching the error log below.
            ViewModelBase viewModelBase = (ViewModelBase)handle.Target;
            if (viewModelBase is FloorViewModel)
            {
                FloorViewModel floor = viewModelBase as FloorViewModel;
                floor.UpdateMesh(vertices, indices);
            }
            else if (viewModelBase is WallViewModel)
            {
                WallViewModel wall = viewModelBase as WallViewModel;
                // Floors take the mesh on the view model itself, while walls pass it to their 2D
                // view.
                wall.view2d.UpdateWallMesh2d(vertices, indices);
            }
            else
            {
                Debug.LogErrorFormat("UpdateMesh2d: unknown type {0}", viewModelBase);
            }
        }

        /// <summary>
        /// Raised only by SetPlannerSettingsUnit, and only when the unit actually changes;
        /// subscribers read the new unit from MainController.plannerSettings.
        /// </summary>
        public static UnityAction unitChanged;

        #region Plan Settings
        [Expose]
        public static void SetPlannerSettingsUnit(Unit unit)
        {
            // Setting the same unit again does nothing, so listeners are not woken for no change.
            // The same guard appears in the two setters below.
            if (MainController.plannerSettings.unit != unit)
            {
                MainController.plannerSettings.unit = unit;
                if (unitChanged != null)
                {
                    unitChanged();
                }
            }
        }

        [Expose]
        public static void SetShowMeasurements(bool showMeasurements)
        {
            if (MainController.plannerSettings.showMeasurements != showMeasurements)
            {
                MainController.plannerSettings.showMeasurements = showMeasurements;
                planViewModel.ShowMeasurementsChanged(showMeasurements, false);
                // Distance measurements are refreshed only while PlanMain is the current app main.
                // The plan view model is updated in every case.
                if (MainController.currentAppMain is PlanMain)
                {
                    (MainController.currentAppMain as PlanMain).UpdateDistanceMeasurements();
                }
            }
        }

        [Expose]
        public static void SetShowRoomArea(bool showArea)
        {
            // Only the stored setting and the plan view model change; no PlanMain refresh follows,
            // unlike SetShowMeasurements.
            if (MainController.plannerSettings.showArea != showArea)
            {
                MainController.plannerSettings.showArea = showArea;
                planViewModel.ShowAreaChanged(showArea);
            }
        }

        #endregion

        #endregion

        #region Helpers

        /// <summary>
        /// Resolves the wall's start node through the handle stored on the native node. The result
        /// is null if the stored target is not a NodeViewModel.
        /// </summary>
        public static NodeViewModel GetWallFrom(IntPtr reference)
        {
            IntPtr planElementReference = getWallFrom(reference);
            return ((GCHandle)planElementReference).Target as NodeViewModel;
        }

        public static NodeViewModel GetWallTo(IntPtr reference)
        {
            IntPtr planElementReference = getWallTo(reference);
            return ((GCHandle)planElementReference).Target as NodeViewModel;
        }

        public static WallSectionViewModel[] GetWallAttachedPlanObjects(IntPtr wall)
        {
            // Zero or a negative count returns null, not an empty array, so callers must check for
            // null.
            int numAttachedPlanObjects = getWallAttachedPlanObjectsCount(wall);
            if (numAttachedPlanObjects <= 0)
            {
                return null;
            }
            IntPtr[] planObjects = new IntPtr[numAttachedPlanObjects];
            // Returns null as well if the native fill reports failure, even when the count was
            // positive.
            if (!getWallAttachedPlanObjects(wall, planObjects))
            {
                return null;
            }
            // The result always has the reported length. A zero pointer or a target that is not a
            // WallSectionViewModel leaves a null slot instead of shortening the array.
            WallSectionViewModel[] attachedPlanObjects = new WallSectionViewModel[numAttachedPlanObjects];
            for (int i = 0; i < numAttachedPlanObjects; i++)
            {
                IntPtr planObject = planObjects[i];
                if (planObject == IntPtr.Zero)
                {
					Debug.LogError("ohoh");
                    continue;
                }
                attachedPlanObjects[i] = ((GCHandle)planObject).Target as WallSectionViewModel;
            }
            return attachedPlanObjects;
        }

        public static WallViewModel GetPlanObjectWall(IntPtr planObject)
        {
            IntPtr planElementReference = getPlanObjectWall(planObject);
            // A zero pointer means the object is attached to no wall and becomes null, rather than
            // a cast of a zero handle.
            return planElementReference == IntPtr.Zero ? null : ((GCHandle)planElementReference).Target as WallViewModel;
        }

        public static Color? GetPlanObjectColor(IntPtr planObject)
        {
            int color = getPlanObjectColor(planObject);
            // For example, -1 gives null, and any value of zero or above is unpacked by
            // FromCombinedInt into a Color.
            return color < 0 ? (Color?)null : ColorExtension.FromCombinedInt(color);
        }

        public static Rapi.ObjectType GetPlanObjectType(IntPtr reference)
        {
			// The native string is turned into a Rapi.ObjectType. PlanElementAdded uses the result
			// to choose between PlanObjectViewModel and WallSectionViewModel.
			string type = getPlanObjectObjectType(reference);
            return Rapi.ObjectTypeHelper.ParseObjectType(type);
        }

        /// <summary>
        /// GCHandle.Alloc(obj) makes a normal, unpinned handle that keeps obj reachable by the
        /// garbage collector. The caller owns the handle until PlanElementRemoved or PlanCleared
        /// frees it, and allocating twice for one element would leave the first handle unfreed.
        /// </summary>
        private static void SetReference(IntPtr planElement, object obj)
        {
            IntPtr reference = (IntPtr)GCHandle.Alloc(obj);
            setReference(planElement, reference);
        }
        #endregion
    }
}
