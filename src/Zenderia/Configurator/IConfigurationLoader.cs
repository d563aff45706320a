/*
 * Callbacks for component loading: success with object and root component ids, an error case, and
 * plan-object creation by id.
 */
using Zenderia.Configurator;
using UnityEngine;
using UnityEngine.Events;
using Zenderia.Model;
using Rapi;

namespace Zenderia.Configurator
{
    /**
     * @since 17.0
     */
    public interface IConfigurationLoader
    {
        void OnComponentLoaded(int objectId, int rootComponentId);
        void OnComponentLoadingError();
        void OnPlanObjectCreated(int objectId);
    }
}
