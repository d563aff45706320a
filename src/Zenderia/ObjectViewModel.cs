/*
 * Abstract base for object view models that keep their state in plain auto properties rather than
 * in a native element. Subclasses supply the view through CreateViewObject and DestroyViewObject.
 * Removal is signalled to listeners through the removed event, and context always resolves to the
 * shared Context.active.
 */
using UnityEngine;
using UnityEngine.Events;
using Rapi;
using Zenderia.Planner;

namespace Zenderia
{
    public abstract class ObjectViewModel
    {
        #region cons							
        protected ObjectViewModel()
        {
        }
        #endregion

        #region events							
        public event UnityAction changed;
        public event UnityAction removed;
        #endregion

        #region properties							
        public int configurationId
        {
            get;
            set;
        }

        public string id
        {
            get;
            protected set;
        }

        public IObjectView view
        {
            get;
            protected set;
        }

        public ObjectType objectType
        {
            get;
            protected set;
        }

        public Vector3 position
        {
            get;
            set;
        }

        public virtual float rotation
        {
            get;
            set;
        }

        public Color? color
        {
            get;
            protected set;
        }

        /// <summary>
        /// Any type other than Default counts as a wall section here, so a newly added ObjectType
        /// value would count as one too.
        /// </summary>
        public bool isWallSection
        {
            get
            {
                return objectType != ObjectType.Default;
            }
        }

        /// <summary>
        /// Rotation, scaling and both flips are fixed at false, so views built on this base offer
        /// none of those edits.
        /// </summary>
        public bool rotatable
        {
            get
            {
                return false;
            }
        }

        public bool isLocked
        {
            get;
            set;
        }

        public bool scalable
        {
            get
            {
                return false;
            }
        }

        public bool isFlipable
        {
            get
            {
                return false;
            }
        }

        public bool flipX
        {
            get
            {
                return false;
            }
        }

        public bool flipY
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region view							
        public abstract IObjectView CreateViewObject(IContext context, Transform parent = null, bool visible = true, bool interactive = true);

        public abstract void DestroyViewObject();
        #endregion

        #region operations						
        public void UpdateMeasurements()
        {
        }

        public void RequestInspector()
        {
        }

        public void RequestDuplicate()
        {
        }

        public void RequestFlip()
        {
        }

        /// <summary>
        /// Only raises the removed event; the deletion itself is left to its listeners. The null
        /// check skips the call when nobody is subscribed.
        /// </summary>
        public void RequestRemove()
        {
            if (removed != null)
            {
                removed();
            }
        }

        /// <summary>
        /// Offers only the inspector icon; subclasses can override this to add more.
        /// </summary>
        public virtual ObjectIconsMenu.ObjectIconFeature GetFeatures()
        {
            return ObjectIconsMenu.ObjectIconFeature.Inspector;
        }

        public void SetDimensions(Vector3 newDimensions, Zenderia.Planner.Anchor anchor)
        {
        }
        #endregion

        #region helpers							
        /// <summary>
        /// Every instance returns the same static Context.active, so switching the active context
        /// changes it for all object view models at once.
        /// </summary>
        public IContext context
        {
            get
            {
                return Context.active;
            }
        }
        #endregion
    }
}
