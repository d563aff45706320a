/*
 * Keeps a single persistent controller that links the native library to the Unity scenes. Awake
 * keeps the first instance and destroys later copies. It then initialises the native libraries,
 * the managed interfaces and GUI scaling, in that order, and finally tells the native side that
 * loading is done. Content requests (plan XML, item, configuration id, configuration) are stored
 * on the controller. They go straight to the running AppMain when it fits the current view;
 * otherwise SetScene loads the matching scene. SetScene quits the old AppMain and clears its
 * cached reference. Under memory pressure a static flag, which DownloadManager also receives,
 * changes how caches are freed and when the warning popup shows.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DownLord;
using Rapi;
using Zenderia.Configurator;
using Zenderia.Planner;
using UnityEngine;
using Component = UnityEngine.Component;

namespace Zenderia
{
    public class MainController : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake or by the lazy lookup in Instance. Several static members below read this
        /// field directly and need it to be non-null.
        /// </summary>
        private static MainController instance = null;
        public const string NATIVE_DLL = "ZenderiaCoreJNI";
        /// <summary>
        /// A base distance in GUI units, multiplied by guiScale in InitGUI.
        /// </summary>
        public const float SNAP_DISTANCE = 30.0f;

        /// <summary>
        /// These entry points are resolved from the native library by name; they are how Unity
        /// reports loaded and cleared states back to native code.
        /// </summary>
        [DllImport(NATIVE_DLL)]
        private static extern void onUnityZenderiaMainLoaded(string assetRevision);

        [DllImport(NATIVE_DLL)]
        public static extern void onUnityZenderiaPlanLoaded();

        [DllImport(NATIVE_DLL)]
        private static extern void onUnityCleared();

        [SerializeField]
        private Settings _settings;

        [SerializeField]
        private PlannerSettings _plannerSettings;

        [SerializeField]
        private Settings _standaloneSettings;

        [SerializeField]
        private Canvas _guiCanvas;

        [SerializeField]
        private Canvas _guiCanvasConstant;

        private static string memoryShortageMessage;
        private static PopUp memoryWarningPopUp;
        private static AsyncOperation unloadAssetsOperation;

        private static AppMain _currentAppMain;

        private ViewType _currentViewType;

        /// <summary>
        /// Falls back to a scene search when the field is empty, logs an error if nothing is found,
        /// and then returns null.
        /// </summary>
        public static MainController Instance
        {
            get {
                if (instance == null) {
                    instance = FindObjectOfType(typeof(MainController)) as MainController;
                    if (instance == null) {
                        Debug.LogError("ZenderiaMainUnity instance does not exist");
                    }
                }
                return instance;
            }
        }

        #region Global Settings

        public static float guiScale {
            get;
            private set;
        }

        public static float guiScaleInverse {
            get;
            private set;
        }

        /// <summary>
        /// Reads the instance field directly, unlike guiCanvas, so it needs Awake or Instance to
        /// have run first.
        /// </summary>
        public static Settings settings {
            get { return instance._settings; }
        }

        public static PlannerSettings plannerSettings {
            get { return instance._plannerSettings; }
        }

        /// <summary>
        /// Every read also activates the canvas object, so getting the canvas makes it visible.
        /// </summary>
        public static Canvas guiCanvas {
            get {
                Instance._guiCanvas.gameObject.SetActive(true);
                return Instance._guiCanvas;
            }
        }

        public static Canvas guiCanvasConstant {
            get {
                Instance._guiCanvasConstant.gameObject.SetActive(true);
                return Instance._guiCanvasConstant;
            }
        }

        public static bool isLandscapeLeft {
            get {
                return Input.deviceOrientation == DeviceOrientation.LandscapeLeft;
            }
        }

        /// <summary>
        /// Behaves like a set: each component is counted once, and textInputActive stays true until
        /// every pusher has popped.
        /// </summary>
        private static List<Component> activeTextInputUsers = new List<Component>();

        public static void PushTextInputActive(Component user) {
            if (!activeTextInputUsers.Contains(user)) {
                activeTextInputUsers.Add(user);
            }
        }

        /// <summary>
        /// Removing a component that was never pushed does nothing.
        /// </summary>
        public static void PopTextInputActive(Component user) {
            activeTextInputUsers.Remove(user);
        }

        public static bool textInputActive {
            get {
                return activeTextInputUsers.Count > 0;
            }
        }

        private static bool _memoryShortage = false;

        public static bool memoryShortage {
            get { return _memoryShortage; }
            // Writing the flag also passes it to DownloadManager, so both always read the same
            // value.
            private set {
                _memoryShortage = value;
                DownloadManager.Instance.memoryShortage = _memoryShortage;
            }
        }

        #endregion
            
        public CameraController.CameraType cameraType {
            get;
            private set;
        }

        public static bool exists {
            get {
                return instance != null;
            }
        }

        /// <summary>
        /// Without a controller, the result depends on whether an ARMain exists.
        /// </summary>
        public static bool isAugmented {
            get {
                if (exists) {
                    return (instance.currentViewType == ViewType.Augmented);
                }
                    
                return ARMain.exists;
            }
        }

        /// <summary>
        /// The cached AppMain is searched for again once it is null or destroyed; SetScene also
        /// clears the cache after quitting an app.
        /// </summary>
        public static AppMain currentAppMain {
            get
            {
                if (_currentAppMain == null)
                {
                    _currentAppMain = (AppMain)FindObjectOfType(typeof(AppMain));
                }
                return _currentAppMain;
            }
        }

        /// <summary>
        /// Replaces any previous AppMain with only a warning, then calls Init on the new one.
        /// </summary>
        public void RegisterNewAppMain(AppMain newAppMain) {
            if (_currentAppMain != null)
            {
                Debug.LogWarning("RegisterNewAppMain: old app still exists");
            }
            _currentAppMain = newAppMain;
            _currentAppMain.Init();
        }

        public ViewType currentViewType
        {
            get {
                return _currentViewType;
            }
            private set {
                if (_currentViewType != value) {
                    _currentViewType = value;
                }
            }
        }

        public bool contentEditable {
            get;
            private set;
        }

        public string planXml {
            get;
            private set;
        }

        public int objectIdToIsolate {
            get;
            private set;
        }

        public ItemParameter? item {
            get;
            private set;
        }

        public Rapi.Component configuration {
            get;
            private set;
        }

        public int configurationId {
            get;
            private set;
        }

        private void Awake()
        {
            // Prevent fullscreen mode if the Player Setting "Resizable Window" is checked
            Screen.fullScreen = false;
            
            // Singleton initialize
            if (instance != null && instance != this) {
                // A second controller, for example from reloading the first scene, removes its own
                // object and skips all initialisation.
                Destroy(gameObject);
                return;
            }
                
            // The field must be set before InitGUI, which reaches the canvas through Instance.
            instance = this;
            DontDestroyOnLoad(this);
            currentViewType = ViewType.None;

            // The canvases are separate root objects, so they are kept alive on their own and
            // survive the LoadScene calls in SetScene.
            DontDestroyOnLoad(_guiCanvas.gameObject);    
            DontDestroyOnLoad(_guiCanvasConstant.gameObject);
            
            // InitInterfaces runs PlannerInterface.Init before InitGUI calls
            // PlannerInterface.setViewSnapDist.
            InitLibraries();
            InitInterfaces();
            InitGUI();

            if(instance == this)
            {
                // only when creating the instance
                onUnityZenderiaMainLoaded(Constants.AssetRevision);
            }
        }

        void Start()
        {
        }

        /// <summary>
        /// Only the configurator and planner native sides are shut down here; InterfaceCpp gets no
        /// matching call.
        /// </summary>
        private void OnApplicationQuit()
        {
            ConfiguratorInterfaceCpp.Uninit();
            PlannerInterfaceCpp.Uninit();
        }

        private static void InitLibraries() {
            InterfaceCpp.Init();
            ConfiguratorInterfaceCpp.Init();
            PlannerInterfaceCpp.Init();
        }

        /// <summary>
        /// Sets guiScale from screen DPI. 72 or less, including 0 when DPI is unknown, gives 1.
        /// Above that the value is floor(dpi / 180) clamped to 1 to 2: 300 gives 1, 400 gives 2 and
        /// 600 is clamped to 2.
        /// </summary>
        private static void InitGUI() {
        	guiScale = 1f;
            if(Screen.dpi > 72) {
				guiScale = Mathf.Clamp(Mathf.Floor(Screen.dpi / 180), 1f, 2f);
            }
			var scaler = guiCanvasConstant.GetComponent<UnityEngine.UI.CanvasScaler>();
			scaler.scaleFactor = guiScale;

			guiScaleInverse = 1f / guiScale;
			// With guiScale 2, referencePixelsPerUnit becomes 50, offsetting the larger scale
			// factor.
			scaler.referencePixelsPerUnit = (100f) * guiScaleInverse;
            // The snap distance grows with the GUI scale: 30 becomes 60 at scale 2.
            PlannerInterface.setViewSnapDist(SNAP_DISTANCE * guiScale);
        }

		public static void InitInterfaces() {
			Interface.Init();
			ConfiguratorInterface.Init();
            PlannerInterface.Init();
		}
            
        /// <summary>
        /// Sends onUnityCleared to native code once any pending asset unload has completed and no
        /// AppMain is left, checking again once per frame.
        /// </summary>
        private static System.Collections.IEnumerator WaitForAppEnded()
        {
            if (unloadAssetsOperation != null) {
                yield return unloadAssetsOperation;
                unloadAssetsOperation = null;
            }
            // Wait until App Object has destroyed itself
            AppMain app;
            do {
                app = FindObjectOfType<AppMain>();
                if (app != null) {
                    yield return null;
                }
            } while (app != null);
            onUnityCleared();
        }

        /// <summary>
        /// Asking for the view already shown does not reload its scene; see SetScene.
        /// </summary>
        public void SetView(ViewType viewType) {
            SetScene(viewType);
        }

        /// <summary>
        /// Clears the stored content; -1 and 0 are the cleared values for the two ids.
        /// </summary>
        private void ResetContent()
        {
            item = null;
            planXml = null;
            objectIdToIsolate = -1;
            configuration = null;
            configurationId = 0;
        }

        public void ClearContent()
        {
            ResetContent();
            if (currentAppMain != null) {
                currentAppMain.ClearContent();
            }
        }     

        /// <summary>
        /// Requesting the current view reloads nothing. For None it reports cleared again;
        /// otherwise it asks the running app to repeat its loaded callback.
        /// </summary>
        private static void SetScene(ViewType appType) {
            if (instance.currentViewType == appType) {
                if (instance.currentViewType == ViewType.None) {
                    onUnityCleared();
                } else if (currentAppMain != null) {
                    currentAppMain.CallLoadedCallback();
                }
                return;
            }
            // The view type is set and the old app is quit before the new scene loads, even when
            // appType ends in the default branch.
            instance.currentViewType = appType;
            if (currentAppMain != null) {
                _currentAppMain.Quit();
                _currentAppMain = null;
            }
            switch(appType) {
                // Returning to None tears down the plan content and loads scene 0. Under memory
                // shortage it drops all downloads and materials and unloads unused assets;
                // otherwise it only frees unused downloads.
                case ViewType.None:
                    Interface.rootTransform = null;
                    MaterialDatabase.ClearComponentMaterials(false);
                    ConfiguratorInterface.DeleteAllComponents();
                    if (memoryShortage) {
                        DownloadManager.Instance.Clear();
                        MaterialDatabase.Clear();
                        unloadAssetsOperation = Resources.UnloadUnusedAssets();
                    } else {
                        DownloadManager.Instance.ClearUnused();
                    }
                    UnityEngine.SceneManagement.SceneManager.LoadScene(0);
                    // SetScene is static, so the coroutine is run on the instance; WaitForAppEnded
                    // waits for that unload before reporting cleared.
                    Instance.StartCoroutine(WaitForAppEnded());
                    break;
                case ViewType.Plan:
                    UnityEngine.SceneManagement.SceneManager.LoadScene("ZenderiaPlanMain");
                    break;
                case ViewType.Augmented:
                    UnityEngine.SceneManagement.SceneManager.LoadScene("ZenderiaARWikitude");
                    break;
                case ViewType.Object:
                    UnityEngine.SceneManagement.SceneManager.LoadScene("ZenderiaPlanObjectMain");
                    break;
                default:
                    Debug.LogError("ZenderiaMainUnity: Unknown Zenderia App Type!");
                    break;
            }
        }

        public static void OnSceneLoaded (ViewType scene) {
        }

        /// <summary>
        /// The exists check avoids SetScene reading a null instance when no controller was created.
        /// </summary>
        public static void OnApplicationExit() {
            if (exists) {
                SetScene(ViewType.None);
            }
        }

		/// <summary>
		/// A PlanAppMain reports its own flag, a PlanObjectMain always counts as isolated, and any
		/// other app or none gives false.
		/// </summary>
		public static bool isolationMode {
			get {
                if (currentAppMain is PlanAppMain) {
                    var planApp = (PlanAppMain)currentAppMain;
                    return planApp == null || planApp.isolationMode;
                } else if (currentAppMain is PlanObjectMain) {
                    return true;
                }
                return false;
			}
		}

        /// <summary>
        /// The content is stored before any scene change, so a newly loaded scene can read planXml
        /// and objectIdToIsolate from the controller.
        /// </summary>
        public void SetPlanXml(string planXml, int objectIdToIsolate, bool editable = true) {
            ConfiguratorInterface.Reset();
            ResetContent();
            this.planXml = planXml;
            this.objectIdToIsolate = objectIdToIsolate;
			this.contentEditable = editable;
            // A running PlanAppMain in the plan or AR view gets the plan directly, with no scene
            // load.
            if (_currentViewType == ViewType.Plan || _currentViewType == ViewType.Augmented)
            {
                if (currentAppMain != null && currentAppMain is PlanAppMain) {
                    var planApp = (PlanAppMain)currentAppMain;
                    if (planApp != null) {
                        planApp.SetPlanXml(planXml, objectIdToIsolate, editable);
                    } else {
                        throw new System.Exception("PlanMain not found");
                    }
                    return;
                }
            }

			// In the plan or AR view without a PlanAppMain, the plan is only stored and no scene
			// is loaded.
			if (_currentViewType != ViewType.Plan && _currentViewType != ViewType.Augmented) {
				SetScene(ViewType.Plan);
			}
        }

        /// <summary>
        /// Items are always marked not editable. An item is passed on to a PlanObjectMain in the
        /// object view or an ARMain in the AR view. In those views with any other app it is only
        /// stored; from the other views the object scene is loaded.
        /// </summary>
        public void SetItem(ItemParameter item) {
            ConfiguratorInterface.Reset();
            ResetContent();
            this.item = item;
            this.contentEditable = false;
            if (_currentViewType == ViewType.Object && currentAppMain != null && currentAppMain is PlanObjectMain)
            {
                var objectApp = (PlanObjectMain)currentAppMain;
                if (objectApp != null)
                {
                    objectApp.SetItem(item);
                } else
                {
                    Debug.LogError("PlanObjectMain not found");
                }
            } else if (_currentViewType == ViewType.Augmented && currentAppMain != null && currentAppMain is ARMain)
            {
                var objectApp = (ARMain)currentAppMain;
                if (objectApp != null)
                {
                    objectApp.SetItem(item);
                }
                else
                {
                    Debug.LogError("ARMain not found");
                }
            } else if (currentViewType != ViewType.Object && currentViewType != ViewType.Augmented) {
                SetScene(ViewType.Object);
            }
        }

        /// <summary>
        /// Asking again for the id already stored returns at once, without resetting content or
        /// reloading.
        /// </summary>
        public void SetPlanObjectId(int configurationId, bool editable = true) {
            if (this.configurationId == configurationId)
            {
                return;
            }
            ConfiguratorInterface.Reset();
            ResetContent();
            this.configurationId = configurationId;
            this.contentEditable = editable;
            if (_currentViewType == ViewType.Object && currentAppMain != null && currentAppMain is PlanObjectMain)
            {
                var objectApp = (PlanObjectMain)currentAppMain;
                if (objectApp != null)
                {
                    objectApp.SetPlanObjectId(configurationId, editable);
                }
                else
                {
                    Debug.LogError("PlanObjectMain not found");
                }
            } else if (_currentViewType == ViewType.Augmented && currentAppMain != null && currentAppMain is ARMain)
            {
                var objectApp = (ARMain)currentAppMain;
                if (objectApp != null)
                {
                    // ARMain receives only the id; the editable flag is kept in contentEditable
                    // alone.
                    objectApp.SetPlanObjectId(configurationId);
                }
                else
                {
                    Debug.LogError("ARMain not found");
                }
            } else if (currentViewType != ViewType.Object && currentViewType != ViewType.Augmented) {
                SetScene(ViewType.Object);
            }
        }

        /// <summary>
        /// A configuration is passed on only to an ARMain in the AR view. In the object view it is
        /// only stored; from plan or none the AR scene is loaded.
        /// </summary>
        public void SetConfiguration(Rapi.Component configuration, bool editable = true) {
            ConfiguratorInterface.Reset();
            ResetContent();
            this.configuration = configuration;
            this.contentEditable = editable;
            if (_currentViewType == ViewType.Augmented)
            {
                if (currentAppMain != null && currentAppMain is ARMain)
                {
                    ARMain arApp = (ARMain)currentAppMain;
                    if (arApp != null)
                    {
                        arApp.SetConfiguration(configuration);
                    }
                    else
                    {
                        Debug.LogError("ARMain not found");
                    }
                }
            } else if  (currentViewType != ViewType.Object && currentViewType != ViewType.Augmented)
            {
                SetScene(ViewType.Augmented);
            }

        }

        /// <summary>
        /// Clears the selection when editing is switched off and a main camera exists;
        /// contentEditable keeps its value.
        /// </summary>
        public void SetContentEditable(bool editable) {
            if (MainCamera.exists)
            {
                if (!editable)
                {
                    SelectionManager.ClearSelection();
                }
            }
        }

        /// <summary>
        /// This call and QuitIsolation do nothing unless the current app is a PlanAppMain.
        /// </summary>
        public static void IsolatePlanObject(IObjectView planObjectView, bool editable = true) {
            if (currentAppMain is PlanAppMain) {
                var planApp = (PlanAppMain)currentAppMain;
                if (planApp != null) {
                    planApp.IsolatePlanObject(planObjectView, editable, false);
                }
            }
        }

        public static void QuitIsolation() {
            if (currentAppMain is PlanAppMain) {
                var planApp = (PlanAppMain)currentAppMain;
                if (planApp != null) {
                    planApp.QuitIsolation();
                }
            }
        }

        /// <summary>
        /// The type is kept even when no app runs, so it can still be read from cameraType later.
        /// </summary>
        public void SetCameraType(CameraController.CameraType type) {
            cameraType = type;
            if (currentAppMain != null) {
                currentAppMain.SetCameraType(type);
            }
        }

        /// <summary>
        /// Marks every material dirty and drops downloads held in memory; ClearCache then calls
        /// ClearDirty and frees unused downloads.
        /// </summary>
        public static void PrepareClearCache() {
            MaterialDatabase.MarkAllDirty();
            DownloadManager.Instance.ClearKeepInMemory();
        }

        public static void ClearCache() {
            MaterialDatabase.ClearDirty();
            DownloadManager.Instance.ClearUnused();
        }

		/// <summary>
		/// The work runs only on the first warning; later warnings are ignored until
		/// RevokeMemoryWarning resets the flag.
		/// </summary>
		public static void ApplicationDidReceiveMemoryWarning() {
			Debug.LogWarning("Unity: ApplicationDidReceiveMemoryWarning");
            if (!memoryShortage) {
                memoryShortage = true;
                var dm = DownloadManager.Instance;

                var apps = (AppMain[])FindObjectsOfType(typeof(AppMain));
                foreach (var app in apps) {
                    app.ApplicationDidReceiveMemoryWarning();
                }
                dm.ClearKeepInMemory();
                dm.ClearUnused();
                // Materials are cleared only when no plan content is shown, that is with no
                // controller or in the None view.
                if (!MainController.exists || Instance.currentViewType == ViewType.None) {
                    MaterialDatabase.Clear();
                }
                // Stored so that WaitForAppEnded can wait for this unload before it reports
                // cleared.
                unloadAssetsOperation = Resources.UnloadUnusedAssets();
            }
		}

		/// <summary>
		/// Resets the shortage flag, including in DownloadManager, tells each AppMain, and hides
		/// the popup.
		/// </summary>
		public static void RevokeMemoryWarning() {
            memoryShortage = false;

            var apps = (AppMain[])FindObjectsOfType(typeof(AppMain));
			foreach (var app in apps) {
				app.RevokeMemoryWarning();
			}

            ShowMemoryWarning(false);
		}

        /// <summary>
        /// Hiding only deactivates the popup, so later calls to show it reuse the same instance.
        /// </summary>
        public static void ShowMemoryWarning(bool show, string message = null) {
            if(show) {
                // The prefab is loaded from Resources and instantiated only once.
                if(memoryWarningPopUp == null) {
                    var go = Instantiate((GameObject)Resources.Load("Prefabs/MemoryWarning"));
                    memoryWarningPopUp = go.GetComponent<PopUp>();
                }
                memoryWarningPopUp.gameObject.SetActive(true);
                memoryWarningPopUp.Reclaim();
                // A null or empty message leaves the popup's current text unchanged.
                if (!string.IsNullOrEmpty(message)) {
                    memoryWarningPopUp.SetMessage(message);
                }
                // Reading guiCanvas activates the canvas; moving the popup last puts it in front
                // of the other GUI elements.
                memoryWarningPopUp.transform.SetParent(guiCanvas.transform, false);
                memoryWarningPopUp.transform.SetAsLastSibling();
            } else if(memoryWarningPopUp != null) {
                memoryWarningPopUp.gameObject.SetActive(false);
            }
        }

        public void OnCameraPermissionGranted(string grantedString)
        {
            // Any non-empty string counts as granted; the result is only logged.
            bool granted = !string.IsNullOrEmpty(grantedString);
            Debug.LogWarningFormat("OnCameraPermissionGranted {0}", granted);
        }
    }
}
