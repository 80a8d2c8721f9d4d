/*
 * Loads shared rendering resources once and keeps them in fields that other code reads through
 * getters. StartTask starts three asynchronous chains that run independently: six fixed materials
 * followed by the entity prefabs, skybox and ground materials for each environment row, and the
 * icon and loading-animation sprites. Every load goes through one of four static helpers. Each
 * helper asks the TaskSingleton loader for the asset, logs any fault, cancellation or unsuccessful
 * result, hands an asset of the right type to a callback that stores it, and releases the result
 * info. Nothing waits for these chains, so each getter returns null until its own load finishes,
 * and stays null if that load failed.
 */
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.DataTable;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// Callers reach this as a framework component. The environment table is read as soon as
    /// StartTask runs, and the entity table is read once the materials finish, so both tables must
    /// be loaded before StartTask is called.
    /// </summary>
    public class LoadedComponent : GameFrameworkComponent
    {
        #region 当前对象私有静态只读字段

        // 公共平面材质名
        private const string GROUND_MATERIAL_NAME = "entity_ground_mat";
        // 公共线条材质名
        private const string SHAPE_MATERIAL_NAME = "entity_shape_mat";
        // 关键点材质名
        private const string KEY_POINT_MATERIAL_NAME = "key_point_mat";
        // 航线点材质名
        private const string SHAPE_POINT_MATERIAL_NAME = "shape_point_mat";
        // 电子围栏材质名
        private const string ELECTRIC_FENCE_MATERIAL_NAME = "electric_fence_mat";
        // 公共等身围栏柱材质名
        private const string POLE_MATERIAL_NAME = "entity_pole_mat";

        // 环绕图标名称
        private const string DESIGN_AROUND_SPRITE_NAME = @"DesignIcons/Around";
        // 环绕回起点图标名称
        private const string DESIGN_AROUND_H_SPRITE_NAME = @"DesignIcons/AroundH";
        // 校准图标名称
        private const string DESIGN_CAL_SPRITE_NAME = @"DesignIcons/Cal";
        // 降落图标名称
        private const string DESIGN_LAND_SPRITE_NAME = @"DesignIcons/Land";
        // 航行图标名称
        private const string DESIGN_MOVE3D_SPRITE_NAME = @"DesignIcons/Move3D";
        // RGB序列图标名称
        private const string DESIGN_RGB_SPRITE_NAME = @"DesignIcons/RGB";
        // 起飞图标名称
        private const string DESIGN_TAKEOFF_SPRITE_NAME = @"DesignIcons/TakeOff";
        // 无人机图标名称
        private const string DESIGN_DRONE_SPRITE_NAME = @"DesignIcons/Drone";
        // 形状图标名称
        private const string DESIGN_SHAPE_SPRITE_NAME = @"DesignIcons/Shape";
        // 订单图标名称
        private const string DESIGN_PACKAGE_SPRITE_NAME = @"DesignIcons/Package";
        #endregion

        #region 公共属性和方法

        /// <summary>
        /// Each material getter returns the stored asset, or null while its load is pending or
        /// after it failed. The ground material has no getter; it is only used to dress the ground
        /// block prefab.
        /// </summary>
        public Material ShapeMaterial{ get { return _shapeMaterial; } }
        public Material KeyPointMaterial{ get { return _keyPointMaterial; } }
        public Material ShapePointMaterial{ get { return _shapePointMaterial; } }
        public Material ElectricFenceMaterial{ get { return _electricFenceMaterial; } }
        public Material PoleMaterial{ get { return _poleMaterial; } }

        /// <summary>
        /// These expose the stored lists as IEnumerable. LoadingSprites fills when the batch in
        /// LoadSpritesTask completes. AudioSprites stays null until LoadAudioSpritesTask is called,
        /// which StartTask does not do.
        /// </summary>
        public IEnumerable<Sprite> LoadingSprites { get { return _loadingSprites; } }
        public IEnumerable<Sprite> AudioSprites { get { return _audioSprites; } }

        /// <summary>
        /// Icon getters return the single sprites loaded by LoadSpritesTask, and each one is null
        /// until its own load completes.
        /// </summary>
        public Sprite DesignAroundSprite { get { return _designAroundSprite; } }
        public Sprite DesignAroundHSprite { get { return _designAroundHSprite; } }
        public Sprite DesignAroundDSprite { get { return _designAroundHSprite; } }
        public Sprite DesignBezierCurveSprite { get { return _designAroundHSprite; } }
        public Sprite DesignCalSprite { get { return _designCalSprite; } }
        public Sprite DesignLandSprite { get { return _designLandSprite; } }
        public Sprite DesignMove3DSprite { get { return _designMove3DSprite; } }
        public Sprite DesignRgbSprite { get { return _designRgbSprite; } }
        public Sprite DesignTakeOffSprite { get { return _designTakeOffSprite; } }
        public Sprite DesignDroneSprite { get { return _designDroneSprite; } }
        public Sprite DesignShapeSprite { get { return _designShapeSprite; } }
        public Sprite DesignPackageSprite { get { return _designPackageSprite; } }

        /// <summary>
        /// Prefab getters return the loaded prefab assets themselves, not instances. A change made
        /// through them, such as the material set on the ground block, therefore affects every
        /// later instance.
        /// </summary>
        public GameObject GroundBlockPrefab { get { return _groundBlockPrefab; } }
        public GameObject MarkBlockPrefab { get { return _markBlockPrefab; } }
        public GameObject BaseStationPolePrefab { get { return _baseStationPolePrefab; } }
        public GameObject PathLabelPrefab { get { return _pathLabelPrefab; } }

        public GameObject BoxShapePrefab { get { return _boxShapePrefab; } }
        public GameObject ConeShapePrefab { get { return _coneShapePrefab; } }
        public GameObject CylinderShapePrefab { get { return _cylinderShapePrefab; } }
        public GameObject FrustumShapePrefab { get { return _frustumShapePrefab; } }
        public GameObject PlaneShapePrefab { get { return _planeShapePrefab; } }
        public GameObject SphereShapePrefab { get { return _sphereShapePrefab; } }

        public GameObject ShapePointPrefab { get { return _shapePointPrefab; } }

        public GameObject DronePrefab { get { return _dronePrefab; } }
        public GameObject DroneTimePrefab { get { return _droneTimePrefab; } }

        /// <summary>
        /// Command prefabs are resolved from fixed entity row ids in LoadPrefabsTask, and the same
        /// null-until-loaded rule applies.
        /// </summary>
        public GameObject AroundCmdPrefab { get { return _aroundCmdPrefab; } }
        public GameObject AroundDCmdPrefab { get { return _aroundDCmdPrefab; } }
        public GameObject AroundHCmdPrefab { get { return _aroundHCmdPrefab; } }
        public GameObject CalCmdPrefab { get { return _calCmdPrefab; } }
        public GameObject IntDevCmdPrefab { get { return _intDevCmdPrefab; } }
        public GameObject LandCmdPrefab { get { return _landCmdPrefab; } }
        public GameObject Move3DCmdPrefab { get { return _move3DCmdPrefab; } }
        public GameObject TakeOffCmdPrefab { get { return _takeOffCmdPrefab; } }
        public GameObject BezierCurveCmdPrefab { get { return _bezierCurveCmdPrefab; } }
        public GameObject BezierPointPrefab { get { return _bezierPointPrefab; } }
        public GameObject RgbGradientCmdPrefab { get { return _rgbGradientCmdPrefab; } }
        public GameObject HsvGradientCmdPrefab { get { return _hsvGradientCmdPrefab; } }

        public GameObject CircleCmdPrefab { get { return _aroundCmdPrefab; } }

        public GameObject CircleRingShapePrefab { get { return _circleRingShapePrefab; } }

        /// <summary>
        /// Starts every startup load and returns at once without waiting. Calling it again would
        /// start duplicate loads that overwrite the same fields and dictionary entries.
        /// </summary>
        public void StartTask()
        {
            // ContinueWith starts prefab loading only after the combined material task ends. By
            // then _groundMaterial is already set, or left null if its load failed, when the
            // ground block prefab arrives.
            LoadMaterialsTask().ContinueWith(LoadPrefabsTask);
            // Environment and sprite loads run alongside the material chain, and their completion
            // order relative to each other is not fixed.
            LoadEnvironmentsTask();
            LoadSpritesTask();
        }

        /// <summary>
        /// Looks up the skybox material stored under an environment row id. It returns null for an
        /// id with no row, before that row's skybox has loaded, or after its load failed.
        /// </summary>
        public Material GetSkybox(int id)
        {
            return _skyboxMatDic.GetValueOrDefault(id);
        }

        /// <summary>
        /// Same lookup against the ground dictionary, with the same null cases.
        /// </summary>
        public Material GetGround(int id)
        {
            return _groundMatDic.GetValueOrDefault(id);
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// Builds 100 frame names and loads them in one batch. The format {i:000} pads to three
        /// digits, so i = 7 gives M007 and i = 100 gives M100. The caller can await the returned
        /// task; after it completes, AudioSprites holds only the frames that loaded.
        /// </summary>
        public UnityTask LoadAudioSpritesTask()
        {
            List<string> assetNames = new List<string>();
            for (int i = 1; i <= 100; i++)
            {
                assetNames.Add(AssetUtility.GetSpriteAsset($"GIF/Audio/M{i:000}"));
            }
            // Each call replaces the whole list, so a second call discards the frames from the
            // first rather than appending.
            return LoadSpriteAssetsTask(assetNames, (sprites) =>
            {
                _audioSprites = sprites;
            });
        }
        #endregion

        #region 当前对象方法

        /// <summary>
        /// Starts six material loads together and returns a task that completes when all six
        /// continuations have run. A failed load only logs and leaves its field null, so the
        /// combined task still completes and the prefab chain still runs.
        /// </summary>
        private UnityTask LoadMaterialsTask()
        {
            UnityTask task1 = LoadMatAssetTask(AssetUtility.GetMaterialAsset(GROUND_MATERIAL_NAME), (mat) =>
            {
                _groundMaterial = mat;
            });

            UnityTask task2 = LoadMatAssetTask(AssetUtility.GetMaterialAsset(SHAPE_MATERIAL_NAME), (mat) =>
            {
                _shapeMaterial = mat;
            });

            UnityTask task3 = LoadMatAssetTask(AssetUtility.GetMaterialAsset(KEY_POINT_MATERIAL_NAME), (mat) =>
            {
                _keyPointMaterial = mat;
            });

            UnityTask task4 = LoadMatAssetTask(AssetUtility.GetMaterialAsset(SHAPE_POINT_MATERIAL_NAME), (mat) =>
            {
                _shapePointMaterial = mat;
            });

            UnityTask task5 = LoadMatAssetTask(AssetUtility.GetMaterialAsset(ELECTRIC_FENCE_MATERIAL_NAME), (mat) =>
            {
                _electricFenceMaterial = mat;
            });

            UnityTask task6 = LoadMatAssetTask(AssetUtility.GetMaterialAsset(POLE_MATERIAL_NAME), (mat) =>
            {
                _poleMaterial = mat;
            });

            return UnityTask.WhenAll(task1, task2, task3, task4, task5, task6);
        }

        /// <summary>
        /// Queues two loads for each environment row, one skybox and one ground material, each
        /// stored under the row's Id. The combined task is discarded, so nothing outside can wait
        /// on it.
        /// </summary>
        private void LoadEnvironmentsTask()
        {
            List<UnityTask> tasks = new List<UnityTask>();
            // The rows are read immediately. An empty table queues no loads, and both dictionaries
            // stay empty.
            foreach (var row in GameEntry.DataTableComponent.GetDataTable<DataRowEnvironment>().GetAllDataRows())
            {
                // The callbacks capture this per-row id and use it as the dictionary key when the
                // load completes. Rows sharing an Id would overwrite each other, and the last load
                // to complete wins.
                var id = row.Id;
                var envSkyboxName = AssetUtility.GetSkyboxAsset(row.SkyboxAssetName);
                tasks.Add(LoadMatAssetTask(envSkyboxName, (mat) =>
                {
                    _skyboxMatDic[id] = mat;
                }));

                var envGroundName = AssetUtility.GetGroundAsset(row.GroundAssetName);
                tasks.Add(LoadMatAssetTask(envGroundName, (mat) =>
                {
                    _groundMatDic[id] = mat;
                }));
            }
            UnityTask.WhenAll(tasks);
        }

        /// <summary>
        /// Loads ten loading-animation frames as one batch plus ten single design icons, each into
        /// its own field. The format {i:00} pads to two digits, so the names run from M01 to M10.
        /// </summary>
        private void LoadSpritesTask()
        {
            List<string> loadingAssetNames = new List<string>();
            for (int i = 1; i <= 10; i++)
            {
                loadingAssetNames.Add(AssetUtility.GetSpriteAsset($"GIF/Loading/M{i:00}"));
            }
            var loadingTask = LoadSpriteAssetsTask(loadingAssetNames, (sprites) =>
            {
                _loadingSprites = sprites;
            });

            var aroundTask = LoadSpriteAssetTask(AssetUtility.GetSpriteAsset(DESIGN_AROUND_SPRITE_NAME), (sprite) =>
            {
                _designAroundSprite = sprite;
            });

            var aroundHTask = LoadSpriteAssetTask(AssetUtility.GetSpriteAsset(DESIGN_AROUND_H_SPRITE_NAME), (sprite) =>
            {
                _designAroundHSprite = sprite;
            });

            var calTask = LoadSpriteAssetTask(AssetUtility.GetSpriteAsset(DESIGN_CAL_SPRITE_NAME), (sprite) =>
            {
                _designCalSprite = sprite;
            });

            var landTask = LoadSpriteAssetTask(AssetUtility.GetSpriteAsset(DESIGN_LAND_SPRITE_NAME), (sprite) =>
            {
                _designLandSprite = sprite;
            });

            var move3DTask = LoadSpriteAssetTask(AssetUtility.GetSpriteAsset(DESIGN_MOVE3D_SPRITE_NAME), (sprite) =>
            {
                _designMove3DSprite = sprite;
            });

            var rgbTask = LoadSpriteAssetTask(AssetUtility.GetSpriteAsset(DESIGN_RGB_SPRITE_NAME), (sprite) =>
            {
                _designRgbSprite = sprite;
            });

            var takeOffTask = LoadSpriteAssetTask(AssetUtility.GetSpriteAsset(DESIGN_TAKEOFF_SPRITE_NAME), (sprite) =>
            {
                _designTakeOffSprite = sprite;
            });

            var droneTask = LoadSpriteAssetTask(AssetUtility.GetSpriteAsset(DESIGN_DRONE_SPRITE_NAME), (sprite) =>
            {
                _designDroneSprite = sprite;
            });

            var shapeTask = LoadSpriteAssetTask(AssetUtility.GetSpriteAsset(DESIGN_SHAPE_SPRITE_NAME), (sprite) =>
            {
                _designShapeSprite = sprite;
            });

            var packageTask = LoadSpriteAssetTask(AssetUtility.GetSpriteAsset(DESIGN_PACKAGE_SPRITE_NAME), (sprite) =>
            {
                _designPackageSprite = sprite;
            });

            // The combined task is not kept, so this group's completion cannot be observed from
            // outside; each icon getter becomes non-null on its own.
            UnityTask.WhenAll(loadingTask, aroundTask, aroundHTask, calTask, landTask, move3DTask, rgbTask, takeOffTask, droneTask, shapeTask, packageTask);
        }

        /// <summary>
        /// Runs as the continuation of the material task. For each prefab it resolves the asset
        /// name from a fixed row id in the entity data table and loads it into its field. AssetName
        /// is read from each row before its load starts, so every id used here must exist in the
        /// table when this method runs.
        /// </summary>
        private void LoadPrefabsTask(UnityTask task)
        {
            var table = GameEntry.DataTableComponent.GetDataTable<DataRowEntity>();
            // Each load starts as soon as its line runs, so the prefabs load concurrently and
            // finish in no fixed order.
            UnityTask task1 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(401).AssetName), (prefab) =>
            {
                // Puts the ground material on the prefab asset's shared material, so every ground
                // block instantiated later uses it. This relies on the material chain finishing
                // first and needs a MeshRenderer on the prefab's root object.
                prefab.GetComponent<MeshRenderer>().sharedMaterial = _groundMaterial;
                _groundBlockPrefab = prefab;
            });

            UnityTask task2 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(402).AssetName), (prefab) =>
            {
                _markBlockPrefab = prefab;
            });

            UnityTask task3 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(503).AssetName), (prefab) =>
            {
                _baseStationPolePrefab = prefab;
            });

            UnityTask task4 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(403).AssetName), (prefab) =>
            {
                _pathLabelPrefab = prefab;
            });

            UnityTask task5 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(200).AssetName), (prefab) =>
            {
                _boxShapePrefab = prefab;
            });

            UnityTask task6 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(201).AssetName), (prefab) =>
            {
                _coneShapePrefab = prefab;
            });

            UnityTask task7 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(202).AssetName), (prefab) =>
            {
                _cylinderShapePrefab = prefab;
            });

            UnityTask task8 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(203).AssetName), (prefab) =>
            {
                _frustumShapePrefab = prefab;
            });

            UnityTask task9 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(204).AssetName), (prefab) =>
            {
                _planeShapePrefab = prefab;
            });

            UnityTask task10 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(205).AssetName), (prefab) =>
            {
                _sphereShapePrefab = prefab;
            });

            UnityTask task11 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(206).AssetName), (prefab) =>
            {
                _shapePointPrefab = prefab;
            });

            UnityTask task12 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(300).AssetName), (prefab) =>
            {
                _dronePrefab = prefab;
            });

            UnityTask task13 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(301).AssetName), (prefab) =>
            {
                _droneTimePrefab = prefab;
            });

            UnityTask task14 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(100).AssetName), (prefab) =>
            {
                _aroundCmdPrefab = prefab;
            });

            UnityTask task15 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(107).AssetName), (prefab) =>
            {
                _aroundDCmdPrefab = prefab;
            });

            UnityTask task16 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(101).AssetName), (prefab) =>
            {
                _aroundHCmdPrefab = prefab;
            });

            UnityTask task17 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(102).AssetName), (prefab) =>
            {
                _calCmdPrefab = prefab;
            });

            UnityTask task18 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(103).AssetName), (prefab) =>
            {
                _intDevCmdPrefab = prefab;
            });

            UnityTask task19 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(104).AssetName), (prefab) =>
            {
                _landCmdPrefab = prefab;
            });

            UnityTask task20 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(105).AssetName), (prefab) =>
            {
                _move3DCmdPrefab = prefab;
            });

            UnityTask task21 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(106).AssetName), (prefab) =>
            {
                _takeOffCmdPrefab = prefab;
            });

            UnityTask task22 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(108).AssetName), (prefab) =>
            {
                _bezierCurveCmdPrefab = prefab;
            });

            UnityTask task23 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(502).AssetName), (prefab) =>
            {
                _bezierPointPrefab = prefab;
            });

            UnityTask task24 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(109).AssetName), (prefab) =>
            {
                _rgbGradientCmdPrefab = prefab;
            });

            UnityTask task25 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(110).AssetName), (prefab) =>
            {
                _hsvGradientCmdPrefab = prefab;
            });

            UnityTask task27 = LoadPrefabAssetTask(AssetUtility.GetEntityAsset(table.GetDataRow(601).AssetName), (prefab) =>
            {
                _circleRingShapePrefab = prefab;
            });

            // The group's task is dropped, so prefab getters fill in one by one as each load
            // finishes.
            UnityTask.WhenAll(task1, task2, task3, task4, task5, task6, task7, task8, task9, task10, task11,
                task12, task13, task14, task15, task16, task17, task18, task19, task20, task21, task22, task23, task24, task25, task27);
        }

        /// <summary>
        /// Shared material loader. Faulted and canceled tasks are logged and return early, and a
        /// cancellation is reported as a timeout. For a completed task the result info decides the
        /// outcome: an unsuccessful info logs its error message, a successful Material goes to
        /// onSuccess, and an asset of any other type is dropped without a message.
        /// </summary>
        private static UnityTask LoadMatAssetTask(string matAssetName, Action<Material> onSuccess)
        {
            return LazyMonoSingleton<TaskSingleton>.Instance.LoadAsset(matAssetName, typeof(Material)).ContinueWith((t) =>
            {
                if (t.IsFaulted)
                {
                    Log.Error($"Load asset {matAssetName} failure, message: {t.Exception}.");
                    return;
                }

                if (t.IsCanceled)
                {
                    Log.Error($"Load asset {matAssetName} timeout.");
                    return;
                }

                // Result is read only after the fault and cancel checks, since a faulted or
                // canceled task has no usable result.
                var info = t.Result;
                if (!info.IsSuccess)
                {
                    Log.Error($"Load asset {matAssetName} failure, message: {info.ErrorMessage}.");
                }
                else if (info.Asset is Material mat)
                {
                    onSuccess?.Invoke(mat);
                }

                // Returns the info to GameFramework's reference pool on both the success and the
                // failure path. onSuccess receives only the asset, never the info, so nothing
                // holds the pooled object afterwards.
                ReferencePool.Release(info);
            });
        }

        /// <summary>
        /// Batch sprite loader that makes one LoadAssets call for all names. If the whole task
        /// faults or is canceled, onSuccess is never called and the stored field keeps its previous
        /// value. Otherwise onSuccess always receives a list, possibly empty.
        /// </summary>
        private static UnityTask LoadSpriteAssetsTask(IEnumerable<string> assetNames, Action<List<Sprite>> onSuccess)
        {
            return LazyMonoSingleton<TaskSingleton>.Instance.LoadAssets(assetNames, typeof(Sprite)).ContinueWith((t) =>
            {
                if (t.IsFaulted)
                {
                    Log.Error($"Load sprites failure, message: {t.Exception}.");
                    return;
                }

                if (t.IsCanceled)
                {
                    Log.Error($"Load sprites timeout.");
                    return;
                }

                var infos = t.Result;
                List<Sprite> sprites = new List<Sprite>();
                // Failed infos are logged by their own AssetName and non-Sprite assets are
                // skipped, so the list can be shorter than the request. With infos in request
                // order, if M03 of ten fails, the list holds nine sprites and M04 sits at index 2.
                foreach(var info in infos)
                {
                    if (!info.IsSuccess)
                    {
                        Log.Error($"Load sprite {info.AssetName} failure, message: {info.ErrorMessage}.");
                    }
                    else
                    {
                        if (info.Asset is Sprite sprite)
                        {
                            sprites.Add(sprite);
                        }
                    }
                    // Every info is released inside the loop, whatever its outcome, once its asset
                    // has been copied into the list.
                    ReferencePool.Release(info);
                }

                onSuccess?.Invoke(sprites);
            });
        }

        /// <summary>
        /// Single sprite loader with the same fault, cancel, failure and type checks as the
        /// material loader. The log text is worded the same for every icon, so the embedded asset
        /// name is what identifies the failing one.
        /// </summary>
        private static UnityTask LoadSpriteAssetTask(string assetName, Action<Sprite> onSuccess)
        {
            return LazyMonoSingleton<TaskSingleton>.Instance.LoadAsset(assetName, typeof(Sprite)).ContinueWith((t) =>
            {
                if (t.IsFaulted)
                {
                    Log.Error($"Load around sprite {assetName} failure, message: {t.Exception}.");
                    return;
                }

                if (t.IsCanceled)
                {
                    Log.Error($"Load around sprite {assetName} timeout.");
                    return;
                }

                var info = t.Result;
                if (!info.IsSuccess)
                {
                    Log.Error($"Load around sprite {assetName} failure, message: {info.ErrorMessage}.");
                }
                else if (info.Asset is Sprite sprite)
                {
                    onSuccess?.Invoke(sprite);
                }

                ReferencePool.Release(info);
            });
        }

        /// <summary>
        /// Prefab loader following the same pattern. onSuccess receives the prefab asset itself, so
        /// changes made in the callback, such as the ground material, apply to the asset.
        /// </summary>
        private static UnityTask LoadPrefabAssetTask(string assetName, Action<GameObject> onSuccess)
        {
            return LazyMonoSingleton<TaskSingleton>.Instance.LoadAsset(assetName, typeof(GameObject)).ContinueWith((t) =>
            {
                if (t.IsFaulted)
                {
                    Log.Error($"Load prefab {assetName} failure, message: {t.Exception}.");
                    return;
                }

                if (t.IsCanceled)
                {
                    Log.Error($"Load prefab {assetName} timeout.");
                    return;
                }

                var info = t.Result;
                if (!info.IsSuccess)
                {
                    Log.Error($"Load prefab {assetName} failure, message: {info.ErrorMessage}.");
                }
                else if (info.Asset is GameObject go)
                {
                    onSuccess?.Invoke(go);
                }

                ReferencePool.Release(info);
            });
        }
        #endregion

        #region 当前对象字段

        /// <summary>
        /// Backing fields written only by the load callbacks. They stay null until then, and a
        /// repeated load overwrites them.
        /// </summary>
        private Material _groundMaterial;
        private Material _shapeMaterial;
        private Material _keyPointMaterial;
        private Material _shapePointMaterial;
        private Material _electricFenceMaterial;
        private Material _poleMaterial;
        /// <summary>
        /// Keyed by environment row Id. The readonly modifier keeps the dictionaries themselves
        /// fixed; only their entries are set, from load callbacks.
        /// </summary>
        private readonly Dictionary<int, Material> _skyboxMatDic = new Dictionary<int, Material>();
        private readonly Dictionary<int, Material> _groundMatDic = new Dictionary<int, Material>();

        /// <summary>
        /// Each of these is assigned a whole list by a batch callback; a later batch replaces the
        /// list rather than adding to it.
        /// </summary>
        private List<Sprite> _loadingSprites;
        private List<Sprite> _audioSprites;

        /// <summary>
        /// Filled by the single-sprite callbacks in LoadSpritesTask, each independently of the
        /// others.
        /// </summary>
        private Sprite _designAroundSprite;
        private Sprite _designAroundHSprite;
        private Sprite _designCalSprite;
        private Sprite _designLandSprite;
        private Sprite _designMove3DSprite;
        private Sprite _designRgbSprite;
        private Sprite _designTakeOffSprite;
        private Sprite _designDroneSprite;
        private Sprite _designShapeSprite;
        private Sprite _designPackageSprite;

        /// <summary>
        /// Filled by the prefab callbacks in LoadPrefabsTask, which only start after the material
        /// chain has ended.
        /// </summary>
        private GameObject _groundBlockPrefab;
        private GameObject _markBlockPrefab;
        private GameObject _baseStationPolePrefab;
        private GameObject _pathLabelPrefab;

        private GameObject _boxShapePrefab;
        private GameObject _coneShapePrefab;
        private GameObject _cylinderShapePrefab;
        private GameObject _frustumShapePrefab;
        private GameObject _planeShapePrefab;
        private GameObject _sphereShapePrefab;

        private GameObject _shapePointPrefab;

        private GameObject _dronePrefab;
        private GameObject _droneTimePrefab;

        private GameObject _aroundCmdPrefab;
        private GameObject _aroundDCmdPrefab;
        private GameObject _aroundHCmdPrefab;
        private GameObject _calCmdPrefab;
        private GameObject _intDevCmdPrefab;
        private GameObject _landCmdPrefab;
        private GameObject _move3DCmdPrefab;
        private GameObject _takeOffCmdPrefab;
        private GameObject _bezierCurveCmdPrefab;
        private GameObject _bezierPointPrefab;
        private GameObject _rgbGradientCmdPrefab;
        private GameObject _hsvGradientCmdPrefab;

        private GameObject _circleRingShapePrefab;
        #endregion
    }

}
