/*
 * Shows a plan image as a sprite lying flat in the floor plane, with a trigger box collider used
 * for selection and dragging. Init must run before Load, because the load callback writes into the
 * sprite created there. Load either decodes an inline base64 image at once or fetches the URL
 * asynchronously. A first-time base64 image is centred in the current view and scaled to fit;
 * other images take their scale from the view model. A failed load places a MissingObject, and its
 * presence keeps the collider enabled so the placeholder can still be selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenderia {
public class ImageView : PlanElementView, IPlanImageView, ISelectable, IObjectIconsUser, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
    public IPlanImageViewModel viewModel { get; private set; }
    private string base64String = null;
    private GameObject spriteGameObject;
    private SpriteRenderer sprite;
	private RectTransform rt;
    protected BoxCollider boxCollider;
    protected MissingObject missingBox;

    private Vector3 dragDiff;
    private ImageAsset asset;

	public override bool interactive {
		set {
			base.interactive = value;
			SetInteraction();
		}
	}

    private bool loadingErrorOccured { get { return missingBox != null; } }

	public void SetViewModel(ImageViewModel viewModel) {
        SetViewModelInterface(viewModel);
        this.viewModel = viewModel;
	}

	private void UpdateTransform() {
        // The first transform update after a successful load records the scaled size once; the
        // initialized flag stops it from being recomputed. Original size maps X to X and Y to Z.
        if (viewModel.isLoaded && !viewModel.initialized) {
            viewModel.initialized = true;
            float sizeX = viewModel.originalSize.x * viewModel.scale.x;
            float sizeZ = viewModel.originalSize.y * viewModel.scale.z;
            viewModel.size = new Vector3(sizeX, 1, sizeZ);
        } 

        gameObject.transform.localScale = viewModel.scale;
        gameObject.transform.localPosition = viewModel.position;
        gameObject.transform.localEulerAngles = viewModel.rotation;
    }

    protected override void UpdateView() {
        UpdateTransform();

        // The collider uses the unscaled original size, since the transform's scale is applied on
        // top.
        var boxDimensions = new Vector3(viewModel.originalSize.x, 1, viewModel.originalSize.y);
        UpdateBoxCollider(boxDimensions);
    }

    public void Init(Transform parent, string base64Image) {
        base64String = base64Image;

        transform.parent = parent;

        UpdateView();

        spriteGameObject = new GameObject();
        spriteGameObject.transform.SetParent(transform, false);
        // The 90° turn about X lays the sprite into the XZ plane.
        spriteGameObject.transform.localEulerAngles = new Vector3(90, 0, 0);
        sprite = spriteGameObject.AddComponent<SpriteRenderer>();
        gameObject.layer = Layer.Gizmo;
    }

    private void SetInteraction() {
        bool select = interactive && planView.editable;
        // A collider is needed for selection, or for the missing-image placeholder even when
        // selection is off.
        bool collider = select || loadingErrorOccured;
        if (collider) {
            EnsureBoxCollider();
        }
        EnableSelectGesture(select);
        // The collider is resized only after loading, because originalSize is unknown before.
        if (boxCollider != null && viewModel != null && viewModel.isLoaded) {
            var boxDimensions = new Vector3(viewModel.originalSize.x, 1, viewModel.originalSize.y);
            UpdateBoxCollider(boxDimensions);
        }
    }

    private void EnsureBoxCollider() {
        if (boxCollider == null) {
            boxCollider = gameObject.AddComponent<BoxCollider>();
        }
    }

    protected virtual void UpdateBoxCollider(Vector3 dimensions) {
        if (boxCollider) {
            // The collider is enabled only while visible and interactive, or while a loading error
            // is shown. Its centre sits at half its height.
            boxCollider.enabled = _visible && (_interactive || loadingErrorOccured);
            boxCollider.size = dimensions;
            boxCollider.center = new Vector3(0, dimensions.y / 2, 0);
            boxCollider.isTrigger = true;
        }
    }

    private void EnableSelectGesture(bool enable = true) {
        Selectable selectable = gameObject.GetComponent<Selectable>();
        // An existing Selectable is toggled; a new one is added only when enabling.
        if (selectable != null) {
            selectable.enabled = enable;
        } else if (enable) {
            selectable = gameObject.AddComponent<Selectable>();
            selectable.target = this;
        }
    }

    public void Load() {
        string imageUrl = viewModel.imageUrl;

        asset = new ImageAsset();
        // The base64 path completes synchronously. LoadImage resizes the 1×1 placeholder texture
        // to the decoded image.
        if (base64String != null && base64String.Length > 0) {
            byte[] bytes = System.Convert.FromBase64String(base64String);
            var tex = new Texture2D(1, 1);
            tex.LoadImage(bytes);
            asset.OnDone(tex);
            ImageAssetLoadComplete(asset, true);
        } else {
            // The handler is subscribed before Load starts, so a completion raised during Load is
            // not missed.
            asset.onImageLoaded += ImageAssetLoadComplete;
            asset.Load(imageUrl, true);
        }
    }

    public void ImageAssetLoadComplete(ImageAsset asset, bool success) {
        // The handler unsubscribes first, so each load reports at most once.
        asset.onImageLoaded -= ImageAssetLoadComplete;
        if (success) {
            sprite.sprite = asset.loadedSprite;
            // Pixel dimensions are multiplied by 0.001, so a 2000-pixel side becomes 2 units.
            viewModel.originalSize = asset.dimensions * 0.001f;
            viewModel.isLoaded = true;
            if (base64String != null && base64String.Length > 0) {
                // Clearing the string makes this fit-to-view step happen only for the first load
                // of an inline image.
                base64String = null;
                float margin = 0.1f;
                Vector2 viewportPoint1 = new Vector2(margin, 1 - margin);
                Vector2 viewportPoint2 = new Vector2(1 - margin, 1 - margin);
                Vector2 viewportPoint3 = new Vector2(1 - margin, margin);
                Vector2 viewportPoint4 = new Vector2(0.5f, 0.5f);
                Vector3 point1 = MainCamera.Instance.camera.ViewportPointToRay(viewportPoint1).origin;
                Vector3 point2 = MainCamera.Instance.camera.ViewportPointToRay(viewportPoint2).origin;
                Vector3 point3 = MainCamera.Instance.camera.ViewportPointToRay(viewportPoint3).origin;
                Vector3 center = MainCamera.Instance.camera.ViewportPointToRay(viewportPoint4).origin;
                center.y = 0;   /* always fix the Y axis at Y = 0  */
                
                viewModel.position = center;

                // first spans 80% of the viewport width in X and second spans 80% of its height in
                // Z. The smaller ratio keeps the image uniform and inside both. A visible area of
                // 8×6 and an image of 4×2 give factors 2 and 3, so the scale is 2 and the image is
                // 8×4.
                Vector3 first = point2 - point1;
                Vector3 second = point2 - point3;
                float scaleFactorZ = second.z / viewModel.originalSize.y;
                float scaleFactorX = first.x / viewModel.originalSize.x;
                float minScaleFactor = scaleFactorZ;
                if (scaleFactorX < scaleFactorZ) {
                    minScaleFactor = scaleFactorX;
                }
                viewModel.scale = new Vector3(minScaleFactor, 1, minScaleFactor);
            } else {
                viewModel.scale = viewModel.size;
            }
            UpdateTransform();
            SetInteraction();
        }
        else {
            PlaceMissingBox();
        }
    }

    public override void OnRemove() {
		base.OnRemove();
        // A load still under way must not reach the removed view.
        asset.onImageLoaded -= ImageAssetLoadComplete;
        if (spriteGameObject != null) {
            Destroy(spriteGameObject);
        }
        Destroy(gameObject);
    }

    protected void PlaceMissingBox() {
        // The placeholder uses the view model's default size and is parented to this view, so it
        // moves with it.
        missingBox = MissingObject.CreateMissingObject(Vector3.zero, Quaternion.identity, viewModel.defaultSize, transform);
        missingBox.SetVisibility(visible, false);
        SetInteraction();
    }

    public void OnPointerClick(PointerEventData eventData) {
        SelectionManager.RequestSelection(selectable);
    }

    public void OnBeginDrag(PointerEventData eventData) {
        if (interactive) {
            var pointerWorldPosition = MainCamera.Instance.camera.ScreenToWorldPoint(eventData.position);
            // The pointer-to-image offset is stored so the image doesn't jump to the pointer while
            // dragging.
            dragDiff = viewModel.position - pointerWorldPosition;
            MainController.currentAppMain.OnPlanElementDragStart();
        }
    }

    public void OnDrag(PointerEventData eventData) {
        if (interactive) {
            var pointerWorldPosition = MainCamera.Instance.camera.ScreenToWorldPoint(eventData.position);
            viewModel.position = pointerWorldPosition + dragDiff;
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (interactive) {
            MainController.currentAppMain.OnPlanElementDragEnd();
        }
    }

    /// <summary>
    /// The icon menu is anchored at the image's screen position in GUI units.
    /// </summary>
    public Vector2? objectIconsPosition { get { return MainCamera.Instance.GetScreenPosition(transform.position) * MainController.guiScaleInverse; } }

    public ObjectIconsMenu.ObjectIconFeature GetFeatures() {
        return ObjectIconsMenu.ObjectIconFeature.None;
    }

    public override void RequestInspector() {
    }
}


} // namespace Zenderia
