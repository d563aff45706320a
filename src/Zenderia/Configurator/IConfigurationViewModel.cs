/*
 * View-model surface for a configurable object. It exposes its configuration id, its views and its
 * dimensions, plus notifications for configuration updates, object updates and finished
 * construction.
 */
using Zenderia;
using UnityEngine.Events;
using Zenderia.Model;
using UnityEngine;

namespace Zenderia.Configurator
{
    public interface IConfigurationViewModel
    {
        int configurationId { get; }

        ObjectView objectView { get; }
        ObjectViewConfigurable viewConfigurable { get; }

        void ConfigurationUpdated();

        void ConfigurableObjectUpdated();
        void ConstructionDone();
        Vector3 dimensions { get; }
    }
}
