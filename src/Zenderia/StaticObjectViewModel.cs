/*
 * A catalog-backed object that builds an ObjectView and then fills in its size and type once the
 * catalog item arrives. CreateViewObject requests the item from Rapi.Interface with this object as
 * the requester. OnCatalogItemLoaded or OnCatalogItemLoadError is the answer. Until an item has
 * set them, dimensions read as Constants.defaultDimensions.
 */
using System;
using UnityEngine;
using Zenderia.Planner;
using Rapi;

namespace Zenderia
{
    public class StaticObjectViewModel : ObjectViewModel, IObjectViewModel, ICatalogItemRequester
    {
        private CatalogItem catalogItem;
        private ObjectViewStatic objectViewStatic;


        /// <summary>
        /// Get position for a object symbol above the original position
        /// </summary>
        /// <returns>Newly calculated position</returns>
        public virtual Vector3 GetGizmoPosition()
        {
            // Raises the position by the object's height in dimensions.y and keeps x and z.
            // Example: position (1,0,2) with dimensions (0.5,0.8,0.5) gives (1,0.8,2).
            Vector3 p = position;
            return new Vector3(p.x, p.y + dimensions.y, p.z);
        }


        #region constructors
        public StaticObjectViewModel(string itemId)
        {
            this.id = itemId;
            this.dimensions = Constants.defaultDimensions;
        }

        public StaticObjectViewModel(ItemParameter item)
            : base()
        {
            this.id = item.id;
            this.dimensions = this.dimensions;
            this.color = item.color;
        }

        #endregion

        #region Rotation property

        public override float rotation
        {
            get { return base.rotation; }
            set
            {
                base.rotation = value;
            }
        }
        #endregion

        public override IObjectView CreateViewObject(IContext context, Transform parent = null, bool visible = true, bool interactive = true)
        {
            var go = new GameObject();
            var obj = go.AddComponent<ObjectView>();
            // view is set before Init and before the catalog request, so a load callback that
            // arrives during RequestCatalogItem already finds it.
            view = obj;
            obj.Init(this, context, null, parent, visible, interactive);
            objectViewStatic = obj.GetStaticView();

            Rapi.Interface.RequestCatalogItem(this, this.id);
            return obj;
        }

        public override void DestroyViewObject()
        {
            (this.view as ObjectView).OnRemove();
            this.view = null;
        }

        /// <summary>
        /// The cast to UnityEngine.Object uses Unity's null check, so a missing or destroyed view
        /// is skipped.
        /// </summary>
        protected virtual void OnLoadingError()
        {
            if (view as UnityEngine.Object != null)
            {
                view.OnLoadingError();
            }
        }

        public void OnCatalogItemLoaded(CatalogItem catalogItem)
        {
            this.catalogItem = catalogItem;
            Vector3 dims = catalogItem.dimensions;
            dims.DimensionModelToView();
            dimensions = dims;

            ObjectType objType = catalogItem.objectTypeEnum;
            // A type that differs from the catalog's is logged, but the catalog's type then
            // overwrites it.
            if (objectType != objType)
                Debug.LogErrorFormat("plan object ({0}): type mismatch {1}!={2}", catalogItem.id, objectType.ToString(), objType.ToString());
            objectType = objType;

            if (view as UnityEngine.Object != null)
            {
                view.UpdateDimensions(dims);
            }
        }

        public void OnCatalogItemLoadError()
        {
            Debug.LogError("Loading CatalogItem failed!");
            OnLoadingError();
        }

        #region configurable
        /// <summary>
        /// Static objects never report being configurable, and the loaded-flag setter discards its
        /// value.
        /// </summary>
        public bool isConfigurable
        {
            get { return false; }
        }

        public bool isConfigurationLoaded
        {
            get { return false; }
            set { }
        }
        #endregion

        /// <summary>
        /// Null until something assigns dimensions; until then the getter returns the default.
        /// </summary>
        private Nullable<Vector3> _dimensions;
        public Vector3 dimensions
        {
            get { return _dimensions.HasValue ? _dimensions.Value : Constants.defaultDimensions; }
            set { _dimensions = value; }
        }
    }
}
