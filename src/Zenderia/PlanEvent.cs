/*
 * Signature for handlers that receive the PlanViewModel concerned.
 */
using Zenderia.Planner;

namespace Zenderia
{
    public delegate void PlanEvent(PlanViewModel plan);
    
}
