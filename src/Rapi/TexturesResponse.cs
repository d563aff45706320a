/*
 * Response type exposing the deserialized textures array as its items.
 */
using System;
using UnityEngine;


namespace Rapi
{
	[Serializable]
	public class TexturesResponse : CollectionResponse<Zenderia.Model.Texture>
	{
		[SerializeField]
		private Zenderia.Model.Texture[] textures;
		public override Zenderia.Model.Texture[] responseItems => textures;
	}
}
