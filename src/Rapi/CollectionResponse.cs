/*
 * Base for deserialized list responses: a response counts as valid once its meta block is present,
 * and each subclass exposes its own item array.
 */
using System;
using UnityEngine;


namespace Rapi
{
	[Serializable]
	public abstract class CollectionResponse<T>
	{
		public ResponseMetaData meta;

		public virtual bool valid {
			get { return meta != null; }
		}

		public abstract T[] responseItems { get; }
	}
}
