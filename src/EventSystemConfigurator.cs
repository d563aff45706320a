/*
 * Copies the input module's repeat delay into a static field and scales the drag threshold for
 * screen density once. Update retries every frame until the event system has a current input
 * module, then the component destroys itself. Until then, the static repeatDelay keeps its 0.5
 * default.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventSystem))]
public class EventSystemConfigurator : MonoBehaviour
{
    public static float repeatDelay = 0.5f;

    private void Update()
    {
        ConfigureEventSystem();
    }

    private void ConfigureEventSystem()
    {
        EventSystem eventSystem = GetComponent<EventSystem>();
        if (eventSystem != null)
        {
            StandaloneInputModule inputModule = (StandaloneInputModule)eventSystem.currentInputModule;
            if (inputModule != null)
            {
                // Scales the drag threshold by dpi over 90, once, e.g. 10 px at 180 dpi becomes
                // 20 px.
                if (Screen.dpi >= 70)
                {
                    eventSystem.pixelDragThreshold = Mathf.FloorToInt(eventSystem.pixelDragThreshold * Screen.dpi / 90f);
                }
                repeatDelay = inputModule.repeatDelay;
                // Only the component is removed; the EventSystem and its new threshold stay.
                Destroy(this);
            }
        }
    }
}
