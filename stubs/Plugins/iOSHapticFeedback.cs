// Stand-in for the iOS haptic feedback plug-in: no device here, so Trigger prints one line.
using UnityEngine;

public class iOSHapticFeedback : MonoBehaviour
{
    public enum iOSFeedbackType
    {
        SelectionChange,
        ImpactLight,
        ImpactMedium,
        ImpactHeavy,
        Success,
        Warning,
        Failure
    }

    static iOSHapticFeedback instance;

    public static iOSHapticFeedback Instance => instance ? instance : instance = new GameObject("iOSHapticFeedback").AddComponent<iOSHapticFeedback>();

    public void Trigger(iOSFeedbackType feedbackType)
    {
        Debug.Log("iOSHapticFeedback.Trigger " + feedbackType);
    }
}
