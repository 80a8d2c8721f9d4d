/*
 * Keeps the in-memory data for every shape in a design and mirrors each change onto the scene-side
 * components that draw shapes, key points and user-placed shape points. Regular shapes and
 * specific shapes such as the circle ring live in two dictionaries keyed by one shared ID counter;
 * user shape points get IDs from a second counter. Creation, cloning and loading register the data
 * first and then run coroutines in a fixed order: shape items, then key points, then shape points,
 * since the later steps ask the shape item component for that shape's transform functions.
 * Transform setters update the data and the shape item, then reposition key points and shape
 * points. Imported textures are read through UnityWebRequest into a dictionary that shapes
 * reference by a generated string ID.
 */
using System;
using System.Collections;
using SyriLia.Common;
using SyriLia.UnityTasks;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// Created with the owning ProcedureDesign, which it reads for ShowShape and
    /// ShapePointShowTrigger and calls back through UIController and SetShapeTexture. Almost every
    /// public method takes a shape ID, looks in _shapeDic first and _specificShapeDic second, and
    /// does nothing, or returns a neutral value, when the ID is in neither.
    /// </summary>
    public class ShapeController
    {
        /// <summary>
        /// Source of the global show flags and the UI controller; the controller never replaces it.
        /// </summary>
        readonly ProcedureDesign _procedureDesign;
        readonly ConstantComponent _constantComponent;
        readonly GLAxisComponent _glAxisComponent;
        readonly KeyPointComponent _keyPointComponent;
        readonly LocalizationComponent _localizationComponent;
        readonly UIComponent _uiComponent;
        readonly DesignCaseComponent _designCaseComponent;
        readonly ShapeItemComponent _shapeItemComponent;
        readonly ShapePointItemComponent _shapePointItemComponent;
        readonly SpecificShapeItemComponent _specificShapeItemComponent;
        readonly SpecificShapePointItemComponent _specificShapePointItemComponent;
        /// <summary>
        /// Regular shapes (plane, box, cylinder, cone, frustum, sphere) by shape ID. Lookups try
        /// this dictionary before _specificShapeDic, so an ID is expected to be in at most one of
        /// them; both take their IDs from _shapeSerialID.
        /// </summary>
        readonly Dictionary<int, BaseShape> _shapeDic;
        /// <summary>
        /// Loaded textures keyed by texture ID, either a GUID string from NewTextureID or an ID
        /// read from the design case. Shapes store only the ID in ShapeTexture.TextureID, and a
        /// cloned shape gets a new ID that maps to the same Texture2D object.
        /// </summary>
        readonly Dictionary<string, Texture2D> _textureDict;
        /// <summary>
        /// Specific shapes by shape ID; only CircleRingShape is created in this class. Their points
        /// are drawn by _specificShapePointItemComponent and are not kept in a ShapePoints list
        /// here.
        /// </summary>
        readonly Dictionary<int, BaseSpecificShape> _specificShapeDic;
        
        /// <summary>
        /// 获取形状数据
        /// </summary>
        public Dictionary<int, BaseShape> ShapeDic => _shapeDic;

        /// <summary>
        /// 获取特殊形状数据
        /// </summary>
        public Dictionary<int, BaseSpecificShape> SpecificShapeDic => _specificShapeDic;

        /// <summary>
        /// 获取形状数量
        /// </summary>
        public int ShapeCount => _shapeDic.Count + _specificShapeDic.Count;

        /// <summary>
        /// Next shape ID for both dictionaries. It starts at 1 and UnloadAllShapesTask sets it back
        /// to 1, so a live shape ID is never -1, which the select methods and the circle ring
        /// lookups use to mean no shape.
        /// </summary>
        int _shapeSerialID = 1; // 自增形状序列ID
        /// <summary>
        /// Next user shape point ID. Nothing in this class resets it, so point IDs keep rising
        /// across designs loaded in the same session.
        /// </summary>
        int _shapePointSerialID = 1; // 自增形状点序列ID
        
        /// <summary>
        /// All component references are read from GameEntry once here, so those components must
        /// already be registered when ProcedureDesign creates the controller; later changes to
        /// GameEntry are not picked up.
        /// </summary>
        public ShapeController(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            _constantComponent = GameEntry.ConstantComponent;
            _glAxisComponent = GameEntry.GLAxisComponent;
            _keyPointComponent = GameEntry.KeyPointComponent;
            _localizationComponent = GameEntry.LocalizationComponent;
            _uiComponent = GameEntry.UIComponent;
            _designCaseComponent = GameEntry.DesignCaseComponent;
            _shapeItemComponent = GameEntry.ShapeItemComponent;
            _shapePointItemComponent = GameEntry.ShapePointItemComponent;
            _specificShapeItemComponent = GameEntry.SpecificShapeItemComponent;
            _specificShapePointItemComponent = GameEntry.SpecificShapePointItemComponent;
            _shapeDic = new Dictionary<int, BaseShape>();
            _textureDict = new Dictionary<string, Texture2D>();
            _specificShapeDic = new Dictionary<int, BaseSpecificShape>();
        }
        
        /// <summary>
        /// 加载关键点Items
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="shape"></param>
        /// <returns></returns>
        IEnumerator LoadKeyPointItems(int shapeID, BaseShape shape)
        {
            // Requests the shape's forward transform function from the shape item, which
            // LoadShapeTask has already loaded, and hands it to the key point component so the key
            // points are placed with the shape's current transform.
            Func<Vector3, Vector3> transformPointFunc = _shapeItemComponent.TransformPointFunc(shapeID);
            yield return _keyPointComponent.LoadPointItemsCor(shapeID, shape, transformPointFunc);
        }
        
        /// <summary>
        /// 加载关键点Items
        /// </summary>
        /// <param name="specificShapeID"></param>
        /// <param name="specificShape"></param>
        /// <returns></returns>
        IEnumerator LoadKeyPointItems(int specificShapeID, BaseSpecificShape specificShape)
        {
            // Same as the regular overload, but the transform function comes from the specific
            // shape item component; the key point component receives the BaseSpecificShape
            // overload.
            Func<Vector3, Vector3> transformPointFunc = _specificShapeItemComponent.TransformPointFunc(specificShapeID);
            yield return _keyPointComponent.LoadPointItemsCor(specificShapeID, specificShape, transformPointFunc);
        }
        
        /// <summary>
        /// 加载形状因子
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="shape"></param>
        /// <param name="showTrigger"></param>
        /// <returns></returns>
        IEnumerator LoadShapePointItems(int shapeID, BaseShape shape, bool showTrigger)
        {
            // The points are copied to an array before loading, and the shape's IsShow is passed
            // so points of a hidden shape are created hidden.
            ShapePoint[] shapePoints = shape.ShapePoints.ToArray();
            yield return _shapePointItemComponent.LoadShapePointItemsCor(shapeID, shapePoints, showTrigger, shape.IsShow);
            
            // After the point items exist, each point's world Position is mapped back through the
            // shape's inverse transform into PosInLocal. The transform setters later rebuild
            // Position from PosInLocal with the forward function, so without this step the points
            // would not follow the shape.
            Func<Vector3, Vector3> inverseTransformPointFunc = _shapeItemComponent.InverseTransformPointFunc(shapeID);
            foreach (ShapePoint point in shapePoints)
            {
                // 计算在局部坐标的点位
                point.PosInLocal = inverseTransformPointFunc.Invoke(point.Position);
            }
        }
        
        /// <summary>
        /// 加载特殊形状因子
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="specificShape"></param>
        /// <returns></returns>
        IEnumerator LoadSpecificShapePointItems(int shapeID, BaseSpecificShape specificShape)
        {
            // Specific shapes have no ShapePoints list; their point items are built by the
            // specific point component from the shape data and the forward transform.
            Func<Vector3, Vector3> transformPointFunc = _specificShapeItemComponent.TransformPointFunc(shapeID);
            yield return _specificShapePointItemComponent.LoadPointItemsCor(shapeID, specificShape, transformPointFunc);
        }
        
        /// <summary>
        /// 加载所有形状内容
        /// </summary>
        /// <param name="shapeContents"></param>
        /// <returns></returns>
        IEnumerator LoadShapeContents(BaseShapeContent[] shapeContents)
        {
            // Each content gets the next ID in array order. With the counter at 1 and three
            // contents, the shapes get IDs 1, 2 and 3 and the counter ends at 4.
            var shapeTupleList = new List<(int shapeID, BaseShape shape)>();
            foreach (BaseShapeContent shapeContent in shapeContents)
            {
                int shapeID = _shapeSerialID++;
                BaseShape shape = ShapeDataUtility.ContentToShape(shapeContent);
                shapeTupleList.Add((shapeID, shape));
                // Shapes enter _shapeDic before any item is built, so queries by ID already find
                // them while the coroutines below run.
                _shapeDic[shapeID] = shape;
            }
            
            // All shape items are loaded in one batch and this coroutine waits for it, because the
            // loop below asks the shape item component for each shape's transform functions.
            yield return _shapeItemComponent.LoadAllShapeItemsCor(shapeTupleList.ToArray());

            var tuples = new List<(int shapeID, BaseShape shape, Func<Vector3, Vector3> transformPointFunc)>();
            var shapePointTupleList = new List<(int shapeID, ShapePoint[] shapePoints)>();
            foreach ((int shapeID, BaseShape shape) in shapeTupleList)
            {
                // 变换点函数
                Func<Vector3, Vector3> transformPointFunc = _shapeItemComponent.TransformPointFunc(shapeID);
                tuples.Add((shapeID, shape, transformPointFunc));
                
                // 逆变换点函数
                Func<Vector3, Vector3> inverseTransformPointFunc = _shapeItemComponent.InverseTransformPointFunc(shapeID);
                List<ShapePoint> shapePoints = shape.ShapePoints;
                // Shapes without user points are left out of the point batch, so the point
                // component only receives shapes that have points.
                if (shapePoints.Count > 0)
                {
                    foreach (ShapePoint shapePoint in shapePoints)
                    {
                        // 创建形状点ID
                        shapePoint.ShapePointID = _shapePointSerialID++;
                        // 计算在局部坐标的点位
                        shapePoint.PosInLocal = inverseTransformPointFunc.Invoke(shapePoint.Position);
                    }
                    shapePointTupleList.Add((shapeID, shapePoints.ToArray()));
                }
            }
            // Key points for all shapes are created in one batch, each with its own shape's
            // forward transform.
            yield return _keyPointComponent.LoadPointItemsCor(tuples.ToArray());
            // The show trigger is read once here and applies to every loaded point.
            bool showTrigger = _procedureDesign.ShapePointShowTrigger;
            yield return _shapePointItemComponent.LoadAllShapePointItemsCor(shapePointTupleList.ToArray(), showTrigger);
        }
        
        /// <summary>
        /// 加载所有特殊形状内容
        /// </summary>
        /// <param name="specificShapeContents"></param>
        /// <returns></returns>
        IEnumerator LoadSpecificShapeContents(BaseSpecificShapeContent[] specificShapeContents)
        {
            // Specific shapes use the same ID counter as regular shapes, so when LoadAllShapesCor
            // loads both, specific shapes get the IDs after the regular ones.
            var shapeTupleList = new List<(int shapeID, BaseSpecificShape shape)>();
            foreach (BaseSpecificShapeContent shapeContent in specificShapeContents)
            {
                int shapeID = _shapeSerialID++;
                BaseSpecificShape shape = ShapeDataUtility.ContentToSpecificShape(shapeContent);
                shapeTupleList.Add((shapeID, shape));
                _specificShapeDic[shapeID] = shape;
            }
            
            yield return _specificShapeItemComponent.LoadAllShapeItemsCor(shapeTupleList.ToArray());

            var tuples = new List<(int shapeID, BaseSpecificShape shape, Func<Vector3, Vector3> transformPointFunc)>();
            foreach ((int shapeID, BaseSpecificShape shape) in shapeTupleList)
            {
                // 变换点函数
                Func<Vector3, Vector3> transformPointFunc = _specificShapeItemComponent.TransformPointFunc(shapeID);
                tuples.Add((shapeID, shape, transformPointFunc));
            }
            // The same tuples feed both the key point batch and the specific point batch, so both
            // use identical transform functions.
            yield return _keyPointComponent.LoadPointItemsCor(tuples.ToArray());
            yield return _specificShapePointItemComponent.LoadAllPointItemsCor(tuples.ToArray());
        }
        
        /// <summary>
        /// 创建平面形状
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        PlaneShape NewPlaneShape(Vector3 position)
        {
            // Every setting except the position comes from ConstantComponent; length and width
            // both use PlaneMeshSize, so a new plane starts square.
            return new PlaneShape(_constantComponent.PlaneMeshSize, _constantComponent.PlaneMeshSize, 
                _constantComponent.PlaneShapePivot)
            {
                Scale = _constantComponent.PlaneScale,
                Position = position,
                EulerAngle = _constantComponent.PlaneAngle,
                LenNum = _constantComponent.PlaneLenNum,
                WidthNum = _constantComponent.PlaneWidthNum,
                AisleNum = _constantComponent.PlaneAisleNum,
                Mode = _constantComponent.PlaneMode
            };
        }

        /// <summary>
        /// 创建立方体形状
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        BoxShape NewBoxShape(Vector3 position)
        {
            // Length, width and height all use BoxMeshSize, so a new box starts as a cube; Scale,
            // angle, subdivision counts and Mode are the configured defaults.
            return new BoxShape(_constantComponent.BoxMeshSize, _constantComponent.BoxMeshSize, 
                _constantComponent.BoxMeshSize, _constantComponent.BoxShapePivot)
            {
                Scale = _constantComponent.BoxScale,
                Position = position,
                EulerAngle = _constantComponent.BoxAngle,
                LenNum = _constantComponent.BoxLenNum,
                WidthNum = _constantComponent.BoxWidthNum,
                HeightNum = _constantComponent.BoxHeightNum,
                AisleNum = _constantComponent.BoxAisleNum,
                Mode = _constantComponent.BoxMode
            };
        }

        /// <summary>
        /// 创建圆柱体形状
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        CylinderShape NewCylinderShape(Vector3 position)
        {
            // Built from the configured height and radius; ArcNum and HeightNum set the
            // subdivision counts that the key points are generated from.
            return new CylinderShape(_constantComponent.CylinderMeshHeight, _constantComponent.CylinderMeshRadius, 
                _constantComponent.CylinderShapePivot)
            {
                Scale = _constantComponent.CylinderScale,
                Position = position,
                EulerAngle = _constantComponent.CylinderAngle,
                ArcNum = _constantComponent.CylinderArcNum,
                HeightNum = _constantComponent.CylinderHeightNum,
                AisleNum = _constantComponent.CylinderAisleNum,
                Mode = _constantComponent.CylinderMode
            };
        }

        /// <summary>
        /// 创建圆锥体形状
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        ConeShape NewConeShape(Vector3 position)
        {
            // Built from the configured cone height and base radius; the remaining settings mirror
            // the cylinder.
            return new ConeShape(_constantComponent.ConeMeshHeight, _constantComponent.ConeMeshRadius, 
                _constantComponent.ConeShapePivot)
            {
                Scale = _constantComponent.ConeScale,
                Position = position,
                EulerAngle = _constantComponent.ConeAngle,
                ArcNum = _constantComponent.ConeArcNum,
                HeightNum = _constantComponent.ConeHeightNum,
                AisleNum = _constantComponent.ConeAisleNum,
                Mode = _constantComponent.ConeMode
            };
        }

        /// <summary>
        /// 创建锥台形状
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        FrustumShape NewFrustumShape(Vector3 position)
        {
            // Takes separate top and bottom radii from ConstantComponent, unlike the single radius
            // of the cylinder and cone.
            return new FrustumShape(_constantComponent.FrustumMeshHeight, _constantComponent.FrustumMeshTopRadius, 
                _constantComponent.FrustumMeshBottomRadius, _constantComponent.FrustumShapePivot)
            {
                Scale = _constantComponent.FrustumScale,
                Position = position,
                EulerAngle = _constantComponent.FrustumAngle,
                ArcNum = _constantComponent.FrustumArcNum,
                HeightNum = _constantComponent.FrustumHeightNum,
                AisleNum = _constantComponent.FrustumAisleNum,
                Mode = _constantComponent.FrustumMode
            };
        }

        /// <summary>
        /// 创建球体形状
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        SphereShape NewSphereShape(Vector3 position)
        {
            // Sphere subdivision is set through Longitude and Latitude, not arc and height counts.
            return new SphereShape(_constantComponent.SphereMeshRadius, _constantComponent.SphereShapePivot)
            {
                Scale = _constantComponent.SphereScale,
                Position = position,
                EulerAngle = _constantComponent.SphereAngle,
                Longitude = _constantComponent.SphereLonNum,
                Latitude =  _constantComponent.SphereLatNum,
                AisleNum = _constantComponent.SphereAisleNum,
                Mode = _constantComponent.SphereMode
            };
        }
        
        /// <summary>
        /// 创建圆环形状
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public BaseSpecificShape NewCircleRingShape(Vector3 position)
        {
            // Unlike the regular shapes, the arc count is a constructor argument and no Mode,
            // AisleNum or pivot is set. The method is public while the regular factories are
            // private and reached through NewShapeData.
            float height = _constantComponent.CircleRingMeshHeight;
            float innerRadius = _constantComponent.CircleRingMeshInnerRadius;
            float outerRadius = _constantComponent.CircleRingMeshOuterRadius;
            int arcNum = _constantComponent.CircleRingArcNum;
            return new CircleRingShape(height, innerRadius, outerRadius, arcNum)
            {
                Scale = _constantComponent.CircleRingScale,
                Position = position,
                EulerAngle = _constantComponent.CircleRingAngle
            };
        }

        /// <summary>
        /// Shows the loading indicator and runs LoadTextureCor as a UnityTask. On every path
        /// EndLoading runs before onCompleted; a request error and a null texture are both reported
        /// as failure with (false, null), logged, and shown in an ImportTextureFail dialog, so
        /// callers only need to handle success. No progress callback is passed.
        /// </summary>
        void LoadTexture(string texPath, Action<bool, Texture2D> onCompleted)
        {
            _procedureDesign.StartLoading(MessageType.IsLoading);
            UnityTask.Run(() => LoadTextureCor(texPath, null, 
                p_error =>
                {
                    _procedureDesign.EndLoading();
                    onCompleted?.Invoke(false,null);
                    Log.Error($"Import texture failure, message:{p_error}.");
                    _uiComponent.ShowConfirmDialog(MessageType.ImportTextureFail);
                }, 
                p_texture2D => 
                {
                    _procedureDesign.EndLoading();
                    if (p_texture2D == null)
                    {
                        onCompleted?.Invoke(false,null);
                        Log.Error("Import texture failure, message: texture2D is null.");
                        _uiComponent.ShowConfirmDialog(MessageType.ImportTextureFail);
                        return;
                    }

                    onCompleted?.Invoke(true, p_texture2D);
                })
            );
        }

        /// <summary>
        /// 加载纹理
        /// </summary>
        /// <param name="texPath"></param>
        /// <param name="onProgress"></param>
        /// <param name="onError"></param>
        /// <param name="onCompleted"></param>
        /// <returns></returns>
        static IEnumerator LoadTextureCor(string texPath, Action<float> onProgress, Action<string> onError,
            Action<Texture2D> onCompleted)
        {
            // Progress is reported as 0 first and then once per frame while the request runs;
            // yield return null waits one frame between polls.
            onProgress?.Invoke(0f);
            using UnityWebRequest unityWebRequest = UnityWebRequestTexture.GetTexture(texPath);
            UnityWebRequestAsyncOperation operation = unityWebRequest.SendWebRequest();
            while (!operation.isDone)
            {
                onProgress?.Invoke(operation.progress);
                yield return null;
            }

            // Only Result.Success decodes the texture; every other result passes the request's
            // error text to onError and onCompleted is not called.
            if (unityWebRequest.result == UnityWebRequest.Result.Success)
            {
                Texture2D texture2D = DownloadHandlerTexture.GetContent(unityWebRequest);
                onCompleted?.Invoke(texture2D);
            }
            else
            {
                onError?.Invoke(unityWebRequest.error);
            }
        }

        /// <summary>
        /// Reads the textures one at a time in array order. A failed request is logged and skipped,
        /// so that texture ID stays out of _textureDict and GetTexture2D returns null for it, while
        /// the rest still load.
        /// </summary>
        IEnumerator LoadAllTexturesCor((string textureID, string texPath)[] tuples)
        {
            foreach ((string textureID, string texPath) in tuples)
            {
                using UnityWebRequest unityWebRequest = UnityWebRequestTexture.GetTexture(texPath);
                // Yielding the async operation suspends the coroutine until that request finishes,
                // so requests never overlap.
                yield return unityWebRequest.SendWebRequest();
                if (unityWebRequest.result == UnityWebRequest.Result.Success)
                {
                    Texture2D texture2D = DownloadHandlerTexture.GetContent(unityWebRequest);
                    _textureDict[textureID] = texture2D;
                }
                else
                {
                    Log.Error($"Load texture '{texPath}' fail!");
                }
            }
            yield return null;
        }
        
        /// <summary>
        /// 获取形状矢量
        /// </summary>
        /// <param name="shapeID"></param>
        /// <returns></returns>
        (Vector3 pos, Vector3 angle, Vector3 scale, Vector3 normal) GetVector3s(int shapeID)
        {
            // Regular shapes are asked first; an ID in neither dictionary returns the default
            // tuple, with position, angle, scale and normal all Vector3.zero.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                return _shapeItemComponent.GetVector3s(shapeID);
            }
            
            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                return _specificShapeItemComponent.GetVector3s(shapeID);
            }
            
            return default;
        }
        
        /// <summary>
        /// 克隆形状
        /// </summary>
        /// <param name="shape"></param>
        /// <returns></returns>
        BaseShape CloneShape(BaseShape shape)
        {
            // The clone gets its own texture ID mapped to the same Texture2D, so retexturing the
            // clone later does not change the source's entry. When the source has no ID, or the ID
            // is not in _textureDict, the clone keeps the ID from Clone unchanged.
            BaseShape cloneShape = shape.Clone();
            
            // 同步纹理
            ShapeTexture cloneShapeTexture = cloneShape.ShapeTexture;
            if (!string.IsNullOrEmpty(cloneShapeTexture.TextureID) 
                && _textureDict.TryGetValue(cloneShapeTexture.TextureID, out Texture2D texture2D))
            {
                string textureID = NewTextureID();
                _textureDict[textureID] = texture2D;
                cloneShapeTexture.TextureID = textureID;
            }
            // 创建新的形状点ID
            foreach (ShapePoint shapePoint in cloneShape.ShapePoints)
            {
                // Cloned points are renumbered so point IDs stay unique across shapes; their
                // Position and PosInLocal are not touched here.
                shapePoint.ShapePointID = _shapePointSerialID++;
            }

            return cloneShape;
        }

        /// <summary>
        /// 克隆形状
        /// </summary>
        /// <param name="shape"></param>
        /// <returns></returns>
        BaseSpecificShape CloneSpecificShape(BaseSpecificShape shape)
        {
            // Specific shapes have no texture or ShapePoints handling, so the clone is returned as
            // is.
            BaseSpecificShape cloneShape = shape.Clone();
            
            return cloneShape;
        }

        /// <summary>
        /// 创建新纹理ID
        /// </summary>
        /// <returns></returns>
        string NewTextureID()
        {
            // A new GUID string per call, so texture IDs from imports and clones do not collide
            // with each other.
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// 显示临时形状点
        /// </summary>
        /// <param name="position"></param>
        public void ShowTempShapePoint(Vector3 position)
        {
            // The temporary point item is activated only if it is inactive, and moved on every
            // call, so this can run every frame while the cursor moves.
            if (!_shapePointItemComponent.GetTempShapePointItem().SelfActive)
            {
                _shapePointItemComponent.GetTempShapePointItem().SetSelfActive(true);
            }
            _shapePointItemComponent.GetTempShapePointItem().UpdatePosition(position);
        }

        /// <summary>
        /// 隐藏临时形状点
        /// </summary>
        public void HideTempShapePoint()
        {
            // Deactivates only when active; calling it repeatedly does nothing more.
            if (_shapePointItemComponent.GetTempShapePointItem().SelfActive)
            {
                _shapePointItemComponent.GetTempShapePointItem().SetSelfActive(false);
            }
        }
        
        /// <summary>
        /// 获取形状点数据
        /// </summary>
        /// <param name="ownerShapeID"></param>
        /// <param name="shapePointID"></param>
        public ShapePoint GetShapePointData(int ownerShapeID, int shapePointID)
        {
            // Returns null only when the owner is not a regular shape, which includes specific
            // shapes. If the owner exists but has no point with that ID, First throws
            // InvalidOperationException.
            if (_shapeDic.TryGetValue(ownerShapeID, out BaseShape shape))
            {
                return shape.ShapePoints.First(p => p.ShapePointID == shapePointID);
            }
            return null;
        }
        
        /// <summary>
        /// 设置形状点显示触发器
        /// </summary>
        /// <param name="showTrigger"></param>
        public void SetShapePointShowTrigger(bool showTrigger)
        {
            // Only points of regular shapes receive the trigger; specific shape points are drawn
            // by another component and are not touched.
            foreach (BaseShape shape in _shapeDic.Values)
            {
                foreach (ShapePoint shapePoint in shape.ShapePoints)
                {
                    _shapePointItemComponent.SetShapePointShowTrigger(shapePoint.ShapePointID, showTrigger);
                }
            }
        }
        
        /// <summary>
        /// 设置形状点位置
        /// </summary>
        /// <param name="ownerShapeID"></param>
        /// <param name="shapePointID"></param>
        /// <param name="posInt"></param>
        public void SetShapePointPos(int ownerShapeID, int shapePointID, Vector3Int posInt)
        {
            // The new world position also updates PosInLocal through the owner's inverse
            // transform, so when the shape is later moved, rotated or scaled the point stays at
            // this spot relative to the shape. First throws if no point has the ID.
            if (_shapeDic.TryGetValue(ownerShapeID, out BaseShape shape))
            {
                Vector3 pos = posInt.ToUnityVector3();
                ShapePoint shapePoint = shape.ShapePoints.First(p => p.ShapePointID == shapePointID);
                shapePoint.Position = pos;
                Func<Vector3, Vector3> inverseTransformPointFunc = _shapeItemComponent.InverseTransformPointFunc(ownerShapeID);
                shapePoint.PosInLocal = inverseTransformPointFunc.Invoke(pos);
                _shapePointItemComponent.SetShapePosition(shapePoint.ShapePointID, pos);
            }
        }
        
        /// <summary>
        /// 判断是否是特殊形状
        /// </summary>
        /// <param name="shapeID"></param>
        public bool IsSpecificShape(int shapeID)
        {
            // Only _specificShapeDic is checked, so an unknown ID also returns false.
            return _specificShapeDic.ContainsKey(shapeID);
        }
        
        /// <summary>
        /// 获取所有形状数据
        /// </summary>
        public (BaseShape[] baseShapes, BaseSpecificShape[] specificShapes) GetAllShapeData()
        {
            // Returns array snapshots, so adding or removing shapes later does not change them,
            // while the shape objects themselves are shared.
            return (_shapeDic.Values.ToArray(), _specificShapeDic.Values.ToArray());
        }

        /// <summary>
        /// 获取形状数据
        /// </summary>
        /// <param name="shapeID"></param>
        public (BaseShape BaseShape, BaseSpecificShape SpecificShape) GetShapeDatum(int shapeID)
        {
            // At most one element of the tuple is non-null; (null, null) means the ID is unknown.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                return (shape, null);
            }

            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                return (null, specificShape);
            }

            return (null, null);
        }

        /// <summary>
        /// 获取形状是否锁定
        /// </summary>
        /// <param name="shapeID"></param>
        public bool GetShapeIsLocked(int shapeID)
        {
            // An unknown ID reads as unlocked.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                return shape.IsLocked;
            }

            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                return specificShape.IsLocked;
            }
            return false;
        }
        
        /// <summary>
        /// 获取形状是否显示
        /// </summary>
        /// <param name="shapeID"></param>
        public bool GetShapeIsShow(int shapeID)
        {
            // An unknown ID reads as hidden.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                return shape.IsShow;
            }
            
            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                return specificShape.IsShow;
            }
            return false;
        }
        
        /// <summary>
        /// 获取形状的位置
        /// </summary>
        /// <param name="shapeID"></param>
        /// <returns></returns>
        public Vector3 GetShapePosition(int shapeID)
        {
            // These getters return the values stored in the shape data, which the setters below
            // store after ToLeftHand for angle and scale, not the values held by the shape item.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                return shape.Position;
            }
            
            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                return specificShape.Position;
            }
            return Vector3.zero;
        }
        
        /// <summary>
        /// 获取形状的角度
        /// </summary>
        /// <param name="shapeID"></param>
        /// <returns></returns>
        public Vector3 GetShapeAngle(int shapeID)
        {
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                return shape.EulerAngle;
            }
            
            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                return specificShape.EulerAngle;
            }
            return Vector3.zero;
        }
        
        /// <summary>
        /// 获取形状的缩放
        /// </summary>
        /// <param name="shapeID"></param>
        /// <returns></returns>
        public Vector3 GetShapeScale(int shapeID)
        {
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                return shape.Scale;
            }
            
            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                return specificShape.Scale;
            }
            return Vector3.zero;
        }
        
        /// <summary>
        /// 获取形状的不透明度
        /// </summary>
        /// <param name="shapeID"></param>
        /// <returns></returns>
        public int GetShapeAlpha(int shapeID)
        {
            // Alpha is an int and an unknown ID reads as 100.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                return shape.Alpha;
            }

            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                return specificShape.Alpha;
            }
            return 100;
        }

        /// <summary>
        /// For each circle ring, the local point (0, Height * 0.5, 0) is moved to world space with
        /// the ring's forward transform, and the first ring whose point lies within 0.05 units of
        /// circlePoint is returned; otherwise -1. For a ring of height 0.2 the local point is (0,
        /// 0.1, 0). When rings overlap, the result follows dictionary enumeration order.
        /// </summary>
        public int GetCircleRingShapeByCirclePoint(Vector3 circlePoint)
        {
            foreach (KeyValuePair<int, BaseSpecificShape> keyValuePair in _specificShapeDic)
            {
                var shapeID = keyValuePair.Key;
                var specificShape = keyValuePair.Value;
                if (specificShape is CircleRingShape circleRingShape)
                {
                    var point = new Vector3(0, circleRingShape.Height * 0.5f, 0);
                    point = _specificShapeItemComponent.TransformPointFunc(shapeID).Invoke(point);
                    if (Vector3.Distance(point, circlePoint) < 0.05f)
                    {
                        return shapeID;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Tests the point against each circle ring's arc, using the ring's stored Position as the
        /// center, and returns the first match in enumeration order or -1.
        /// </summary>
        public int GetCircleRingShapeByPoint(Vector3 point)
        {
            foreach (KeyValuePair<int, BaseSpecificShape> keyValuePair in _specificShapeDic)
            {
                var shapeID = keyValuePair.Key;
                var specificShape = keyValuePair.Value;
                if (specificShape is CircleRingShape circleRingShape)
                {
                    if (IsOnCircleRingArc(shapeID, circleRingShape.Position, point))
                    {
                        return shapeID;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Two checks with a 0.01 tolerance: the offset of point from circlePoint along the ring's
        /// normal, and the gap between the distance from circlePoint and the radius. The specific
        /// ID must be in _specificShapeDic, or the indexer below throws KeyNotFoundException.
        /// </summary>
        public bool IsOnCircleRingArc(int specificShapeID, Vector3 circlePoint, Vector3 point)
        {
            var normal = _specificShapeItemComponent.GetVector3s(specificShapeID).normal;
            if (Mathf.Abs(Vector3.Dot(normal, point - circlePoint)) < 0.01f)
            {
                // The radius is half of Scale.x from the stored data. With Scale.x = 4 the radius
                // is 2, so a point in the ring's plane at distance 2.005 passes and one at 2.02
                // fails.
                var radius = _specificShapeDic[specificShapeID].Scale.x * 0.5f;
                var distance = Vector3.Distance(point, circlePoint);
                if (Mathf.Abs(radius - distance) < 0.01f)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// 设置形状位置
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="posInt"></param>
        public void SetShapePosition(int shapeID, Vector3Int posInt)
        {
            // Order matters: the data and the shape item are updated first, and the forward
            // transform function is requested after the item has moved; key points and shape
            // points are then placed with it.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                shape.Position = posInt.ToUnityVector3();
                _shapeItemComponent.SetShapePosition(shapeID, posInt);
                Func<Vector3, Vector3> transformPointFunc = _shapeItemComponent.TransformPointFunc(shapeID);
                _keyPointComponent.TransformKeyPoints(shapeID, shape, transformPointFunc);
                foreach (ShapePoint shapePoint in shape.ShapePoints)
                {
                    // Each point's world position is rebuilt from its unchanged PosInLocal, so
                    // user points move with the shape instead of staying at their old world
                    // position.
                    Vector3 pos = transformPointFunc.Invoke(shapePoint.PosInLocal);
                    shapePoint.Position = pos;
                    _shapePointItemComponent.SetShapePosition(shapePoint.ShapePointID, pos);
                }
                return;
            }
            
            // Specific shapes keep their points in the specific point component, which repositions
            // them from the shape data and the new transform.
            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                specificShape.Position = posInt.ToUnityVector3();
                _specificShapeItemComponent.SetShapePosition(shapeID, posInt);
                Func<Vector3, Vector3> transformPointFunc = _specificShapeItemComponent.TransformPointFunc(shapeID);
                _keyPointComponent.TransformKeyPoints(shapeID, specificShape, transformPointFunc);
                _specificShapePointItemComponent.TransformShapePoints(shapeID, specificShape, transformPointFunc);
            }
        }
        
        /// <summary>
        /// 设置形状角度
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="angleInt"></param>
        public void SetShapeAngle(int shapeID, Vector3Int angleInt)
        {
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                // The shape data keeps the ToLeftHand conversion of the angle while the shape item
                // receives the raw input, so the two store it in different forms; GetShapeAngle
                // returns the converted value.
                shape.EulerAngle = angleInt.ToLeftHand().ToVector3();
                _shapeItemComponent.SetShapeAngle(shapeID, angleInt);
                Func<Vector3, Vector3> transformPointFunc = _shapeItemComponent.TransformPointFunc(shapeID);
                _keyPointComponent.TransformKeyPoints(shapeID, shape, transformPointFunc);
                foreach (ShapePoint shapePoint in shape.ShapePoints)
                {
                    Vector3 pos = transformPointFunc.Invoke(shapePoint.PosInLocal);
                    shapePoint.Position = pos;
                    _shapePointItemComponent.SetShapePosition(shapePoint.ShapePointID, pos);
                }
                return;
            }
            
            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                // Same split as for regular shapes: converted angle in the data, raw angle to the
                // item, then key points and specific points are placed with the new transform.
                specificShape.EulerAngle = angleInt.ToLeftHand().ToVector3();
                _specificShapeItemComponent.SetShapeAngle(shapeID, angleInt);
                Func<Vector3, Vector3> transformPointFunc = _specificShapeItemComponent.TransformPointFunc(shapeID);
                _keyPointComponent.TransformKeyPoints(shapeID, specificShape, transformPointFunc);
                _specificShapePointItemComponent.TransformShapePoints(shapeID, specificShape, transformPointFunc);
            }
        }
        
        /// <summary>
        /// 设置形状缩放量
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="scale"></param>
        public void SetShapeScale(int shapeID, Vector3 scale)
        {
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                // As with the angle, the data keeps the ToLeftHand scale and the item receives the
                // raw one. User points are recomputed from PosInLocal, so they scale with the
                // shape.
                shape.Scale = scale.ToLeftHand();
                _shapeItemComponent.SetShapeScale(shapeID, scale);
                Func<Vector3, Vector3> transformPointFunc = _shapeItemComponent.TransformPointFunc(shapeID);
                _keyPointComponent.TransformKeyPoints(shapeID, shape, transformPointFunc);
                foreach (ShapePoint shapePoint in shape.ShapePoints)
                {
                    Vector3 pos = transformPointFunc.Invoke(shapePoint.PosInLocal);
                    shapePoint.Position = pos;
                    _shapePointItemComponent.SetShapePosition(shapePoint.ShapePointID, pos);
                }
                return;
            }
            
            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                specificShape.Scale = scale.ToLeftHand();
                _specificShapeItemComponent.SetShapeScale(shapeID, scale);
                Func<Vector3, Vector3> transformPointFunc = _specificShapeItemComponent.TransformPointFunc(shapeID);
                _keyPointComponent.TransformKeyPoints(shapeID, specificShape, transformPointFunc);
                _specificShapePointItemComponent.TransformShapePoints(shapeID, specificShape, transformPointFunc);
            }
        }
        
        /// <summary>
        /// 设置形状不透明度
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="alpha"></param>
        public void SetShapeAlpha(int shapeID, int alpha)
        {
            // Alpha changes only how the shape is drawn, so key points and shape points are left
            // alone.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                shape.Alpha = alpha;
                _shapeItemComponent.SetShapeAlpha(shapeID, alpha);
                return;
            }
            
            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                specificShape.Alpha = alpha;
                _specificShapeItemComponent.SetShapeAlpha(shapeID, alpha);
            }
        }
        
        /// <summary>
        /// 设置形状是否锁定
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="isLocked"></param>
        public void SetIsLocked(int shapeID, bool isLocked)
        {
            // Only the flag and the UI are updated; this class does not check IsLocked before
            // moving or editing a shape.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                shape.IsLocked = isLocked;
                _procedureDesign.UIController.SetShapeIsLocked(shapeID, isLocked);
                return;
            }
            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                specificShape.IsLocked = isLocked;
                _procedureDesign.UIController.SetShapeIsLocked(shapeID, isLocked);
            }
        }
        
        /// <summary>
        /// 设置xyz轴方向
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="glAxis"></param>
        public void SetGLAxis(int shapeID, GLAxis glAxis)
        {
            // Runs only when shapes are shown globally and this shape is visible. Pressing the
            // same axis repeatedly cycles through states: from XYZ, pressing X sets IsGlobal to
            // true and the gizmo to X; pressing X again sets IsGlobal to false with X kept;
            // pressing X a third time returns the gizmo to XYZ. From X, pressing Y switches
            // straight to Y and leaves IsGlobal as it was.
            if (_procedureDesign.ShowShape && GetShapeIsShow(shapeID))
            {
                (Vector3 pos, Vector3 angle, Vector3 scale, Vector3 normal) valueTuple3 = GetVector3s(shapeID);
                Vector3 pos = valueTuple3.pos;
                Vector3 angle = valueTuple3.angle;
                Vector3 scale = valueTuple3.scale;
                Vector3 normal = valueTuple3.normal;
                GLAxis shapeGLAxis = _glAxisComponent.GetShapeGLAxis(shapeID);
                if (shapeGLAxis == glAxis)
                {
                    if (_glAxisComponent.IsGlobal)
                    {
                        _glAxisComponent.IsGlobal = false;
                    }
                    else
                    {
                        _glAxisComponent.SetShapeGLAxis(shapeID, pos, angle, scale, normal, GLAxis.XYZ);
                    }
                }
                else
                {
                    if (shapeGLAxis == GLAxis.XYZ)
                    {
                        _glAxisComponent.IsGlobal = true;
                    }
                    _glAxisComponent.SetShapeGLAxis(shapeID, pos, angle, scale, normal, glAxis);
                }
            }
        }
        
        /// <summary>
        /// 设置形状分组显示状态
        /// </summary>
        /// <param name="isActive"></param>
        public void SetShapeGroupActive(bool isActive)
        {
            // Shape items are toggled one by one, while key points and shape points are toggled as
            // whole groups. Each shape's IsShow is not changed, so individual visibility returns
            // when the group is shown again.
            foreach (int shapeID in _shapeDic.Keys)
            {
                _shapeItemComponent.SetShapeGroupActive(shapeID, isActive);
            }
            _keyPointComponent.SetGroupActive(isActive);
            _shapePointItemComponent.SetShapePointGroupActive(isActive);
            
            foreach (int shapeID in _specificShapeDic.Keys)
            {
                _specificShapeItemComponent.SetShapeGroupActive(shapeID, isActive);
            }
        }
        
        /// <summary>
        /// 设置形状显示状态
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="isActive"></param>
        public void SetShapeSelfActive(int shapeID, bool isActive)
        {
            // Hiding a regular shape also hides its key points and user points, and IsShow is
            // stored so SetGLAxis and InitAllShapes respect it. For specific shapes only the item
            // and key points are toggled here.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                shape.IsShow = isActive;
                _shapeItemComponent.SetShapeSelfActive(shapeID, isActive);
                _keyPointComponent.SetShapeSelfActive(shapeID, isActive);
                _shapePointItemComponent.SetShapePointSelfActive(shapeID, isActive);
                return;
            }
            
            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                specificShape.IsShow = isActive;
                _specificShapeItemComponent.SetShapeSelfActive(shapeID, isActive);
                _keyPointComponent.SetShapeSelfActive(shapeID, isActive);
            }
        }
        
        /// <summary>
        /// 设置形状形变方式
        /// </summary>
        /// <param name="shapeID"></param>
        public void SetShapeMode(int shapeID, Mode mode)
        {
            // Only regular shapes have a Mode here. The key points are reloaded in a UnityTask
            // that is not awaited, so the method returns before they are rebuilt.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                shape.Mode = mode;
                Func<Vector3, Vector3> transformPointFunc = _shapeItemComponent.TransformPointFunc(shapeID);
                UnityTask.Run(() => _keyPointComponent.ReloadKeyPointItems(shapeID, shape, transformPointFunc));
            }
        }
        
        /// <summary>
        /// 设置形状中心点
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="shapePivot"></param>
        public void SetShapePivot(int shapeID, ShapePivot shapePivot)
        {
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                // VertexOffset is read before and after the pivot change, and the difference is
                // used to shift every user point. shape is passed by ref, so the following lines
                // use whatever the shape item component leaves in the local variable.
                Vector3 lastPivot = shape.VertexOffset;
                shape.ShapePivot = shapePivot;
                _shapeItemComponent.SetShapePivot(shapeID, ref shape);
                // Example: if VertexOffset goes from (0, 0, 0) to (0, 0.5, 0), pivot is (0, 0.5,
                // 0) and a point with PosInLocal (1, 1, 0) gets (1, 0.5, 0), which is then
                // transformed to its new world position.
                Vector3 pivot = shape.VertexOffset - lastPivot;
                Func<Vector3, Vector3> transformPointFunc = _shapeItemComponent.TransformPointFunc(shapeID);
                // The key point reload starts here as an unawaited task, while the user points
                // below are updated right away in this same call.
                UnityTask.Run(() => _keyPointComponent.ReloadKeyPointItems(shapeID, shape, transformPointFunc));
                foreach (ShapePoint shapePoint in shape.ShapePoints)
                {
                    Vector3 inLocal = shapePoint.PosInLocal;
                    inLocal -= pivot;
                    Vector3 pos = transformPointFunc.Invoke(inLocal);
                    shapePoint.PosInLocal = inLocal;
                    shapePoint.Position = pos;
                    _shapePointItemComponent.SetShapePosition(shapePoint.ShapePointID, pos);
                }
            }
        }

        /// <summary>
        /// 设置形状环间数量
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="aisleNum"></param>
        public void SetShapeAisleNum(int shapeID, int aisleNum)
        {
            // Changes the data and reloads the key points in an unawaited task; the shape item is
            // not called by this method.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                shape.AisleNum = aisleNum;
                Func<Vector3, Vector3> transformPointFunc = _shapeItemComponent.TransformPointFunc(shapeID);
                UnityTask.Run(() => _keyPointComponent.ReloadKeyPointItems(shapeID, shape, transformPointFunc));
            }
        }
        
        /// <summary>
        /// 设置平面形状
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="lenNum"></param>
        /// <param name="widthNum"></param>
        public void SetPlaneShape(int shapeID, int lenNum, int widthNum)
        {
            // An ID that is not a PlaneShape is ignored without notice. Only the subdivision
            // counts and key points change here; the key point reload runs as an unawaited task.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                if (shape is PlaneShape planeShape)
                {
                    planeShape.LenNum = lenNum;
                    planeShape.WidthNum = widthNum;
                    Func<Vector3, Vector3> transformPointFunc = _shapeItemComponent.TransformPointFunc(shapeID);
                    UnityTask.Run(() => _keyPointComponent.ReloadKeyPointItems(shapeID, shape, transformPointFunc));
                }
            }
        }
        
        /// <summary>
        /// 设置立方体形状
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="lenNum"></param>
        /// <param name="widthNum"></param>
        /// <param name="heightNum"></param>
        public void SetBoxShape(int shapeID, int lenNum, int widthNum, int heightNum)
        {
            // Same pattern as SetPlaneShape with the extra height count; other shape types are
            // ignored.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                if (shape is BoxShape boxShape)
                {
                    boxShape.LenNum = lenNum;
                    boxShape.WidthNum = widthNum;
                    boxShape.HeightNum = heightNum;
                    Func<Vector3, Vector3> transformPointFunc = _shapeItemComponent.TransformPointFunc(shapeID);
                    UnityTask.Run(() => _keyPointComponent.ReloadKeyPointItems(shapeID, shape, transformPointFunc));
                }
            }
        }
        
        /// <summary>
        /// 设置圆柱体形状
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="arcNum"></param>
        /// <param name="heightNum"></param>
        public void SetCylinderShape(int shapeID, int arcNum, int heightNum)
        {
            // Applies only to a CylinderShape; arc and height counts change the key point layout,
            // which reloads asynchronously.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                if (shape is CylinderShape cylinderShape)
                {
                    cylinderShape.ArcNum = arcNum;
                    cylinderShape.HeightNum = heightNum;
                    Func<Vector3, Vector3> transformPointFunc = _shapeItemComponent.TransformPointFunc(shapeID);
                    UnityTask.Run(() => _keyPointComponent.ReloadKeyPointItems(shapeID, shape, transformPointFunc));
                }
            }
        }
        
        /// <summary>
        /// 设置圆锥体形状
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="arcNum"></param>
        /// <param name="heightNum"></param>
        public void SetConeShape(int shapeID, int arcNum, int heightNum)
        {
            // Applies only to a ConeShape, with the same arc and height pattern as the cylinder.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                if (shape is ConeShape coneShape)
                {
                    coneShape.ArcNum = arcNum;
                    coneShape.HeightNum = heightNum;
                    Func<Vector3, Vector3> transformPointFunc = _shapeItemComponent.TransformPointFunc(shapeID);
                    UnityTask.Run(() => _keyPointComponent.ReloadKeyPointItems(shapeID, shape, transformPointFunc));
                }
            }
        }
        
        /// <summary>
        /// 设置锥台形状
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="arcNum"></param>
        /// <param name="heightNum"></param>
        public void SetFrustumShape(int shapeID, int arcNum, int heightNum)
        {
            // Applies only to a FrustumShape, with the same arc and height pattern as the
            // cylinder.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                if (shape is FrustumShape frustumShape)
                {
                    frustumShape.ArcNum = arcNum;
                    frustumShape.HeightNum = heightNum;
                    Func<Vector3, Vector3> transformPointFunc = _shapeItemComponent.TransformPointFunc(shapeID);
                    UnityTask.Run(() => _keyPointComponent.ReloadKeyPointItems(shapeID, shape, transformPointFunc));
                }
            }
        }
        
        /// <summary>
        /// 设置球体形状
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="lon"></param>
        /// <param name="lat"></param>
        public void SetSphereShape(int shapeID, int lon, int lat)
        {
            // Applies only to a SphereShape; lon and lat become Longitude and Latitude before the
            // key points reload.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                if (shape is SphereShape sphereShape)
                {
                    sphereShape.Longitude = lon;
                    sphereShape.Latitude = lat;
                    Func<Vector3, Vector3> transformPointFunc = _shapeItemComponent.TransformPointFunc(shapeID);
                    UnityTask.Run(() => _keyPointComponent.ReloadKeyPointItems(shapeID, shape, transformPointFunc));
                }
            }
        }
        
        /// <summary>
        /// Looks only in _specificShapeDic and applies only to a CircleRingShape; the key points
        /// are reloaded with the specific shape item's transform in an unawaited task.
        /// </summary>
        public void SetCircleRingShape(int shapeID, int arcNum)
        {
            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                if (specificShape is CircleRingShape circleRingShape)
                {
                    circleRingShape.ArcNum = arcNum;
                    Func<Vector3, Vector3> transformPointFunc = _specificShapeItemComponent.TransformPointFunc(shapeID);
                    UnityTask.Run(() => _keyPointComponent.ReloadKeyPointItems(shapeID, circleRingShape, transformPointFunc));
                }
            }
        }
        
        /// <summary>
        /// 设置形状显示因子
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="hideKeyPoint"></param>
        public void SetShapeHideKeyPoint(int shapeID, bool hideKeyPoint)
        {
            // The stored flag means hidden, so the key point items get its inverse. Specific
            // shapes are not handled.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                shape.HideKeyPoint = hideKeyPoint;
                _keyPointComponent.SetKeyPointSelfActive(shapeID, !hideKeyPoint);
            }
        }
        
        /// <summary>
        /// 设置形状纹理Tiling
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="tilingX"></param>
        /// <param name="tilingY"></param>
        public void SetShapeTiling(int shapeID, float tilingX, float tilingY)
        {
            // The tiling is written into the shape's ShapeTexture so it is kept with the shape
            // data, then pushed to the shape item for display.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                ShapeTexture shapeTexture = shape.ShapeTexture;
                shapeTexture.TilingX = tilingX;
                shapeTexture.TilingY = tilingY;
                _shapeItemComponent.SetTiling(shapeID, tilingX, tilingY);
            }
        }
        
        /// <summary>
        /// 设置形状纹理Offset
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        public void SetShapeOffset(int shapeID, float offsetX, float offsetY)
        {
            // Same as SetShapeTiling, for the texture offset.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                ShapeTexture shapeTexture = shape.ShapeTexture;
                shapeTexture.OffsetX = offsetX;
                shapeTexture.OffsetY = offsetY;
                _shapeItemComponent.SetOffset(shapeID, offsetX, offsetY);
            }
        }
        
        /// <summary>
        /// 设置形状纹理
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="textureID"></param>
        public void SetShapeTexture(int shapeID, string textureID)
        {
            // An empty or unknown texture ID makes GetTexture2D return null, so the shape item
            // receives null for it.
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                shape.ShapeTexture.TextureID = textureID;
                _shapeItemComponent.SetTexture(shapeID, GetTexture2D(textureID));
            }
        }
        
        /// <summary>
        /// 导入图片
        /// </summary>
        /// <param name="shapeID"></param>
        public void ImportTexture(int shapeID)
        {
            // Opens a Windows file dialog with a localized title, limited to
            // Constant.ImageSuffixes. An empty path is treated as cancel: a tip is shown and
            // nothing is loaded.
            string texPath = FileDialogForWindows.OpenFileDialog(
                _localizationComponent.GetString("Other.Windows.DialogTitle.ImportTexture"), 
                Constant.ImageSuffixes);
            if (string.IsNullOrEmpty(texPath))
            {
                string tip = _localizationComponent.GetString(MessageType.CancelImportTexture);
                TipShowForm.Instance.AddTipMessage(tip);
                return;
            }
            
            // Failures are already reported inside LoadTexture, so the callback only handles
            // success: it stores the texture under a new GUID and applies it through
            // ProcedureDesign, not directly through SetShapeTexture.
            LoadTexture(texPath, (success, texture2D) =>
            {
                if (!success)
                {
                    return;
                }

                string textureID = NewTextureID();
                _textureDict[textureID] = texture2D;
                _procedureDesign.SetShapeTexture(shapeID, textureID, true);
            });
        }
        
        /// <summary>
        /// 加载所有纹理
        /// </summary>
        /// <returns></returns>
        public IEnumerator LoadAllTexturesCor(string caseID)
        {
            (string textureID, string texPath)[] tuples = _designCaseComponent.GetTextureInfos(caseID);
            // The design case component supplies the (textureID, path) pairs; the private overload
            // then loads them one by one into _textureDict.
            yield return LoadAllTexturesCor(tuples);
        }

        /// <summary>
        /// 选中形状点
        /// </summary>
        /// <param name="shapePointID"></param>
        public void SelectShapePointOnly(int shapePointID)
        {
            // -1 is the no-point marker and is ignored.
            if (shapePointID == -1)
            {
                return;
            }
            _shapePointItemComponent.SelectShapePointOnly(shapePointID);
        }
        
        /// <summary>
        /// 反选形状点
        /// </summary>
        /// <param name="shapePointID"></param>
        public void DeselectShapePointOnly(int shapePointID)
        {
            // Same -1 guard as SelectShapePointOnly.
            if (shapePointID == -1)
            {
                return;
            }
            _shapePointItemComponent.DeselectShapePointOnly(shapePointID);
        }
        
        /// <summary>
        /// 选中形状
        /// </summary>
        /// <param name="shapeID"></param>
        public void SelectShapeOnly(int shapeID)
        {
            // -1 means no shape. A known ID is selected in whichever item component owns it and
            // reported to the UI; an unknown ID does nothing.
            if (shapeID == -1)
            {
                return;
            }
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                _shapeItemComponent.SelectShapeOnly(shapeID);
                _procedureDesign.UIController.SelectShape(shapeID);
                return;
            }
            
            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                _specificShapeItemComponent.SelectShapeOnly(shapeID);
                _procedureDesign.UIController.SelectShape(shapeID);
            }
        }
        
        /// <summary>
        /// 反选形状
        /// </summary>
        /// <param name="shapeID"></param>
        public void DeselectShapeOnly(int shapeID)
        {
            // Mirrors SelectShapeOnly, checking ownership with ContainsKey.
            if (shapeID == -1)
            {
                return;
            }
            if (_shapeDic.ContainsKey(shapeID))
            {
                _shapeItemComponent.DeselectShapeOnly(shapeID);
                _procedureDesign.UIController.DeselectShape(shapeID);
                return;
            }
            
            if (_specificShapeDic.ContainsKey(shapeID))
            {
                _specificShapeItemComponent.DeselectShapeOnly(shapeID);
                _procedureDesign.UIController.DeselectShape(shapeID);
            }
        }
        
        /// <summary>
        /// 新建形状数据
        /// </summary>
        /// <param name="shapeType"></param>
        /// <param name="position"></param>
        public (int shapeID, BaseShape shape) NewShapeData(ShapeType shapeType, Vector3 position)
        {
            // The ID is taken before the type is checked, so an unsupported ShapeType throws
            // ArgumentOutOfRangeException after the counter has already moved on. The shape is not
            // registered here; LoadShapeTask adds it to _shapeDic.
            int shapeID = _shapeSerialID++;
            BaseShape shape = shapeType switch
            {
                ShapeType.Plane => NewPlaneShape(position),
                ShapeType.Box => NewBoxShape(position),
                ShapeType.Cylinder => NewCylinderShape(position),
                ShapeType.Cone => NewConeShape(position),
                ShapeType.Frustum => NewFrustumShape(position),
                ShapeType.Sphere => NewSphereShape(position),
                _ => throw new ArgumentOutOfRangeException(nameof(shapeType), shapeType, null)
            };
            return (shapeID, shape);
        }
        
        /// <summary>
        /// 新建形状数据
        /// </summary>
        /// <param name="specificShapeType"></param>
        /// <param name="position"></param>
        public (int shapeID, BaseSpecificShape shape) NewSpecificShapeData(SpecificShapeType specificShapeType, Vector3 position)
        {
            // Only CircleRing is supported; other values throw after taking an ID. The caller
            // registers the result with LoadSpecificShapeTask.
            int shapeID = _shapeSerialID++;
            BaseSpecificShape shape = specificShapeType switch
            {
                SpecificShapeType.CircleRing => NewCircleRingShape(position),
                _ => throw new ArgumentOutOfRangeException(nameof(specificShapeType), specificShapeType, null)
            };
            return (shapeID, shape);
        }
        
        /// <summary>
        /// 新建形状点数据
        /// </summary>
        /// <param name="ownerShapeID"></param>
        /// <param name="position"></param>
        public ShapePoint NewShapePointData(int ownerShapeID, Vector3 position)
        {
            // PosInLocal is computed with the owner's inverse transform from _shapeItemComponent,
            // so the owner must be a regular shape. The point is not added to the shape;
            // AddShapePointTask does that.
            int shapePointID = _shapePointSerialID++;
            Vector3 posInLocal = _shapeItemComponent.InverseTransformPointFunc(ownerShapeID).Invoke(position);
            return new ShapePoint
            {
                ShapePointID = shapePointID,
                Position = position,
                PosInLocal = posInLocal
            };
        }

        /// <summary>
        /// 克隆形状数据
        /// </summary>
        /// <param name="shapeID"></param>
        /// <returns></returns>
        public (int newShapeID, BaseShape shape, BaseSpecificShape specificShape) CloneShape(int shapeID)
        {
            // The new ID is taken before the lookup, so an unknown ID still advances the counter
            // and returns (newShapeID, null, null). The clone is not registered; the caller passes
            // it to LoadShapeTask or LoadSpecificShapeTask.
            int newShapeID = _shapeSerialID++;
            if (_shapeDic.TryGetValue(shapeID, out BaseShape shape))
            {
                return (newShapeID, CloneShape(shape), null);
            }
            if (_specificShapeDic.TryGetValue(shapeID, out BaseSpecificShape specificShape))
            {
                return (newShapeID, null, CloneSpecificShape(specificShape));
            }
            return (newShapeID, null, null);
        }
        
        /// <summary>
        /// 克隆形状点数据
        /// </summary>
        /// <param name="ownerShapeID"></param>
        /// <param name="shapePointID"></param>
        /// <returns></returns>
        public ShapePoint CloneShapePointData(int ownerShapeID, int shapePointID)
        {
            // The owner indexer throws KeyNotFoundException for an unknown or specific shape, and
            // First throws if the point is missing. The clone gets a new ID but keeps the source
            // point's positions and is not added to any shape.
            int newShapePointID = _shapePointSerialID++;
            ShapePoint shapePoint = _shapeDic[ownerShapeID].ShapePoints.First(p => p.ShapePointID == shapePointID).Clone();
            shapePoint.ShapePointID = newShapePointID;
            return shapePoint;
        }
        
        public UnityTask LoadShapeTask(int newShapeID, BaseShape shape)
        {
            // The shape is registered at once and ShowShape and the show trigger are read at call
            // time, not when the coroutines run. The steps are chained in this order: shape item,
            // key points, then user points with PosInLocal recomputed.
            bool showShape = _procedureDesign.ShowShape;
            _shapeDic[newShapeID] = shape;
            
            bool showTrigger = _procedureDesign.ShapePointShowTrigger;
            return UnityTask.Run(() =>
                    _shapeItemComponent.LoadShapeItemCor(newShapeID, shape, showShape))
                .ContinueWith(_ => LoadKeyPointItems(newShapeID, shape))
                .ContinueWith(_ => LoadShapePointItems(newShapeID, shape, showTrigger));
        }
        
        public UnityTask LoadSpecificShapeTask(int newShapeID, BaseSpecificShape specificShape)
        {
            // Same order as LoadShapeTask: the specific shape item, then key points, then specific
            // shape points.
            bool showShape = _procedureDesign.ShowShape;
            _specificShapeDic[newShapeID] = specificShape;
            
            return UnityTask.Run(() => _specificShapeItemComponent.LoadShapeItemCor(newShapeID, specificShape, showShape))
                .ContinueWith(_ => LoadKeyPointItems(newShapeID, specificShape))
                .ContinueWith(_ => LoadSpecificShapePointItems(newShapeID, specificShape));
        }
        
        /// <summary>
        /// 加载所有形状
        /// </summary>
        /// <param name="shapeContent"></param>
        /// <returns></returns>
        public IEnumerator LoadAllShapesCor(ShapeContent shapeContent)
        {
            // A null content or a null array is skipped. Regular shapes load before specific ones,
            // so they take the lower IDs from the shared counter.
            if (shapeContent != null && shapeContent.shapeContents != null)
            {
                yield return LoadShapeContents(shapeContent.shapeContents);
            }
            if (shapeContent != null && shapeContent.specificShapeContents != null)
            {
                yield return LoadSpecificShapeContents(shapeContent.specificShapeContents);
            }

            yield return null;
        }
        
        /// <summary>
        /// Applies each shape's stored IsShow and HideKeyPoint to its items and sets every group to
        /// showGroupShape; used after loading, since the loaders do not apply these flags to the
        /// key points or shape items themselves. Specific shapes get only shape and key point
        /// visibility.
        /// </summary>
        public void InitAllShapes(bool showGroupShape)
        {
            foreach (KeyValuePair<int, BaseShape> keyValuePair in _shapeDic)
            {
                int key = keyValuePair.Key;
                bool isShow = keyValuePair.Value.IsShow;
                bool hideKeyPoint = keyValuePair.Value.HideKeyPoint;
                int shapeID = key;
                bool shapeActive = isShow;
                bool keyPointActive = !hideKeyPoint;
                _shapePointItemComponent.SetShapePointSelfActive(shapeID, shapeActive);
                _keyPointComponent.SetKeyPointSelfActive(shapeID, keyPointActive);
                _keyPointComponent.SetShapeSelfActive(shapeID, shapeActive);
                _shapeItemComponent.SetShapeSelfActive(shapeID, shapeActive);
                _shapeItemComponent.SetShapeGroupActive(shapeID, showGroupShape);
            }
            // Point and key point groups are toggled once after the loop rather than per shape.
            _shapePointItemComponent.SetShapePointGroupActive(showGroupShape);
            _keyPointComponent.SetGroupActive(showGroupShape);
            
            foreach (KeyValuePair<int, BaseSpecificShape> keyValuePair in _specificShapeDic)
            {
                int key = keyValuePair.Key;
                bool isShow = keyValuePair.Value.IsShow;
                int shapeID = key;
                bool shapeActive = isShow;
                _keyPointComponent.SetShapeSelfActive(shapeID, shapeActive);
                _specificShapeItemComponent.SetShapeSelfActive(shapeID, shapeActive);
                _specificShapeItemComponent.SetShapeGroupActive(shapeID, showGroupShape);
            }
        }
        
        /// <summary>
        /// The data is removed before the unload coroutines run, so lookups stop finding the shape
        /// right away. The returned chain unloads the item, key points and points in that order; an
        /// unknown ID returns an already finished task.
        /// </summary>
        public UnityTask UnloadShapeTask(int shapeID)
        {
            if (_shapeDic.ContainsKey(shapeID))
            {
                _shapeDic.Remove(shapeID);
                return UnityTask.Run(() => _shapeItemComponent.UnloadShapeItemsCor(new[] { shapeID }))
                    .ContinueWith(_ => _keyPointComponent.UnloadKeyPointItems(new[] { shapeID }))
                    .ContinueWith(_ => _shapePointItemComponent.UnloadShapePointItemsCor(new[] { shapeID }));
            }

            if (_specificShapeDic.ContainsKey(shapeID))
            {
                _specificShapeDic.Remove(shapeID);
                return UnityTask.Run(() => _specificShapeItemComponent.UnloadShapeItemsCor(new[] { shapeID }))
                    .ContinueWith(_ => _keyPointComponent.UnloadKeyPointItems(new[] { shapeID }))
                    .ContinueWith(_ => _specificShapePointItemComponent.UnloadPointItems(new[] { shapeID }));
            }
            return UnityTask.FromResult(0);
        }

        /// <summary>
        /// The owner must be a regular shape or the indexer throws. For an unknown point ID,
        /// FirstOrDefault gives null, Remove(null) leaves the list unchanged, and the item unload
        /// is still requested.
        /// </summary>
        public UnityTask UnloadShapePointTask(int ownerShapeID, int shapePointID)
        {
            List<ShapePoint> shapePoints = _shapeDic[ownerShapeID].ShapePoints;
            ShapePoint shapePoint = shapePoints.FirstOrDefault(p => p.ShapePointID == shapePointID);
            shapePoints.Remove(shapePoint);
            return UnityTask.Run(() => _shapePointItemComponent.UnloadShapePointItemCor(shapePointID));
        }
        
        public UnityTask UnloadAllShapesTask()
        {
            // The IDs are copied before the dictionaries are cleared, because the chained unload
            // steps run later and need them. _shapeSerialID goes back to 1, while
            // _shapePointSerialID and _textureDict are kept as they are.
            int[] shapeIDs = _shapeDic.Keys.ToArray();
            int[] specificShapeIDs = _specificShapeDic.Keys.ToArray();
            _shapeSerialID = 1;
            _shapeDic.Clear();
            _specificShapeDic.Clear();
            return UnityTask.Run(() => _shapeItemComponent.UnloadShapeItemsCor(shapeIDs))
                .ContinueWith(_ => _keyPointComponent.UnloadKeyPointItems(shapeIDs))
                .ContinueWith(_ => _keyPointComponent.UnloadKeyPointItems(specificShapeIDs))
                .ContinueWith(_ => _shapePointItemComponent.UnloadShapePointItemsCor(shapeIDs))
                .ContinueWith(_ => _specificShapeItemComponent.UnloadShapeItemsCor(specificShapeIDs))
                .ContinueWith(_ => _specificShapePointItemComponent.UnloadPointItems(specificShapeIDs));
        }
        
        /// <summary>
        /// 获取Texture2D
        /// </summary>
        /// <param name="textureID"></param>
        /// <returns></returns>
        public Texture2D GetTexture2D(string textureID)
        {
            // Returns null for a null or empty ID and for an ID that is not loaded.
            if (string.IsNullOrEmpty(textureID))
            {
                return null;
            }
            return _textureDict.GetValueOrDefault(textureID);
        }
        
        /// <summary>
        /// 获取所有Texture2D
        /// </summary>
        /// <returns></returns>
        public (string textureID, Texture2D texture)[] GetAllTexture2Ds()
        {
            // Lists only textures referenced by regular shapes whose ID is loaded, one entry per
            // shape, so two shapes with the same texture ID give two identical entries. Textures
            // in _textureDict that no shape references are left out.
            return _shapeDic.Values.Where(shape =>
            {
                ShapeTexture shapeTexture = shape.ShapeTexture;
                return !string.IsNullOrEmpty(shapeTexture.TextureID) && _textureDict.ContainsKey(shapeTexture.TextureID);
            }).Select(shape => (shape.ShapeTexture.TextureID, _textureDict[shape.ShapeTexture.TextureID])).ToArray();
        }
        
        /// <summary>
        /// 添加形状点
        /// </summary>
        /// <param name="ownerShapeID"></param>
        /// <param name="shapePoint"></param>
        public UnityTask AddShapePointTask(int ownerShapeID, ShapePoint shapePoint)
        {
            // The point is added to the owner's data at once, and its item is then created with
            // the current show trigger and the owner's visibility. An unknown owner ID makes the
            // indexer throw before anything is added.
            BaseShape shape = _shapeDic[ownerShapeID];
            shape.ShapePoints.Add(shapePoint);
            bool showTrigger = _procedureDesign.ShapePointShowTrigger;
            return UnityTask.Run(() => _shapePointItemComponent.AddShapePointItemCor(ownerShapeID, shapePoint, showTrigger, shape.IsShow));
        }
    }
}
