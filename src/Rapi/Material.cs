/*
 * Serializable material id with its shading data, and the response type exposing the deserialized
 * materials array as its items.
 */
using System;
using UnityEngine;


namespace Rapi
{
	[Serializable]
	public class Material
	{
		public string id;
		public Zenderia.Model.Shading shading;
	}

	[Serializable]
	public class MaterialResponse : CollectionResponse<Material>
	{
		[SerializeField]
		private Material[] materials;
		public override Material[] responseItems => materials;
	}
}
