/*
 * Registers managed static methods as callbacks with the native ZenderiaCoreJNI library, so native
 * plan events reach PlannerInterface. Init passes the library hash code and one delegate per event
 * in a single call, and Uninit unregisters them. Most callbacks go straight to PlannerInterface.
 * The 2D-mesh and settings callbacks are wrapped here first, to convert the native arrays and
 * ints.
 */
using AOT;
using UnityEngine;
using System;
using System.Runtime.InteropServices;

namespace Zenderia.Planner {

	public static class PlannerInterfaceCpp {

		/// <summary>
		/// Held in static fields so each delegate stays reachable while native code holds its
		/// marshaled function pointer. If a delegate were collected, native code would be left with
		/// a dangling pointer.
		/// </summary>
		private static Cpp.delegate_V_SI nativeLogDelegate;
		private static Cpp.delegate_V_PI onPlanElementAddedDelegate;
		private static Cpp.delegate_V_P onPlanElementChangedDelegate;
		private static Cpp.delegate_V_P onPlanElement3dMeshChanged;
		private static Cpp.delegate_V_PB onPlanObjectConfigurationLoaded;
		private static Cpp.delegate_V_P onPlanElementRemovedDelegate;
		private static Cpp.delegate_V startedDrawingCallback;
		private static Cpp.delegate_V stoppedDrawingCallback;
		private static Cpp.delegate_V_Pv3v3 onPlanBoundsChanged;
		private static Cpp.delegate_V_P onPlanClearedDelegate;
		private static Cpp.delegate_V_PAA onUpdateMesh2dCallback;
		private static Cpp.delegate_V_I setPlannerSettingsUnit;
		private static Cpp.delegate_V_B setShowMeasurements;
		private static Cpp.delegate_V_B setShowRoomArea;

		/// <summary>
		/// Arguments are matched by position, so this order must follow the native function's
		/// signature exactly.
		/// </summary>
		[DllImport("ZenderiaCoreJNI", EntryPoint = "initUnityPlannerInterfaceCallbacks")]
		private static extern void initUnityPlannerInterfaceCallbacks(
			int hash,
			Cpp.delegate_V_SI native_log,
			Cpp.delegate_V_PI plan_element_added,
			Cpp.delegate_V_P plan_element_changed,
			Cpp.delegate_V_P plan_element_3d_mesh_changed,
			Cpp.delegate_V_PB plan_object_configuration_loaded,
			Cpp.delegate_V_P plan_element_removed,
			Cpp.delegate_V started_drawing,
			Cpp.delegate_V stopped_drawing,
            Cpp.delegate_V_Pv3v3 plan_bounds_changed,
			Cpp.delegate_V_P plan_cleared,
			Cpp.delegate_V_PAA update_mesh_2d,
			Cpp.delegate_V_I set_planner_settings_unit,
			Cpp.delegate_V_B set_show_measurements,
			Cpp.delegate_V_B set_show_room_area
		);

		[DllImport("ZenderiaCoreJNI", EntryPoint = "uninitUnityPlannerInterfaceCallbacks")]
		private static extern void uninitUnityPlannerInterfaceCallbacks();

		public static void Init()
		{
			// Each assignment both stores the delegate in its field and passes it on, so the field
			// keeps it alive after the call.
			initUnityPlannerInterfaceCallbacks(
				Zenderia.MainController.settings.libraryHashCode,
				nativeLogDelegate = PlannerInterface.NativeLog,
				onPlanElementAddedDelegate = PlannerInterface.PlanElementAdded,
				onPlanElementChangedDelegate = PlannerInterface.PlanElementChanged,
				onPlanElement3dMeshChanged = PlannerInterface.PlanElement3dMeshChanged,
				onPlanObjectConfigurationLoaded = PlannerInterface.PlanObjectConfigurationLoaded,
				onPlanElementRemovedDelegate = PlannerInterface.PlanElementRemoved,
				startedDrawingCallback = PlannerInterface.StartedDrawing,
				stoppedDrawingCallback = PlannerInterface.StoppedDrawing,
                onPlanBoundsChanged = PlannerInterface.PlanBoundsChanged,
				onPlanClearedDelegate = PlannerInterface.PlanCleared,
				onUpdateMesh2dCallback = UpdateMesh2d,
				setPlannerSettingsUnit = SetPlannerSettingsUnit,
				setShowMeasurements = SetShowMeasurements,
				setShowRoomArea = SetShowRoomArea
			);
		}

		/// <summary>
		/// MonoPInvokeCallback marks the method as a native callback under AOT compilation, where
		/// only static methods matching the given delegate type can be called back.
		/// </summary>
		[Expose]
		[MonoPInvokeCallback(typeof(Cpp.delegate_V_PAA))]
		public static void UpdateMesh2d(IntPtr reference, IntPtr verticesArray, int verticesCount, IntPtr indicesArray, int indicesCount)
		{
			// The native pointers and counts are turned into managed arrays before
			// PlannerInterface sees them; the reference pointer passes through unchanged.
			Vector2[] vertices = Cpp.Utils.GetNativeArray<Vector2>(verticesArray, verticesCount);
			int[] indices = Cpp.Utils.GetIntArrayFromNative(indicesArray, indicesCount);
			PlannerInterface.UpdateMesh2d(reference, vertices, indices );
		}

		public static void Uninit() {
			// Counterpart to Init; the delegate fields keep their values.
			uninitUnityPlannerInterfaceCallbacks();
		}

		[Expose]
		[MonoPInvokeCallback(typeof(Cpp.delegate_V_I))]
		public static void SetPlannerSettingsUnit(int unit)
		{
			// A plain int-to-enum cast, so a value with no named Unit member still passes through
			// without error.
			PlannerInterface.SetPlannerSettingsUnit((Unit)unit);
		}

		[Expose]
		[MonoPInvokeCallback(typeof(Cpp.delegate_V_B))]
		public static void SetShowMeasurements(bool showMeasurements)
		{
			PlannerInterface.SetShowMeasurements(showMeasurements);
		}

		[Expose]
		[MonoPInvokeCallback(typeof(Cpp.delegate_V_B))]
		public static void SetShowRoomArea(bool showRoomArea)
		{
			PlannerInterface.SetShowRoomArea(showRoomArea);
		}
	}
}
