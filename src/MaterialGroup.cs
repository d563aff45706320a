/*
 * Tags a GameObject with a material group number.
 */
using Zenderia.Model;
using UnityEngine;

public class MaterialGroup : MonoBehaviour
{
    public int materialGroupId;
}
