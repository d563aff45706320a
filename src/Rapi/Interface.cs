/*
 * Gathers catalog item requests per combined id: the first request for an id creates a
 * CatalogItemLoader and calls the native request, and later requests either get the stored item at
 * once or wait on that loader. Results come back through OnCatalogItemLoaded and
 * OnCatalogItemLoadError, which hand them to the matching loader; it records the outcome, notifies
 * its queued requesters and empties the queue. Outcomes stay stored, so requesters arriving after
 * an error are told at once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Rapi
{
	public class CatalogItemLoader
	{
		/// <summary>
		/// Enqueued is a new loader's default; only Loaded and Error change how AddRequester
		/// behaves.
		/// </summary>
		public enum State
		{
			Enqueued,
			Requested,
			Loaded,
			Error
		}

		public CatalogItem catalogItem;

		public State state;

		private List<ICatalogItemRequester> requesters = new List<ICatalogItemRequester>(1);

		/// <summary>
		/// Requesters arriving after the outcome are answered at once; earlier ones are queued,
		/// each at most once.
		/// </summary>
		public void AddRequester(ICatalogItemRequester requester)
		{
			switch (state)
			{
				case State.Loaded:
					requester.OnCatalogItemLoaded(catalogItem);
				break;

				case State.Error:
					requester.OnCatalogItemLoadError();
				break;

				default:
					if (!requesters.Contains(requester))
					{
						requesters.Add(requester);
					}
				break;
			}
		}

		public void CallOnCatalogItemLoaded(CatalogItem catalogItem)
		{
			this.catalogItem = catalogItem;

			state = State.Loaded;

			for (var i = 0; i < requesters.Count; i++)
			{
				var requester = requesters[i];
				// Skips null entries and destroyed Unity objects, which Unity's overloaded ==
				// reports as null.
				if (requester != null && !(requester is UnityEngine.Object && (requester as UnityEngine.Object) == null))
				{
					requester.OnCatalogItemLoaded(catalogItem);
				}
			}

			// Cleared after notifying, so each queued requester hears the outcome once.
			requesters.Clear();
		}

		public void CallOnCatalogItemLoadError()
		{
			state = State.Error;

			for (var i = 0; i < requesters.Count; i++)
			{
				var requester = requesters[i];
				if (requester != null && !(requester is UnityEngine.Object && (requester as UnityEngine.Object) == null))
				{
					requester.OnCatalogItemLoadError();
				}
			}

			requesters.Clear();
		}
	}

	public class ComponentLoader
	{
        #region Data

        public HashSet<int> ids = new HashSet<int>();

        #endregion
	}

	public class Interface
	{
        #region Data

        /// <summary>
        /// Keyed by combined id; entries are only ever added, so a failed id keeps its Error state
        /// and later requests for it report the error without a new native call.
        /// </summary>
        private static Dictionary<string, CatalogItemLoader> catalogItemLoaders = new Dictionary<string, CatalogItemLoader>();

        #endregion

        #region Native Interface

        [DllImport("ZenderiaCoreJNI")]
		public static extern void requestCatalogItem(string id);

		[DllImport("ZenderiaCoreJNI")]
		private static extern void flushCatalogItemQueue();

		#endregion


		#region Events

		public static event LoadMaterialDelegate onMaterialLoaded;
        public static event LoadMaterialErrorDelegate onMaterialLoadError;

		public static event LoadTexturesDelegate onTexturesLoaded;
        public static event LoadMaterialErrorDelegate onTexturesLoadError;

		#endregion

		public static void RequestCatalogItem(ICatalogItemRequester requester, string catalogId, string objectId)
		{
			// Combines the two parts first, so both overloads share one loader per item.
			RequestCatalogItem(requester, CatalogItem.GetCombinedCatalogItemId(catalogId, objectId));
		}


		private static bool CatalogItemAvailable(string combinedId, out CatalogItem catalogObject)
		{
			CatalogItemLoader itemLoader;
			if (catalogItemLoaders.TryGetValue(combinedId, out itemLoader))
			{
				catalogObject = itemLoader.catalogItem;
			}
			else
			{
				catalogObject = null;
			}

			// True only when a loader exists and already holds an item.
			return catalogObject != null;
		}

		public static void RegisterRequiredCatalogItem(string itemId)
		{
			CatalogItem catalogObject;
			// Does nothing until the item has loaded and has an asset URL.
			if (CatalogItemAvailable(itemId, out catalogObject))
			{
				if (!string.IsNullOrEmpty(catalogObject.assetUrl))
					DownLord.DownloadManager.Instance.MarkKeepInMemory(catalogObject.assetUrl);
			}
		}

		public static void RequestCatalogItem(ICatalogItemRequester requester, string combinedId)
		{
			// An empty id fails at once and creates no loader.
			if (String.IsNullOrEmpty(combinedId))
			{
				requester.OnCatalogItemLoadError();
				return;
			}

			if (!catalogItemLoaders.TryGetValue(combinedId, out var itemLoader))
			{
				// The loader is stored before the native call, so a result arriving for this id
				// finds it.
				itemLoader = catalogItemLoaders[combinedId] = new CatalogItemLoader();

				requestCatalogItem(combinedId);
			}

			// A loaded item is handed over directly; otherwise AddRequester queues the requester
			// or reports a stored error.
			if (itemLoader.catalogItem != null)
			{
				requester.OnCatalogItemLoaded(itemLoader.catalogItem);
			}
			else
			{
				itemLoader.AddRequester(requester);
			}
		}

		public static void LoadCatalogItems()
		{
			flushCatalogItemQueue();
		}

		public static void OnCatalogItemLoaded(string id, CatalogItem catalogObject)
		{
			// Results for ids never requested through this class are ignored.
			if (catalogItemLoaders.TryGetValue(id, out var itemLoader))
			{
				itemLoader.CallOnCatalogItemLoaded(catalogObject);
			}
		}

		public static void OnCatalogItemLoadError(string id)
		{
			if (catalogItemLoaders.TryGetValue(id, out var itemLoader))
			{

				UnityEngine.Debug.LogError(string.Format("Error loading catalog item {0}!", id));
				itemLoader.CallOnCatalogItemLoadError();
			}
		}
	}

	[Serializable]
	public class ItemsResponse : CollectionResponse<CatalogItem>
	{
		[SerializeField]
		private CatalogItem[] items;

		public override CatalogItem[] responseItems => items;
	}
}
