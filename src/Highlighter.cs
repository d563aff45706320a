/*
 * Base for highlight effects. A static count shared by all instances tracks how many are active,
 * and somethingHighlighted is true while any is. Activate and Deactivate change the count only
 * when the state changes, so repeated calls leave it unchanged.
 */
using UnityEngine;

public abstract class Highlighter : MonoBehaviour
{
    protected bool _isActivated = false;


    static uint count = 0;

    public static bool somethingHighlighted
    {
        get
        {
            return count != 0;
        }
    }

    public bool isActivated
    {
        get
        {
            return _isActivated;
        }
        protected set
        {
            _isActivated = value;
        }
    }

    public virtual void Activate()
    {
        if (!isActivated)
        {
            count++;
            isActivated = true;
        }
    }

    public virtual void Deactivate()
    {
        // The count > 0 check keeps the unsigned count from wrapping below zero.
        if (count > 0 && isActivated)
        {
            count--;
            isActivated = false;
        }
    }

    public virtual void UpdateHighlighter() { }

    public virtual void UpdateSubHighlighter() { }

    protected virtual void OnDestroy()
    {
        // An object destroyed while active gives back its share of the count.
        if (isActivated && count > 0)
        {
            count--;
            isActivated = false;
        }
    }
}
