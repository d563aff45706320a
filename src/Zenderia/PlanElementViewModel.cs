/*
 * Base for view models of native plan elements. It keeps the owning PlanViewModel and reads
 * validity and lock state from the planner on each access. Remove and inspector requests are
 * forwarded to PlannerInterface, and each subclass must implement InitViews to build its views.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using Rapi;
using Zenderia.Planner;

namespace Zenderia
{
    public abstract class PlanElementViewModel : NativeViewModel
    {
        #region cons							
        public PlanElementViewModel(IntPtr nativeReference, PlanViewModel planViewModel) : base(nativeReference)
        {
            this.planViewModel = planViewModel;
        }
        #endregion

        #region get/set							
        protected PlanViewModel planViewModel
        {
            get;
            private set;
        }

        public bool isValid
        {
            get
            {
                return PlannerInterface.getPlanElementIsValid(nativeReference);
            }
        }

        public bool isLocked
        {
            get
            {
                return PlannerInterface.getPlanElementIsLocked(nativeReference);
            }
        }
        #endregion

        #region lifecycle						

        /// <summary>
        /// initialize the views of this viewmodel.
        /// </summary>
        /// <param name="context">the context this viewmodel can assume to work in.</param>
        public abstract void InitViews(IContext context);
        #endregion

        #region requests						
        /// <summary>
        /// Only asks the native planner to delete the element; the view model's own cleanup is not
        /// done here.
        /// </summary>
        override public void RequestRemove()
		{
			Zenderia.Planner.PlannerInterface.removeElement(nativeReference);
		}

        public virtual void RequestInspector()
        {
            Zenderia.Planner.PlannerInterface.RequestInspector(this);
        }
        #endregion
    }
}
