/*
 * Kinds of plan elements; Node is the first member and so the default value.
 */
using System;
using UnityEngine;

namespace Zenderia.Planner
{
    public enum PlanElementType
    {
          Node
        , Wall
        , Object
        , Floor
        , Text
        , Measure
        , Image
        , Ceiling
    }
}
