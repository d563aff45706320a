/*
 * Draws a dimension line between two world points as a screen-space UI element and labels it with
 * their world distance. Each LateUpdate projects both points through the main camera, then places
 * and rotates the element at their midpoint. It rebuilds size and label only when the on-screen
 * length has changed enough or a dirty flag is set. Callers set startPoint and endPoint, then call
 * UpdateMeasurements to refresh the world length. Init, UnitChanged and a changed length set the
 * dirty flag, so the next update reformats the text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenderia.Planner;

/// <summary>
/// Measurement is responsible to update and show measurements for the 3D view measurement.
/// </summary>
public class Measurement : MonoBehaviour
{
    /// <summary>
    /// The measurement actual value.
    /// </summary>
    [SerializeField]
    private Text measurementText;

    /// <summary>
    /// The measurement text wrapper.
    /// </summary>
    [SerializeField]
    private LayoutElement measurementTextPanel;
    /// <summary>
    /// The measurement canvas group.
    /// </summary>
    [SerializeField]
    private CanvasGroup measurementCanvasGroup;

    /// <summary>
    /// The width line.
    /// </summary>
    [SerializeField]
    private RectTransform widthLine;

    /// <summary>
    /// The left line.
    /// </summary>
    [SerializeField]
    private RectTransform leftLine;

    /// <summary>
    /// The right line.
    /// </summary>
    [SerializeField]
    private RectTransform rightLine;

    /// <summary>
    /// The left arrow.
    /// </summary>
    [SerializeField]
    private RectTransform leftArrow;

    /// <summary>
    /// The right arrow.
    /// </summary>
    [SerializeField]
    private RectTransform rightArrow;

    public const string MEASUREMENT_PREFAB_PATH = "Prefabs/Measurement";

    /// <summary>
    /// Holds the squared screen length from the last rebuild, not a plain length.
    /// </summary>
    private float oldLength = 0;

    public Vector3 startPoint;

    public Vector3 endPoint;

    /// <summary>
    /// World distance between the end points, refreshed only by UpdateMeasurements.
    /// </summary>
    private float realLength;

    RectTransform rectTransform;

    Camera cameraRef;

    /// <summary>
    /// Forces the next UpdateMeasurement to rebuild size and text even when the screen length
    /// barely moved.
    /// </summary>
    bool dirty = false;


    private const int LABEL_PADDING = 6;
    private const int MEASUREMENT_PADDING = 10;
    private const int PIXELS_PER_CHAR = 10;
    private const int MEASUREMENT_MIN_OFFSET = 12;
    private const int MEASUREMENT_MAX_OFFSET = 25;

    /// <summary>
    /// Compared with the change in squared screen length, not a squared change: growing from 100 to
    /// 101 pixels changes it by 201, which passes.
    /// </summary>
    private const int UPDATE_THRESHOLD_SQUARED = 25;

    /// <summary>
    /// -1 means the height is derived from the length; any value of 0 or more is used as the height
    /// directly.
    /// </summary>
    public int customOffset = -1;

    void Awake()
    {
        rectTransform = this.transform as RectTransform;
        cameraRef = MainCamera.Instance.camera;

        // Positions are scaled by guiScaleInverse to go from screen pixels to canvas units, so
        // these thicknesses equal one screen pixel.
        widthLine.sizeDelta = new Vector2(0, Zenderia.MainController.guiScaleInverse);
        leftLine.sizeDelta = new Vector2(Zenderia.MainController.guiScaleInverse, 0);
        rightLine.sizeDelta = new Vector2(Zenderia.MainController.guiScaleInverse, 0);
    }

    private void SetVisible(bool isVisible)
    {
        // Hides through alpha, so the object stays active and LateUpdate keeps running.
        measurementCanvasGroup.alpha = isVisible ? 1 : 0;
    }

    void LateUpdate()
    {
        UpdateMeasurement();
    }

    private void UpdateMeasurement()
    {
        // get 2d positions of measurement
        Vector2 start2D = cameraRef.WorldToScreenPoint(startPoint);
        Vector2 end2D = cameraRef.WorldToScreenPoint(endPoint);

        // calc squared distance
        float deltaSquared = (end2D - start2D).sqrMagnitude;
        
        // calculate middle point between
        Vector2 middle = Vector3.Lerp(start2D, end2D, 0.5f);
        rectTransform.anchoredPosition = middle * Zenderia.MainController.guiScaleInverse;

        // calculate angle two points
        float angle = LinearAlgebraUtils.FullAngle(start2D, end2D);
        rectTransform.localEulerAngles = new Vector3(0, 0, angle);
        // For angles in [90, 270) the line points leftwards, so the text is turned 180° to stay
        // upright.
        if (angle >= 90 && angle < 270)
        {
            measurementText.transform.localEulerAngles = new Vector3(0, 0, 180);
        }
        else
        {
            measurementText.transform.localEulerAngles = new Vector3(0, 0, 0);
        }

        if (Math.Abs(oldLength - deltaSquared) > UPDATE_THRESHOLD_SQUARED || dirty)
        {
            // get actual distance and adapt dimensions respectively
            float distance = Mathf.Sqrt(deltaSquared) * Zenderia.MainController.guiScaleInverse;

            float offset = 0;

            if (customOffset > -1)
            {
                offset = customOffset;
            }
            else
            {
                // Height grows with length and is held between 12 and 25: a length of 130 gives 12
                // + 10 = 22, and a length of 260 gives 32, clamped to 25.
                offset = MEASUREMENT_MIN_OFFSET + distance / 13f;
                offset = Mathf.Clamp(offset, MEASUREMENT_MIN_OFFSET, MEASUREMENT_MAX_OFFSET);
            }

            rectTransform.sizeDelta = new Vector2(distance, offset);

            // Number of characters that fit after padding, at 10 pixels each; the cast truncates
            // before the integer division, so a length of 100 gives (100 - 16) / 10 = 8, and
            // anything under 26 gives 0, which hides the label.
            int maxSize = (int)(distance - LABEL_PADDING - MEASUREMENT_PADDING) / PIXELS_PER_CHAR;

            if (_ignoreMaxCharCount == false && maxSize <= 0)
            {
                SetVisible(false);
            }
            else
            {
                // realLength is multiplied by 1000 before formatting in the planner's current
                // unit.
                string text = getFormattedLength(1000 * realLength, Zenderia.MainController.plannerSettings.unit, maxSize);
                if (_ignoreMaxCharCount || text.Length <= maxSize)
                {
                    SetVisible(true);

                    measurementText.text = text;
                    // The label panel is sized to the text's rendered width plus padding.
                    measurementTextPanel.preferredWidth = measurementText.preferredWidth * measurementText.transform.localScale.x + LABEL_PADDING;

                }
                else
                {
                    SetVisible(false);
                }
            }



            // Stored only after a rebuild, so small changes add up until they pass the threshold.
            oldLength = deltaSquared;

            dirty = false;

        }
    }


    public void Init()
    {
        dirty = true;
        // Sets dirty first so this call rebuilds at once rather than waiting for a large enough
        // move.
        UpdateMeasurement();
    }

    public void UpdateMeasurements()
    {
        // Inactive measurements keep their old length; a later change is caught on the next call
        // made while active.
        if (gameObject.activeSelf)
        {
            float tmpLength = (startPoint - endPoint).magnitude;
            if (realLength != tmpLength)
            {
                dirty = true;
            }

            realLength = tmpLength;
        }

    }

    public void OnRemove()
    {
        GameObject.Destroy(this.gameObject);
    }

    private string getFormattedLength(float length, Unit unit, int reqMaxSize)
    {
        return PlannerInterface.formatMMValueToUnitString(length, unit, UnitFormatType.Short);
    }

    public void UnitChanged()
    {
        dirty = true;
    }

    public void ShowMeasurementsChanged(bool showMeasurements)
    {
        // Deactivating the object stops LateUpdate and makes UpdateMeasurements skip its work.
        this.gameObject.SetActive(showMeasurements);
    }

    public bool showSideLines { set {
            if (value)
            {
                leftLine.gameObject.SetActive(true);
                rightLine.gameObject.SetActive(true);
            }
            else
            {
                leftLine.gameObject.SetActive(false);
                rightLine.gameObject.SetActive(false);
            }
        }
    }

    public bool showArrows
    {
        set
        {
            if (value)
            {
                leftArrow.gameObject.SetActive(true);
                rightArrow.gameObject.SetActive(true);
            }
            else
            {
                leftArrow.gameObject.SetActive(false);
                rightArrow.gameObject.SetActive(false);
            }
        }
    }

    private bool _ignoreMaxCharCount = false;
    public bool ignoreMaxCharCount
    {
        get { return _ignoreMaxCharCount; }
        set { _ignoreMaxCharCount = value; }
    }
}
