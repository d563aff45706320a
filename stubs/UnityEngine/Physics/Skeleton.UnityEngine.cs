// SKELETON generated from the API survey; to be replaced by real code
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
namespace UnityEngine
{
    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
    }

    public partial class CapsuleCollider : Collider
    {
        public float height { get; set; }
        public float radius { get; set; }
    }

    public partial class CharacterController : Collider
    {
        public CollisionFlags Move(Vector3 motion) => throw null;
    }

    public abstract partial class Collider : Component
    {
        public bool enabled { get; set; }
        public bool isTrigger { get; set; }
    }

    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public static partial class Physics
    {
        public static Vector3 gravity { get; set; }
    }
}
namespace UnityEngine { public enum CollisionFlags { None = 0 } }
