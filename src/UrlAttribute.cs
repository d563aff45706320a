/*
 * An empty PropertyAttribute that can mark serialized fields.
 */
using UnityEngine;

public class UrlAttribute : PropertyAttribute {
}
