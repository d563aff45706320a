using Zenderia.Planner;
using UnityEngine;

namespace Zenderia
{
    public abstract class ViewModelBase : IViewModel
    {
        protected ViewModelBase()
        {
        }

        #region IViewModel
        public event UnityEngine.Events.UnityAction changed;
        public event UnityEngine.Events.UnityAction removed;

        public ViewBase viewObject { get; protected set; }

        /// Remove self from native plan directly calling a ViewModel.Remove method
        /// might recreate old and remove new elements depending on the plan item implementation
        /// so if unsure whether this will work call PlannerInterface.RequestRemove
        /// which will guarantee to do the right thing as expected
        public virtual void RequestRemove() { Remove(); }


        /// <summary>
        /// Based on the selected view mode either an real 3d object or a 2d representation exits at all times
        /// By the default this is the 3d representation.
        /// </summary>
        public ViewBase view2d { get; protected set; }

        public virtual void Changed()
        {
            if (changed != null) changed();
        }

        public virtual void Remove()
        {
            if (removed != null) removed();
        }
        #endregion

        /// <summary>
        /// Always the currently active context, not necessarily the one the element was set up
        /// with, so unsubscribing may miss.
        /// </summary>
        public IContext context { get { return Context.active;  } }
    }
}
