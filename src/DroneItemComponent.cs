/*
 * Spawns, moves, highlights and removes one pooled sphere marker per drone. The markers are keyed
 * by drone ID in one dictionary and parented to a shared root created by InitComponent, which must
 * run first. Loading handles either a single drone or a batch that paces itself across frames,
 * counting separately the items the pool reported it could supply and the ones it could not.
 * Unloading returns items to the pool. The nested DroneItem shows selection through a Highlighter
 * and passes left-button pointer and drag events to the design procedure's
 * PointerEntityController.
 */
using System.Collections;
using System.Collections.Generic;
using HighlightingSystem;
using SolraDor.Design;
using SyriLia;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityGameFramework.Runtime;
using Color = UnityEngine.Color;

namespace SolraDor
{
	public class DroneItemComponent : GameFrameworkComponent
	{
		public const string DRONE_ITEM_ROOT_NAME = "DroneItemRoot";
		/// <summary>
		/// Batch budgets: 100 pooled items or 20 new instances per frame when loading, and 100
		/// items per frame when unloading.
		/// </summary>
		public const int LoadDroneItemCountEachFrame = 100;
		public const int InstanceDroneItemCountEachFrame = 20;
		public const int UnloadDroneItemCountEachFrame = 100;

		private ConstantComponent _constantComponent;
		private ItemPoolComponent _itemPoolComponent;
		private LoadedComponent _loadedComponent;

		private Transform _droneItemRoot;
		/// <summary>
		/// A repeated drone ID replaces the stored entry.
		/// </summary>
		private Dictionary<int, DroneItem> _droneItemDic;

		private SphereShapeMesh _sphereShapeMesh;

		private GameObject InstantiateTileGo() => GameObject.Instantiate(_loadedComponent.DronePrefab);

		public void InitComponent()
		{
			_constantComponent = GameEntry.ConstantComponent;
			_itemPoolComponent = GameEntry.ItemPoolComponent;
			_loadedComponent = GameEntry.LoadedComponent;
			_droneItemRoot = new GameObject(DRONE_ITEM_ROOT_NAME).transform;
			_droneItemRoot.SetParent(transform);
			
			_droneItemDic = new Dictionary<int, DroneItem>();

			// One mesh shared by every drone marker through MeshFilter.sharedMesh.
			_sphereShapeMesh = new SphereShapeMesh(0.5f, 12, 8);
		}

		public void SetDronePosition(int droneID, Vector3 position)
		{
			if (_droneItemDic.TryGetValue(droneID, out DroneItem droneItem))
			{
				droneItem.SetPosition(position);
			}
		}
		
		/// <summary>
		/// Unknown drone IDs are ignored here and in the position, select and deselect methods.
		/// </summary>
		public void SetGroupActive(int droneID, bool isActive)
		{
			if (_droneItemDic.TryGetValue(droneID, out DroneItem droneItem))
			{
				droneItem.SetGroupActive(isActive);
			}
		}
		
		public void DeselectDroneOnly(int deselectDroneID)
		{
			if (_droneItemDic.TryGetValue(deselectDroneID, out DroneItem droneItem))
			{
				droneItem.ConstantOffImmediate();
			}
		}

		public void SelectDroneOnly(int selectDroneID)
		{
			if (_droneItemDic.TryGetValue(selectDroneID, out DroneItem droneItem))
			{
				droneItem.ConstantOnImmediate(_constantComponent.GoSelectedColor);
			}
		}

		/// <summary>
		/// Position comes from droneData.originalPos and visibility from showDrone; the item is
		/// spawned and registered before the single yield.
		/// </summary>
		public IEnumerator LoadDroneItemCor(int droneID, DroneData droneData, bool showDrone)
		{
			DroneItemData droneItemData = new DroneItemData
			{
				DroneID = droneID,
				EntityPos = droneData.originalPos,
				GroupActive = showDrone
			};
			
			DroneItem droneItem = _itemPoolComponent.SpawnDroneItem(InstantiateTileGo);
			
			droneItem.transform.SetParent(_droneItemRoot);
			droneItem.SetDroneItemData(droneItemData, _sphereShapeMesh.ShapeMesh);
			
			_droneItemDic[droneID] = droneItem;
			
			yield return null;
		}

		/// <summary>
		/// Uses the same pacing as the shape point loader. It yields after 100 pooled items,
		/// whenever both kinds have been counted since their resets, or after 20 new instances.
		/// Once one new instance has been counted, each following pooled item yields, because
		/// instanceCount is reset only by the third rule.
		/// </summary>
		public IEnumerator LoadDroneItemsCor((int droneID, DroneData droneData, bool showDrone)[] droneTuples)
		{
			var loadedCount = 0;
			var instanceCount = 0;
			
			foreach ((int droneID, DroneData droneData, bool showDrone) in droneTuples)
			{
				DroneItemData droneItemData = new DroneItemData
				{
					DroneID = droneID,
					EntityPos = droneData.originalPos,
					GroupActive = showDrone
				};
				
				bool canSpawnDroneItem = _itemPoolComponent.CanSpawnDroneItem();
				DroneItem droneItem = _itemPoolComponent.SpawnDroneItem(InstantiateTileGo);
				
				droneItem.transform.SetParent(_droneItemRoot);
				droneItem.SetDroneItemData(droneItemData, _sphereShapeMesh.ShapeMesh);
				_droneItemDic[droneID] = droneItem;

				if (canSpawnDroneItem)
				{
					loadedCount++;
				}
				else
				{
					instanceCount++;
				}

				if (loadedCount >= LoadDroneItemCountEachFrame)
				{
					loadedCount = 0;
					yield return null;
				}
				else if (loadedCount > 0 && instanceCount > 0)
				{
					loadedCount = 0;
					yield return null;
				}
				else if (instanceCount >= InstanceDroneItemCountEachFrame)
				{
					instanceCount = 0;
					yield return null;
				}
			}

			yield return null;
		}

		

		/// <summary>
		/// An unknown drone ID does nothing; removal happens before the single yield.
		/// </summary>
		public IEnumerator UnloadDroneItemCor(int droneID)
		{
			if (_droneItemDic.Remove(droneID, out DroneItem droneItem))
			{
				_itemPoolComponent.UnSpawnDroneItem(droneItem);
			}

			yield return null;
		}

		/// <summary>
		/// Enumerates the dictionary across frame pauses and clears it only at the end. The
		/// dictionary must not change until this finishes, or the enumeration throws, and until
		/// then lookups still find drones already returned to the pool.
		/// </summary>
		public IEnumerator UnloadAllDroneItemsCor()
		{
			var unloadedCount = 0;

			foreach (var droneItem in _droneItemDic.Values)
			{
				_itemPoolComponent.UnSpawnDroneItem(droneItem);

				unloadedCount++;
				if (unloadedCount >= UnloadDroneItemCountEachFrame)
				{
					unloadedCount = 0;
					yield return null;
				}
			}

			_droneItemDic.Clear();

			yield return null;
		}
		
		/// <summary>
		/// Pooled marker for one drone; it writes SelfActive, GroupActive and EntityPos changes
		/// back into the DroneItemData object it was given.
		/// </summary>
		public sealed class DroneItem : ItemObject, 
			IPointerEnterHandler, IPointerExitHandler, 
			IPointerDownHandler, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler,
			IEndDragHandler
		{
			private Highlighter _highlighter;

			private DroneItemData _droneItemData;
			private PointerEntityController _pointerEntityController;

			public int DroneID => _droneItemData.DroneID;

			public Vector3 EntityPos => _droneItemData.EntityPos;

			private void Awake()
			{
				_highlighter = transform.GetComponentSafely<Highlighter>();
			}
			
			public override void SetSelfActive(bool isActive)
			{
				base.SetSelfActive(isActive);
				_droneItemData.SelfActive = isActive;
			}
			
			public override void SetGroupActive(bool isActive)
			{
				base.SetGroupActive(isActive);
				_droneItemData.GroupActive = isActive;
			}
			
			/// <summary>
			/// The current procedure must be ProcedureDesign, or the cast throws
			/// InvalidCastException.
			/// </summary>
			public void OnSpawn()
			{
				var procedureDesign = (ProcedureDesign) GameEntry.ProcedureComponent.CurrentProcedure;
				_pointerEntityController = procedureDesign.PointerEntityController;
			}
			
			/// <summary>
			/// Clears any selection highlight, so a reused item starts unhighlighted.
			/// </summary>
			public void OnUnspawn()
			{
				_highlighter.ConstantOffImmediate();
			}

			/// <summary>
			/// Applies only GroupActive from the data; SelfActive keeps whatever value the pooled
			/// item already had.
			/// </summary>
			public void SetDroneItemData(DroneItemData droneItemData, Mesh mesh)
			{
				_droneItemData = droneItemData;
				transform.position = droneItemData.EntityPos;
				SetGroupActive(droneItemData.GroupActive);

				GetComponent<MeshFilter>().sharedMesh = mesh;
			}
			
			public void ConstantOnImmediate(Color color)
			{
				_highlighter.ConstantOnImmediate(color);
			}
			
			public void ConstantOffImmediate()
			{
				_highlighter.ConstantOffImmediate();
			}

			public void SetPosition(Vector3 position)
			{
				_droneItemData.EntityPos = position;
				transform.position = position;
			}
			
			/// <summary>
			/// Moves only the transform, leaving EntityPos at the last SetPosition value.
			/// </summary>
			public void UpdatePosition(Vector3 position)
			{
				transform.position = position;
			}
			
			public void OnPointerEnter(PointerEventData eventData)
			{
				_pointerEntityController.PointerEnter(this);
			}

			public void OnPointerExit(PointerEventData eventData)
			{
				_pointerEntityController.PointerExit(this);
			}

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
			/// Unlike the shape point marker, the end of a drag is forwarded only for the left
			/// button.
			/// </summary>
			public void OnEndDrag(PointerEventData eventData)
			{
				if (eventData.button == PointerEventData.InputButton.Left)
				{
					_pointerEntityController.EndDrag(this);
				}
			}
		}


		public class DroneItemData
		{
			private Vector3 _entityPos;
			private int _droneID;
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

			public int DroneID
			{
				get => _droneID;
				set => _droneID = value;
			}
		}
	}
}
