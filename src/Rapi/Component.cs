/*
 * Serializable component id and configuration pair, plus the response type exposing the
 * deserialized components array as its items.
 */
using System;
using UnityEngine;


namespace Rapi
{
	[Serializable]
	public class Component
	{
		public string id;
		public string configuration;
	}

	[Serializable]
	public class ComponentsResponse : CollectionResponse<Component>
	{
		[SerializeField]
		private Component[] components;
		public override Component[] responseItems => components;
	}
}
