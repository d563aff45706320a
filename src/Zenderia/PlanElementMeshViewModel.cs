/*
 * Adds a meshChanged event to a native-backed plan element. MeshChanged raises it, and subclasses
 * can extend that by overriding.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using Rapi;
using Zenderia.Planner;

namespace Zenderia
{
    public abstract class PlanElementMeshViewModel : PlanElementViewModel
    {
        #region cons					
        public PlanElementMeshViewModel(IntPtr nativeReference, PlanViewModel planViewModel) : base(nativeReference, planViewModel)
        {
        }
        #endregion

        #region events					
        public event UnityAction meshChanged;

        /// <summary>
        /// With no subscribers the event is null, so this check prevents a NullReferenceException.
        /// </summary>
        public virtual void MeshChanged()
        {
            if (meshChanged != null)
            {
                meshChanged();
            }
        }
        #endregion
    }
}
