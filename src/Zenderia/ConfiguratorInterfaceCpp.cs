/*
 * Connects the native ZenderiaCoreJNI library to the managed configurator by handing it one
 * delegate per configurator event through Init, and telling it to drop them through Uninit. Init
 * passes the library hash code from MainController.settings along with the delegates. Most
 * delegates point straight at Configurator.ConfiguratorInterface methods. Four point at wrappers
 * in this class instead: three copy native pointer and count pairs into managed arrays, and one
 * adds a fixed flag before forwarding. The same assignment both stores each delegate in a static
 * field and passes it, so the instance the native side receives is the one kept reachable.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Interface to the Zenderia/CPP library provides the unity part.
/// </summary>
namespace Zenderia
{
    /// <summary>
    /// Registers managed callbacks with the native core, keeping them alive, and converts native
    /// arrays for the few callbacks that need marshalling.
    /// </summary>
    public class ConfiguratorInterfaceCpp
    {
        /// <summary>
        /// Every member is static, so an instance carries no state and construction has no effect
        /// on registration.
        /// </summary>
        public ConfiguratorInterfaceCpp()
        {

        }

        // Kept in static fields so the collector does not free them while the native core holds them.
        private static Cpp.delegate_V_I planObjectUpdated, planObjectConfigurationUpdated,
            componentMetaUpdated, componentConfigurationUpdated, deleteComponent,
            configurationLoadingErrorByObjectId, onPlanObjectConstructionDone, beginConstruction,
            endConstruction, selectComponent, frameStaticComponent, activateDockHints,
            activateDockHintsIntern;
        private static Cpp.delegate_V deleteAllComponents, deactivateDockHints;
        private static Cpp.delegate_V_II configurationLoaded, previewConstructionDone, addDockPreview;
        private static Cpp.delegate_V_Iv3v3I createRootComponent, createComponent;
        private static Cpp.delegate_V_Iv3 updatePlanObjectPosition, updatePlanObjectRotation,
            updatePlanComponentPosition, updatePlanComponentRotation;
        private static Cpp.delegate_V_Iv3v3 updatePlanObjectTransform, updatePlanComponentTransform;
        private static Cpp.delegate_V_IIv3v3 dockComponent;
        private static Cpp.delegate_v3_I getComponentDimensions, getObjectDimensions;
        /// <summary>
        /// Both callbacks take a preview id plus a native array pointer and its element count,
        /// matching the wrapper signatures below.
        /// </summary>
        private static Cpp.delegate_V_IA setPreviewPointAssociations, setPreviewLineAssociations;
        /// <summary>
        /// Backs addBakedMesh: an id, a material string, then four pointer and count pairs for
        /// vertices, indices, uvs and normals.
        /// </summary>
        private static Cpp.delegate_V_ISAAAA addBakedMesh;

        /// <summary>
        /// Arguments are matched to the native function by position only. Many parameters share a
        /// delegate type, so swapping two of the same type still compiles but routes native events
        /// to the wrong handler.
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
        /// Only the native registration is removed; the static fields keep their delegates until
        /// Init replaces them.
        /// </summary>
        [DllImport("ZenderiaCoreJNI")]
        private static extern void uninitUnityConfiguratorInterfaceCallbacks();

        public static void Init()
        {
            // Each argument is an assignment expression whose value is the delegate just stored,
            // so the field and the native side hold the same instance. Calling Init again builds
            // new delegate instances and overwrites the fields.
            initUnityConfiguratorInterfaceCallbacks(MainController.settings.libraryHashCode,
                planObjectUpdated = Zenderia.Configurator.ConfiguratorInterface.PlanObjectUpdated,
                planObjectConfigurationUpdated = Zenderia.Configurator.ConfiguratorInterface.PlanObjectConfigurationUpdated,
                componentMetaUpdated = Zenderia.Configurator.ConfiguratorInterface.ComponentMetaUpdated,
                componentConfigurationUpdated = Zenderia.Configurator.ConfiguratorInterface.ComponentConfigurationUpdated,
                deleteComponent = Zenderia.Configurator.ConfiguratorInterface.DeleteComponent,
                deleteAllComponents = Zenderia.Configurator.ConfiguratorInterface.DeleteAllComponents,
                configurationLoaded = Zenderia.Configurator.ConfiguratorInterface.ConfigurationLoaded,
                configurationLoadingErrorByObjectId = Zenderia.Configurator.ConfiguratorInterface.ConfigurationLoadingErrorByObjectId,
                createRootComponent = Zenderia.Configurator.ConfiguratorInterface.CreateRootComponent,
                createComponent = Zenderia.Configurator.ConfiguratorInterface.CreateComponent,
                onPlanObjectConstructionDone = Zenderia.Configurator.ConfiguratorInterface.OnPlanObjectConstructionDone,
                previewConstructionDone = Zenderia.Configurator.ConfiguratorInterface.PreviewConstructionDone,
                addDockPreview = Zenderia.Configurator.ConfiguratorInterface.AddDockPreview,
                beginConstruction = Zenderia.Configurator.ConfiguratorInterface.BeginConstruction,
                endConstruction = Zenderia.Configurator.ConfiguratorInterface.EndConstruction,
                updatePlanObjectPosition = Zenderia.Configurator.ConfiguratorInterface.UpdatePlanObjectPosition,
                updatePlanObjectRotation = Zenderia.Configurator.ConfiguratorInterface.UpdatePlanObjectRotation,
                updatePlanObjectTransform = Zenderia.Configurator.ConfiguratorInterface.UpdatePlanObjectTransform,
                updatePlanComponentPosition = Zenderia.Configurator.ConfiguratorInterface.UpdatePlanComponentPosition,
                updatePlanComponentRotation = Zenderia.Configurator.ConfiguratorInterface.UpdatePlanComponentRotation,
                updatePlanComponentTransform = Zenderia.Configurator.ConfiguratorInterface.UpdatePlanComponentTransform,
                dockComponent = Zenderia.Configurator.ConfiguratorInterface.DockComponent,
                getComponentDimensions = Zenderia.Configurator.ConfiguratorInterface.GetComponentDimensions,
                getObjectDimensions = Zenderia.Configurator.ConfiguratorInterface.GetObjectDimensions,
                selectComponent = Zenderia.Configurator.ConfiguratorInterface.SelectComponent,
                frameStaticComponent = Zenderia.Configurator.ConfiguratorInterface.FrameStaticComponent,
                activateDockHints = Zenderia.Configurator.ConfiguratorInterface.ActivateDockHints,
                deactivateDockHints = Zenderia.Configurator.ConfiguratorInterface.DeactivateDockHints,
                setPreviewPointAssociations = SetPreviewPointAssociations,
                setPreviewLineAssociations = SetPreviewLineAssociations,
                addBakedMesh = AddBakedMesh,
                activateDockHintsIntern = ActivateDockHintsIntern);
        }

        /// <summary>
        /// The MonoPInvokeCallback attribute lets ahead-of-time compiled builds generate the entry
        /// point native code calls. Such callbacks must be static methods, which is why these
        /// wrappers are static.
        /// </summary>
        [Expose]
        [AOT.MonoPInvokeCallback(typeof(Cpp.delegate_V_IA))]
        public static void SetPreviewPointAssociations(int previewId, IntPtr dockPairsArray, int dockPairsCount)
        {
            // Cpp.Utils.GetNativeArray turns the pointer and count into a managed DockPairToPoint
            // array, so ConfiguratorInterface receives plain arrays rather than raw pointers.
            Configurator.DockPairToPoint[] dockPairs = Cpp.Utils.GetNativeArray<Configurator.DockPairToPoint>(dockPairsArray, dockPairsCount);
            Configurator.ConfiguratorInterface.SetPreviewPointAssociations(previewId, dockPairs);
        }

        [Expose]
        [AOT.MonoPInvokeCallback(typeof(Cpp.delegate_V_IA))]
        public static void SetPreviewLineAssociations(int previewId, IntPtr dockPairsArray, int dockPairsCount)
        {
            // Same pattern as the point variant, but the element type is DockPairToLine, which
            // must match the layout the native side writes for line pairs.
            Configurator.DockPairToLine[] dockPairs = Cpp.Utils.GetNativeArray<Configurator.DockPairToLine>(dockPairsArray, dockPairsCount);
            Configurator.ConfiguratorInterface.SetPreviewLineAssociations(previewId, dockPairs);
        }

        [Expose]
        [AOT.MonoPInvokeCallback(typeof(Cpp.delegate_V_ISAAAA))]
        public static void AddBakedMesh(int id, string materialId, IntPtr verticesArray, int verticesCount, IntPtr indicesArray, int indicesCount, IntPtr uvsArray, int uvsCount, IntPtr normalsArray, int normalsCount)
        {
            // Each array arrives with its own count, and the counts are not checked against each
            // other here. For example, a single quad would arrive as verticesCount 4, indicesCount
            // 6, and uvsCount and normalsCount 4.
            Vector3[] vertices = Cpp.Utils.GetNativeArray<Vector3>(verticesArray, verticesCount);
            // Indices go through the int-specific helper rather than the generic GetNativeArray
            // used for the vector arrays.
            int[] indices = Cpp.Utils.GetIntArrayFromNative(indicesArray, indicesCount);
            Vector2[] uvs = Cpp.Utils.GetNativeArray<Vector2>(uvsArray, uvsCount);
            Vector3[] normals = Cpp.Utils.GetNativeArray<Vector3>(normalsArray, normalsCount);
            Configurator.ConfiguratorInterface.AddBakedMesh(id, materialId, vertices, indices, uvs, normals);
        }

        /// <summary>
        /// Counterpart to Init; it only calls the native unregister function and touches no managed
        /// state.
        /// </summary>
        public static void Uninit()
        {
            uninitUnityConfiguratorInterfaceCallbacks();
        }

        [ExposeDifferentiated(InStandalone = false, InEditor = false)]
        [AOT.MonoPInvokeCallback(typeof(Cpp.delegate_V_I))]
        public static void ActivateDockHintsIntern(int componentId)
        {
            // Forwards with a fixed true as the second argument. The public activate_dock_hints
            // callback is instead bound directly to the single-argument ActivateDockHints, so the
            // two native entries differ only in this flag.
            Zenderia.Configurator.ConfiguratorInterface.ActivateDockHints(componentId, true);
        }
    }
}
