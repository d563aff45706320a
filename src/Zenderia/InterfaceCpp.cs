/*
 * Registers managed handlers with the native core library so that native code can call back into
 * the application. Init builds a delegate for each handler, stores it in a static field, and
 * passes all of them in one call to initUnityInterfaceCallbacks, together with a hash from the
 * application settings. Most handlers live on Interface; the texture and material load results go
 * to InterfaceJson, which decodes their JSON first. The native side cannot raise any of these
 * callbacks until Init has run.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace Zenderia
{
    public class InterfaceCpp
    {
        // Kept in static fields so the collector does not free them while the native core holds them.
        private static Cpp.delegate_V_Sv3BBI setItem;
        private static Cpp.delegate_V_IB setPlanObject;
        private static Cpp.delegate_V_S setConfiguration, onMaterialLoadedError, onTexturesLoadedError;
        private static Cpp.delegate_V_I setView, selectObject, createPlanTopPrintView;
        /// <summary>
        /// One field per registered handler, each typed like its parameter in
        /// initUnityInterfaceCallbacks.
        /// </summary>
        private static Cpp.delegate_V clearContent, applicationDidReceiveMemoryWarningWrapper,
            revokeMemoryWarningWrapper, quitIsolation, clearSelection, clearFrameStatic,
            setCameraModeFirstPerson, setCameraModeOrbit, setCameraModeOrtho, fitToScreen,
            augmentedShowAllPlanObjects, augmentedShowActivePlanObjectOnly, augmentedResetTransformation,
            augmentedStartTracking, augmentedStopTracking, resetViewport;
        private static Cpp.delegate_V_SIB setPlanXml;
        private static Cpp.delegate_V_PB isolateObject;
        private static Cpp.delegate_B getIsIsolationMode;
        private static Cpp.delegate_F getZoomLevel;
        private static Cpp.delegate_V_F setZoomLevel;
        private static Cpp.delegate_V_P selectTextElement;
        private static Cpp.delegate_V_B requestMeasureToolActive;
        private static Cpp.delegate_V_FFFF setViewport;
        private static Cpp.delegate_v3_v2 getWorldPosition3d;
        private static Cpp.delegate_V_II createPlanTopView;
        /// <summary>
        /// These two share one delegate type and sit next to each other in the parameter list.
        /// </summary>
        private static Cpp.delegate_Bd_II createComponentTopView, createComponentPerspectiveView;
        private static Cpp.delegate_V_IIIB createComponentViews;
        /// <summary>
        /// The three drag handlers share a delegate type and are passed in start, update, end
        /// order.
        /// </summary>
        private static Cpp.delegate_V_v2I dragStart, dragUpdate, dragEnd;
        /// <summary>
        /// onCatalogItemLoaded is filled from Interface, while onTexturesLoaded and
        /// onMaterialLoaded are filled from InterfaceJson.
        /// </summary>
        private static Cpp.delegate_V_SS onCatalogItemLoaded, onTexturesLoaded, onMaterialLoaded;

        /// <summary>
        /// Arguments are bound by position, so their order must match the native function's
        /// declaration. Many neighbouring parameters share a delegate type, and swapping two of the
        /// same type still compiles while routing native calls to the wrong handler.
        /// </summary>
        [DllImport("ZenderiaCoreJNI")]
        static extern void initUnityInterfaceCallbacks(
            int hash,
            Cpp.delegate_V_Sv3BBI set_item,
            Cpp.delegate_V_IB set_plan_object,
            Cpp.delegate_V_S set_configuration,
            Cpp.delegate_V_I set_view,
            Cpp.delegate_V clear_content,
            Cpp.delegate_V application_did_receive_memory_warning_wrapper,
            Cpp.delegate_V revoke_memory_warning_wrapper,
            Cpp.delegate_V_S on_material_loaded_error,
            Cpp.delegate_V_S on_textures_loaded_error,
            Cpp.delegate_V_SIB set_plan_xml,
            Cpp.delegate_V_PB isolate_object,
            Cpp.delegate_V quit_isolation,
            Cpp.delegate_B get_is_isolation_mode,
            Cpp.delegate_V_I select_object,
            Cpp.delegate_V clear_selection,
            Cpp.delegate_V clear_frame_static,
            Cpp.delegate_V set_camera_mode_first_person,
            Cpp.delegate_V set_camera_mode_orbit,
            Cpp.delegate_V set_camera_mode_ortho,
            Cpp.delegate_V fit_to_screen,
            Cpp.delegate_F get_zoom_level,
            Cpp.delegate_V_F set_zoom_level,
            Cpp.delegate_V_P select_text_element,
            Cpp.delegate_V_B request_measure_tool_active,
            Cpp.delegate_V augmented_show_all_plan_objects,
            Cpp.delegate_V augmented_show_active_plan_object_only,
            Cpp.delegate_V augmented_reset_transformation,
            Cpp.delegate_V augmented_start_tracking,
            Cpp.delegate_V augmented_stop_tracking,
            Cpp.delegate_V_FFFF set_viewport,
            Cpp.delegate_V reset_viewport,
            Cpp.delegate_v3_v2 get_world_position_3d,
            Cpp.delegate_V_II create_plan_top_view,
            Cpp.delegate_V_I create_plan_top_print_view,
            Cpp.delegate_Bd_II create_component_top_view,
            Cpp.delegate_Bd_II create_component_perspective_view,
            Cpp.delegate_V_IIIB create_component_views,
            Cpp.delegate_V_v2I drag_start,
            Cpp.delegate_V_v2I drag_update,
            Cpp.delegate_V_v2I drag_end,
            Cpp.delegate_V_SS on_catalog_item_loaded,
            Cpp.delegate_V_SS on_textures_loaded,
            Cpp.delegate_V_SS on_material_loaded
        );

        /// <summary>
        /// Calling Init again stores new delegates in the same fields and registers them again.
        /// </summary>
        public static void Init()
        {
            // Each argument assigns a new delegate to its field and passes that same delegate, so
            // the object the native side receives is the one the field keeps. The hash is read
            // from MainController.settings at call time, so the settings must be available before
            // Init.
            initUnityInterfaceCallbacks(MainController.settings.libraryHashCodeInterface,
                                        setItem = Interface.SetItem,
                                        setPlanObject = Interface.SetPlanObject,
                                        setConfiguration = Interface.SetConfiguration,
                                        setView = Interface.SetView,
                                        clearContent = Interface.ClearContent,
                                        applicationDidReceiveMemoryWarningWrapper = Interface.ApplicationDidReceiveMemoryWarningWrapper,
                                        revokeMemoryWarningWrapper = Interface.RevokeMemoryWarningWrapper,
                                        onMaterialLoadedError = Interface.OnMaterialLoadedError,
                                        onTexturesLoadedError = Interface.OnTexturesLoadedError,
                                        setPlanXml = Interface.SetPlanXml,
                                        isolateObject = Interface.IsolateObject,
                                        quitIsolation = Interface.QuitIsolation,
                                        getIsIsolationMode = Interface.GetIsIsolationMode,
                                        selectObject = Interface.SelectObject,
                                        clearSelection = Interface.ClearSelection,
                                        clearFrameStatic = Interface.ClearFrameStatic,
                                        setCameraModeFirstPerson = Interface.SetCameraModeFirstPerson,
                                        setCameraModeOrbit = Interface.SetCameraModeOrbit,
                                        setCameraModeOrtho = Interface.SetCameraModeOrtho,
                                        fitToScreen = Interface.FitToScreen,
                                        getZoomLevel = Interface.GetZoomLevel,
                                        setZoomLevel = Interface.SetZoomLevel,
                                        selectTextElement = Interface.SelectTextElement,
                                        requestMeasureToolActive = Interface.RequestMeasureToolActive,
                                        augmentedShowAllPlanObjects = Interface.AugmentedShowAllPlanObjects,
                                        augmentedShowActivePlanObjectOnly = Interface.AugmentedShowActivePlanObjectOnly,
                                        augmentedResetTransformation = Interface.AugmentedResetTransformation,
                                        augmentedStartTracking = Interface.AugmentedStartTracking,
                                        augmentedStopTracking = Interface.AugmentedStopTracking,
                                        setViewport = Interface.SetViewport,
                                        resetViewport = Interface.ResetViewport,
                                        getWorldPosition3d = Interface.GetWorldPosition3d,
                                        createPlanTopView = Interface.CreatePlanTopView,
                                        createPlanTopPrintView = Interface.CreatePlanTopPrintView,
                                        createComponentTopView = Interface.CreateComponentTopView,
                                        createComponentPerspectiveView = Interface.CreateComponentPerspectiveView,
                                        createComponentViews = Interface.CreateComponentViews,
                                        dragStart = Interface.DragStart,
                                        dragUpdate = Interface.DragUpdate,
                                        dragEnd = Interface.DragEnd,
                                        onCatalogItemLoaded = Interface.OnCatalogItemLoaded,
                                        onTexturesLoaded = InterfaceJson.OnTexturesLoaded,
                                        onMaterialLoaded = InterfaceJson.OnMaterialLoaded);
        }
    }
}
