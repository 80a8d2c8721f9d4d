/*
 * Builds three thin cylinder meshes once, then draws them after camera rendering for every
 * registered shape, flight command and the single curve control point. InitComponent must run
 * first, because it creates the meshes, the materials, the default axis masks and the empty
 * registries. Show and Set methods turn a centre and orientation into six placement matrices
 * through GetMatrix4X4 and store them in a GLAxisInfo. OnRenderObject walks the registries through
 * GLDrawAxis and DrawXYZ, drawing one cylinder per axis flag. The _drawing flag gates all of this:
 * Show and Set calls raise it, and Hide calls lower it once no entry is left.
 */
using System;
using System.Collections.Generic;
using SyriLia.Common;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// Keeps three kinds of entries: shapes keyed by int ID, commands keyed by string ID together
    /// with their CmdType, and at most one control-point entry. Each kind also has a default axis
    /// mask that new entries take.
    /// </summary>
    public class GLAxisComponent:GameFrameworkComponent
    {
        /// <summary>
        /// These colours are baked into the meshes as vertex colours: X is red, Y is blue and Z is
        /// green, all fully opaque.
        /// </summary>
        public readonly Color32 X_AXIS_COLOR = new Color32(255, 0, 0, 255);
        public readonly Color32 Y_AXIS_COLOR = new Color32(0, 0, 255, 255);
        public readonly Color32 Z_AXIS_COLOR = new Color32(0, 255, 0, 255);
        
        /// <summary>
        /// Length of every cylinder in world units. GetMatrix4X4 centres each cylinder on its item,
        /// so each axis reaches 5000 units to either side.
        /// </summary>
        public const float AXIS_LEN = 10000f;

        /// <summary>
        /// One material per axis. DrawXYZ activates its first pass just before drawing the matching
        /// cylinder.
        /// </summary>
        private Material _glMaterialX;
        private Material _glMaterialY;
        private Material _glMaterialZ;
        
        /// <summary>
        /// Built once in InitComponent and reused for every entry; only the matrix changes from one
        /// draw to the next.
        /// </summary>
        private Mesh _cylinderX;
        private Mesh _cylinderY;
        private Mesh _cylinderZ;
        
        /// <summary>
        /// Read by OnRenderObject. It is false by default and after InitComponent, so nothing draws
        /// until a Show or Set call.
        /// </summary>
        private bool _drawing;
        /// <summary>
        /// Chooses global or local matrices for shape entries only. Commands and the control point
        /// always use their global matrices.
        /// </summary>
        private bool _isGlobal;

        /// <summary>
        /// Default masks: _shapeGLAxis for shapes, one per command type in _cmdGLAxisDic, and
        /// _bezierPointGLAxis for the control point. Set calls replace these defaults; Show calls
        /// read them.
        /// </summary>
        private GLAxis _shapeGLAxis;
        private Dictionary<CmdType, GLAxis> _cmdGLAxisDic;
        private GLAxis _bezierPointGLAxis;

        /// <summary>
        /// Live entries. GLAxisInfo is a class, so changing a stored instance changes what
        /// GLDrawAxis draws without reinserting it. The command tuple keeps its CmdType so
        /// SetCmdGLAxis can find every command of one type.
        /// </summary>
        private GLAxisInfo _bezierPointGLAxisInfo;
        private Dictionary<int, GLAxisInfo> _shapeGLAxisInfoDic;
        private Dictionary<string, (CmdType, GLAxisInfo)> _cmdGLAxisInfoDic;

        /// <summary>
        /// GLDrawAxis reads this on every draw, so a change applies to all shapes from the next
        /// rendered frame.
        /// </summary>
        public bool IsGlobal
        {
            get => _isGlobal;
            set => _isGlobal = value;
        }
        /// <summary>
        /// Current default mask for the control point, as last set by SetBezierPointGLAxis.
        /// </summary>
        public GLAxis BezierPointGLAxis => _bezierPointGLAxis;

        /// <summary>
        /// Unity calls this after each camera has rendered the scene. Returning early keeps the
        /// cost to one flag check while nothing is registered.
        /// </summary>
        void OnRenderObject()
        {
            if (!_drawing)
            {
                return;
            }

            GLDrawAxis();
        }
        /// <summary>
        /// Draws commands first, then shapes, then the control point. Each entry passes its mask
        /// and three matrices to DrawXYZ.
        /// </summary>
        void GLDrawAxis()
        {
            // Commands always use their global matrices. ShowCmdGLAxis builds them from world
            // axes, so their local matrices hold the same placement anyway.
            foreach ((CmdType, GLAxisInfo) item in _cmdGLAxisInfoDic.Values)
            {
                var info  = item.Item2;
                DrawXYZ(info.showGLAxis,info.globalMatrix4X4X,info.globalMatrix4X4Y,info.globalMatrix4X4Z);
            }
            foreach (GLAxisInfo value in _shapeGLAxisInfoDic.Values)
            {
                Matrix4x4 xM, yM, zM;
                // Here IsGlobal decides whether shape axes follow the world axes or the shape's
                // own forward, right and up.
                if (_isGlobal)
                {
                    xM = value.globalMatrix4X4X;
                    yM = value.globalMatrix4X4Y;
                    zM = value.globalMatrix4X4Z;
                }
                else
                {
                    xM = value.localMatrix4X4X;
                    yM = value.localMatrix4X4Y;
                    zM = value.localMatrix4X4Z;
                }
            
                DrawXYZ(value.showGLAxis,xM,yM,zM);
            }

            // Null until ShowBezierPointGLAxis or SetBezierPointGLAxis runs, and null again after
            // HideBezierPointGLAxis or HideAll.
            if (_bezierPointGLAxisInfo != null)
            {
                var info = _bezierPointGLAxisInfo;
                DrawXYZ(info.showGLAxis,info.globalMatrix4X4X,info.globalMatrix4X4Y,info.globalMatrix4X4Z);
            }
        }
        
        void DrawXYZ(GLAxis showGLAxis,Matrix4x4 xM,Matrix4x4 yM, Matrix4x4 zM)
        {
            if (showGLAxis == GLAxis.None)
            {
                return;
            }
            // Each flag in the mask draws one cylinder. SetPass(0) must come right before
            // DrawMeshNow, because DrawMeshNow draws at once with whichever material pass was last
            // activated.
            if (showGLAxis.HasFlag(GLAxis.X))
            {
                _glMaterialX.SetPass (0);
                Graphics.DrawMeshNow (_cylinderX,xM);
            }
            if (showGLAxis.HasFlag(GLAxis.Y))
            {
                _glMaterialY.SetPass (0);
                Graphics.DrawMeshNow (_cylinderY,yM);
            }
            if (showGLAxis.HasFlag(GLAxis.Z))
            {
                _glMaterialZ.SetPass (0);
                Graphics.DrawMeshNow (_cylinderZ,zM);
            }
        }
        
        /// <summary>
        /// Builds a capped cylinder that stands on the origin and reaches up the +Y axis to height,
        /// with the radius interpolated from bottom to top. The wall comes first in the vertex
        /// list, then the bottom cap, then the top cap. Each cap is appended only when its ring
        /// count is at least 1, and every vertex gets the same colour. With the InitComponent
        /// arguments (10 slices, 10 stacks, one ring per cap) it yields 121 wall vertices plus 22
        /// per cap, 165 in all, and 600 + 60 + 60 triangle indices.
        /// </summary>
        private static Mesh CreateCylinder(float bottomRadius, float topRadius, float height, int numSlices, int numStacks,int numBottomCapRings, int numTopCapRings,Color color)
        {
            // The clamps keep the geometry valid: radii and height stay positive, at least 3
            // slices close a ring, and at least one stack gives a wall.
            if (bottomRadius < 0.0001f) bottomRadius = 0.0001f;
            if (topRadius < 0.0001f) topRadius = 0.0001f;
            if (height < 0.0001f) height = 0.0001f;
            if (numSlices < 3) numSlices = 3;
            if (numStacks < 1) numStacks = 1;

            // These two flags only decide whether each cap is built.
            bool uvIsSensible = numBottomCapRings >= 1;
            bool hasTopUVs = numTopCapRings >= 1;

            // Each ring holds numSlices + 1 vertices. The last one sits at 360 degrees, on top of
            // the first, so the seam has its own vertex. For example, 10 slices give 11 vertices
            // per ring at 36-degree steps.
            int numStackRings = numStacks + 1;
            int numSliceVertices = numSlices + 1;

            int numVertices = numStackRings * numSliceVertices;
            // Tracks the final vertex total so GetFilledColorArray makes exactly one colour per
            // vertex. Each cap that is built adds its own count.
            int numFinalVertices = numVertices;
            Vector3[] vertices = new Vector3[numVertices];
            Vector3[] normals = new Vector3[numVertices];

            List<Vector3> finalVerts = new List<Vector3>(numVertices);
            List<Vector3> finalNormals = new List<Vector3>(numVertices);
            int curVert = 0;

            Vector3 bottomCenter = Vector3.zero;
            Vector3 topCenter = Vector3.up * height;

            Vector3 topBottomDirection = Vector3.up;

            float StackRingHeight = (height / numStacks);
            float sliceAngleDegrees = 360.0f / numSlices;

            //Virtices for mid Cylinder Wall
            for (int stack = 0; stack < numStackRings; ++stack)
            {
                // The lerp factor curPlaneHeight / height runs from 0 to 1 across the stacks. For
                // height 10000 and 10 stacks the rings sit at 0, 1000, ... 10000, and equal radii
                // give a straight tube.
                float curPlaneHeight = bottomCenter.y + stack * StackRingHeight;
                float curPlaneRadius = Mathf.Lerp(bottomRadius, topRadius, curPlaneHeight / topCenter.y);

                //Make Ring
                for (int curSlice = 0; curSlice < numSliceVertices; ++curSlice)
                {
                    float curSliceAngle = curSlice * sliceAngleDegrees;
                    // Wall normals point straight out from the axis, with no tilt for the slope
                    // when the two radii differ.
                    Vector3 vertDir = new Vector3(Mathf.Cos(curSliceAngle * Mathf.Deg2Rad), 0.0f, Mathf.Sin(curSliceAngle * Mathf.Deg2Rad)).normalized;
                    normals[curVert] = vertDir;
                    vertices[curVert] = bottomCenter + topBottomDirection * curPlaneHeight + vertDir * curPlaneRadius;
                    ++curVert;
                }
            }
            
            finalVerts.AddRange(vertices);
            finalNormals.AddRange(normals);

            //Triangles for mid cylinder wall
            int curTris = 0;
            List<int> triangles = new List<int>(100);
            // Two triangles per quad between ring stack and stack + 1 give numSlices * numStacks *
            // 6 indices, which is 600 for the InitComponent arguments.
            int[] outputTriangles = new int[numSlices * numStacks * 3 * 2];
            for (int stack = 0; stack < numStackRings - 1; ++stack)
            {
                for (int curSlice = 0; curSlice < numSliceVertices - 1; ++curSlice)
                {
                    // Index of the quad's lower-left vertex. Adding numSliceVertices steps to the
                    // same slice on the next ring up; adding 1 steps to the next slice.
                    int curRingOffset = stack * numSliceVertices + curSlice;

                    //Triangle one
                    outputTriangles[curTris++] = curRingOffset;
                    outputTriangles[curTris++] = curRingOffset + numSliceVertices;
                    outputTriangles[curTris++] = curRingOffset + 1;

                    //Triangle two
                    outputTriangles[curTris++] = curRingOffset + numSliceVertices;
                    outputTriangles[curTris++] = curRingOffset + numSliceVertices + 1;
                    outputTriangles[curTris++] = curRingOffset + 1;
                }
            }
            triangles.AddRange(outputTriangles);

            //BottomCap
            if (uvIsSensible)
            {
                int BottomCapSpokesCount = numBottomCapRings + 1;
                int BottomCapSliceVerticesCount = numSlices + 1;

                int numBottomCapVertices = BottomCapSpokesCount * BottomCapSliceVerticesCount;
                numFinalVertices += numBottomCapVertices;
                curVert = 0;

                Vector3[] bottomCapVertices = new Vector3[numBottomCapVertices];
                Vector3[] bottomCapNormals = new Vector3[numBottomCapVertices];

                //Make Ring
                for (int curRing = 0; curRing < BottomCapSpokesCount; ++curRing)
                {
                    // Rings shrink from bottomRadius at the rim to 0 at the centre. With one cap
                    // ring, the second ring collapses onto the centre point.
                    float curPlaneRadius = Mathf.Lerp(bottomRadius, 0.0f, (float)curRing / (BottomCapSpokesCount - 1));

                    for (int curSlice = 0; curSlice < BottomCapSliceVerticesCount; ++curSlice)
                    {
                        float curSliceAngle = curSlice * sliceAngleDegrees;
                        Vector3 vertDir = new Vector3(Mathf.Cos(curSliceAngle * Mathf.Deg2Rad), 0.0f, Mathf.Sin(curSliceAngle * Mathf.Deg2Rad)).normalized;
                        bottomCapVertices[curVert] = bottomCenter + vertDir * curPlaneRadius;
                        // Cap normals point down (-Y) for the bottom and up (+Y) for the top.
                        // These differ from the wall's outward normals at the same rim positions,
                        // so the caps need their own vertices.
                        bottomCapNormals[curVert] = -topBottomDirection;
                        ++curVert;
                    }
                }
                
                // Cap indices are offset by the vertices already in finalVerts, because all parts
                // share one index buffer.
                int bottomCapFirstVertIndex = finalVerts.Count;
                finalVerts.AddRange(bottomCapVertices);
                finalNormals.AddRange(bottomCapNormals);

                //Triangles for bottom cap
                curTris = 0;
                int[] outputBottomCapTriangles = new int[numSlices * numBottomCapRings * 3 * 2];
                for (int spoke = 0; spoke < BottomCapSpokesCount - 1; ++spoke)
                {
                    for (int curSlice = 0; curSlice < BottomCapSliceVerticesCount - 1; ++curSlice)
                    {
                        int curRingOffset = bottomCapFirstVertIndex + spoke * BottomCapSliceVerticesCount + curSlice;

                        //Triangle one
                        outputBottomCapTriangles[curTris++] = curRingOffset;
                        outputBottomCapTriangles[curTris++] = curRingOffset + 1;
                        outputBottomCapTriangles[curTris++] = curRingOffset + BottomCapSliceVerticesCount;

                        //Triangle two
                        outputBottomCapTriangles[curTris++] = curRingOffset + BottomCapSliceVerticesCount;
                        outputBottomCapTriangles[curTris++] = curRingOffset + 1;
                        outputBottomCapTriangles[curTris++] = curRingOffset + BottomCapSliceVerticesCount + 1;
                    }
                }

                triangles.AddRange(outputBottomCapTriangles);
            }
            
            //TopCap
            if (hasTopUVs)
            {
                int TopCapSpokesCount = numTopCapRings + 1;
                int TopCapSliceVerticesCount = numSlices + 1;

                int numTopCapVertices = TopCapSpokesCount * TopCapSliceVerticesCount;
                numFinalVertices += numTopCapVertices;
                curVert = 0;

                Vector3[] topCapVertices = new Vector3[numTopCapVertices];
                Vector3[] topCapNormals = new Vector3[numTopCapVertices];

                //Make Ring
                for (int curRing = 0; curRing < TopCapSpokesCount; ++curRing)
                {
                    // Same ring layout as the bottom cap, but centred on topCenter with topRadius
                    // at the rim.
                    float curPlaneRadius = Mathf.Lerp(topRadius, 0.0f, (float)curRing / (TopCapSpokesCount - 1));

                    for (int curSlice = 0; curSlice < TopCapSliceVerticesCount; ++curSlice)
                    {
                        float curSliceAngle = curSlice * sliceAngleDegrees;
                        Vector3 vertDir = new Vector3(Mathf.Cos(curSliceAngle * Mathf.Deg2Rad), 0.0f, Mathf.Sin(curSliceAngle * Mathf.Deg2Rad)).normalized;
                        topCapVertices[curVert] = topCenter + vertDir * curPlaneRadius;
                        topCapNormals[curVert] = topBottomDirection;
                        ++curVert;
                    }
                }

                int topCapFirstVertIndex = finalVerts.Count;
                finalVerts.AddRange(topCapVertices);
                finalNormals.AddRange(topCapNormals);

                //Triangles for top cap
                curTris = 0;
                int[] outputTopCapTriangles = new int[numSlices * numTopCapRings * 3 * 2];
                for (int spoke = 0; spoke < TopCapSpokesCount - 1; ++spoke)
                {
                    for (int curSlice = 0; curSlice < TopCapSliceVerticesCount - 1; ++curSlice)
                    {
                        int curRingOffset = topCapFirstVertIndex + spoke * TopCapSliceVerticesCount + curSlice;

                        //Triangle one
                        outputTopCapTriangles[curTris++] = curRingOffset;
                        outputTopCapTriangles[curTris++] = curRingOffset + TopCapSliceVerticesCount;
                        outputTopCapTriangles[curTris++] = curRingOffset + 1;

                        //Triangle two
                        outputTopCapTriangles[curTris++] = curRingOffset + TopCapSliceVerticesCount;
                        outputTopCapTriangles[curTris++] = curRingOffset + TopCapSliceVerticesCount + 1;
                        outputTopCapTriangles[curTris++] = curRingOffset + 1;
                    }
                }

                triangles.AddRange(outputTopCapTriangles);
            }

            // The axis colour is carried in the vertex colours. Unity's default 16-bit index
            // format limits one mesh to 65535 vertices, far above the 165 used here.
            Mesh generatedCone = new Mesh
            {
                vertices = finalVerts.ToArray(),
                normals = finalNormals.ToArray(),
                colors = GetFilledColorArray(numFinalVertices,color)
            };
            // Submesh 0 receives the wall and cap triangles together.
            generatedCone.SetIndices(triangles.ToArray(), MeshTopology.Triangles, 0);

            // Passing false keeps the CPU-side copy of the data, so the mesh stays readable after
            // upload.
            generatedCone.UploadMeshData(false);
            
            return generatedCone;
        }
        
        /// <summary>
        /// Returns arrayLength copies of fillValue. The length must match the mesh vertex count,
        /// because Unity rejects a colour array of any other length.
        /// </summary>
        static Color[] GetFilledColorArray(int arrayLength, Color fillValue)
        {
            Color[] outputArray = new Color[arrayLength];

            for (int i = 0; i < arrayLength; ++i)
            {
                outputArray[i] = fillValue;
            }

            return outputArray;
        }
        
        /// <summary>
        /// Returns six placement matrices for the cylinders, which stand along +Y. Three are
        /// global, aligned to world X, Y and Z, and three are local, aligned to right, up and
        /// forward. Each matrix starts its cylinder half a length behind position, so the finished
        /// axis is centred there. Example with axisLen 10000 and position (1,2,3): the global X
        /// cylinder starts at (-4999,2,3). It is rotated -90 degrees about Z so its +Y points along
        /// +X, and it ends at (5001,2,3).
        /// </summary>
        static Tuple<Matrix4x4, Matrix4x4, Matrix4x4, Matrix4x4, Matrix4x4, Matrix4x4> GetMatrix4X4(Vector3 position, Vector3 forward, Vector3 right,Vector3 up,float axisLen)
        {
            float halfLen = axisLen * 0.5f;
            Vector3 centerPosX = position + new Vector3(-halfLen, 0, 0);
            Vector3 centerPosY = position + new Vector3(0, -halfLen, 0);
            Vector3 centerPosZ = position + new Vector3(0, 0, -halfLen);
            
            // These rotations turn the mesh's +Y into +X, +Y and +Z respectively.
            Quaternion rotationX = Quaternion.Euler(new Vector3(0, 0, -90));
            Quaternion rotationY = Quaternion.Euler(new Vector3(0, 0, 0));
            Quaternion rotationZ = Quaternion.Euler(new Vector3(90, 0, 0));

            Matrix4x4 globalMatrix4X4X = Matrix4x4.TRS(centerPosX, rotationX, Vector3.one);
            Matrix4x4 globalMatrix4X4Y = Matrix4x4.TRS(centerPosY, rotationY, Vector3.one);
            Matrix4x4 globalMatrix4X4Z = Matrix4x4.TRS(centerPosZ, rotationZ, Vector3.one);

            // The local start points step back along the normalized direction, so input vectors
            // that are not unit length still give full-length axes.
            Vector3 localCenterPosX = position - right.normalized*halfLen;
            Vector3 localCenterPosY = position - up.normalized*halfLen;
            Vector3 localCenterPosZ = position - forward.normalized*halfLen;

            // FromToRotation only aims the cylinder's +Y along each direction; twist around that
            // axis makes no difference for a round mesh. The three directions are used
            // independently, so they need not be orthogonal.
            Quaternion localRotationX = Quaternion.FromToRotation(Vector3.up, right);
            Quaternion localRotationY = Quaternion.FromToRotation(Vector3.up, up);
            Quaternion localRotationZ = Quaternion.FromToRotation(Vector3.up, forward);
            
            Matrix4x4 localMatrix4X4X = Matrix4x4.TRS(localCenterPosX, localRotationX, Vector3.one);
            Matrix4x4 localMatrix4X4Y = Matrix4x4.TRS(localCenterPosY, localRotationY, Vector3.one);
            Matrix4x4 localMatrix4X4Z = Matrix4x4.TRS(localCenterPosZ, localRotationZ, Vector3.one);

            return Tuple.Create(globalMatrix4X4X, globalMatrix4X4Y, globalMatrix4X4Z, localMatrix4X4X, localMatrix4X4Y, localMatrix4X4Z);
        }
        
        
        /// <summary>
        /// Must run before any other public method, because the registries, meshes and materials
        /// stay null until here. A radius of 0.01 with length AXIS_LEN makes the thin axes.
        /// </summary>
        public void InitComponent()
        {
            _glMaterialX = MaterialUtility.GenerateColorMaterial();
            _glMaterialY = MaterialUtility.GenerateColorMaterial();
            _glMaterialZ = MaterialUtility.GenerateColorMaterial();
            
            _cylinderX = CreateCylinder(0.01f, 0.01f, AXIS_LEN, 10, 10,1,1,X_AXIS_COLOR);
            _cylinderY = CreateCylinder(0.01f, 0.01f, AXIS_LEN, 10, 10,1,1,Y_AXIS_COLOR);
            _cylinderZ = CreateCylinder(0.01f, 0.01f, AXIS_LEN, 10, 10,1,1,Z_AXIS_COLOR);
            
            // Starts in global orientation with drawing off. The per-type table lists the only
            // command types that ShowCmdGLAxis and SetCmdGLAxis accept.
            _isGlobal = true;
            _drawing = false;
            _shapeGLAxis = GLAxis.XYZ;
            _cmdGLAxisDic = new Dictionary<CmdType, GLAxis>
            {
                { CmdType.TakeOff, GLAxis.Y },
                { CmdType.Move3D, GLAxis.XYZ },
                { CmdType.Around, GLAxis.XZ },
                { CmdType.AroundH, GLAxis.XYZ },
                { CmdType.AroundD, GLAxis.XYZ },
                { CmdType.BezierCurve, GLAxis.XYZ },
                { CmdType.Circle, GLAxis.XYZ }
            };
            _bezierPointGLAxis = GLAxis.XYZ;

            _shapeGLAxisInfoDic = new Dictionary<int, GLAxisInfo>();
            _cmdGLAxisInfoDic = new Dictionary<string, (CmdType, GLAxisInfo)>();
        }
        

        
        /// <summary>
        /// Registers a shape's axes or moves them, using the current shape default mask. An
        /// existing entry is updated in place, and its mask is reset to that default.
        /// </summary>
        public void ShowShapeGLAxis(int shapeID,Vector3 center, Vector3 forward, Vector3 right, Vector3 up )
        {
            (Matrix4x4 globalMatrix4X4X, Matrix4x4 globalMatrix4X4Y, Matrix4x4 globalMatrix4X4Z, Matrix4x4 localMatrix4X4X, Matrix4x4 localMatrix4X4Y, Matrix4x4 localMatrix4X4Z) = GetMatrix4X4(center, forward, right,up,AXIS_LEN);

            if (_shapeGLAxisInfoDic.TryGetValue(shapeID,out var info))
            {
                info.showGLAxis = _shapeGLAxis;
                info.globalMatrix4X4X = globalMatrix4X4X;
                info.globalMatrix4X4Y = globalMatrix4X4Y;
                info.globalMatrix4X4Z = globalMatrix4X4Z;
                info.localMatrix4X4X = localMatrix4X4X;
                info.localMatrix4X4Y = localMatrix4X4Y;
                info.localMatrix4X4Z = localMatrix4X4Z;
            }
            else
            {
                info = new GLAxisInfo(_shapeGLAxis,globalMatrix4X4X, globalMatrix4X4Y, globalMatrix4X4Z, localMatrix4X4X, localMatrix4X4Y, localMatrix4X4Z);
            }

            // For an existing ID this stores the same instance again; for a new ID it inserts the
            // entry.
            _shapeGLAxisInfoDic[shapeID] = info;
            
            _drawing = true;
        }

        /// <summary>
        /// Like ShowShapeGLAxis, but the explicit mask also becomes the mask of every registered
        /// shape and the default for later ones. As a result, all shapes always share one mask.
        /// </summary>
        public void SetShapeGLAxis(int shapeID,Vector3 center, Vector3 forward, Vector3 right, Vector3 up,GLAxis newGLAxis)
        {
            (Matrix4x4 globalMatrix4X4X, Matrix4x4 globalMatrix4X4Y, Matrix4x4 globalMatrix4X4Z, Matrix4x4 localMatrix4X4X, Matrix4x4 localMatrix4X4Y, Matrix4x4 localMatrix4X4Z) = GetMatrix4X4(center, forward, right,up,AXIS_LEN);

            if (_shapeGLAxisInfoDic.TryGetValue(shapeID,out var info))
            {
                info.showGLAxis = newGLAxis;
                info.globalMatrix4X4X = globalMatrix4X4X;
                info.globalMatrix4X4Y = globalMatrix4X4Y;
                info.globalMatrix4X4Z = globalMatrix4X4Z;
                info.localMatrix4X4X = localMatrix4X4X;
                info.localMatrix4X4Y = localMatrix4X4Y;
                info.localMatrix4X4Z = localMatrix4X4Z;
            }
            else
            {
                info = new GLAxisInfo(newGLAxis,globalMatrix4X4X, globalMatrix4X4Y, globalMatrix4X4Z, localMatrix4X4X, localMatrix4X4Y, localMatrix4X4Z);
                _shapeGLAxisInfoDic[shapeID] = info;
            }
            
            // The values are GLAxisInfo references, so assigning showGLAxis here changes the
            // stored entries.
            _shapeGLAxisInfoDic.Values.ForEach(shapeInfo =>
            {
                shapeInfo.showGLAxis = newGLAxis;
            });

            _shapeGLAxis = newGLAxis;
            _drawing = true;
        }
        
        /// <summary>
        /// Registers or replaces a command's axes using its type's default mask, oriented to world
        /// axes. Command types missing from _cmdGLAxisDic are ignored and leave _drawing unchanged.
        /// </summary>
        public void ShowCmdGLAxis(string cmdID,Vector3 center, CmdType cmdType)
        {
            if (_cmdGLAxisDic.TryGetValue(cmdType, out var gLAxis))
            {
                (Matrix4x4 globalMatrix4X4X, Matrix4x4 globalMatrix4X4Y, Matrix4x4 globalMatrix4X4Z, Matrix4x4 localMatrix4X4X, Matrix4x4 localMatrix4X4Y, Matrix4x4 localMatrix4X4Z) = GetMatrix4X4(center, Vector3.forward, Vector3.right,Vector3.up,AXIS_LEN);
                var info = new GLAxisInfo(gLAxis,globalMatrix4X4X, globalMatrix4X4Y, globalMatrix4X4Z, localMatrix4X4X, localMatrix4X4Y, localMatrix4X4Z);
            
                _cmdGLAxisInfoDic[cmdID] = (cmdType, info);
                _drawing = true;
            }
        }

        /// <summary>
        /// Applies newGLAxis to this command, to every other registered command of the same type,
        /// and to that type's default. Types outside the table do nothing.
        /// </summary>
        public void SetCmdGLAxis(string cmdID, Vector3 center, CmdType cmdType,GLAxis newGLAxis)
        {
            if (_cmdGLAxisDic.ContainsKey(cmdType))
            {
                (Matrix4x4 globalMatrix4X4X, Matrix4x4 globalMatrix4X4Y, Matrix4x4 globalMatrix4X4Z, Matrix4x4 localMatrix4X4X, Matrix4x4 localMatrix4X4Y, Matrix4x4 localMatrix4X4Z) = GetMatrix4X4(center, Vector3.forward, Vector3.right,Vector3.up,AXIS_LEN);
                var info = new GLAxisInfo(newGLAxis,globalMatrix4X4X, globalMatrix4X4Y, globalMatrix4X4Z, localMatrix4X4X, localMatrix4X4Y, localMatrix4X4Z);
            
                _cmdGLAxisInfoDic[cmdID] = (cmdType, info);
                
                // Each tuple is a copied value, but Item2 still refers to the stored GLAxisInfo,
                // so the change persists.
                _cmdGLAxisInfoDic.Values.ForEach(item =>
                {
                    if (item.Item1 == cmdType)
                    {
                        item.Item2.showGLAxis = newGLAxis;
                    }
                });

                _cmdGLAxisDic[cmdType] = newGLAxis;

                _drawing = true;
            }
        }

        /// <summary>
        /// Replaces the single control-point entry, using the default control-point mask.
        /// </summary>
        public void ShowBezierPointGLAxis(Vector3 center)
        {
            (Matrix4x4 globalMatrix4X4X, Matrix4x4 globalMatrix4X4Y, Matrix4x4 globalMatrix4X4Z, Matrix4x4 localMatrix4X4X, Matrix4x4 localMatrix4X4Y, Matrix4x4 localMatrix4X4Z) = GetMatrix4X4(center, Vector3.forward, Vector3.right,Vector3.up,AXIS_LEN);
            _bezierPointGLAxisInfo = new GLAxisInfo(_bezierPointGLAxis,globalMatrix4X4X, globalMatrix4X4Y, globalMatrix4X4Z, localMatrix4X4X, localMatrix4X4Y, localMatrix4X4Z);
            
            _drawing = true;
        }
        
        /// <summary>
        /// Replaces the control-point entry with newGLAxis and makes that mask the default for
        /// later ShowBezierPointGLAxis calls.
        /// </summary>
        public void SetBezierPointGLAxis(Vector3 center,GLAxis newGLAxis)
        {
            (Matrix4x4 globalMatrix4X4X, Matrix4x4 globalMatrix4X4Y, Matrix4x4 globalMatrix4X4Z, Matrix4x4 localMatrix4X4X, Matrix4x4 localMatrix4X4Y, Matrix4x4 localMatrix4X4Z) = GetMatrix4X4(center, Vector3.forward, Vector3.right,Vector3.up,AXIS_LEN);
            _bezierPointGLAxisInfo = new GLAxisInfo(newGLAxis,globalMatrix4X4X, globalMatrix4X4Y, globalMatrix4X4Z, localMatrix4X4X, localMatrix4X4Y, localMatrix4X4Z);
            _bezierPointGLAxis = newGLAxis;
            
            _drawing = true;
        }
        
        /// <summary>
        /// Returns None when the shape has no entry; a registered shape returns its current mask.
        /// </summary>
        public GLAxis GetShapeGLAxis(int shapeID)
        {
            if (_shapeGLAxisInfoDic.TryGetValue(shapeID,out var info))
            {
                return info.showGLAxis;
            }
            return GLAxis.None;
        }

        /// <summary>
        /// Looks up by command ID, not by type, and returns None when the command is not
        /// registered.
        /// </summary>
        public GLAxis GetCmdGLAxis(string cmdID)
        {
            if (_cmdGLAxisInfoDic.TryGetValue(cmdID,out var item))
            {
                return item.Item2.showGLAxis;
            }
            return GLAxis.None;
        }

        /// <summary>
        /// Removing a missing ID does nothing. Drawing stops once both the command and shape
        /// registries are empty and no control-point entry is shown.
        /// </summary>
        public void HideShapeGLAxis(int shapeID)
        {
            if (_shapeGLAxisInfoDic.ContainsKey(shapeID))
            {
                _shapeGLAxisInfoDic.Remove(shapeID);
            }

            if (_cmdGLAxisInfoDic.Count == 0 && _shapeGLAxisInfoDic.Count == 0 && _bezierPointGLAxisInfo == null)
            {
                _drawing = false;
            }
        }
        
        public void HideCmdGLAxis(string cmdID)
        {
            if (_cmdGLAxisInfoDic.ContainsKey(cmdID))
            {
                _cmdGLAxisInfoDic.Remove(cmdID);
            }
            
            if (_cmdGLAxisInfoDic.Count == 0 && _shapeGLAxisInfoDic.Count == 0 && _bezierPointGLAxisInfo == null)
            {
                _drawing = false;
            }
        }
        
        /// <summary>
        /// Drops the control-point entry so GLDrawAxis skips it.
        /// </summary>
        public void HideBezierPointGLAxis()
        {
            _bezierPointGLAxisInfo = null;
            _drawing = _cmdGLAxisInfoDic.Count > 0 || _shapeGLAxisInfoDic.Count > 0;
        }
        
        /// <summary>
        /// Clears every entry and stops drawing. It keeps the default masks and IsGlobal, so later
        /// Show calls use whatever Set calls last chose.
        /// </summary>
        public void HideAll()
        {
            _cmdGLAxisInfoDic.Clear();
            _shapeGLAxisInfoDic.Clear();
            _bezierPointGLAxisInfo = null;
            _drawing = false;
        }

        /// <summary>
        /// One drawable entry: the axis mask plus, for each axis, a world-oriented and an
        /// item-oriented placement matrix as returned by GetMatrix4X4. It is a class rather than a
        /// struct, so registry updates can change stored entries in place.
        /// </summary>
        public class GLAxisInfo
        {
            public GLAxis showGLAxis;
            
            public Matrix4x4 globalMatrix4X4X;
            public Matrix4x4 globalMatrix4X4Y;
            public Matrix4x4 globalMatrix4X4Z;
            public Matrix4x4 localMatrix4X4X;
            public Matrix4x4 localMatrix4X4Y;
            public Matrix4x4 localMatrix4X4Z;

            public GLAxisInfo(GLAxis showGLAxis,Matrix4x4 globalMatrix4X4X, Matrix4x4 globalMatrix4X4Y, Matrix4x4 globalMatrix4X4Z,
                Matrix4x4 localMatrix4X4X, Matrix4x4 localMatrix4X4Y, Matrix4x4 localMatrix4X4Z)
            {
                this.showGLAxis = showGLAxis;
                this.globalMatrix4X4X = globalMatrix4X4X;
                this.globalMatrix4X4Y = globalMatrix4X4Y;
                this.globalMatrix4X4Z = globalMatrix4X4Z;
                this.localMatrix4X4X = localMatrix4X4X;
                this.localMatrix4X4Y = localMatrix4X4Y;
                this.localMatrix4X4Z = localMatrix4X4Z;
            }
        }
    }
}
