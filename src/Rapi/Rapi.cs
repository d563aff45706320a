/*
 * Callback shapes for loading catalog items, materials, textures and components, with success and
 * error delegates and interfaces paired. Also holds serializable wrappers holding a single item or
 * configuration, and enums for the kind of detail or object.
 */
using System;
using UnityEngine.Events;
using Zenderia;
using Zenderia.Model;
using Zenderia.Configurator;
using DownLord;

namespace Rapi
{
    // delegates
    public delegate void CatalogItemResult(CatalogItem catalogItem);

    public delegate void LoadMaterialDelegate (String materialId, Shading material);
    public delegate void LoadMaterialErrorDelegate (String materialId);

    public delegate void LoadTexturesDelegate (String materialKey, Zenderia.Model.Texture[] textures);

    /// <summary>
    /// The error variant keeps the same conversationId and componentId but drops the configuration
    /// string, so a handler can tell which load failed.
    /// </summary>
    public delegate void LoadComponentDelegate (int conversationId, String componentId, String configuration);
    public delegate void LoadComponentErrorDelegate (int conversationId, String componentId);

    public interface ICatalogItemRequester
    {
        void OnCatalogItemLoaded(CatalogItem catalogItem);
        void OnCatalogItemLoadError();
    }

    public interface IConfigurationRequester
    {
        void OnConfigurationLoaded(Component component);
        void OnConfigurationLoadError();
    }

    /// <summary>
    /// Marked serializable so Unity can serialize the struct and its item field.
    /// </summary>
    [System.Serializable]
    public struct ItemResponse {
        [UnityEngine.SerializeField]
        public CatalogItem item;
    }

    [System.Serializable]
    public struct ComponentResponse {
        public Component configuration;
    }

    /// <summary>
    /// The lowercase members sit between None and Unknown; as the first member, None is the default
    /// value.
    /// </summary>
    public enum DetailType {
        None,
        door,
        door_double,
        door_sliding,
        door_garage,
        window,
        window_double,
        Unknown
    }

    public enum ObjectType {
        Default,
        Door,
        Window
    }
}
