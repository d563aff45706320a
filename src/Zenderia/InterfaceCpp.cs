using UnityEngine;
using System.Runtime.InteropServices;

namespace Zenderia
{
    public class InterfaceCpp
    {
        /// <summary>
        /// Binds the native entry point; the parameter order here must match the native declaration
        /// exactly, because delegates are passed positionally and a mismatch would invoke the wrong
        /// callback.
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
        /// Registers every managed callback with the native core in one call; must run before the
        /// core raises any of these callbacks.
        /// </summary>
        public static void Init()
        {
            // The argument order must line up one-for-one with the extern signature above; adding
            // a callback means inserting it at the same position in both lists and in the native
            // side.
            initUnityInterfaceCallbacks(MainController.settings.libraryHashCodeInterface,
                                        Interface.SetItem,
                                        Interface.SetPlanObject,
                                        Interface.SetConfiguration,
                                        Interface.SetView,
                                        Interface.ClearContent,
                                        Interface.ApplicationDidReceiveMemoryWarningWrapper,
                                        Interface.RevokeMemoryWarningWrapper,
                                        Interface.OnMaterialLoadedError,
                                        Interface.OnTexturesLoadedError,
                                        Interface.SetPlanXml,
                                        Interface.IsolateObject,
                                        Interface.QuitIsolation,
                                        Interface.GetIsIsolationMode,
                                        Interface.SelectObject,
                                        Interface.ClearSelection,
                                        Interface.ClearFrameStatic,
                                        Interface.SetCameraModeFirstPerson,
                                        Interface.SetCameraModeOrbit,
                                        Interface.SetCameraModeOrtho,
                                        Interface.FitToScreen,
                                        Interface.GetZoomLevel,
                                        Interface.SetZoomLevel,
                                        Interface.SelectTextElement,
                                        Interface.RequestMeasureToolActive,
                                        Interface.AugmentedShowAllPlanObjects,
                                        Interface.AugmentedShowActivePlanObjectOnly,
                                        Interface.AugmentedResetTransformation,
                                        Interface.AugmentedStartTracking,
                                        Interface.AugmentedStopTracking,
                                        Interface.SetViewport,
                                        Interface.ResetViewport,
                                        Interface.GetWorldPosition3d,
                                        Interface.CreatePlanTopView,
                                        Interface.CreatePlanTopPrintView,
                                        Interface.CreateComponentTopView,
                                        Interface.CreateComponentPerspectiveView,
                                        Interface.CreateComponentViews,
                                        Interface.DragStart,
                                        Interface.DragUpdate,
                                        Interface.DragEnd,
                                        Interface.OnCatalogItemLoaded,
                                        InterfaceJson.OnTexturesLoaded,
                                        InterfaceJson.OnMaterialLoaded);
        }
    }
}
