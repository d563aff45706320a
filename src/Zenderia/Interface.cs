using AOT;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Cpp;
using Zenderia.Configurator;
using Zenderia.Model;
using Zenderia.Planner;
using Rapi;
using UnityEngine;
using CameraType = CameraController.CameraType;

namespace Zenderia
{
    public class Interface
    {
        public const string INTERFACE_DLL = "ZenderiaCoreJNI";
        
        private const string ERROR_MSG_DIMENSIONS_TOO_SMALL = "Dimensions of are too small!";
        private const string ERROR_MSG_NULL_REFERENCE = "Reference is null!";

        public static Transform rootTransform { get; set; }

        private static int printSizeWidth;
        private static int printSizeHeight;
        private static Camera printCam;
        private static Vector3 printIdealPanOffset;
        private static float printIdealOrthoSize;
        
        public static void Init()
        {
            Rapi.Interface.onMaterialLoaded += OnMaterialLoaded;
            Rapi.Interface.onMaterialLoadError += OnMaterialLoadedError;
            Rapi.Interface.onTexturesLoaded += OnTexturesLoaded;
            Rapi.Interface.onTexturesLoadError += OnTexturesLoadedError;
        }

        #region ZenderiaUIToUnity
        #region DllImports

        [DllImport(INTERFACE_DLL, EntryPoint = "onPlanTopViewRendered")]
        private static extern void onPlanTopViewRendered(string topImageBase64Png);
        [DllImport(INTERFACE_DLL, EntryPoint = "onPlanTopViewRenderError")]
        private static extern void onPlanTopViewRenderError();
        
        [DllImport(INTERFACE_DLL, EntryPoint = "onPlanTopPrintViewRendered")]
        private static extern void onPlanTopPrintViewRendered(string printBitmapBase64Jpg, int bitmapWidth, int bitmapHeight);
        [DllImport(INTERFACE_DLL, EntryPoint = "onPlanTopPrintViewRenderError")]
        private static extern void onPlanTopPrintViewRenderError();
        
        [DllImport(INTERFACE_DLL, EntryPoint = "updateZoomLevel")]
        private static extern void updateZoomLevel(float zoomLevel);

        [DllImport(INTERFACE_DLL, EntryPoint = "openConstruction")]
        private static extern void openConstruction();

        [DllImport(INTERFACE_DLL, EntryPoint = "openFurniture")]
        private static extern void openFurniture();

        [DllImport(INTERFACE_DLL, EntryPoint = "onMeasureToolChanged")]
        private static extern void onMeasureToolChanged(bool isActive);

        [DllImport(INTERFACE_DLL, EntryPoint = "getLocalizedString")]
        public static extern string getLocalizedString(string key);

        #endregion

        #region AppState

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V_Sv3BBI))]
        public static void SetItem(string itemId, Vector3 dimensions, bool flipX, bool flipY, int colorValue)
        {
            if (MainController.exists)
            {
                var itemParameter = new ItemParameter {id = itemId};

                if (dimensions.sqrMagnitude > 0)
                {
                    VectorExtension.DimensionModelToView(ref dimensions);
                    itemParameter.dimensions = dimensions;
                }
                else
                {
                    itemParameter.dimensions = null;
                    Debug.LogWarningFormat("SetItem {0} with invalid dimensions!", itemId);
                }

                itemParameter.flipX = flipX;
                itemParameter.flipY = flipY;
                itemParameter.color = ColorExtension.FromCombinedInt(colorValue);

                MainController.Instance.SetItem(itemParameter);
            }
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V_IB))]
        public static void SetPlanObject(int configurationId, bool editable = true)
        {
            Debug.Assert(MainController.exists);
            MainController.Instance.SetPlanObjectId(configurationId, editable);
        }

        [ExposeDifferentiated(InStandalone = true, InAndroidIntegrated = true, InWebGLIntegrated = false, IniOSIntegrated = true)]
        [MonoPInvokeCallback(typeof(delegate_V_S))]
        public static void SetConfiguration(string configuration)
        {
            if (MainController.exists)
            {
                MainController.Instance.SetConfiguration(new Rapi.Component{ configuration=configuration }, true);
            }
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V_I))]
        public static void SetView(int viewId)
        {
            if (MainController.exists)
            {
                MainController.Instance.SetView((ViewType)viewId);
            }
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void ClearContent()
        {
            if (MainController.exists)
            {
                MainController.Instance.ClearContent();
            }
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void ApplicationDidReceiveMemoryWarningWrapper()
        {
            MainController.ApplicationDidReceiveMemoryWarning();
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void RevokeMemoryWarningWrapper()
        {
            MainController.RevokeMemoryWarning();
        }

        [Expose]
        public static void OnMaterialLoaded(string materialKey, Shading shading)
        {
            MaterialDatabase.OnMaterialLoaded(materialKey, shading);
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V_S))]
        public static void OnMaterialLoadedError(string materialKey)
        {
            Debug.LogErrorFormat("OnMaterialLoadedError(\"{0}\");", materialKey);
            MaterialDatabase.OnMaterialLoadedError(materialKey);
        }

        [Expose]
        public static void OnTexturesLoaded(string materialKey, Model.Texture[] textures)
        {
            MaterialDatabase.OnTexturesLoaded(materialKey, textures);
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V_S))]
        public static void OnTexturesLoadedError(string materialKey)
        {
            Debug.LogErrorFormat("OnTexturesLoadedError(\"{0}\");", materialKey);
            MaterialDatabase.OnTexturesLoadedError(materialKey);
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V_SIB))]
        public static void SetPlanXml(string planXml, int objectIdToConfigure = -1, bool editable = true)
        {
            if (MainController.exists)
            {
                MainController.Instance.SetPlanXml(planXml, objectIdToConfigure, editable);
            }
        }
        #endregion

        #region PlanActions

        [ExposeDifferentiated(PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_V_PB))]
        public static void IsolateObject(IntPtr objectId, bool editable = true)
        {
            if (objectId == IntPtr.Zero)
            {
                Debug.LogError(ERROR_MSG_NULL_REFERENCE);
                return;
            }

            try
            {
                GCHandle gch = (GCHandle)objectId;
                if (gch.Target is PlanObjectViewModel)
                {
                    PlanObjectViewModel objectViewModel = gch.Target as PlanObjectViewModel;

                    MainController.IsolatePlanObject(objectViewModel.viewObject, editable);
                }
                else
                {
                    Debug.LogError("Error in IsolateObject can not cast object");
                }
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
        }

        [ExposeDifferentiated(PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void QuitIsolation()
        {
            MainController.QuitIsolation();
        }

        [ExposeDifferentiated(PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_B))]
        public static bool GetIsIsolationMode()
        {
            return MainController.isolationMode;
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V_I))]
        public static void SelectObject(int configurationId)
        {
            if (!ConfiguratorInterface.GetPlanObjectByConfigurationId(configurationId, out var planObject))
            {
                Debug.LogError("SelectObject not found!");
                return;
            }

            SelectionManager.SetSelected(planObject.viewConfigurable.GetComponent<Selectable>());
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void ClearSelection()
        {
            SelectionManager.ClearSelectionImplementation();
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void ClearFrameStatic()
        {
            if (MainController.Instance.currentViewType == ViewType.Object)
            {
                (MainController.currentAppMain as PlanObjectMain).ClearFrameStatic();
            }
        }
        #endregion
        #region CamActions

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void SetCameraModeFirstPerson()
        {
            MainController.Instance.SetCameraType(CameraType.FirstPerson);
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void SetCameraModeOrbit()
        {
            MainController.Instance.SetCameraType(CameraType.Orbit);
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void SetCameraModeOrtho()
        {
            MainController.Instance.SetCameraType(CameraType.Orthogonal);
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void FitToScreen()
        {
            if (MainCamera.exists)
            {
                MainCamera.Instance.Reset();
            }
        }

        [ExposeDifferentiated(PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_F))]
        public static float GetZoomLevel()
        {
            return MainCamera.exists ? MainCamera.Instance.currentController.GetZoomLevel() : 0.5f;
        }

        [ExposeDifferentiated(PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_V_F))]
        public static void SetZoomLevel(float zoomLevel)
        {
            if (MainCamera.exists)
            {
                MainCamera.Instance.currentController.SetZoomLevel(zoomLevel);
            }
        }

        [ExposeDifferentiated(PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_V_P))]
        public static void SelectTextElement(IntPtr reference)
        {
            if (reference == IntPtr.Zero)
            {
                Debug.LogError(ERROR_MSG_NULL_REFERENCE);
                return;
            }

            try
            {
                GCHandle gch = (GCHandle)reference;

                TextViewModel viewModel = gch.Target as TextViewModel;
                SelectionManager.SetSelected(viewModel.view2d.GetComponent<Selectable>());
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
        }
        #endregion

        #region PlanActions
        [ExposeDifferentiated(PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_V_B))]
        public static void RequestMeasureToolActive(bool active)
        {
            if (PlanMain.exists)
            {
                PlanMain.Instance.SetMeasurementMode(active);
            }
        }

        [ExposeDifferentiated(InStandalone = false, InWebGLIntegrated = true, InAndroidIntegrated = false, IniOSIntegrated = false, InEditor = true, PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_V_B))]
        public static void RequestDraftToolActive(bool active)
        {
            if (PlanMain.exists)
            {
                PlanMain.Instance.SetDraftEditMode(active);
            }
        }

        [ExposeDifferentiated(InStandalone = false, InWebGLIntegrated = true, InAndroidIntegrated = false, IniOSIntegrated = false, InEditor = true, PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_V_Sv2FFS))]
        public static void SetDraft(string filePath, Vector2 pos, float scale, float rotation, string base64Image)
        {
			if (PlanMain.exists)
            {
				PlanMain.Instance.SetDraftImage(filePath, pos, scale, rotation, base64Image);
			}
		}

        [ExposeDifferentiated(InStandalone = false, InWebGLIntegrated = true, InAndroidIntegrated = false, IniOSIntegrated = false, InEditor = true, PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_F))]
        public static float GetDraftScale()
        {
            if (PlanMain.exists)
            {
                var latestImage = PlanMain.Instance.plan.GetLatestImage();
                if (latestImage != null)
                {
                    return latestImage.persistedScale;
                }
            }
            return 0;
        }

        [ExposeDifferentiated(InStandalone = false, InWebGLIntegrated = true, InAndroidIntegrated = false, IniOSIntegrated = false, InEditor = true, PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void ApplyDraft()
        {
            if (PlanMain.exists)
            {
                PlanMain.Instance.ApplyDraft();
            }
		}

        [ExposeDifferentiated(InStandalone = false, InWebGLIntegrated = true, InAndroidIntegrated = false, IniOSIntegrated = false, InEditor = true, PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void DeleteDraft()
        {
            if(PlanMain.exists)
            {
                PlanMain.Instance.DeleteDraft();
            }
		}

        [ExposeDifferentiated(InStandalone = false, InWebGLIntegrated = true, InAndroidIntegrated = false, IniOSIntegrated = false, InEditor = true, PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_V_SSS))]
        public static void SetTenantSkinElements(string tenantSkinLogoPath, string tenantSkinNotePath, string tenantSkinZenderiaLogoPath)
        {
            if (PlanMain.exists)
            {
                PlanMain.Instance.SetTenantSkinElements(tenantSkinLogoPath, tenantSkinNotePath, tenantSkinZenderiaLogoPath);
            }
        }
        #endregion

        [ExposeDifferentiated(InStandalone = false, InEditor = false, InWebGLIntegrated = true, InAndroidIntegrated = false, IniOSIntegrated = false )]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void LimitFramerate()
        {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 30;
        }

        #region AR

        [ExposeDifferentiated(InStandalone = false, InWebGLIntegrated = false, PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void AugmentedShowAllPlanObjects()
        {
            if (ARMain.exists)
            {
                ARMain.Instance.ShowAllPlanObjects();
            }
        }

        [ExposeDifferentiated(InStandalone = false, InWebGLIntegrated = false, PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void AugmentedShowActivePlanObjectOnly()
        {
            if (ARMain.exists)
            {
                ARMain.Instance.ShowActivePlanObjectOnly();
            }
        }

        [ExposeDifferentiated(InStandalone = false, InWebGLIntegrated = false, PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void AugmentedResetTransformation()
        {
            if (ARMain.exists)
            {
                ARMain.Instance.ResetTransformation();
            }
        }

        [ExposeDifferentiated(InWebGLIntegrated = false, PreprocessorCondition = "WIKITUDE")]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void AugmentedStartTracking()
        {
            if (ARMain.exists)
            {
                ARMain.Instance.StartTracking();
            }
        }

        [ExposeDifferentiated(InWebGLIntegrated = false, PreprocessorCondition = "WIKITUDE")]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void AugmentedStopTracking()
        {
            if (ARMain.exists)
            {
                ARMain.Instance.StopTracking();
            }
        }
        #endregion
        #endregion

        #region UnityToZenderiaUI

        #region CatalogCameraViewerConnection
        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V_FFFF))]
        public static void SetViewport(float left = 0f, float right = 1f, float top = 1f, float bottom = 0f)
        {
            if (MainCamera.exists)
            {
                MainCamera.Instance.SetViewport(left, right, top, bottom);
            }
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V))]
        public static void ResetViewport()
        {
            if (MainCamera.exists)
            {
                MainCamera.Instance.ResetViewport();
            }
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_v3_v2))]
        public static Vector3 GetWorldPosition3d(Vector2 viewportPosition)
        {
            var pos = new Vector3(float.NaN, float.NaN, float.NaN);
            if (MainController.currentAppMain != null)
            {
                pos = MainController.currentAppMain.GetWorldPosition3d(viewportPosition);
                VectorExtension.PositionViewToModel(ref pos);
            }
            else
            {
                Debug.LogError("GetWorldPosition3d: Unable to get position.");
            }

            return pos;
        }
        #endregion
        
        #region Render

        [ExposeDifferentiated(PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_V_II))]
        public static void CreatePlanTopView(int sizeX = Constants.PLAN_THUMBNAIL_SIZE_X, int sizeY = Constants.PLAN_THUMBNAIL_SIZE_Y)
        {
            if (GetIsIsolationMode())
            {
                Debug.LogWarning("CreatePlanTopView is not allowed in isolationMode");
                OnPlanTopViewRenderError();
                return;
            }
            
            var returnBitmap = new ByteData();
            
            PlanAppMain planApp = MainController.currentAppMain as PlanAppMain;
            if (planApp != null)
            {
                PlanViewModel planViewModel = planApp.plan;
                if (planViewModel != null)
                {
                    Bounds bounds = planViewModel.bounds;
                    bounds.size += new Vector3(0.6f, 0, 0.6f);

                    if (Mathf.Min(bounds.extents.x, bounds.extents.z) >= 0.001f)
                    {
                        Camera cam = PrepareRender(-1);

                        float aspectRatio = ((float) sizeX) / sizeY;
                        float tileAspect = bounds.size.x / bounds.size.z;
                        if (aspectRatio > tileAspect)
                        {
                            sizeX = Mathf.CeilToInt(sizeY * tileAspect);
                        }
                        else
                        {
                            sizeY = Mathf.CeilToInt(sizeX / tileAspect);
                        }

                        returnBitmap.data = RenderTopView(planViewModel.viewObject.transform, bounds, cam, sizeX, sizeY);
                        returnBitmap.length = returnBitmap.data.Length;

                        Interface.FinalizeRenderComponent(cam);
                        
                        Interface.OnPlanTopViewRendered(returnBitmap);
                        return;
                    }
                    else
                    {
                        Debug.LogErrorFormat("CreatePlanTopView: {0}", bounds.size);                    
                    }
                }
            }
            
            Interface.OnPlanTopViewRenderError();
        }

        [ExposeDifferentiated(PreprocessorCondition = "!NO_PLAN")]
        [MonoPInvokeCallback(typeof(delegate_V_I))]
        public static void CreatePlanTopPrintView(int maxResolution = Constants.PLAN_PRINT_SIZE_MAX)
        {
            PlanAppMain planApp = MainController.currentAppMain as PlanAppMain;
            if (planApp != null)
            {
                PlanViewModel planViewModel = planApp.plan;
                if (planViewModel != null)
                {
                    if (maxResolution > Constants.PLAN_PRINT_SIZE_MAX) maxResolution = Constants.PLAN_PRINT_SIZE_MAX;

                    Bounds bounds = planViewModel.bounds;

                    printCam = MainCamera.Instance.camera;
                    printSizeWidth = maxResolution;
                    printSizeHeight = maxResolution;

                    float screenAspect = (float)Screen.width / Screen.height;
                    if (screenAspect < 1.0)
                    {
                        printSizeWidth = Mathf.CeilToInt(printSizeHeight * screenAspect);
                    }
                    else
                    {
                        printSizeHeight = Mathf.CeilToInt(printSizeWidth / screenAspect);
                    }

                    if (MainCamera.Instance.currentController is OrthoBoundsCameraController orthoBoundsCameraController)
                    {
                        printIdealPanOffset = orthoBoundsCameraController.IdealPanOffset;
                        printIdealOrthoSize = orthoBoundsCameraController.GetZoomLevel();
                        PlannerInterface.planViewModel.viewObject.SetNodesActive(false);
                    }

                    MainController.guiCanvasConstant.worldCamera = printCam;
                    MainController.guiCanvasConstant.renderMode = RenderMode.ScreenSpaceCamera;
                    MainController.guiCanvasConstant.planeDistance = 1;

                    SelectionManager.ClearSelection();

                    planApp.StartCoroutine(RenderPlanTopPrintViewRoutine());
                    return;
                }
            }

            OnPlanTopPrintViewRenderError();
        }
        
        private static IEnumerator RenderPlanTopPrintViewRoutine()
        {
            // wait one frame (important!) so that all graphics are up to date again.
            yield return new WaitForEndOfFrame();

            RenderPlanTopPrintView();
        }

        private static void RenderPlanTopPrintView()
        {
            var returnBitmap = new ByteData();

            RenderTexture r = new RenderTexture(printSizeWidth, printSizeHeight, 32, RenderTextureFormat.ARGB32);
            r.autoGenerateMips = false;

            MainCamera.Instance.planBackgroundCamera.targetTexture = r;
            MainCamera.Instance.planBackgroundCamera.Render();
            MainCamera.Instance.planBackgroundCamera.targetTexture = null;

            printCam.targetTexture = r;
            var originalCameraMask = printCam.cullingMask;
            printCam.cullingMask = originalCameraMask & ~(int)Layer.GizmoMask;
            printCam.Render();
            printCam.cullingMask = originalCameraMask;
            printCam.targetTexture = null;

            MainCamera.Instance.tenantSkinCamera.targetTexture = r;
            MainCamera.Instance.tenantSkinCamera.Render();
            MainCamera.Instance.tenantSkinCamera.targetTexture = null;

            RenderTexture activeRenderTexture = RenderTexture.active;
            RenderTexture.active = r;

            Texture2D texture = new Texture2D(printSizeWidth, printSizeHeight, TextureFormat.RGB24, false);
            texture.ReadPixels(new Rect(0, 0, printSizeWidth, printSizeHeight), 0, 0);

            RenderTexture.active = activeRenderTexture;
            returnBitmap.data = texture.EncodeToJPG();
            UnityEngine.Object.Destroy(texture);

            //Set Camera to normal config
            printCam.targetTexture = null;

            MainController.guiCanvasConstant.renderMode = RenderMode.ScreenSpaceOverlay;
            MainController.guiCanvasConstant.planeDistance = 100;

            if (MainCamera.Instance.currentController is OrthoBoundsCameraController)
            {
                PlannerInterface.planViewModel.viewObject.SetNodesActive(true);
            }

            returnBitmap.length = returnBitmap.data.Length;
            OnPlanTopPrintViewRendered(returnBitmap, printSizeWidth, printSizeHeight);

            printSizeWidth = 0;
            printSizeHeight = 0;
            printCam = null;

            UnityEngine.Object.Destroy(r);
        }


        [ExposeDifferentiated(InWebGLIntegrated = false, InEditor = false)]
        [MonoPInvokeCallback(typeof(delegate_Bd_II))]
        public static ByteData CreateComponentTopView(int id, int pixelPerMeter = Constants.TOP_IMAGE_PIXEL_PER_METER)
        {
            var returnBitmap = new ByteData();
            if (!ConfiguratorInterface.TryGetPlanObject(id, out var planObject))
            {
                return returnBitmap;
            }

            ComponentView component = planObject.viewConfigurable.rootComponent;
            if(component == null)
            {
                Debug.LogError("CreateComponentTopView: Can't find root component!");
                return returnBitmap;
            }

            //generate data for rendering
            Bounds bounds = component.isRoot
                ? new Bounds(Vector3.zero, planObject.dimensions)
                : component.bounds;
            
            if (Mathf.Min(bounds.extents.x, bounds.extents.z) < 0.001f)
            {
                Debug.LogErrorFormat("CreateComponentTopView: {0} {1}", ERROR_MSG_DIMENSIONS_TOO_SMALL, bounds.size);                    
                return returnBitmap;
            }

            var highlighted = component.GetHighlighting();
            Camera cam = PrepareRender((int)Layer.FurnitureIsolationMask, component, highlighted);
            var size = GetRenderSize(bounds.size, pixelPerMeter);

            returnBitmap.data = RenderTopView(planObject.objectView.transform, bounds, cam, size.Item1, size.Item2);
            returnBitmap.length = returnBitmap.data.Length;
            FinalizeRenderComponent(cam, component, highlighted);
            return returnBitmap;
        }

        [ExposeDifferentiated(InWebGLIntegrated = false, InEditor = false)]
        [MonoPInvokeCallback(typeof(delegate_Bd_II))]
        public static ByteData CreateComponentPerspectiveView(int id, int size = Constants.THUMBNAIL_SIZE)
        {
            var returnBitmap = new ByteData();
            if (!ConfiguratorInterface.TryGetPlanObject(id, out var planObject))
            {
                return returnBitmap;
            }

            var objectView = planObject.objectView;
			
            var bounds = objectView.boundsTarget.bounds;
            if (Mathf.Min(bounds.extents.x, bounds.extents.y, bounds.extents.z) < 0.001f)
            {
                Debug.LogErrorFormat("CreateComponentPerspectiveView: {0} {1}", ERROR_MSG_DIMENSIONS_TOO_SMALL, bounds.size);                    
                return returnBitmap;
            }

            var highlighted = planObject.viewConfigurable.rootComponent.GetHighlighting();

            Camera cam = PrepareRender((int)Layer.FurnitureIsolationMask, planObject.viewConfigurable.rootComponent, highlighted);
            returnBitmap.data = RenderComponentPerspectiveView(objectView, id, bounds, cam, size);
            returnBitmap.length = returnBitmap.data.Length;
            FinalizeRenderComponent(cam, planObject.viewConfigurable.rootComponent, highlighted);
            return returnBitmap;
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V_IIIB))]
        public static void CreateComponentViews(int id, int topPixelPerMeter = Constants.TOP_IMAGE_PIXEL_PER_METER, int perspectiveSize = Constants.THUMBNAIL_SIZE, bool tolerateMinorErrors = true)
        {
            MainController.Instance.StartCoroutine(CreateComponentViewsRoutine(id, topPixelPerMeter, perspectiveSize, tolerateMinorErrors));
        }
        #endregion
        #region DragDrop

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V_v2I))]
        public static void DragStart(Vector2 mousePosition, int componentId = 0)
        {
            MainController.currentAppMain.ExternalDragStart(mousePosition, componentId);
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V_v2I))]
        public static void DragUpdate(Vector2 mousePosition, int componentId = 0)
        {
            MainController.currentAppMain.ExternalDragUpdate(mousePosition, componentId);
        }

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V_v2I))]
        public static void DragEnd(Vector2 mousePosition, int componentId = 0)
        {
            MainController.currentAppMain.ExternalDragEnd(mousePosition, componentId);
        }

        #endregion

        [Expose]
        [MonoPInvokeCallback(typeof(delegate_V_SS))]
        public static void OnCatalogItemLoaded(string id, string catalogItemJson)
        {
            if (string.IsNullOrEmpty(catalogItemJson))
            {
                Rapi.Interface.OnCatalogItemLoadError(id);
                return;
            }

            try
            {
                var catalogItem = JsonUtility.FromJson<CatalogItem>(catalogItemJson);
                Rapi.Interface.OnCatalogItemLoaded(id, catalogItem);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Rapi.Interface.OnCatalogItemLoadError(id);
            }
        }
        #endregion

        #region PluginToZenderiaUI
        public static void OnPlanTopViewRendered(ByteData topBd)
        {
            string imgBase64 = Convert.ToBase64String(topBd.data);
            onPlanTopViewRendered(imgBase64);
        }
        
        public static void OnPlanTopViewRenderError()
        {
            Debug.LogError("OnPlanTopViewRenderError");
            onPlanTopViewRenderError();
        }
        
        public static void OnPlanTopPrintViewRendered(ByteData printBd, int bitmapWidth, int bitmapHeight)
        {
            string img = Convert.ToBase64String(printBd.data);
            onPlanTopPrintViewRendered(img, bitmapWidth, bitmapHeight);
        }
        
        public static void OnPlanTopPrintViewRenderError()
        {
            Debug.LogError("OnPlanTopPrintViewRenderError");
            onPlanTopPrintViewRenderError();
        }

        [System.Diagnostics.Conditional("UNITY_WEBGL")]
        public static void ZoomLevelUpdated(float zoomLevel)
        {
#if UNITY_WEBGL
            updateZoomLevel(zoomLevel);
#endif
        }

        [System.Diagnostics.Conditional("UNITY_WEBGL")]
        public static void OpenConstructionCatalog()
        {
#if UNITY_WEBGL
            openConstruction();
#endif
        }

        [System.Diagnostics.Conditional("UNITY_WEBGL")]
        public static void OpenFurnitureCatalog()
        {
#if UNITY_WEBGL
            openFurniture();
#endif
        }

        [System.Diagnostics.Conditional("UNITY_WEBGL")]
        public static void OnMeasureToolChanged(bool isActive)
        {
#if UNITY_WEBGL
            onMeasureToolChanged(isActive);
#endif
        }
        #endregion


        #region Render
        
        private static Camera PrepareRender(int cullingMask, ComponentView comp = null, bool highlighted = false)
        {
            // turn off highlighter
            if (comp != null)
            {
                if (highlighted)
                {
                    comp.SetHighlighting(false);
                }

                // move hidden components to different layer so they won't be rendered
                MeshUtils.MoveToLayerRecursively(comp.transform, Layer.Invisible, Layer.CombinedFurnitureMask);
            }

            GameObject renderCam = new GameObject("RenderCamera");
            Camera cam = renderCam.AddComponent<Camera>();
            cam.cullingMask = cullingMask;
            cam.backgroundColor = new Color(0, 0, 0, 0); // transparent background
            cam.clearFlags = CameraClearFlags.SolidColor;
            cam.depth = 10;
            cam.nearClipPlane = 0.01f;
            cam.farClipPlane = 50f;
            return cam;
        }

        private static void FinalizeRenderComponent(Camera camera, ComponentView comp = null, bool highlighted = false)
        {
            // clean up
            UnityEngine.Object.Destroy(camera.gameObject);

            // bring the hidden components back, each highlighter sets its layer again, then turn on highlighter
            if (comp != null)
            {
                MeshUtils.MoveToLayerRecursively(comp.transform, Layer.Furniture, Layer.GetMask(Layer.Invisible));
                foreach (Highlighter highlighter in comp.GetComponentsInChildren<Highlighter>())
                {
                    highlighter.UpdateHighlighter();
                }
                if (highlighted)
                {
                    comp.SetHighlighting(true);
                }
            }
        }

        private static Tuple<int, int> GetRenderSize(Vector3 dimensions, int pixelPerMeter)
        {
            var renderSize = new Vector2(dimensions.x, dimensions.z) * pixelPerMeter;
            var targetSizeX = Mathf.CeilToInt(renderSize.x);
            var targetSizeY = Mathf.CeilToInt(renderSize.y);
            return new Tuple<int, int>(targetSizeX, targetSizeY);
        }

        private static byte[] RenderTopView(Transform comp, Bounds bounds, Camera cam, int sizeX, int sizeY)
        {
            Vector3 compDim = bounds.size;

            cam.transform.position = comp.position + comp.TransformDirection(bounds.center) + comp.up * (bounds.center.y + bounds.extents.y + 1);
            cam.transform.rotation = comp.rotation;
            cam.transform.Rotate(new Vector3(90, 0f, 0f), Space.Self);
            cam.orthographic = true;
            cam.orthographicSize = compDim.z/2;

            RenderTexture r = new RenderTexture(sizeX, sizeY, 32, RenderTextureFormat.ARGB32);
            r.autoGenerateMips = false;

            cam.targetTexture = r;
            var originalCameraMask = cam.cullingMask;
            cam.cullingMask = originalCameraMask & ~(int)Layer.GizmoMask;
            
            cam.Render();
            cam.cullingMask = originalCameraMask;

            RenderTexture activeRenderTexture = RenderTexture.active;
            RenderTexture.active = r;

            Texture2D texture = new Texture2D(sizeX, sizeY, TextureFormat.ARGB32, false);
            texture.ReadPixels(new Rect(0, 0, sizeX, sizeY), 0, 0);

            RenderTexture.active = activeRenderTexture;
            
            var bytes = texture.EncodeToPNG();
            UnityEngine.Object.Destroy(texture);
            UnityEngine.Object.Destroy(r);
            return bytes;
        }

        private static byte[] RenderComponentPerspectiveView(ObjectView target, int returnId, Bounds bounds, Camera cam, int size = Constants.THUMBNAIL_SIZE)
        {
            cam.orthographic = false;
            cam.fieldOfView = 15;
            cam.transform.eulerAngles = new Vector3(20f, target.transform.eulerAngles.y + 30, 0);

            int s = Mathf.Clamp(size, 16, 4096);
            RenderTexture r = new RenderTexture(s, s, 32, RenderTextureFormat.ARGB32);
            r.autoGenerateMips = false;

            cam.targetTexture = r;

            FrameBounds.FocusCameraOnGameObjectReal(bounds, cam, target.transform);

            cam.Render();

            RenderTexture activeRenderTexture = RenderTexture.active;
            RenderTexture.active = r;

            Texture2D texture = new Texture2D(s, s, TextureFormat.ARGB32, false);
            texture.ReadPixels(new Rect(0, 0, s, s), 0, 0, false);


            RenderTexture.active = activeRenderTexture;

            var bytes = texture.EncodeToPNG();
            UnityEngine.Object.Destroy(texture);
            UnityEngine.Object.Destroy(r);
            return bytes;
        }
        #endregion

        #region IEnumerator
        public static IEnumerator CreateComponentViewsRoutine(int id, int topPixelPerMeter = Constants.TOP_IMAGE_PIXEL_PER_METER, int perspectiveSize = Constants.THUMBNAIL_SIZE, bool tolerateMinorErrors = true)
        {
            if (!ConfiguratorInterface.TryGetPlanObject(id, out var planObject))
            {
                Debug.LogError("planObject not found");
                yield break;
            }

            if (planObject.viewConfigurable == null)
            {
                Debug.LogError("viewConfigurable is null");
                    yield break;
            }
            if (planObject.viewConfigurable.rootComponent == null)
            {
                    Debug.LogError("rootComponent is null");
                    yield break;
            }
            
            var objectView = planObject.objectView;
            objectView.HidePreloader();
            //generate data for rendering
            var bounds = objectView.boundsTarget.bounds;
            if (Mathf.Min(bounds.extents.x, bounds.extents.z) < 0.001f)
            {
                Debug.LogErrorFormat("CreateComponentViewsRoutine: {0} {1}", ERROR_MSG_DIMENSIONS_TOO_SMALL, bounds.size);                    
                yield break;
            }
            var highlighted = planObject.viewConfigurable.rootComponent.GetHighlighting();
 
            Camera camera = PrepareRender((int)Layer.FurnitureIsolationMask, planObject.viewConfigurable.rootComponent, highlighted);
            var oldTopData = new ByteData();
            var size = GetRenderSize(bounds.size, topPixelPerMeter);
            oldTopData.data = RenderTopView(planObject.objectView.transform, bounds, camera, size.Item1, size.Item2);
            oldTopData.length = oldTopData.data.Length;
            var oldPerspectiveData = new ByteData();
            oldPerspectiveData.data = RenderComponentPerspectiveView(objectView, id, bounds, camera, perspectiveSize);
            oldPerspectiveData.length = oldPerspectiveData.data.Length;
            FinalizeRenderComponent(camera, planObject.viewConfigurable.rootComponent, highlighted);
        }
        #endregion
    }
}
