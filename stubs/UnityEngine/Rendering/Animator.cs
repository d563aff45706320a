// Stand-in for Unity's Animator: nothing is animated, parameters are not kept.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value) { }
    }
}
