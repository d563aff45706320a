/*
 * Connects a native configurator library to Unity scene objects and keeps the Unity side in step
 * with it. Outgoing requests go through private extern functions, and their public wrappers
 * convert vectors between view space and model space. Incoming callbacks are marked
 * MonoPInvokeCallback so native code can call them. They look up ids in three static dictionaries
 * (component views, plan-object view models and dock previews), then create, move, mesh, dock or
 * delete the matching Unity objects. Dock-hint work depends on call order: RequestPreviewGeometry
 * caches a root view that the preview association callbacks read, and ActivateDockHints caches a
 * target that DeactivateDockHints restores and clears.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Text;
using AOT;

namespace Zenderia.Configurator
{
    public class ConfiguratorInterface
    {
        /// <summary>
        /// Library name shared by every DllImport below. All native calls use the Cdecl convention
        /// and exchange Vector3 values in model space, which the public wrappers convert.
        /// </summary>
        public const string CONFIGURATOR_DLL = "ZenderiaCoreJNI";
        
        private const int THUMBNAIL_SIZE = 320;

        /// <summary>
        /// Live component views, keyed by native component id. Entries can go stale because a
        /// destroyed Unity view compares equal to null; TryGetComponentView removes such an entry
        /// when it finds one.
        /// </summary>
        private static Dictionary<int, ComponentView> components = new Dictionary<int, ComponentView>(20);
        /// <summary>
        /// Plan-object view models keyed by configurationId. RegisterComponentPlanObject fills it,
        /// and a later registration under the same id replaces the earlier one.
        /// </summary>
        private static Dictionary<int, IConfigurationViewModel> planObjects = new Dictionary<int, IConfigurationViewModel>();
        /// <summary>
        /// Dock previews keyed by preview id. Each preview id is also a key in components, because
        /// AddDockPreview creates the preview's view through CreateComponentInternal.
        /// </summary>
        private static Dictionary<int, PreviewComponent> previewComponents = new Dictionary<int, PreviewComponent>(20);

        /// <summary>
        /// Component whose dock hints are active. ActivateDockHints sets it, and
        /// DeactivateDockHints makes it visible and interactive again before clearing it.
        /// </summary>
        private static ComponentView dockComponent;
        /// <summary>
        /// Root component view of the plan object being docked into, cached by
        /// RequestPreviewGeometry. The preview association callbacks read its localToWorldMatrix,
        /// and DeactivateDockHints clears it.
        /// </summary>
        private static ComponentView dockPlanObjectRootComponentView;

        /// <summary>
        /// Backing counter for nextConversationId, so the first value handed out is 13.
        /// </summary>
        private static int _nextConversationId = 13;
        public static int nextConversationId
        {
            // Post-increment, so reads return 13, 14, 15 and so on. Any read advances the counter,
            // including one made while inspecting the property.
            get { return _nextConversationId++; }
        }

        /// <summary>
        /// Fills a component's position, rotation and dimensions in model space;
        /// GetPlanComponentTransform wraps it and converts the results to view space.
        /// </summary>
        [DllImport(CONFIGURATOR_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool getPlanComponentTransform(int componentId, out Vector3 position, out Vector3 eulerAngles, out Vector3 dimensions);

        [DllImport(CONFIGURATOR_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool getConfigurablePlanObjectDimensions(int objectId, out Vector3 dimensions);

        [DllImport(CONFIGURATOR_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern void requestPreviewGeometry(int componentId, int objectId);

        [DllImport(CONFIGURATOR_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern void requestDockComponent(int childComponentId, int childDockPointId, int parentComponentId,
            int parentDockPointId, Vector3 position);

        [DllImport(CONFIGURATOR_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern void requestDeleteComponent(int componentId);

        [DllImport(CONFIGURATOR_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getPlanObjectIdConfigurationLoaded(int planObjectId);

        [DllImport(CONFIGURATOR_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern void requestPlanObjectConstruction(int objectId);

        [DllImport(CONFIGURATOR_DLL, CallingConvention = CallingConvention.Cdecl)]
        private static extern void requestPlanComponentConstruction(int componentId);

        [DllImport(CONFIGURATOR_DLL, CallingConvention = CallingConvention.Cdecl)]
        [Expose]
        private static extern void clearSelection();

        [DllImport(CONFIGURATOR_DLL, CallingConvention = CallingConvention.Cdecl)]
        [Expose]
        private static extern void requestSelectObject(int objectId);

        [DllImport(CONFIGURATOR_DLL, CallingConvention = CallingConvention.Cdecl)]
        [Expose]
        private static extern void requestSelectComponent(int componentId);

        [DllImport(CONFIGURATOR_DLL, CallingConvention = CallingConvention.Cdecl)]
        [Expose]
        private static extern void requestMaterial(string materialKey);

        [DllImport(CONFIGURATOR_DLL, CallingConvention = CallingConvention.Cdecl)]
        [Expose]
        private static extern void requestDeactivateDockHints();

        /// <summary>
        /// The Conditional attribute removes every call to this method, including evaluation of its
        /// arguments, unless VERBOSE_CC is defined where the call is compiled.
        /// </summary>
        [Conditional("VERBOSE_CC")]
        public static void LogCC(string command, params object[] args)
        {
            var source = new StringBuilder();
            source.Append("R3DCC:ConfiguratorInterface.");
            source.AppendFormat(command, args);
        }


        [Conditional("VERBOSE_CC")]
        private static void LogCC(string command)
        {
            var source = new StringBuilder();
            source.Append("R3DCC:ConfiguratorInterface.");
            source.Append(command);
        }

        /// <summary>
        /// Returns true only for a registered, non-null view. An unknown id logs a warning. An
        /// entry whose view now compares equal to null is removed and logged as an error, so later
        /// lookups for that id report it as not found.
        /// </summary>
        public static bool TryGetComponentView(int id, out ComponentView componentView)
        {
            var success = components.TryGetValue(id, out componentView);
            if (!success)
            {
                Debug.LogWarning(string.Format("Component {0} not found", id));
            }
            else if (componentView == null)
            {
                components.Remove(id);
                success = false;
                Debug.LogErrorFormat("Component {0} is null", id);
            }
            return success;
        }

        /// <summary>
        /// Inverted test: true means the caller must stop, because the id is absent (warning) or
        /// its entry is null (error). Unlike TryGetComponentView, it leaves a null entry in
        /// planObjects.
        /// </summary>
        private static bool PlanObjectConfigurableNotFound(int id)
        {
            IConfigurationViewModel viewModel;
            if (planObjects.TryGetValue(id,out viewModel))
            {
                if (viewModel == null)
                {
                    Debug.LogErrorFormat("Plan Object {0} is null ", id);
                    return true;
                }
                return false;
            }
            Debug.LogWarningFormat("Plan Object {0} not found",id);
            return true;
        }


        /// <summary>
        /// A missing id reaches both branches, because TryGetValue leaves previewComponent null. It
        /// therefore logs a warning and an error, and the Remove does nothing. A present but null
        /// entry is removed.
        /// </summary>
        private static bool TryGetPreviewComponent(int id, out PreviewComponent previewComponent)
        {
            var success = previewComponents.TryGetValue(id, out previewComponent);

            if (!success)
            {
                Debug.LogWarning(string.Format("Preview component {0} not found", id));
            }
            if (previewComponent == null)
            {
                previewComponents.Remove(id);
                success = false;
                Debug.LogErrorFormat("Preview component {0} is null", id);
            }
            return success;
        }

        public static void Init()
        {
            Reset();
        }

        /// <summary>
        /// Init and Reset both end in DeleteAllComponents. They drop every component view and plan
        /// object but leave previewComponents as it is.
        /// </summary>
        public static void Reset()
        {
            DeleteAllComponents();
        }

        /// <summary>
        /// Each preview id is also a component id, so DeleteComponent destroys the preview's view
        /// and removes it from components. Only components changes inside the loop, so enumerating
        /// previewComponents.Keys stays valid until the Clear that follows.
        /// </summary>
        public static void ClearPreviewComponents()
        {
            foreach (var id in previewComponents.Keys)
            {
                DeleteComponent(id);
            }
            previewComponents.Clear();
        }

        public static void RegisterComponentPlanObject(IConfigurationViewModel planObject)
        {
           // Indexer assignment, so a duplicate configurationId silently replaces the earlier view
           // model.
           planObjects[planObject.configurationId] = planObject;
        }


        public static void UnRegisterComponentPlanObject(IConfigurationViewModel planObject)
        {
            IConfigurationViewModel viewModel;
            // Removes the entry only if it is this same instance. An old view model unregistering
            // cannot drop a newer one registered under the same configurationId.
            if(planObjects.TryGetValue(planObject.configurationId, out viewModel) && planObject == viewModel)
            {
                planObjects.Remove(planObject.configurationId);
            }

        }


        /// <summary>
        /// Silent lookup, unlike GetPlanObjectByConfigurationId, which logs an error when the id is
        /// missing.
        /// </summary>
        public static bool TryGetPlanObject(int id, out IConfigurationViewModel configurationViewModel)
        {
            configurationViewModel = null;
            return planObjects.TryGetValue(id, out configurationViewModel);
        }


        public static bool PlanObjectExists(int id)
        {
            return planObjects.ContainsKey(id);
        }





        /// <summary>
        /// Logs an error when the id is absent. A present null entry still returns true, so callers
        /// such as PlanObjectUpdated check for null themselves.
        /// </summary>
        public static bool GetPlanObjectByConfigurationId(int configurationId, out IConfigurationViewModel cpo)
        {
            if (!planObjects.TryGetValue(configurationId, out cpo))
            {
                Debug.LogErrorFormat("ObjectViewConfigurable with configuration id {0} not found", configurationId);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Instant docking turns snapping off and sends the dock request at once. Otherwise a
        /// coroutine on MainController.Instance does the same after waiting one frame.
        /// </summary>
        public static void DockTargetToHint(ComponentView childComponent, ComponentView parentComponent,
            int childDockId, int parentDockId,bool instant, Vector3 position)
        {
            if (instant)
            {
                SnapManager.DeactivateSnapping(true);
                RequestDockComponent(childComponent.id, childDockId, parentComponent.id, parentDockId, position);
            }
            else
            {
                MainController.Instance.StartCoroutine(DockTargetToHintRoutine(childComponent, parentComponent, childDockId, parentDockId, position));
            }
        }

        /// <summary>
        /// Acts only while the id is still registered. A view already removed by DeleteComponent or
        /// DeleteAllComponents is not uninitialised a second time here.
        /// </summary>
        public static void OnComponentDestroyedCallback(ComponentView destroyed)
        {
            if (components.ContainsKey(destroyed.id))
            {
                destroyed.UnInit(false);
                components.Remove(destroyed.id);
            }
        }

        static IEnumerator DockTargetToHintRoutine(ComponentView childComponent, ComponentView parentComponent,
            int childDockId, int parentDockId,  Vector3 position)
        {
            var myDockTarget = childComponent;
            SnapManager.DeactivateSnapping(true);
            // One frame passes before docking. A child view destroyed during that frame compares
            // equal to null, and the routine ends with an error.
            yield return null;
            if (myDockTarget == null)
            {
                Debug.LogError("DockTargetToHint: No dockTarget!");
                yield break;
            }

            RequestDockComponent(myDockTarget.id, childDockId, parentComponent.id,parentDockId, position);
            
            if (myDockTarget != null)
            {
                // The child is made visible only after its dock request has been sent.
                myDockTarget.visible = true;
            }
        }


        /// <summary>
        /// The native values come back in model space and pass through the model-to-view
        /// conversions before return. The conversions run even when the native call returns false,
        /// so the returned flag is the only sign of failure.
        /// </summary>
        public static bool GetPlanComponentTransform(int componentId, out Vector3 position, out Vector3 rotation, out Vector3 dimensions)
        {
            var success = getPlanComponentTransform(componentId, out position, out rotation, out dimensions);
            VectorExtension.PositionModelToView(ref position);
            rotation.EulerAnglesModelToView();
            dimensions.DimensionModelToView();
            return success;
        }


        /// <summary>
        /// Dimensions go through the model-to-view conversion whether or not the native call
        /// succeeded.
        /// </summary>
        public static bool GetConfigurablePlanObjectDimensions(int objectId, out Vector3 dimensions)
        {
            var success = getConfigurablePlanObjectDimensions(objectId, out dimensions);
            dimensions.DimensionModelToView();
            return success;
        }

        public static void ClearSelection()
        {
            // Clears the native selection first, then the managed selection held by Interface.
            clearSelection();
            Interface.ClearSelection();
        }

        public static void RequestSelectObject(int objectId)
        {
            requestSelectObject(objectId);
        }

        public static void RequestSelectComponent(int componentId)
        {
            requestSelectComponent(componentId);
        }

        /// <summary>
        /// Caches the target plan object's root component before asking for preview geometry;
        /// SetPreviewPointAssociations and SetPreviewLineAssociations later read that root's
        /// matrix. Unity strips Debug.Assert calls from non-development builds, so the asserts
        /// check nothing in those builds.
        /// </summary>
        public static void RequestPreviewGeometry(ComponentView component, IObjectViewModel planObject)
        {
            var objectView = planObject.view as ObjectView;
            Debug.Assert(objectView != null);
            dockPlanObjectRootComponentView = objectView.GetConfigurable().rootComponent;
            Debug.Assert(dockPlanObjectRootComponentView != null);
            requestPreviewGeometry(component.id, planObject.configurationId);
        }

        private static void RequestDockComponent(int childComponentId, int childDockPointId, int parentComponentId,
            int parentDockPointId, Vector3 position)
        {
            // Callers pass view-space positions, and the native side receives model space.
            VectorExtension.PositionViewToModel(ref position);
            requestDockComponent(childComponentId, childDockPointId, parentComponentId, parentDockPointId, position);
        }

        public static void RequestDeactivateDockHints()
        {
            requestDeactivateDockHints();
        }

        public static void RequestMaterial(string materialKey)
        {
            requestMaterial(materialKey);
        }
        
        public static void RequestDeleteComponent(int componentId)
        {
            requestDeleteComponent(componentId);
        }

        /// <summary>
        /// Nothing is requested until the enumerator is first advanced, for example by
        /// StartCoroutine. The request is sent on that first step, and the routine then yields one
        /// frame.
        /// </summary>
        public static IEnumerator RequestPlanObjectConstruction(int objectId)
        {
            requestPlanObjectConstruction(objectId);
            yield return null;
        }

        public static void RequestPlanComponentConstruction(int componentId)
        {
            requestPlanComponentConstruction(componentId);
        }

        /// <summary>
        /// MonoPInvokeCallback lets an AOT runtime hand this static method to native code as a
        /// function pointer, with the signature named by the delegate type. Here a missing id is
        /// logged by GetPlanObjectByConfigurationId, and a null entry is removed before anything is
        /// called on it.
        /// </summary>
        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_I))]
        public static void PlanObjectUpdated(int objectId)
        {
            IConfigurationViewModel viewModel;
            if (GetPlanObjectByConfigurationId(objectId, out viewModel))
            {
                if (viewModel == null)
                {
                    Debug.LogError(string.Format("PlanObject {0} is null!", objectId));
                    planObjects.Remove(objectId);
                    return;
                }
                viewModel.ConfigurableObjectUpdated();
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_I))]
        public static void PlanObjectConfigurationUpdated(int objectId)
        {
            IConfigurationViewModel viewModel;
            // Unlike PlanObjectUpdated, a missing id is ignored without logging and the entry is
            // not checked for null.
            if(planObjects.TryGetValue(objectId, out viewModel))
            {
                viewModel.ConfigurationUpdated();
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_I))]
        public static void ComponentMetaUpdated(int componentId)
        {
            ComponentView component;
            // Reads components directly, without the null-entry cleanup that TryGetComponentView
            // does.
            if (components.TryGetValue(componentId, out component))
            {
                 component.OnMetaUpdate();
            }
            else
            {
                Debug.LogWarningFormat("ComponentMetaUpdated: unknown component id {0}", componentId);
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_I))]
        public static void ComponentConfigurationUpdated(int componentId)
        {
            ComponentView component;
            if (components.TryGetValue(componentId, out component))
            {
                // A known component is not changed here; instead the native side is asked to
                // construct it again.
                requestPlanComponentConstruction(componentId);
            }
            else
            {
                Debug.LogWarningFormat("ComponentConfigurationUpdated: unknown component id {0}", componentId);

            }
        }

        /// <summary>
        /// UnInit runs before Destroy. Unity defers Destroy to the end of the frame, so the
        /// registry entry is gone at once while the GameObject lasts until then.
        /// </summary>
        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_I))]
        public static void DeleteComponent(int componentId)
        {
            ComponentView component;
            if (TryGetComponentView(componentId,out component))
            {
                component.UnInit(false);
                UnityEngine.Object.Destroy(component.gameObject);
                components.Remove(componentId);
            }
        }

        /// <summary>
        /// Null entries are skipped with an error, and every other view is uninitialised and
        /// destroyed before the dictionary is cleared. Among plan objects, only ObjectViewModel
        /// instances get their view object destroyed; other view models are just dropped.
        /// previewComponents is not touched.
        /// </summary>
        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V))]
        public static void DeleteAllComponents()
        {
            if (components.Count > 0)
            {
                foreach (var componentView in components.Values)
                {
                    if (componentView == null)
                    {
                        Debug.LogError("zombie components found!");
                        continue;
                    }
                    componentView.UnInit(false);
                    if (componentView.gameObject != null)
                    {
                        UnityEngine.Object.Destroy(componentView.gameObject);
                    }
                }
                components.Clear();
            }

            if (planObjects.Count > 0)
            {
                foreach (var item in planObjects.Values)
                {
                    if (item == null)
                    {
                        Debug.LogError("zombie IConfigurationViewModel found!");
                        continue;
                    }
                    if (item is ObjectViewModel)
                    {
                        ((ObjectViewModel)item).DestroyViewObject();
                    }
                }
                planObjects.Clear();
            }
        }

        /// <summary>
        /// Only a ConfigurableObjectViewModel can take the loaded root component id; any other
        /// registered type is reported as an error.
        /// </summary>
        [ExposeDifferentiated(InStandalone = false, InEditor = false), MonoPInvokeCallback(typeof(Cpp.delegate_V_II))]
        public static void ConfigurationLoaded(int loadedObjectId,int loadedRootComponentId)
        {
            IConfigurationViewModel viewModel;
            if (GetPlanObjectByConfigurationId(loadedObjectId, out viewModel))
            {
                if (viewModel is ConfigurableObjectViewModel)
                {
                    (viewModel as ConfigurableObjectViewModel).OnComponentLoaded(loadedObjectId,loadedRootComponentId);
                }
                else
                {
                    Debug.LogErrorFormat("ConfigurationLoaded called on plan object with id {0}!", viewModel.configurationId);
                }
            }
        }
        [ExposeDifferentiated(InWebGLIntegrated = false), MonoPInvokeCallback(typeof(Cpp.delegate_V_I))]
        public static void ConfigurationLoadingErrorByObjectId(int objectId)
        {
            Debug.LogErrorFormat("ConfigurationLoadingError {0}",objectId);
            IConfigurationViewModel viewModel;
            if (GetPlanObjectByConfigurationId(objectId, out viewModel))
            {
                if (viewModel is ConfigurableObjectViewModel)
                {
                    (viewModel as ConfigurableObjectViewModel).OnComponentLoadingError();
                }
                else
                {
                    Debug.LogErrorFormat("ConfigurationLoadingErrorByObjectId called on plan object with id {0}!", viewModel.configurationId);
                }
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_Iv3v3I))]
        public static void CreateRootComponent(int id, Vector3 position, Vector3 eulerAngles, int parentId)
        {
            IConfigurationViewModel viewModel=null;
            
            if (PlanObjectConfigurableNotFound(parentId))
            {
                Debug.LogErrorFormat("PlanObject not found! (configuration id {0})",parentId);
                return;
            }
            // PlanObjectConfigurableNotFound has just confirmed a non-null entry, so this indexer
            // finds it.
            viewModel = planObjects[parentId];
            
            ComponentView component;
            if (components.TryGetValue(id, out component))
            {
                if (component != null)
                {
                    Debug.LogErrorFormat("Component {0} already exists!", id);
                    return;
                }
            }

            // In augmented mode the static prefab is loaded; CreateComponentInternal makes the
            // same choice.
            var prefab = UnityEngine.Resources.Load<GameObject>(MainController.isAugmented ? "Prefabs/StaticComponent" : "Prefabs/Component");
            var instance = UnityEngine.Object.Instantiate(prefab);
            instance.name = string.Format("Component_{0}", id);
            
            ObjectView objectView = viewModel.objectView;
            ObjectViewConfigurable viewConfigurable = viewModel.viewConfigurable;
            
            // The prefab is already instantiated at this point, so an early return destroys it.
            if (objectView == null)
            {
                Debug.LogError("ObjectView not initialized");
                UnityEngine.Object.Destroy(instance);
                return;
            }
            instance.transform.SetParent(objectView.contentRoot, false);

            VectorExtension.PositionModelToView(ref position);
            instance.transform.localPosition = position;
            instance.transform.localEulerAngles = eulerAngles.ZenderiaEulerModelToView();

            component = instance.GetComponent<ComponentView>();
            component.id = id;

            // Without a configurable view, the component is still registered but is not linked as
            // a root and keeps the prefab's visible and interactive state.
            if (viewConfigurable == null)
            {
                Debug.LogError("ObjectViewConfigurable not initialized");
                
            }
            else
            {
                // The link goes both ways, through rootComponent and componentPlanObject, and
                // visibility and interactivity are copied from the configurable view.
                viewConfigurable.rootComponent = component;
                component.componentPlanObject = viewConfigurable;
                component.visible = viewConfigurable.visible;
                component.interactive = viewConfigurable.editable;
            }
            
            components[id] = component;
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_Iv3v3I))]
        public static void CreateComponent(int id, Vector3 position, Vector3 eulerAngles, int parent = 0)
        {
            CreateComponentInternal(id, position, eulerAngles, parent);
        }

        /// <summary>
        /// If id already has a live view, an error is logged but that GameObject is reused and
        /// repositioned. Otherwise a new prefab instance is placed under Interface.rootTransform.
        /// In both cases the view is written back into components and returned.
        /// </summary>
        private static ComponentView CreateComponentInternal(int id, Vector3 position, Vector3 eulerAngles, int parent = 0)
        {
            ComponentView component;

            GameObject instance;
            if (components.TryGetValue(id, out component))
            {
                if (component != null)
                {
                    Debug.LogErrorFormat("Component {0} already exists!", id);
                    instance = component.gameObject;
                }
                else
                {
                    var prefab = UnityEngine.Resources.Load<GameObject>(MainController.isAugmented ? "Prefabs/StaticComponent" : "Prefabs/Component");
                    instance = UnityEngine.Object.Instantiate(prefab);
                    instance.name = string.Format("Component_{0}", id);
                    instance.transform.SetParent(Interface.rootTransform, false);
                }
            }
            else
            {
                var prefab = UnityEngine.Resources.Load<GameObject>(MainController.isAugmented ? "Prefabs/StaticComponent" : "Prefabs/Component");
                instance = UnityEngine.Object.Instantiate(prefab);
                instance.name = string.Format("Component_{0}", id);
                instance.transform.SetParent(Interface.rootTransform, false);
            }

            component = instance.GetComponent<ComponentView>();
            component.id = id;
            VectorExtension.PositionModelToView(ref position);
            
            ComponentView parentComponent = null;
            // A positive parent id docks the view to that parent with zero rotation, and
            // eulerAngles is not used. If that parent id is unknown, neither branch sets the
            // transform, so the view keeps whatever local pose it already had.
            if (parent > 0)
            {
                if (components.TryGetValue(parent, out parentComponent))
                {
                    component.Dock(parentComponent, position, Vector3.zero);
                }
            } 
            else
            {
                instance.transform.localPosition = position;
                instance.transform.localEulerAngles = eulerAngles.ZenderiaEulerModelToView();
            }

            components[id] = component;

            return component;
        }

        
        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_I))]
        public static void OnPlanObjectConstructionDone(int id)
        {

            // Construction done is forwarded only to a registered, non-null plan object.
            if (PlanObjectConfigurableNotFound(id))
            {
                return;
            }
            planObjects[id].ConstructionDone();
        }


        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_II))]
        public static void PreviewConstructionDone(int componentId, int objectId)
        {
            SnapManager.PreviewConstructionDone();
            MainController.currentAppMain.OnPreviewConstructionDone(componentId);
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_II))]
        public static void AddDockPreview(int componentId, int previewId)
        {
            ComponentView component;
            if (TryGetComponentView(componentId, out component))
            {
                var previewComponent = CreateComponentInternal(previewId, new Vector3(0,0,-10000), Vector3.zero);
                previewComponent.visible = false;
                var preview = new PreviewComponent(component, previewComponent);
                previewComponents[previewId] = preview;
            }
        }

        [Expose]
        public static void SetPreviewPointAssociations(int previewId, DockPairToPoint[] dockPairs)
        {
            PreviewComponent preview;
            if (TryGetPreviewComponent(previewId, out preview))
            {
                var matrix = dockPlanObjectRootComponentView.transform.localToWorldMatrix;
                for (int i = 0; i < dockPairs.Length; i++)
                {
                    dockPairs[i].ConvertToViewSpace();
                }
                preview.SetDockPairsToPoint(dockPairs, matrix);
            }
        }

        [Expose]
        public static void SetPreviewLineAssociations(int previewId, DockPairToLine[] dockPairs)
        {
            PreviewComponent preview;
            if (TryGetPreviewComponent(previewId, out preview))
            {
                var matrix = dockPlanObjectRootComponentView.transform.localToWorldMatrix;
                for (int i = 0; i < dockPairs.Length; i++)
                {
                    dockPairs[i].ConvertToViewSpace();
                }
                preview.SetDockPairsToLine(dockPairs, matrix);
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_I))]
        public static void BeginConstruction(int id)
        {
            ComponentView component;
            if (TryGetComponentView(id, out component))
            {
                component.BeginConstruction();
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_I))]
        public static void EndConstruction(int id)
        {
            ComponentView component;
            if (TryGetComponentView(id, out component))
            {
                component.EndConstruction();
            }

        }

        /// <summary>
        /// Baked meshes pass no UV modifier and ask for normalised UVs; otherwise they follow the
        /// same path through AddMesh.
        /// </summary>
        [Expose]
        public static void AddBakedMesh(int id, string materialId, Vector3[] vertices, int[] indices = null, Vector2[] uvs = null, Vector3[] normals = null)
        {
            AddMesh(id, materialId, vertices, null, indices, uvs, normals, true);
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_Iv3))]
        public static void UpdatePlanObjectPosition(int id, Vector3 position)
        {
            IConfigurationViewModel viewModel;
            if (GetPlanObjectByConfigurationId(id, out viewModel))
            {
                viewModel.objectView.transform.localPosition = position.ZenderiaPositionModelToView();
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_Iv3))]
        public static void UpdatePlanObjectRotation(int id, Vector3 eulerAngles)
        {
            IConfigurationViewModel viewModel;
            if (GetPlanObjectByConfigurationId(id, out viewModel))
            {
                viewModel.objectView.transform.localEulerAngles = eulerAngles.ZenderiaEulerModelToView();
            }
        }

        /// <summary>
        /// Both values are converted from model space and written to the object view's transform as
        /// local values.
        /// </summary>
        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_Iv3v3))]
        public static void UpdatePlanObjectTransform(int id, Vector3 position, Vector3 eulerAngles)
        {
            IConfigurationViewModel viewModel;
            if (GetPlanObjectByConfigurationId(id, out viewModel))
            {
                var transform = viewModel.objectView.transform;
                transform.localPosition = position.ZenderiaPositionModelToView();
                transform.localEulerAngles = eulerAngles.ZenderiaEulerModelToView();
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_Iv3))]
        public static void UpdatePlanComponentPosition(int id, Vector3 position)
        {
            ComponentView component;
            // Goes through TryGetComponentView, so a stale null entry is removed instead of being
            // used.
            if (TryGetComponentView(id, out component))
            {
                component.transform.localPosition = position.ZenderiaPositionModelToView();
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_Iv3))]
        public static void UpdatePlanComponentRotation(int id, Vector3 eulerAngles)
        {
            ComponentView component;
            if (TryGetComponentView(id, out component))
            {
                component.transform.localEulerAngles = eulerAngles.ZenderiaEulerModelToView();
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_Iv3v3))]
        public static void UpdatePlanComponentTransform(int id, Vector3 position, Vector3 eulerAngles)
        {
            ComponentView component;
            if (TryGetComponentView(id, out component))
            {
                var transform = component.transform;
                transform.localPosition = position.ZenderiaPositionModelToView();
                transform.localEulerAngles = eulerAngles.ZenderiaEulerModelToView();
            }
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_IIv3v3))]
        public static void DockComponent(int childComponentId, int parentComponentId, Vector3 dockPosition, Vector3 dockEulerAngles)
        {
            ComponentView component;
            ComponentView parentComponent;

            // The && short-circuits, so when the child is unknown the parent is not looked up and
            // only one warning is logged.
            if (TryGetComponentView(childComponentId,out component) && TryGetComponentView(parentComponentId, out parentComponent))
            {
                VectorExtension.PositionModelToView(ref dockPosition);
                dockEulerAngles.EulerAnglesModelToView();
                component.Dock(parentComponent, dockPosition, dockEulerAngles);
            }
        }

        /// <summary>
        /// Unknown ids return Vector3.zero; known ones return the view's local dimensions converted
        /// back to model space.
        /// </summary>
        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_v3_I))]
        public static Vector3 GetComponentDimensions(int id)
        {
            ComponentView component;
            var result = Vector3.zero;
            if (TryGetComponentView(id, out component))
            {
                result = component.localDimensions;
                result.DimensionViewToModel();
            }
            return result;
        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_v3_I))]
        public static Vector3 GetObjectDimensions(int objectId)
        {
            // Returns zero for a missing or null plan object; otherwise its dimensions are
            // converted to model space.
            if (PlanObjectConfigurableNotFound(objectId))
            {
                return Vector3.zero;
            }
            var result = planObjects[objectId].dimensions;
            result.DimensionViewToModel();
            return result;

        }

        [Expose, MonoPInvokeCallback(typeof(Cpp.delegate_V_I))]
        public static void SelectComponent(int componentId)
        {
            ComponentView component;

            if (TryGetComponentView(componentId, out component))
            {
                SelectionManager.SetSelected(component.selectable);
            }
        }

        [Expose, MonoPInvokeCallback(typeof (Cpp.delegate_V_I))]
        public static void FrameStaticComponent(int componentId)
        {
           // Framing happens only while the main controller is in object view, where the current
           // app main is cast to PlanObjectMain.
           if (MainController.Instance.currentViewType == ViewType.Object)
           {
                (MainController.currentAppMain as PlanObjectMain).FrameStaticComponent(componentId);
            }
        }

        /// <summary>
        /// Native entry point for dock hints; it always passes intern as false.
        /// </summary>
        [ExposeDifferentiated(InStandalone = false, InEditor = false),MonoPInvokeCallback(typeof(Cpp.delegate_V_I))]
        public static void ActivateDockHints(int componentId)
        {
            ActivateDockHints(componentId, false);
        }

        /// <summary>
        /// The cached dock target is shown and made interactive again, then it and the root are
        /// cleared. The app's hint teardown runs only while snapping was active, and snapping is
        /// then always switched off.
        /// </summary>
        [ExposeDifferentiated(InStandalone = false, InEditor = false),MonoPInvokeCallback(typeof(Cpp.delegate_V))]
        public static void DeactivateDockHints()
        {
            if (dockComponent != null)
            {
                dockComponent.visible = true;
                dockComponent.interactive = true;
            }
            // Clearing the root cache here means later preview association callbacks need a new
            // RequestPreviewGeometry first.
            dockComponent = null;
            dockPlanObjectRootComponentView = null;
            if (SnapManager.snappingActive)
            {
                MainController.currentAppMain.OnDeactivateDockHints();
            }
            SnapManager.DeactivateSnapping(true);
        }

        /// <summary>
        /// Converts native geometry to Unity's conventions in place, inside the caller's arrays,
        /// then hands it to the registered view. Null vertices only log an error, and an unknown id
        /// does nothing. UVs pass through unchanged.
        /// </summary>
        private static void AddMesh(int id, string materialId, Vector3[] vertices, Matrix3x3? uvMod,
            int[] indices = null,
            Vector2[] uvs = null, Vector3[] normals = null, bool normalizeUvs = false)
        {
            if (vertices != null)
            {
                ComponentView component;
                if (TryGetComponentView(id, out component))
                {
                    // Scales each vertex by 0.001 and swaps y and z: (1000, 2000, 3000) becomes
                    // (1, 3, 2).
                    for (int i = 0; i < vertices.Length; ++i)
                    {
                        vertices[i].x = vertices[i].x * 0.001f;
                        var t = vertices[i].z * 0.001f;
                        vertices[i].z = vertices[i].y * 0.001f;
                        vertices[i].y = t;
                    }

                    if (indices != null)
                    {
                        // Swapping two axes mirrors the mesh, so the second and third indices of
                        // each triangle are exchanged to keep its winding: (0, 1, 2) becomes (0,
                        // 2, 1). The bound Length - 2 skips a trailing partial triangle; with 7
                        // indices, i takes 0 and 3 and index 6 is left alone.
                        for (int i = 0, s = indices.Length - 2; i < s; i += 3)
                        {
                            var t = indices[i + 1];
                            indices[i + 1] = indices[i + 2];
                            indices[i + 2] = t;
                        }
                    }

                    if (normals != null)
                    {
                        // Normals get the same y/z swap but no scaling, since they are directions,
                        // not positions.
                        for (int i = 0; i < normals.Length; ++i)
                        {

                            var t = normals[i].y;
                            normals[i].y = normals[i].z;
                            normals[i].z = t;

                        }
                    }

                    // components[id] is the same entry that TryGetComponentView has just returned.
                    components[id].AddMesh(materialId, vertices, uvMod, indices, uvs, normals, normalizeUvs);
                }
            }
            else
            {
                Debug.LogError("ConfiguratorInterface.AddMesh: vertices are null!");
            }
        }

     



        /// <summary>
        /// TryGetComponentView writes straight into dockComponent, so an unknown id leaves it null
        /// and replaces any earlier cached target. A found target is made non-interactive before
        /// snapping starts, and DeactivateDockHints makes it interactive again.
        /// </summary>
        public static void ActivateDockHints(int componentId, bool intern)
        {
            if (TryGetComponentView(componentId, out dockComponent))
            {
                dockComponent.interactive = false;
                SnapManager.ActivateSnapping(dockComponent, false, dockComponent.transform,true, intern);
                MainController.currentAppMain.OnActivateDockHints(dockComponent);
            }
        }







    }
}
