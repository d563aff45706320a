using UnityEngine;
using UnityEngine.UI;
using Zenderia;

/// <summary>
/// The screen mesh menu.
/// </summary>
public class ObjectIconsMenu : MonoBehaviour
{
    /// <summary>
    /// Powers of two so features combine with | and are tested with &amp;.
    /// </summary>
    public enum ObjectIconFeature : int
    {
        None = 0,
        Inspector = 1,
        Duplicate = 2,
        Flip = 4,
        Delete = 8,
        Configure = 16,
        Catalog = 32,
        Replace = 64,
        Curtains = 128,
    };

    /// <summary>
    /// The horizontal spacing between action buttons.
    /// </summary>
    private const int BUTTON_OFFSET_X = 5;

    /// <summary>
    /// The inspector button.
    /// </summary>
    [SerializeField]
	private	RectTransform inspectorButton;

    /// <summary>
    /// The duplicate button.
    /// </summary>
    [SerializeField]
	private	RectTransform duplicateButton;

    /// <summary>
    /// The flip button.
    /// </summary>
    [SerializeField]
	private RectTransform flipButton;

    /// <summary>
    /// The delete button.
    /// </summary>
    [SerializeField]
	private	RectTransform deleteButton;

    /// <summary>
    /// The configure button.
    /// </summary>
    [SerializeField]
    private RectTransform configureButton;

    /// <summary>
    /// The catalog button.
    /// </summary>
    [SerializeField]
    private RectTransform catalogButton;

    private IObjectIconsUser user;

    private Vector2 clickPosition;

    public void Init(Transform uiParent)
    {
        // false keeps the local layout values instead of preserving the world position under the
        // new parent.
        this.transform.SetParent(uiParent, false);
    }

    /// <summary>
    /// Sets the menu user.
    /// </summary>
    /// <param name="user">User.</param>
    public void SetUser(IObjectIconsUser user)
    {
        // The previous user no longer calls back.
        if (userExists)
        {
            this.user.removed -= OnUserDeleted;
            this.user.changed -= OnUserChanged;
        }
        this.user = user;
        // A null or destroyed user is stored but not subscribed to, and the buttons keep their
        // previous layout.
        if (userExists)
        {
            user.removed += OnUserDeleted;
            user.changed += OnUserChanged;
            UpdateObjectIconFeatures();
        }
    }

    /// <summary>
    /// Activate or deactivate this instance.
    /// </summary>
    /// <param name="active">If set to <c>true</c>.</param>
    public void SetActive(bool active)
    {
        this.gameObject.SetActive(active);
    }

	/// <summary>
	/// Sets the click position.
	/// </summary>
	/// <param name="clickPos">Click position.</param>
	public void SetClickPosition(Vector2 clickPos)
	{
        // Stored in canvas units; used whenever the user gives no position of its own.
        clickPosition = clickPos * MainController.guiScaleInverse;
	}

    private void UpdateObjectIconFeatures()
    {
        ObjectIconFeature features = user.GetFeatures();
        // Buttons are packed left to right from x = 22 in this fixed order, not enum order; after
        // a 30-wide button the next sits at 57.
        float nextX = 22f;

        bool hasInspector = (features & ObjectIconFeature.Inspector) != 0;
        // A button without its feature is hidden and takes no space.
        inspectorButton.gameObject.SetActive(hasInspector);
        if (hasInspector)
        {
            inspectorButton.anchoredPosition = new Vector2(nextX, 0f);
            nextX += inspectorButton.sizeDelta.x + BUTTON_OFFSET_X;
        }

        bool hasConfigure = (features & ObjectIconFeature.Configure) != 0;
        configureButton.gameObject.SetActive(hasConfigure);
        if (hasConfigure)
        {
            configureButton.anchoredPosition = new Vector2(nextX, 0f);
            nextX += configureButton.sizeDelta.x + BUTTON_OFFSET_X;
        }

        bool hasDuplicate = (features & ObjectIconFeature.Duplicate) != 0;
        duplicateButton.gameObject.SetActive(hasDuplicate);
        if (hasDuplicate)
        {
            duplicateButton.anchoredPosition = new Vector2(nextX, 0f);
            nextX += duplicateButton.sizeDelta.x + BUTTON_OFFSET_X;
        }

        bool hasFlip = (features & ObjectIconFeature.Flip) != 0;
        flipButton.gameObject.SetActive(hasFlip);
        if (hasFlip)
        {
            flipButton.anchoredPosition = new Vector2(nextX, 0f);
            nextX += flipButton.sizeDelta.x + BUTTON_OFFSET_X;
        }

        bool hasDelete = (features & ObjectIconFeature.Delete) != 0;
        deleteButton.gameObject.SetActive(hasDelete);
        if (hasDelete)
        {
            deleteButton.anchoredPosition = new Vector2(nextX, 0f);
            nextX += deleteButton.sizeDelta.x + BUTTON_OFFSET_X;
        }

        bool hasCatalog = (features & ObjectIconFeature.Catalog) != 0;
        catalogButton.gameObject.SetActive(hasCatalog);
        if (hasCatalog)
        {
            catalogButton.anchoredPosition = new Vector2(nextX, 0f);
            nextX += catalogButton.sizeDelta.x + BUTTON_OFFSET_X;
        }
    }

    private void OnUserChanged()
    {
        UpdateObjectIconFeatures();
    }

    private void OnUserDeleted()
    {
        // Both handlers are removed so a removed user stops calling back; the menu hides either
        // way.
        if (userExists)
        {
            user.changed -= OnUserChanged;
            user.removed -= OnUserDeleted;
        }
        SetActive(false);
    }

    private bool userExists
    {
        get
        {
            // The cast brings in Unity's equality, so a destroyed component counts as gone; a user
            // that is not a Unity object also counts as gone.
            return (user as UnityEngine.Object) != null;
        }
    }

    /// <summary>
    /// Update position if necessary.
    /// </summary>
    void LateUpdate()
    {
        if (userExists)
        {
            // The user's own position wins; otherwise the menu stays at the last click.
            var position = user.objectIconsPosition;
            (this.transform as RectTransform).anchoredPosition = position.HasValue ? position.Value : clickPosition;
        }
    }

    /// <summary>
    /// Raises the info event.
    /// </summary>
    public void OnInfo()
	{
        // A feature bit alone is not enough: the action runs only if the user also implements the
        // matching interface.
        if (userExists && user is IInspectable)
        {
            (user as IInspectable).RequestInspector();
        }
	}

	/// <summary>
	/// Raises the copy event.
	/// </summary>
	public void OnDuplicate()
	{
        if (userExists && user is IDuplicateable)
        {
            (user as IDuplicateable).RequestDuplicate();
		}
	}

	/// <summary>
	/// Raises the delete event.
	/// </summary>
	public void OnDelete()
	{
        // The menu hides even when there is no user to remove.
        if (userExists)
        {
            user.RequestRemove();
        }
        SetActive(false);
	}

    /// <summary>
    /// Raises the flip event.
    /// </summary>
    public void OnFlip()
    {
        if (userExists && user is IFlipable)
        {
            (user as IFlipable).RequestFlip();
        }
    }

    /// <summary>
    /// Raises the configure event.
    /// </summary>
    public void OnConfigure()
    {
        if (userExists && user is IConfigurable)
        {
            (user as IConfigurable).RequestConfigure();
        }
    }

    /// <summary>
    /// Raises the catalog event.
    /// </summary>
    public void OnCatalog()
    {
        if (userExists && user is IOpenConstructionCatalog)
        {
            (user as IOpenConstructionCatalog).RequestOpenConstructionCatalog();
        }
    }
}
