/*
 * Drives the main camera from the camera hot keys. Each frame, Update applies keyboard movement,
 * pan, orbit, look-around and scroll zoom, then re-derives the focus point, then checks the preset
 * view keys. It skips all of this when the pointer is over UI, UI is selected, the camera is
 * disabled, or a focus tween is running. The focus point is held as a distance ahead along the
 * view direction (_focusPointDir) plus the last point (_lastFocusPoint); Zoom, UpdateFocusPoint
 * and tween completion all update both through SetFocusPoint. Preset views, the focus-centre key
 * and FocusView all glide the camera with one DOTween sequence. InitComponent and then
 * SetCenterPoint must be called before the camera is enabled.
 */
using DG.Tweening;
using SyriLia;
using SyriLia.Common;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 摄影机组件。
    /// </summary>
    public class CameraComponent : GameFrameworkComponent
    {
        #region 摄影机属性
        /// <summary>
        /// 摄影机高。
        /// </summary>
        public const float CAMERA_HEIGHT = 2.5f;

        /// <summary>
        /// 可视区域与摄影机的距离。
        /// </summary>
        public const float CAMERA_DISTANCE = 0.7f;

        /// <summary>
        /// 移动速度。
        /// </summary>
        public const float MOVE_SPEED = 6f;
        #endregion

        #region 平移参数
        /// <summary>
        /// 是否启用平移。
        /// </summary>
        public const bool IS_PAN_ENABLE = true;

        /// <summary>
        /// 平移灵敏度。
        /// </summary>
        public const float PAN_SENSITIVITY = 1f;

        /// <summary>
        /// 反转平移 X 轴。
        /// </summary>
        public const bool PAN_INVERT_X = false;

        /// <summary>
        /// 反转平移 Y 轴。
        /// </summary>
        public const bool PAN_INVERT_Y = false;
        #endregion

        #region 旋转参数
        /// <summary>
        /// 是否启用旋转。
        /// </summary>
        public const bool IS_ORBIT_ENABLE = true;

        /// <summary>
        /// 旋转灵敏度。
        /// </summary>
        public const float ORBIT_SENSITIVITY = 5f;

        /// <summary>
        /// 反转旋转 X 轴。
        /// </summary>
        public const bool ORBIT_INVERT_X = false;

        /// <summary>
        /// 反转旋转 Y 轴。
        /// </summary>
        public const bool ORBIT_INVERT_Y = false;
        #endregion

        #region 环视参数
        /// <summary>
        /// 是否启用环视。
        /// </summary>
        public const bool IS_LOOKAROUND_ENABLE = true;

        /// <summary>
        /// 环视灵敏度。
        /// </summary>
        public const float LOOKAROUND_SENSITIVITY = 5f;

        /// <summary>
        /// 反转环视 X 轴。
        /// </summary>
        public const bool LOOKAROUND_INVERT_X = false;

        /// <summary>
        /// 反转环视 Y 轴。
        /// </summary>
        public const bool LOOKAROUND_INVERT_Y = false;
        #endregion

        #region 缩放参数
        /// <summary>
        /// 是否启用缩放。
        /// </summary>
        public const bool IS_ZOOM_ENABLE = true;

        /// <summary>
        /// 缩放灵敏度。
        /// </summary>
        public const float ZOOM_SENSITIVITY = 5f;

        /// <summary>
        /// 反转缩放轴。
        /// </summary>
        public const bool INVERT_ZOOM_AXIS = false;
        #endregion

        #region 焦点相关
        /// <summary>
        /// 相机原始位置 Y。
        /// </summary>
        public const float ORIGINAL_POS_Y = 7;

        /// <summary>
        /// 相机原始位置 Z。
        /// </summary>
        public const float ORIGINAL_POS_Z = -3f;

        /// <summary>
        /// 焦点最大偏移量。
        /// </summary>
        public const float MAX_FOCUS_OFFSET = 20;

        /// <summary>
        /// 默认焦点偏移。
        /// </summary>
        private float _focusPointDir = 10;
        #endregion

        private HotKeyComponent _hotKeyComponent;
        private bool _isEnable;
        private Camera _targetCamera;           // 目标摄像机
        private Transform _cameraTrans;         // 摄像机 Transform
        /// <summary>
        /// Last point written by SetFocusPoint; pan and scroll zoom scale their step by the
        /// camera's distance to this point.
        /// </summary>
        private Vector3 _lastFocusPoint;        // 相机焦点
        /// <summary>
        /// Home camera position set by SetCenterPoint as (centre x, ORIGINAL_POS_Y,
        /// ORIGINAL_POS_Z); the focus-centre key glides here.
        /// </summary>
        private Vector3 _cameraCenterPos;       // 相机中心位置
        /// <summary>
        /// Scene centre given to SetCenterPoint; every preset view is placed from it, and each
        /// focus tween resets the focus point to it on completion.
        /// </summary>
        private Vector3 _centerPoint;           // 中心点
        /// <summary>
        /// True from tween start until completion; while it is set, Update and FocusCenterInternal
        /// both return early.
        /// </summary>
        private bool _isDoingFocus;             // 正在对焦
        /// <summary>
        /// Horizontal plane through _centerPoint, used to find where the view ray meets the floor.
        /// </summary>
        private Plane _focusPlane;              // 焦点平面
        /// <summary>
        /// Small hidden sphere, created once by SetCenterPoint and moved to each new focus point.
        /// </summary>
        private Transform _focusTrans;

        #region 热键
        private HotKey _moveForward;
        private HotKey _moveBack;
        private HotKey _moveLeft;
        private HotKey _moveRight;
        private HotKey _moveUp;
        private HotKey _moveDown;
        private HotKey _lookAround;
        private HotKey _orbit;
        private HotKey _pan;
        private HotKey _focusCenter;
        private HotKey _topView;
        /// <summary>
        /// Second binding for the top view; Update treats either key the same.
        /// </summary>
        private HotKey _topView1;
        private HotKey _frontView;
        private HotKey _backView;
        private HotKey _leftView;
        private HotKey _rightView;
        #endregion

        /// <summary>
        /// 是否启用摄影机。
        /// </summary>
        public bool IsEnable { get => _isEnable; set => _isEnable = value; }

        private void Update()
        {
            // The UI checks come first, so pointer and keyboard use in UI never reaches the
            // camera.
            if (GameUtility.IsPointerOverUI()) return;
            if (GameUtility.IsSelectedUI()) return;

            // While a focus tween runs, all manual input and view keys are ignored, so the tween
            // is never fought by user movement.
            if (!_isEnable || _isDoingFocus) return;

            // 鼠标和键盘的输入
            MouseAndKeyboardInput();
            // 更新焦点点
            UpdateFocusPoint();

            // The view keys are read after movement and focus update; each one hands a target to
            // FocusCenterInternal.
            if (_topView.IsActiveInFrame() || _topView1.IsActiveInFrame())
            {
                ToTopView();
            }

            if (_frontView.IsActiveInFrame())
            {
                ToFrontView();
            }

            if (_backView.IsActiveInFrame())
            {
                ToBackView();
            }

            if (_leftView.IsActiveInFrame())
            {
                ToLeftView();
            }

            if (_rightView.IsActiveInFrame())
            {
                ToRightView();
            }
        }

        /// <summary>
        /// 初始化热键。
        /// </summary>
        private void InitHotKeys()
        {
            // Relies on HotKeyComponent.InitComponent having run. The HotKey instances are fetched
            // once and kept, so these are the same objects held in HotKeyComponent's lists.
            _moveForward = _hotKeyComponent.GetHotKey(HotKeyID.Camera_MoveForward);
            _moveBack = _hotKeyComponent.GetHotKey(HotKeyID.Camera_MoveBack);
            _moveLeft = _hotKeyComponent.GetHotKey(HotKeyID.Camera_MoveLeft);
            _moveRight = _hotKeyComponent.GetHotKey(HotKeyID.Camera_MoveRight);
            _moveUp = _hotKeyComponent.GetHotKey(HotKeyID.Camera_MoveUp);
            _moveDown = _hotKeyComponent.GetHotKey(HotKeyID.Camera_MoveDown);
            _lookAround = _hotKeyComponent.GetHotKey(HotKeyID.Camera_LookAround);
            _orbit = _hotKeyComponent.GetHotKey(HotKeyID.Camera_Orbit);
            _pan = _hotKeyComponent.GetHotKey(HotKeyID.Camera_Pan);
            _focusCenter = _hotKeyComponent.GetHotKey(HotKeyID.Camera_FocusCenter);
            _topView = _hotKeyComponent.GetHotKey(HotKeyID.Camera_TopView);
            _topView1 = _hotKeyComponent.GetHotKey(HotKeyID.Camera_TopView1);
            _frontView = _hotKeyComponent.GetHotKey(HotKeyID.Camera_FrontView);
            _backView = _hotKeyComponent.GetHotKey(HotKeyID.Camera_BackView);
            _leftView = _hotKeyComponent.GetHotKey(HotKeyID.Camera_LeftView);
            _rightView = _hotKeyComponent.GetHotKey(HotKeyID.Camera_RightView);
        }

        /// <summary>
        /// 俯视图。
        /// </summary>
        private void ToTopView()
        {
            // Places the camera straight above the centre at height centre.y + 3 × centre.x, so
            // the height depends on the centre's x. Example: centre (5, 0, 5) puts the camera at
            // (5, 15, 5), looking down.
            var pos = _centerPoint;
            var cameraPos = new Vector3(pos.x, pos.y + pos.x * 3, pos.z);
            FocusCenterInternal(pos, cameraPos);
        }

        private void ToFrontView()
        {
            // Both the look target and the camera sit at CAMERA_HEIGHT, so the view is level.
            var pos = _centerPoint;
            pos.y = CAMERA_HEIGHT;
            // The centre's x is used as the half-width to fit and CAMERA_HEIGHT as the
            // half-height. The camera then backs off along -z by that half-width plus the fitting
            // distance. Example: centre (5, 0, 5) with a fitting distance of 5.57 puts the camera
            // at (5, 2.5, -5.57).
            var distance = GetDistance(_targetCamera, pos.x, CAMERA_HEIGHT);
            var cameraPos = new Vector3(pos.x, pos.y, pos.z - (pos.x + distance));
            FocusCenterInternal(pos, cameraPos);
        }

        private void ToBackView()
        {
            var pos = _centerPoint;
            pos.y = CAMERA_HEIGHT;
            var distance = GetDistance(_targetCamera, pos.x, CAMERA_HEIGHT);
            // Mirror of the front view: the same offset is added along +z.
            var cameraPos = new Vector3(pos.x, pos.y, pos.z + pos.x + distance);
            FocusCenterInternal(pos, cameraPos);
        }

        private void ToLeftView()
        {
            var pos = _centerPoint;
            pos.y = CAMERA_HEIGHT;
            // The centre's z is used as the half-width, and the camera backs off along -x.
            // Example: centre (5, 0, 5) with a distance of 5.57 puts the camera at (-5.57, 2.5,
            // 5).
            var distance = GetDistance(_targetCamera, pos.z, CAMERA_HEIGHT);
            var cameraPos = new Vector3(pos.x - (pos.z + distance), pos.y, pos.z);
            FocusCenterInternal(pos, cameraPos);
        }

        private void ToRightView()
        {
            var pos = _centerPoint;
            pos.y = CAMERA_HEIGHT;
            var distance = GetDistance(_targetCamera, pos.z, CAMERA_HEIGHT);
            // Mirror of the left view along +x.
            var cameraPos = new Vector3(pos.x + pos.z + distance, pos.y, pos.z);
            FocusCenterInternal(pos, cameraPos);
        }

        /// <summary>
        /// 鼠标和键盘输入。
        /// </summary>
        private void MouseAndKeyboardInput()
        {
            float dt = Time.deltaTime;
            // Speed is scaled by frame time: 6 units per second, about 0.1 units per frame at 60
            // fps.
            var moveSpeed = MOVE_SPEED * dt;
            var moveForward = _moveForward.IsActive();
            var moveBack = _moveBack.IsActive();
            var moveLeft = _moveLeft.IsActive();
            var moveRight = _moveRight.IsActive();
            var moveUp = _moveUp.IsActive();
            var moveDown = _moveDown.IsActive();

            // Forward and back do not translate the camera directly; they go through Zoom, which
            // also shortens or lengthens the focus distance. If both keys are held, forward wins.
            if (moveForward)
            {
                Zoom(moveSpeed);
            }
            else if (moveBack)
            {
                Zoom(-moveSpeed);
            }

            // Left/right and up/down move along the camera's own axes and are summed into one
            // step; within each pair the first key wins.
            var vel = Vector3.zero;
            if (moveLeft)
            {
                vel -= _cameraTrans.right * moveSpeed;
            }
            else if (moveRight)
            {
                vel += _cameraTrans.right * moveSpeed;
            }

            if (moveUp)
            {
                vel += _cameraTrans.up * moveSpeed;
            }
            else if (moveDown)
            {
                vel -= _cameraTrans.up * moveSpeed;
            }

            _cameraTrans.position += vel;

            var mouseX = Input.GetAxis("Mouse X");
            var mouseY = Input.GetAxis("Mouse Y");

            // Only one mouse mode applies per frame, in priority order: pan, then orbit, then
            // look-around.
            if (mouseX != 0.0f || mouseY != 0.0f)
            {
                if (_pan.IsActive())
                {
                    var panAmount = CalculatePanAmount(mouseX, mouseY);
                    // Panning changes position only; the view direction is unchanged.
                    _cameraTrans.position += _cameraTrans.right * panAmount.x + _cameraTrans.up * panAmount.y;
                }
                else if (_orbit.IsActive())
                {
                    var orbitRotation = CalculateOrbitRotation(mouseX, mouseY);
                    Orbit(orbitRotation.x, orbitRotation.y);
                }
                else if (_lookAround.IsActive())
                {
                    var lookAroundRotation = CalculateLookAroundRotation(mouseX, mouseY);
                    LookAround(lookAroundRotation.x, lookAroundRotation.y);
                }
            }

            var scroll = Input.GetAxis("Mouse ScrollWheel");
            if (scroll != 0.0f)
            {
                // The scroll value is multiplied by ZOOM_SENSITIVITY here and again inside
                // CalculateScrollZoomAmount, then by the distance factor. Example: a scroll of 0.1
                // becomes 0.5, then 2.5, then 2.5 × factor.
                var zoomAmount = CalculateScrollZoomAmount(scroll * ZOOM_SENSITIVITY);
                Zoom(zoomAmount);
            }

            if (_focusCenter.IsActiveInFrame())
            {
                // Glides back to the home position set by SetCenterPoint, looking at the centre.
                FocusCenterInternal(_centerPoint, _cameraCenterPos);
            }
        }

        /// <summary>
        /// 缩放。
        /// </summary>
        /// <param name="zoomAmount">缩放量。</param>
        private void Zoom(float zoomAmount)
        {
            var camPos = _cameraTrans.position;
            var forward = _cameraTrans.forward;
            // The focus point is taken before moving, so the following SetFocusPoint leaves
            // _focusPointDir reduced by zoomAmount. Example: 10 becomes 8 for a zoom of 2, and 12
            // for a zoom of -2. Zooming past the point still gives a positive distance: 1 with a
            // zoom of 3 becomes 2, with the point now behind the camera.
            var focusPoint = camPos + forward * _focusPointDir;

            camPos += forward * zoomAmount;
            _cameraTrans.position = camPos;

            SetFocusPoint(focusPoint);
        }

        /// <summary>
        /// 计算平移量。
        /// </summary>
        /// <param name="deviceAxisX">设备 X 轴鼠标数据。</param>
        /// <param name="deviceAxisY">设备 Y 轴鼠标数据。</param>
        /// <returns>y 轴值为负，则表示向下移动摄像机，break。</returns>
        private Vector2 CalculatePanAmount(float deviceAxisX, float deviceAxisY)
        {
            var deviceAxis = Vector2.zero;
            // Both axes are negated, so the camera moves opposite to the mouse.
            deviceAxis.x = -deviceAxisX * PAN_SENSITIVITY;
            deviceAxis.y = -deviceAxisY * PAN_SENSITIVITY;
            // The absolute distance factor makes each mouse unit pan further the farther the
            // camera is from the focus point.
            deviceAxis *= Mathf.Abs(EstimateZoomFactorSpherical(_targetCamera, _cameraTrans, _lastFocusPoint));

            return deviceAxis;
        }

        /// <summary>
        /// 计算旋转量。
        /// </summary>
        /// <param name="deviceAxisX">设备 X 轴鼠标数据。</param>
        /// <param name="deviceAxisY">设备 Y 轴鼠标数据。</param>
        /// <returns>rotation.x 用于上下看，rotation.y 水平看。</returns>
        private Vector2 CalculateOrbitRotation(float deviceAxisX, float deviceAxisY)
        {
            var deviceAxis = Vector2.zero;
            // Mouse Y becomes pitch, negated, and mouse X becomes yaw, each at 5 degrees per axis
            // unit.
            deviceAxis.x = -deviceAxisY * ORBIT_SENSITIVITY;
            deviceAxis.y = deviceAxisX * ORBIT_SENSITIVITY;
            return deviceAxis;
        }

        /// <summary>
        /// 轨道运动。
        /// </summary>
        /// <param name="degreesLocalX">本地 X 轴方向旋转的角度。</param>
        /// <param name="degreesWorldY">世界 Y 轴方向旋转角度。</param>
        private void Orbit(float degreesLocalX, float degreesWorldY)
        {
            // The pivot is the point _focusPointDir ahead, not _lastFocusPoint; UpdateFocusPoint
            // skips while orbiting, so this distance stays fixed during the drag.
            var focusPoint = _cameraTrans.position + _cameraTrans.forward * _focusPointDir;

            // Yaw is applied about world up first, then pitch about the camera's right axis as it
            // stands after the yaw. RotateAround keeps the distance to the pivot, and LookAt
            // re-aims exactly at the pivot afterwards.
            _cameraTrans.RotateAround(focusPoint, Vector3.up, degreesWorldY);
            _cameraTrans.RotateAround(focusPoint, _cameraTrans.right, degreesLocalX);

            _cameraTrans.LookAt(focusPoint, _cameraTrans.up);
        }

        /// <summary>
        /// 计算看看旋转量。
        /// </summary>
        /// <param name="deviceAxisX">设备 X 轴鼠标数据。</param>
        /// <param name="deviceAxisY">设备 Y 轴鼠标数据。</param>
        /// <returns>rotation.x 用于上下看，rotation.y 水平看。</returns>
        private Vector2 CalculateLookAroundRotation(float deviceAxisX, float deviceAxisY)
        {
            var deviceAxis = Vector2.zero;
            // Same axis mapping as orbit, with LOOKAROUND_SENSITIVITY.
            deviceAxis.x = -deviceAxisY * LOOKAROUND_SENSITIVITY;
            deviceAxis.y = deviceAxisX * LOOKAROUND_SENSITIVITY;
            return deviceAxis;
        }

        /// <summary>
        /// 看看运动。
        /// </summary>
        /// <param name="degreesLocalX">本地 X 轴方向旋转的角度。</param>
        /// <param name="degreesWorldY">世界 Y 轴方向旋转角度。</param>
        private void LookAround(float degreesLocalX, float degreesWorldY)
        {
            // Rotates in place without moving the camera. Yaw about world up keeps the horizon
            // level, and pitch uses the camera's right axis after the yaw.
            _cameraTrans.Rotate(Vector3.up, degreesWorldY, Space.World);
            _cameraTrans.Rotate(_cameraTrans.right, degreesLocalX, Space.World);
        }

        /// <summary>
        /// 计算缩放量。
        /// </summary>
        /// <param name="deviceScroll">设备滚轮数据。</param>
        /// <returns></returns>
        private float CalculateScrollZoomAmount(float deviceScroll)
        {
            float zoomScroll = deviceScroll * ZOOM_SENSITIVITY;
            // Scales the step by distance to the last focus point, so zoom is slower close in and
            // faster far away.
            zoomScroll *= EstimateZoomFactorSpherical(_targetCamera, _cameraTrans, _lastFocusPoint);
            return zoomScroll;
        }

        /// <summary>
        /// 对焦中心。
        /// </summary>
        /// <param name="targetPoint">目标位置。</param>
        /// <param name="cameraPos">摄影机位置。</param>
        private void FocusCenterInternal(Vector3 targetPoint, Vector3 cameraPos)
        {
            // Requests that arrive while a tween is marked as running are dropped rather than
            // queued.
            if (_isDoingFocus)
                return;

            var camPos = _cameraTrans.position;

            // 原点
            var towards = targetPoint + camPos - cameraPos;
            // The look target is targetPoint shifted by the camera's current position minus the
            // destination; when the camera already sits at cameraPos, the target equals
            // targetPoint.
            var angle = Vector3.Angle(_cameraTrans.forward, towards - camPos);
            var distance = Vector3.Distance(camPos, cameraPos);
            // Duration is 0.05 s per unit of travel or 0.005 s per degree of turn, whichever is
            // larger. Example: 10 units and 90 degrees give max(0.5, 0.45) = 0.5 s. No travel and
            // no turn start no tween.
            var animTime = Mathf.Max(0.05f * distance, 0.005f * angle);
            if (Mathf.Approximately(animTime, 0))
            {
                return;
            }

            RunAnim(_cameraTrans, cameraPos, towards, animTime);
        }

        /// <summary>
        /// 摄影机自动移动。
        /// </summary>
        /// <param name="trans">相机。</param>
        /// <param name="cameraPos">相机位置。</param>
        /// <param name="towards">看向的位置。</param>
        /// <param name="animTime">动画时间。</param>
        private void RunAnim(Transform trans, Vector3 cameraPos, Vector3 towards, float animTime)
        {
            // The look and the move are joined, so they run for the same time with linear easing.
            var sequence = DOTween.Sequence();
            sequence.Append(trans.DOLookAt(towards, animTime));
            sequence.Join(trans.DOMove(cameraPos, animTime));

            sequence.OnStart(() =>
            {
                _isDoingFocus = true;
            }).OnComplete(() =>
            {
                _isDoingFocus = false;
                // On completion the focus point is always reset to _centerPoint, even when the
                // tween targeted another point, as FocusView does.
                SetFocusPoint(_centerPoint);
            }).SetAutoKill().SetEase(Ease.Linear);
        }

        /// <summary>
        /// 更新焦点坐标。
        /// </summary>
        private void UpdateFocusPoint()
        {
            // hasChanged is cleared here, so any movement since the last check, including movement
            // made by a tween, triggers one recalculation on the next allowed frame.
            if (_cameraTrans.hasChanged)
            {
                _cameraTrans.hasChanged = false;

                // 不在旋转状态时才更新焦点点
                if (!_orbit.IsActive())
                {
                    var ray = new Ray(_cameraTrans.position, _cameraTrans.forward);
                    // Plane.Raycast fails when the view ray is parallel to the floor plane or
                    // points away from it; the current focus distance is then kept.
                    if (_focusPlane.Raycast(ray, out float distance))
                    {
                        // A floor hit closer than MAX_FOCUS_OFFSET (20) becomes the focus point. A
                        // farther hit keeps the current distance: SetFocusPoint then measures the
                        // same _focusPointDir back, so the value does not change.
                        if (distance < MAX_FOCUS_OFFSET)
                        {
                            var focusPoint = ray.GetPoint(distance);
                            _focusTrans.SetPositionSafely(focusPoint);
                            SetFocusPoint(focusPoint);
                        }
                        else
                        {
                            var focusPoint = ray.GetPoint(_focusPointDir);
                            _focusTrans.SetPositionSafely(focusPoint);
                            SetFocusPoint(focusPoint);
                        }
                    }
                    else
                    {
                        var focusPoint = ray.GetPoint(_focusPointDir);
                        _focusTrans.SetPositionSafely(focusPoint);
                        SetFocusPoint(focusPoint);
                    }
                }
            }
        }

        /// <summary>
        /// 设置焦点。
        /// </summary>
        /// <param name="focusPoint"></param>
        private void SetFocusPoint(Vector3 focusPoint)
        {
            // Both values are always written together, so the distance and the point describe the
            // same focus.
            _focusPointDir = (focusPoint - _cameraTrans.position).magnitude;
            _lastFocusPoint = focusPoint;
        }

        private static float EstimateZoomFactorSpherical(Camera targetCamera, Transform targetTransform, Vector3 worldPos)
        {
            // Returns distance divided by a pixel-and-FOV constant. Example: 1000 pixels high at
            // 60° gives 0.046 × 1000 × 90 / 60 = 69, so a distance of 10 yields about 0.145.
            float dist = (worldPos - targetTransform.position).magnitude;
            float fieldOfView = targetCamera.fieldOfView;
            float zoomFactor = 0.046f * targetCamera.pixelHeight * 90f / fieldOfView;
            return dist / zoomFactor;
        }

        /// <summary>
        /// 计算出包含半宽和半高的最小视锥体尺寸。
        /// </summary>
        /// <param name="camera"></param>
        /// <param name="halfWidth"></param>
        /// <param name="halfHeight"></param>
        /// <returns></returns>
        private static float GetDistance(Camera camera, float halfWidth, float halfHeight)
        {
            // Takes the larger of the distances needed to fit the width and the height, plus
            // CAMERA_DISTANCE. Example: a 60° FOV (tan 30° ≈ 0.577) at 16:9 aspect, half-width 5
            // and half-height 2.5 gives max(4.87, 4.33) + 0.7 ≈ 5.57.
            var aspect = camera.aspect;
            var fov = camera.fieldOfView;
            float distance = halfWidth / (Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad) * aspect);        //保证宽度可见
            float distance1 = halfHeight / Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad);                //保证高度可见
            return Mathf.Max(distance, distance1) + CAMERA_DISTANCE;
        }

        /// <summary>
        /// 初始化组件。
        /// </summary>
        public void InitComponent()
        {
            // HotKeyComponent must be initialised first, because InitHotKeys reads from it. The
            // controlled camera is whatever Camera.main returns at this call.
            _hotKeyComponent = GameEntry.HotKeyComponent;
            _targetCamera = Camera.main;
            _cameraTrans = _targetCamera.transform;

            InitHotKeys();
        }

        /// <summary>
        /// 设置中心点。
        /// </summary>
        /// <param name="centerPoint">中心点位置。</param>
        /// <param name="doFocusCenter">当设置中心点之后是否执行对焦。</param>
        public void SetCenterPoint(Vector3 centerPoint, bool doFocusCenter = false)
        {
            // The home position keeps the centre's x but uses fixed y and z, whatever the centre's
            // own y and z are.
            _cameraCenterPos = new Vector3(centerPoint.x, ORIGINAL_POS_Y, ORIGINAL_POS_Z);
            _centerPoint = centerPoint;

            if (doFocusCenter)
            {
                // The optional focus starts before the focus plane below is rebuilt; the tween
                // only reads _centerPoint, which is already updated.
                FocusCenterInternal(centerPoint, _cameraCenterPos);
            }

            _focusPlane = new Plane(Vector3.up, _centerPoint);
            if (_focusTrans == null)
            {
                // The marker sphere is created on the first call only and reused afterwards; it
                // starts hidden at the centre.
                _focusTrans = GameObject.CreatePrimitive(PrimitiveType.Sphere).transform;
                _focusTrans.localScale = Vector3.one * 0.1f;
                _focusTrans.transform.position = _centerPoint;
                _focusTrans.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 对焦焦点。
        /// </summary>
        /// <param name="position">中心点。</param>
        public void FocusView(Vector3 position)
        {
            // Keeps the current view direction and places the camera 2.4 units back from the
            // position along it; after the tween, the focus point is reset to _centerPoint.
            var camPos = position - _cameraTrans.forward * 2.4f;
            FocusCenterInternal(position, camPos);
        }

        /// <summary>
        /// 切换摄像机投影方式。
        /// </summary>
        public void SwitchProjection()
        {
            // Toggles between orthographic and perspective on each call.
            _targetCamera.orthographic = !_targetCamera.orthographic;
        }

        /// <summary>
        /// 切换为透视摄像机。
        /// </summary>
        public void SetPerspective()
        {
            _targetCamera.orthographic = false;
        }
    }
}
