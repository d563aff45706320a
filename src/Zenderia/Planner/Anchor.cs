using UnityEngine;

namespace Zenderia.Planner
{
    /**
     * currently only center is needed, but this parameter is kept for better code readability 
     */
    public enum Anchor
    {
        /// <summary>
        /// Center is zero, so a default Anchor is Center.
        /// </summary>
        Center,
        BackLeft,
        BackRight,
        FrontLeft,
        FrontRight,
        Back,
        Front,
        Left,
        Right
    }
}
