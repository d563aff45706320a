/*
 * Links a plan object to a configurator entry. The view model keeps a configuration id and
 * registers itself with ConfiguratorInterface to receive load callbacks, which it passes on to the
 * configurable part of its ObjectView. CreateViewObject builds the view that the forwarding
 * members depend on, and DestroyViewObject tears it down. Size and load state are read from
 * ConfiguratorInterface by id.
 */
using Zenderia.Configurator;
using UnityEngine;

namespace Zenderia
{
    public class ConfigurableObjectViewModel : ObjectViewModel, IObjectViewModel, IConfigurationViewModel
    {
        private ObjectView _objectView;

        /// <summary>
        /// -1 marks an object that has no configuration id yet; OnPlanObjectCreated checks for it
        /// to decide whether to register.
        /// </summary>
        public ConfigurableObjectViewModel() : base()
        {
            configurationId = -1;
        }

        public ConfigurableObjectViewModel(int configurationId) : base()
        {
            this.configurationId = configurationId;
            ConfiguratorInterface.RegisterComponentPlanObject(this);
        }

        public override IObjectView CreateViewObject(IContext context, Transform parent = null, bool visible = true, bool interactive = true)
        {
            // The new ObjectView goes into both the private field and the base view field, so base
            // members and objectView/viewConfigurable share one instance.
            GameObject go = new GameObject();
            _objectView = go.AddComponent<ObjectView>();
            view = _objectView;
            _objectView.Init(this, context, null, parent, visible, interactive);

            return _objectView;
        }

        public override void DestroyViewObject()
        {
            _objectView.OnRemove();
            _objectView = null;

            view = null;
        }

        public void OnComponentLoaded(int objectId, int rootComponentId)
        {
            // A callback that arrives before CreateViewObject or after DestroyViewObject is
            // dropped, because objectView is then null.
            if (objectView != null)
            {
                viewConfigurable.OnConfigurationLoaded();
            }
        }

        public void OnComponentLoadingError()
        {
            if (objectView != null)
            {
                view.OnLoadingError();
            }
        }

        public void OnPlanObjectCreated(int objectId)
        {
            // Registration happens only when the old id was negative. new() followed by
            // OnPlanObjectCreated(42) registers once, with id 42. new(7) has already registered in
            // its constructor, so OnPlanObjectCreated(42) only changes the id.
            bool registerConfigurationLoadCallbacks = (configurationId < 0);

            configurationId = objectId;

            if(registerConfigurationLoadCallbacks)
                ConfiguratorInterface.RegisterComponentPlanObject(this);
        }

        public bool isConfigurable {
            get { return true; }
        }

        public bool isConfigurationLoaded {
            get {
                return ConfiguratorInterface.getPlanObjectIdConfigurationLoaded(this.configurationId);
            }
        }

        public Vector3 dimensions {
            get {
                Vector3 dimensions;
                // Falls back to Constants.defaultDimensions when the lookup fails or returns the
                // zero vector (sqrMagnitude 0).
                if (ConfiguratorInterface.GetConfigurablePlanObjectDimensions(configurationId, out dimensions) && dimensions.sqrMagnitude > 0.0f)
                    return dimensions;
                return Constants.defaultDimensions;
            }
        }

        public override ObjectIconsMenu.ObjectIconFeature GetFeatures()
        {
            return base.GetFeatures() | ObjectIconsMenu.ObjectIconFeature.Configure;
        }

        public virtual Vector3 GetGizmoPosition()
        {
            var p = position;

            // Raises the position by the object's height: position (1,0,2) with dimensions.y 0.8
            // gives (1,0.8,2).
            return new Vector3(p.x, p.y + dimensions.y, p.z);
        }

        public void ConfigurableObjectUpdated()
        {
        }

        public void ConfigurationUpdated()
        {
            viewConfigurable.ConfigurationUpdated();
        }

        public void ConstructionDone()
        {
            viewConfigurable.ConstructionDone();
        }

        public Transform transform {
            // Needs a created view, since objectView is null before CreateViewObject.
            get { return objectView.transform; }
        }

        public ObjectView objectView
        {
            get { return _objectView; }
        }

        public ObjectViewConfigurable viewConfigurable {
            // Null while no view exists, so ConfigurationUpdated and ConstructionDone need a
            // created view.
            get { return objectView != null ? objectView.GetConfigurable() : null; }
        }
    }
}
