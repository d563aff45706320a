using UnityEngine;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Interface to the Zenderia/CPP library provides the unity part.
/// </summary>
namespace Zenderia
{
    /// <summary>
    /// Holds no state; it only registers managed callbacks with the native core and converts native
    /// arrays for the few callbacks that need marshalling.
    /// </summary>
    public class ConfiguratorInterfaceCpp
    {
        public ConfiguratorInterfaceCpp()
        {

        }

        /// <summary>
        /// The argument order must match the native signature exactly, because the native side
        /// binds each delegate by position and not by name.
        /// </summary>
        [DllImport("ZenderiaCoreJNI")]
        private static extern void initUnityConfiguratorInterfaceCallbacks(int hash,
            Cpp.delegate_V_I plan_object_updated,
            Cpp.delegate_V_I plan_object_configuration_updated,
            Cpp.delegate_V_I component_meta_updated,
            Cpp.delegate_V_I component_configuration_updated,
            Cpp.delegate_V_I delete_component,
            Cpp.delegate_V delete_all_components,
            Cpp.delegate_V_II configuration_loaded,
            Cpp.delegate_V_I configuration_loading_error_by_object_id,
            Cpp.delegate_V_Iv3v3I create_root_component,
            Cpp.delegate_V_Iv3v3I create_component,
            Cpp.delegate_V_I on_plan_object_construction_done,
            Cpp.delegate_V_II preview_construction_done,
            Cpp.delegate_V_II add_dock_preview,
            Cpp.delegate_V_I begin_construction,
            Cpp.delegate_V_I end_construction,
            Cpp.delegate_V_Iv3 update_plan_object_position,
            Cpp.delegate_V_Iv3 update_plan_object_rotation,
            Cpp.delegate_V_Iv3v3 update_plan_object_transform,
            Cpp.delegate_V_Iv3 update_plan_component_position,
            Cpp.delegate_V_Iv3 update_plan_component_rotation,
            Cpp.delegate_V_Iv3v3 update_plan_component_transform,
            Cpp.delegate_V_IIv3v3 dock_component,
            Cpp.delegate_v3_I get_component_dimensions,
            Cpp.delegate_v3_I get_object_dimensions,
            Cpp.delegate_V_I select_component,
            Cpp.delegate_V_I frame_static_component,
            Cpp.delegate_V_I activate_dock_hints,
            Cpp.delegate_V deactivate_dock_hints,
            Cpp.delegate_V_IA set_preview_point_associations,
            Cpp.delegate_V_IA set_preview_line_associations,
            Cpp.delegate_V_ISAAAA add_baked_mesh,
            Cpp.delegate_V_I activate_dock_hints_intern);

        /// <summary>
        /// After this call the native side must not invoke any of the registered delegates.
        /// </summary>
        [DllImport("ZenderiaCoreJNI")]
        private static extern void uninitUnityConfiguratorInterfaceCallbacks();

        /// <summary>
        /// Call once before the core reports any change. The hash from the settings goes first and
        /// is passed to the native side together with the delegates.
        /// </summary>
        public static void Init()
        {
            // The last four callbacks are routed through this class because their native arrays
            // have to be copied into managed arrays before the configurator sees them.
            initUnityConfiguratorInterfaceCallbacks(MainController.settings.libraryHashCode,
                Zenderia.Configurator.ConfiguratorInterface.PlanObjectUpdated,
                Zenderia.Configurator.ConfiguratorInterface.PlanObjectConfigurationUpdated,
                Zenderia.Configurator.ConfiguratorInterface.ComponentMetaUpdated,
                Zenderia.Configurator.ConfiguratorInterface.ComponentConfigurationUpdated,
                Zenderia.Configurator.ConfiguratorInterface.DeleteComponent,
                Zenderia.Configurator.ConfiguratorInterface.DeleteAllComponents,
                Zenderia.Configurator.ConfiguratorInterface.ConfigurationLoaded,
                Zenderia.Configurator.ConfiguratorInterface.ConfigurationLoadingErrorByObjectId,
                Zenderia.Configurator.ConfiguratorInterface.CreateRootComponent,
                Zenderia.Configurator.ConfiguratorInterface.CreateComponent,
                Zenderia.Configurator.ConfiguratorInterface.OnPlanObjectConstructionDone,
                Zenderia.Configurator.ConfiguratorInterface.PreviewConstructionDone,
                Zenderia.Configurator.ConfiguratorInterface.AddDockPreview,
                Zenderia.Configurator.ConfiguratorInterface.BeginConstruction,
                Zenderia.Configurator.ConfiguratorInterface.EndConstruction,
                Zenderia.Configurator.ConfiguratorInterface.UpdatePlanObjectPosition,
                Zenderia.Configurator.ConfiguratorInterface.UpdatePlanObjectRotation,
                Zenderia.Configurator.ConfiguratorInterface.UpdatePlanObjectTransform,
                Zenderia.Configurator.ConfiguratorInterface.UpdatePlanComponentPosition,
                Zenderia.Configurator.ConfiguratorInterface.UpdatePlanComponentRotation,
                Zenderia.Configurator.ConfiguratorInterface.UpdatePlanComponentTransform,
                Zenderia.Configurator.ConfiguratorInterface.DockComponent,
                Zenderia.Configurator.ConfiguratorInterface.GetComponentDimensions,
                Zenderia.Configurator.ConfiguratorInterface.GetObjectDimensions,
                Zenderia.Configurator.ConfiguratorInterface.SelectComponent,
                Zenderia.Configurator.ConfiguratorInterface.FrameStaticComponent,
                Zenderia.Configurator.ConfiguratorInterface.ActivateDockHints,
                Zenderia.Configurator.ConfiguratorInterface.DeactivateDockHints,
                SetPreviewPointAssociations,
                SetPreviewLineAssociations,
                AddBakedMesh,
                ActivateDockHintsIntern);
        }

        /// <summary>
        /// MonoPInvokeCallback lets AOT platforms build a native-callable stub. Without it, a
        /// static method handed to native code can fail at run time on those platforms.
        /// </summary>
        [Expose]
        [AOT.MonoPInvokeCallback(typeof(Cpp.delegate_V_IA))]
        public static void SetPreviewPointAssociations(int previewId, IntPtr dockPairsArray, int dockPairsCount)
        {
            // The count is an element count, not a byte count, so the struct layout must match the
            // native one element for element.
            Configurator.DockPairToPoint[] dockPairs = Cpp.Utils.GetNativeArray<Configurator.DockPairToPoint>(dockPairsArray, dockPairsCount);
            Configurator.ConfiguratorInterface.SetPreviewPointAssociations(previewId, dockPairs);
        }

        [Expose]
        [AOT.MonoPInvokeCallback(typeof(Cpp.delegate_V_IA))]
        public static void SetPreviewLineAssociations(int previewId, IntPtr dockPairsArray, int dockPairsCount)
        {
            Configurator.DockPairToLine[] dockPairs = Cpp.Utils.GetNativeArray<Configurator.DockPairToLine>(dockPairsArray, dockPairsCount);
            Configurator.ConfiguratorInterface.SetPreviewLineAssociations(previewId, dockPairs);
        }

        /// <summary>
        /// Each array comes with its own count. The counts are not checked against each other, so
        /// vertices, uvs and normals can arrive with different lengths.
        /// </summary>
        [Expose]
        [AOT.MonoPInvokeCallback(typeof(Cpp.delegate_V_ISAAAA))]
        public static void AddBakedMesh(int id, string materialId, IntPtr verticesArray, int verticesCount, IntPtr indicesArray, int indicesCount, IntPtr uvsArray, int uvsCount, IntPtr normalsArray, int normalsCount)
        {
            Vector3[] vertices = Cpp.Utils.GetNativeArray<Vector3>(verticesArray, verticesCount);
            // Indices use the dedicated int reader rather than the generic struct reader.
            int[] indices = Cpp.Utils.GetIntArrayFromNative(indicesArray, indicesCount);
            Vector2[] uvs = Cpp.Utils.GetNativeArray<Vector2>(uvsArray, uvsCount);
            Vector3[] normals = Cpp.Utils.GetNativeArray<Vector3>(normalsArray, normalsCount);
            Configurator.ConfiguratorInterface.AddBakedMesh(id, materialId, vertices, indices, uvs, normals);
        }

        public static void Uninit()
        {
            uninitUnityConfiguratorInterfaceCallbacks();
        }

        /// <summary>
        /// Excluded from standalone and editor exposure. The native side calls it as the internal
        /// variant, which always activates hints with the flag set to true.
        /// </summary>
        [ExposeDifferentiated(InStandalone = false, InEditor = false)]
        [AOT.MonoPInvokeCallback(typeof(Cpp.delegate_V_I))]
        public static void ActivateDockHintsIntern(int componentId)
        {
            Zenderia.Configurator.ConfiguratorInterface.ActivateDockHints(componentId, true);
        }
    }
}
