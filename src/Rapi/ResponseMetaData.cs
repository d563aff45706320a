/*
 * Metadata block of list responses, holding the total count.
 */
using System;


namespace Rapi
{
	[Serializable]
	public class ResponseMetaData
	{
		public int total;
	}
}
