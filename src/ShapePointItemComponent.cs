/*
 * Builds, pools and removes the sphere markers that stand for the points of each shape. It keeps
 * two indexes: one maps a point ID to its item, and one maps a shape ID to a StatusDatum that
 * holds the shape's parent transform and item list. InitComponent must run first, because every
 * other member uses the roots, mesh and dictionaries it creates. The loading coroutines spread
 * spawning over several frames, counting separately the items the pool reported it could supply
 * and the ones it could not. The unloading coroutines return items to the pool in batches. The
 * nested ShapePointItem forwards pointer and drag events to the design procedure's
 * PointerEntityController and colours itself through its own material.
 */
using System.Collections;
using System.Collections.Generic;
using SolraDor.Design;
using SyriLia;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityGameFramework.Runtime;

namespace SolraDor
{
	public class ShapePointItemComponent : GameFrameworkComponent
	{
		public const string SHAPE_POINT_ITEM_NAME = "ShapePointItemRoot";
		/// <summary>
		/// Per-frame budgets for the coroutines below: 250 items the pool could supply, 100 items
		/// it could not, and 150 items returned on unload.
		/// </summary>
		public const int LOAD_COUNT_PRE_FRAME = 250;
		public const int INSTANCE_COUNT_PRE_FRAME = 100;
		public const int UNLOAD_COUNT_PRE_FRAME = 150;

		private ConstantComponent _constantComponent;
		private ItemPoolComponent _itemPoolComponent;
		private LoadedComponent _loadedComponent;

		private Transform _shapePointItemRoot;
		private SphereShapeMesh _sphereShapeMesh;
		
		/// <summary>
		/// Keyed by ShapePointID across all shapes, so a repeated ID overwrites the earlier entry
		/// while the earlier item stays in its shape's list.
		/// </summary>
		private Dictionary<int, ShapePointItem> _shapePointItemDic;

		/// <summary>
		/// Keyed by owner shape ID; each entry's root is toggled by SetShapePointSelfActive and
		/// destroyed by UnloadShapePointItemsCor.
		/// </summary>
		private Dictionary<int, StatusDatum> _statusDatumDic;

		/// <summary>
		/// Preview marker created on the first request; it sits in neither dictionary, so no unload
		/// call returns it to the pool.
		/// </summary>
		private ShapePointItem _tempShapePointItem;


		/// <summary>
		/// Factory handed to the pool; each call instantiates a new copy of the loaded shape point
		/// prefab.
		/// </summary>
		private GameObject InstantiateTileGo() => GameObject.Instantiate(_loadedComponent.ShapePointPrefab);
		
		public void InitComponent()
		{
			_constantComponent = GameEntry.ConstantComponent;
			_loadedComponent = GameEntry.LoadedComponent;
			_itemPoolComponent = GameEntry.ItemPoolComponent;
			
			_shapePointItemRoot = new GameObject(SHAPE_POINT_ITEM_NAME).transform;
			_shapePointItemRoot.SetParent(transform);

			// One mesh shared by every shape point marker through SetMesh.
			_sphereShapeMesh = new SphereShapeMesh(0.5f, 6, 4);
			
			_shapePointItemDic = new Dictionary<int, ShapePointItem>();
			_statusDatumDic = new Dictionary<int, StatusDatum>();
		}

		/// <summary>
		/// Shows or hides all shape markers at once through the common root, leaving each shape's
		/// own state untouched.
		/// </summary>
		public void SetShapePointGroupActive(bool isActive)
		{
			_shapePointItemRoot.SetActive(isActive);
		}

		/// <summary>
		/// Unknown shape IDs are ignored; ShapeIsActive is kept in step with the root, so the
		/// stored flag matches what is shown.
		/// </summary>
		public void SetShapePointSelfActive(int shapeID, bool isActive)
		{
			if (_statusDatumDic.TryGetValue(shapeID, out StatusDatum statusDatum))
			{
				statusDatum.ShapePointRoot.SetActive(isActive);
				statusDatum.ShapeIsActive = isActive;
			}
		}
		
		/// <summary>
		/// Restores the normal colour on each listed point; IDs without a marker are skipped, and
		/// an empty array does nothing.
		/// </summary>
		public void DeselectShapePointsOnly(int[] shapePointIDs)
		{
			foreach (int shapePointID in shapePointIDs)
			{
				if (_shapePointItemDic.TryGetValue(shapePointID, out ShapePointItem shapePointItem))
				{
					shapePointItem.ConstantOffImmediate();
				}
			}
		}
		
		
		public void DeselectShapePointOnly(int shapePointID)
		{
			if (_shapePointItemDic.TryGetValue(shapePointID, out ShapePointItem shapePointItem))
			{
				shapePointItem.ConstantOffImmediate();
			}
		}

		/// <summary>
		/// Only colours this marker with the selected colour; markers selected earlier are not
		/// cleared here.
		/// </summary>
		public void SelectShapePointOnly(int selectShapeID)
		{
			if (_shapePointItemDic.TryGetValue(selectShapeID, out ShapePointItem shapePointItem))
			{
				shapePointItem.ConstantOnImmediate(_constantComponent.GoSelectedColor);
			}
		}
		
		
		/// <summary>
		/// Returns null when no marker has this point ID.
		/// </summary>
		public ShapePointItem GetShapePointItem(int shapePointID)
		{
			return _shapePointItemDic.GetValueOrDefault(shapePointID);
		}
		
		public void SetShapePointShowTrigger(int shapePointID, bool showTrigger)
		{
			if (_shapePointItemDic.TryGetValue(shapePointID, out ShapePointItem shapePointItem))
			{
				shapePointItem.SetShowTrigger(showTrigger);
			}
		}

		/// <summary>
		/// The first call spawns a marker with ID -1, which SetShapePointItemData treats as having
		/// no trigger to enable. It parks the marker at 10,000 on every axis and hides it through
		/// SelfActive, then switches off its collider and trigger. Later calls return the same
		/// instance.
		/// </summary>
		public ShapePointItem GetTempShapePointItem()
		{
			if (_tempShapePointItem != null)
			{
				return _tempShapePointItem;
			}
			
			ShapePointItemData shapePointItemData = new()
			{
				OwnerShapeID = -1,
				ShapePointID = -1,
				EntityPos = Vector3.one * 10_000,
				ShowTrigger = false,
				SelfActive = false,
				GroupActive = true
			};
			
			ShapePointItem shapePointItem = _itemPoolComponent.SpawnShapePointItem(InstantiateTileGo);
			shapePointItem.transform.SetParent(_shapePointItemRoot);
			shapePointItem.SetShapePointItemData(shapePointItemData);
			shapePointItem.SetMesh(_sphereShapeMesh.ShapeMesh);
			shapePointItem.SetCollider(false);
			shapePointItem.SetTriggerEnable(false);

			_tempShapePointItem = shapePointItem;
			return shapePointItem;
		}

		/// <summary>
		/// Adds one point to a shape and creates the shape's root and StatusDatum if this is its
		/// first point. Unlike the batch loader, the root stays active and visibility goes through
		/// the item's GroupActive, which is set from shapeIsActive.
		/// </summary>
		public IEnumerator AddShapePointItemCor(int ownerShapeID, ShapePoint shapePoint, bool showTrigger, bool shapeIsActive)
		{
			if (!_statusDatumDic.TryGetValue(ownerShapeID, out StatusDatum statusDatum))
			{
				var shapePointRoot = new GameObject($"ShapePoint_{ownerShapeID}").transform;
				shapePointRoot.SetParent(_shapePointItemRoot);

				statusDatum = new StatusDatum
				{
					ShapePointRoot = shapePointRoot,
					ShapePointItems = new List<ShapePointItem>(),
					ShapeIsActive = shapeIsActive,
					IsActive = true
				};
				_statusDatumDic[ownerShapeID] = statusDatum;
			}

			ShapePointItemData shapePointItemData = new()
			{
				OwnerShapeID = ownerShapeID,
				ShapePointID = shapePoint.ShapePointID,
				EntityPos = shapePoint.Position,
				ShowTrigger = showTrigger,
				SelfActive = true,
				GroupActive = shapeIsActive
			};
			
			ShapePointItem shapePointItem = _itemPoolComponent.SpawnShapePointItem(InstantiateTileGo);
			shapePointItem.transform.SetParent(statusDatum.ShapePointRoot);
			shapePointItem.SetShapePointItemData(shapePointItemData);
			shapePointItem.SetMesh(_sphereShapeMesh.ShapeMesh);
			statusDatum.ShapePointItems.Add(shapePointItem);
			_shapePointItemDic[shapePoint.ShapePointID] = shapePointItem;
			
			yield return null;
		}
		
		/// <summary>
		/// Loads a whole shape; an empty array creates nothing and only yields once. The
		/// StatusDatum is stored after the loop. While the coroutine is paused, the items are
		/// already in the point dictionary but the shape is not yet known to
		/// SetShapePointSelfActive or UnloadShapePointItemsCor. An entry already stored for the
		/// same shape ID is replaced.
		/// </summary>
		public IEnumerator LoadShapePointItemsCor(int ownerShapeID, ShapePoint[] shapePoints, bool showTrigger, bool shapeIsActive)
		{
			if (shapePoints.Length != 0)
			{
				var loadedCount = 0;
				var instanceCount = 0;

				var shapePointRoot = new GameObject($"ShapePoint_{ownerShapeID}").transform;
				shapePointRoot.SetParent(_shapePointItemRoot);
				// Visibility of the whole shape is set on its root, so each item's GroupActive
				// stays true.
				shapePointRoot.SetActive(shapeIsActive);
				
				var shapePointItems = new List<ShapePointItem>();

				foreach (ShapePoint shapePoint in shapePoints)
				{
					ShapePointItemData shapePointItemData = new()
					{
						OwnerShapeID = ownerShapeID,
						ShapePointID = shapePoint.ShapePointID,
						EntityPos = shapePoint.Position,
						ShowTrigger = showTrigger,
						SelfActive = true,
						GroupActive = true
					};
					
					// Read before spawning, since spawning changes the pool; the flag decides
					// which budget this item counts against.
					bool canSpawnShapePointItem = _itemPoolComponent.CanSpawnShapePointItem();
					ShapePointItem shapePointItem = _itemPoolComponent.SpawnShapePointItem(InstantiateTileGo);
					shapePointItem.transform.SetParent(shapePointRoot);
					shapePointItem.SetShapePointItemData(shapePointItemData);
					shapePointItem.SetMesh(_sphereShapeMesh.ShapeMesh);
					shapePointItems.Add(shapePointItem);
					_shapePointItemDic[shapePoint.ShapePointID] = shapePointItem;

					if (canSpawnShapePointItem)
					{
						loadedCount++;
					}
					else
					{
						instanceCount++;
					}

					// Yield rules, checked in order: 250 pooled items since the last reset, then
					// both kinds counted since their resets, then 100 new instances. Trace: three
					// pooled items and then one new instance give loaded 3, instance 1, so it
					// yields and resets only loadedCount. A following new instance gives 0 and 2,
					// with no yield. A following pooled item instead gives 1 and 2 and yields
					// again, because instanceCount is reset only by the third rule.
					if (loadedCount >= LOAD_COUNT_PRE_FRAME)
					{
						loadedCount = 0;
						yield return null;
					}
					else if (loadedCount > 0 && instanceCount > 0)
					{
						loadedCount = 0;
						yield return null;
					}
					else if (instanceCount >= INSTANCE_COUNT_PRE_FRAME)
					{
						instanceCount = 0;
						yield return null;
					}
				}

				_statusDatumDic[ownerShapeID] = new StatusDatum
				{
					ShapePointRoot = shapePointRoot,
					ShapePointItems = shapePointItems,
					ShapeIsActive = shapeIsActive,
					IsActive = true
				};
			}

			yield return null;
		}
		
		
		
		
		
		
		/// <summary>
		/// Loads many shapes, with counters shared across all of them, so the per-frame budgets
		/// span shape boundaries. Every shape root starts inactive and its StatusDatum records
		/// ShapeIsActive as false, so nothing loaded here shows until its root is activated, for
		/// example by SetShapePointSelfActive. The item data keeps the class defaults of true for
		/// SelfActive and GroupActive.
		/// </summary>
		public IEnumerator LoadAllShapePointItemsCor((int ownerShapeID, ShapePoint[] shapePoints)[] shapePointTuples, bool showTrigger)
		{
			var loadedCount = 0;
			var instanceCount = 0;

			foreach ((int ownerShapeID, ShapePoint[] shapePoints) in shapePointTuples)
			{
				var shapePointRoot = new GameObject($"ShapePoint_{ownerShapeID}").transform;
				shapePointRoot.SetActive(false);
				shapePointRoot.SetParent(_shapePointItemRoot);
				var shapePointItems = new List<ShapePointItem>();

				foreach (ShapePoint shapePoint in shapePoints)
				{
					ShapePointItemData shapePointItemData = new()
					{
						OwnerShapeID = ownerShapeID,
						ShapePointID = shapePoint.ShapePointID,
						EntityPos = shapePoint.Position,
						ShowTrigger = showTrigger
					};
					
					bool canSpawnShapePointItem = _itemPoolComponent.CanSpawnShapePointItem();
					ShapePointItem shapePointItem = _itemPoolComponent.SpawnShapePointItem(InstantiateTileGo);
					
					shapePointItem.transform.SetParent(shapePointRoot);
					shapePointItem.SetShapePointItemData(shapePointItemData);
					shapePointItem.SetMesh(_sphereShapeMesh.ShapeMesh);
					shapePointItems.Add(shapePointItem);
					_shapePointItemDic[shapePoint.ShapePointID] = shapePointItem;

					if (canSpawnShapePointItem)
					{
						loadedCount++;
					}
					else
					{
						instanceCount++;
					}

					if (loadedCount >= LOAD_COUNT_PRE_FRAME)
					{
						loadedCount = 0;
						yield return null;
					}
					else if (loadedCount > 0 && instanceCount > 0)
					{
						loadedCount = 0;
						yield return null;
					}
					else if (instanceCount >= INSTANCE_COUNT_PRE_FRAME)
					{
						instanceCount = 0;
						yield return null;
					}
				}

				_statusDatumDic[ownerShapeID] = new StatusDatum
				{
					ShapePointRoot = shapePointRoot,
					ShapePointItems = shapePointItems,
					ShapeIsActive = false,
					IsActive = true
				};
			}

			yield return null;
		}

		/// <summary>
		/// Waits for the end of the frame before removing, so the marker stays registered for the
		/// rest of the current frame. The owner shape must still have a StatusDatum, or the indexer
		/// throws KeyNotFoundException; an unknown point ID does nothing. The shape root is kept
		/// even when its list becomes empty.
		/// </summary>
		public IEnumerator UnloadShapePointItemCor(int shapePointID)
		{
			yield return new WaitForEndOfFrame();
			if (_shapePointItemDic.Remove(shapePointID, out ShapePointItem shapePointItem))
			{
				int ownerShapeID = shapePointItem.OwnerShapeID;
				_statusDatumDic[ownerShapeID].ShapePointItems.Remove(shapePointItem);
				_itemPoolComponent.UnSpawnShapePointItem(shapePointItem);
			}
		}
		
		/// <summary>
		/// Returns every marker of each listed shape to the pool, yielding after every 150 across
		/// all shapes, then destroys the shape root and drops its StatusDatum. Shapes without an
		/// entry are skipped. Nothing may add to a shape's list during the pauses, or the
		/// enumeration throws.
		/// </summary>
		public IEnumerator UnloadShapePointItemsCor(params int[] shapeIDs)
		{
			var unloadedCount = 0;
			foreach (int shapeID in shapeIDs)
			{
				if (_statusDatumDic.TryGetValue(shapeID, out StatusDatum statusDatum))
				{
					foreach (ShapePointItem shapePointItem in statusDatum.ShapePointItems)
					{
						_shapePointItemDic.Remove(shapePointItem.ShapePointID);
						_itemPoolComponent.UnSpawnShapePointItem(shapePointItem);

						unloadedCount++;
						if (unloadedCount >= UNLOAD_COUNT_PRE_FRAME)
						{
							unloadedCount = 0;
							yield return null;
						}
					}
					
					statusDatum.ShapePointRoot.DestroyGoSafely();
					_statusDatumDic.Remove(shapeID);
				}
			}

			yield return null;
		}

		/// <summary>
		/// Converts the grid position with GameUtility.ToUnityVector3 and stores it as the marker's
		/// EntityPos; unknown IDs are ignored.
		/// </summary>
		public void SetShapePosition(int shapePointID, Vector3Int posInt)
		{
			if (_shapePointItemDic.TryGetValue(shapePointID, out ShapePointItem shapePointItem))
			{
				shapePointItem.SetPosition(posInt);
			}
		}
		
		public void SetShapePosition(int shapePointID, Vector3 position)
		{
			if (_shapePointItemDic.TryGetValue(shapePointID, out ShapePointItem shapePointItem))
			{
				shapePointItem.SetPosition(position);
			}
		}



		/// <summary>
		/// Pooled marker for one shape point. It writes SelfActive, GroupActive, ShowTrigger and
		/// EntityPos changes back into the ShapePointItemData object it was given. Pointer events
		/// reach it only while its collider is enabled.
		/// </summary>
		public sealed class ShapePointItem : ItemObject, 
			IPointerEnterHandler, IPointerExitHandler, 
			IPointerDownHandler, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
		{
			public const string VFX_NAME = "VFX";
			/// <summary>
			/// Default marker colour, restored on deselect and on return to the pool.
			/// </summary>
			private static readonly Color32 NORMAL_COLOR = new(0, 225, 255, 255);
			
			private Transform _vfxTransform;
			private Material _material;
			private ShapePointTriggerObj _shapePointTriggerObj;

			private ShapePointItemData _shapePointItemData;
			private PointerEntityController _pointerEntityController;

			public int OwnerShapeID => _shapePointItemData.OwnerShapeID;
			public int ShapePointID => _shapePointItemData.ShapePointID;

			public Vector3 EntityPos => _shapePointItemData.EntityPos;
			public Vector3 RuntimePosition => transform.position;

			/// <summary>
			/// Renderer.material returns this renderer's own material instance, so the colour
			/// changes below affect only this marker.
			/// </summary>
			private void Awake()
			{
				var meshRenderer = transform.GetComponentInChildren<MeshRenderer>();
				_vfxTransform = meshRenderer.transform;
				_material = meshRenderer.material;
			}

			public override void SetSelfActive(bool isActive)
			{
				base.SetSelfActive(isActive);
				_shapePointItemData.SelfActive = isActive;
			}
			
			public override void SetGroupActive(bool isActive)
			{
				base.SetGroupActive(isActive);
				_shapePointItemData.GroupActive = isActive;
			}

			/// <summary>
			/// The current procedure must be ProcedureDesign, or the cast throws
			/// InvalidCastException; the controller is fetched again on every spawn.
			/// </summary>
			public void OnSpawn()
			{
				var procedureDesign = (ProcedureDesign) GameEntry.ProcedureComponent.CurrentProcedure;
				_pointerEntityController = procedureDesign.PointerEntityController;
			}

			/// <summary>
			/// Requires SetShapePointItemData to have run at least once, since the trigger object
			/// is found there.
			/// </summary>
			public void OnUnspawn()
			{
				_material.color = NORMAL_COLOR;
				_shapePointTriggerObj.OnUnspawn();
			}
			
			/// <summary>
			/// The trigger object is found, including inactive children, before it is configured,
			/// and the active flags are applied last. The range is TriggerRange scaled by 0.01, so
			/// 50 gives 0.5. An ID of -1 leaves the trigger's enabled state as it was; any other ID
			/// enables it.
			/// </summary>
			public void SetShapePointItemData(ShapePointItemData shapePointItemData)
			{
				_shapePointItemData = shapePointItemData;
				
				transform.position = shapePointItemData.EntityPos;
				
				_shapePointTriggerObj = transform.GetComponentInChildren<ShapePointTriggerObj>(true);
				_shapePointTriggerObj.SetRange(GameEntry.ConstantComponent.TriggerRange * 0.01f);
				_shapePointTriggerObj.OwnerShapeID = shapePointItemData.OwnerShapeID;
				
				if (shapePointItemData.ShapePointID != -1)
				{
					SetTriggerEnable(true);
				}
				SetShowTrigger(shapePointItemData.ShowTrigger);
				
				SetSelfActive(shapePointItemData.SelfActive);
				SetGroupActive(shapePointItemData.GroupActive);
			}
			
			public void ConstantOnImmediate(Color color)
			{
				_material.color = color;
			}
			
			public void ConstantOffImmediate()
			{
				_material.color = NORMAL_COLOR;
			}

			public void SetPosition(Vector3Int posInt)
			{
				var position = GameUtility.ToUnityVector3(posInt);
				SetPosition(position);
			}
			
			public void SetPosition(Vector3 position)
			{
				transform.position = position;
				_shapePointItemData.EntityPos = position;
			}
			
			/// <summary>
			/// Moves only the transform; EntityPos keeps the last SetPosition value, while
			/// RuntimePosition reports where the marker is now.
			/// </summary>
			public void UpdatePosition(Vector3 position)
			{
				transform.position = position;
			}
			
			public void SetCollider(bool isActive)
			{
				transform.GetComponent<Collider>().enabled = isActive;
			}

			public void SetTriggerEnable(bool enable)
			{
				_shapePointTriggerObj.SetEnable(enable);
			}
			
			public void SetShowTrigger(bool showTrigger)
			{
				_shapePointItemData.ShowTrigger = showTrigger;
				_shapePointTriggerObj.SetShowMeshRender(showTrigger);
			}

			public void SetMesh(Mesh mesh)
			{
				_vfxTransform.GetComponent<MeshFilter>().sharedMesh = mesh;
			}
			
			public void OnPointerEnter(PointerEventData eventData)
			{
				_pointerEntityController.PointerEnter(this);
			}

			public void OnPointerExit(PointerEventData eventData)
			{
				_pointerEntityController.PointerExit(this);
			}

			/// <summary>
			/// Only the left button is forwarded here and for the potential, begin and ongoing drag
			/// events.
			/// </summary>
			public void OnPointerDown(PointerEventData eventData)
			{
				if (eventData.button == PointerEventData.InputButton.Left)
				{
					_pointerEntityController.PointerDown(this);
				}
			}

			public void OnInitializePotentialDrag(PointerEventData eventData)
			{
				if (eventData.button == PointerEventData.InputButton.Left)
				{
					_pointerEntityController.InitializePotentialDrag(this);
				}
			}

			public void OnBeginDrag(PointerEventData eventData)
			{
				if (eventData.button == PointerEventData.InputButton.Left)
				{
					_pointerEntityController.BeginDrag(this);
				}
			}

			public void OnDrag(PointerEventData eventData)
			{
				if (eventData.button == PointerEventData.InputButton.Left)
				{
					_pointerEntityController.Drag(this);
				}
			}

			/// <summary>
			/// Forwarded for every button, unlike the other drag events.
			/// </summary>
			public void OnEndDrag(PointerEventData eventData)
			{
				_pointerEntityController.EndDrag(this);
			}

		}
		

		/// <summary>
		/// SelfActive and GroupActive default to true, which LoadAllShapePointItemsCor relies on
		/// because it does not set them.
		/// </summary>
		public class ShapePointItemData
		{
			private Vector3 _entityPos;
			private int _ownerShapeID;
			private int _shapePointID;
			private bool _showTrigger;
			private bool _selfActive = true;
			private bool _groupActive = true;

			public Vector3 EntityPos
			{
				get => _entityPos;
				set => _entityPos = value;
			}

			public bool SelfActive
			{
				get => _selfActive;
				set => _selfActive = value;
			}

			public bool GroupActive
			{
				get => _groupActive;
				set => _groupActive = value;
			}
			
			public int OwnerShapeID
			{
				get => _ownerShapeID;
				set => _ownerShapeID = value;
			}
			
			public int ShapePointID
			{
				get => _shapePointID;
				set => _shapePointID = value;
			}

			public bool ShowTrigger
			{
				get => _showTrigger;
				set => _showTrigger = value;
			}
		}
		
		/// <summary>
		/// Per-shape record: ShapePointRoot parents the shape's markers, and ShapePointItems lists
		/// them for unloading.
		/// </summary>
		public class StatusDatum
		{
			public Transform ShapePointRoot { get; set; }
			public List<ShapePointItem> ShapePointItems { get; set; }
			public bool ShapeIsActive { get; set; } = true;
			public bool IsActive { get; set; } = true;
		}
	}
}
