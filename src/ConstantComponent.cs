/*
 * Reads every tunable value once, inside InitComponent, from string entries of the config
 * component and caches each in a private field. A matching expression-bodied property exposes each
 * field, with no setter. InitComponent first stores the config and localization component
 * references, because every private helper below reads through them. It then converts each entry
 * by kind: integers and floats through GameUtility, colours through Unity's HTML colour parser,
 * bytes and longs as hexadecimal, enums by casting a parsed integer, and the default case name by
 * a second lookup in the localization table. Nothing here validates ranges or min/max ordering, so
 * callers get the configured numbers exactly as converted.
 */
using GameFramework.Localization;
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor {
    /// <summary>
    /// All state is written in InitComponent and nowhere else. Before it runs, each property
    /// returns its type's default, such as 0, null, Vector3.zero, enum value 0 or a Color of
    /// (0,0,0,0). A second call re-reads every key and overwrites all fields.
    /// </summary>
    public class ConstantComponent : GameFrameworkComponent {

        #region Param

        /// <summary>
        /// Assigned at the top of InitComponent; every Get helper dereferences it, so any of them
        /// called earlier would throw a NullReferenceException.
        /// </summary>
        private ConfigComponent _configComponent;
        /// <summary>
        /// Used only by GetLocalizationStr, which turns a config value into a localized string.
        /// </summary>
        private LocalizationComponent _localizationComponent;

        /// <summary>
        /// 添加的无人机最小数量
        /// </summary>
        private int _minDroneCount;

        /// <summary>
        /// 添加的无人机最大数量
        /// </summary>
        private int _maxDroneCount;

        /// <summary>
        /// 默认案例名
        /// </summary>
        private string _defaultCaseName;

        /// <summary>
        /// 默认的无人机数量
        /// </summary>
        private int _defaultDroneCount;

        /// <summary>
        /// 默认的X轴网格数量
        /// </summary>
        private int _defaultGridX;

        /// <summary>
        /// 默认的Z轴网格数量
        /// </summary>
        private int _defaultGridZ;

        /// <summary>
        /// 最大形状绘制数量
        /// </summary>
        private int _maxShapeCount;

        /// <summary>
        /// 无人机转向耗时
        /// </summary>
        private float _calTime;

        /// <summary>
        /// 无人机起飞耗时
        /// </summary>
        private float _takeOffTime;

        /// <summary>
        /// 无人机平移耗时
        /// </summary>
        private float _moveTime;

        /// <summary>
        /// 无人机降落耗时
        /// </summary>
        private float _landTime;

        /// <summary>
        /// 无人机半环绕耗时
        /// </summary>
        private float _halfAroundTime;

        /// <summary>
        /// Filled from Cmd.AroundHTime through GetFloatValue and returned unchanged by AroundHTime;
        /// unlike the min/max time limits, it is not scaled by ten.
        /// </summary>
        private float _aroundHTime;

        /// <summary>
        /// Filled from Cmd.AroundDTime the same way as _aroundHTime, as a float kept in the
        /// configured unit.
        /// </summary>
        private float _aroundDTime;

        /// <summary>
        /// 无人机贝塞尔曲线耗时
        /// </summary>
        private float _bezierCurveTime;

        /// <summary>
        /// 无人机隔离耗时
        /// </summary>
        private float _intDevTime;

        /// <summary>
        /// 无人机起飞的目标高度
        /// </summary>
        private int _takeOffTargetHeight;

        /// <summary>
        /// 无人机隔离时候的颜色
        /// </summary>
        private Color _intDevColor;

        /// <summary>
        /// 无人机指令的最小执行时间
        /// </summary>
        private int _minTime;

        /// <summary>
        /// 无人机指令的最大执行时间
        /// </summary>
        private int _maxTime;

        /// <summary>
        /// 无人机指令的最小校准时间
        /// </summary>
        private int _minCalTime;

        /// <summary>
        /// 无人机指令的最大校准时间
        /// </summary>
        private int _maxCalTime;

        /// <summary>
        /// 无人机指令的最小速度
        /// </summary>
        private int _minVector;

        /// <summary>
        /// 无人机指令的最大速度
        /// </summary>
        private int _maxVector;

        /// <summary>
        /// 无人机半径环绕的最小值
        /// </summary>
        private int _minHalfAroundNum;

        /// <summary>
        /// 无人机半径环绕的最大值
        /// </summary>
        private int _maxHalfAroundNum;

        /// <summary>
        /// 无人机转向的最小角度
        /// </summary>
        private int _minHVector;

        /// <summary>
        /// 无人机转向的最大角度
        /// </summary>
        private int _maxHVector;

        /// <summary>
        /// 无人机下C,CE,S玩法的碰撞范围
        /// </summary>
        private int _triggerRange;

        /// <summary>
        /// 无人机默认方向
        /// </summary>
        private int _defaultDegree;

        /// <summary>
        /// 无人机默认方向最小值
        /// </summary>
        private int _minDegree;

        /// <summary>
        /// 无人机默认方向最大值
        /// </summary>
        private int _maxDegree;

        /// <summary>
        /// 无人机灯光RGB渐变执行间隔
        /// </summary>
        private int _colorGradientTime;

        /// <summary>
        /// RGB渐变的目标颜色
        /// </summary>
        private Color _rgbGradient;

        /// <summary>
        /// HSV渐变的目标颜色
        /// </summary>
        private (int H, int S, int V) _hsvGradient;

        #region Serial

        /// <summary>
        /// Kept as the raw config string with no parsing, so letter case, prefixes or padding reach
        /// consumers exactly as written in Commun.Serial.VendorID; _communSerialPID follows the
        /// same rule.
        /// </summary>
        private string _communSerialVID;

        private string _communSerialPID;

        /// <summary>
        /// Parsed as a plain integer; no check ties it to any particular set of serial rates.
        /// </summary>
        private int _communSerialBaudRate;

        #endregion

        #region UWB/Wifi Conmun

        /// <summary>
        /// Uwb Wifi名称
        /// </summary>
        private string _uwbWifiName;

        /// <summary>
        /// Uwb Wifi密码
        /// </summary>
        private string _uwbWifiPwd;

        /// <summary>
        /// Wifi名称
        /// </summary>
        private string _wifiName;

        /// <summary>
        /// Wifi密码
        /// </summary>
        private string _wifiPwd;

        #endregion UWB/Wifi Conmun

        #region Color

        /// <summary>
        /// 鼠标悬浮颜色
        /// </summary>
        private Color _goHoverColor;

        /// <summary>
        /// 选中颜色
        /// </summary>
        private Color _goSelectedColor;

        /// <summary>
        /// 拖拽颜色
        /// </summary>
        private Color _goDraggingColor;

        /// <summary>
        /// 形状的颜色
        /// </summary>
        private Color _shapeColor;

        /// <summary>
        /// 关键点的颜色
        /// </summary>
        private Color _keyPointColor;
        #endregion Color

        #region Shape Plane
        /// <summary>
        /// Each shape group below holds the defaults for one shape kind: mesh size, pivot,
        /// transform scale and angle, point counts and mode. Every group is filled from its own
        /// Shape.* keys in InitComponent.
        /// </summary>
        private float _planeMeshSize;
        /// <summary>
        /// Produced by casting the parsed integer, so a configured number outside ShapePivot's
        /// declared members is still stored and handed out.
        /// </summary>
        private ShapePivot _planeShapePivot;
        private Vector3 _planeScale;
        private Vector3 _planeAngle;
        /// <summary>
        /// The plane's length count, width count and aisle count are plain integers with no lower
        /// bound enforced here, so zero or negative values pass through.
        /// </summary>
        private int _planeLenNum;
        private int _planeWidthNum;
        private int _planeAisleNum;
        private Mode _planeMode;
        #endregion

        #region Shape Box
        private float _boxMeshSize;
        /// <summary>
        /// Box defaults mirror the plane group and add a height count, since a box is gridded in
        /// three directions.
        /// </summary>
        private ShapePivot _boxShapePivot;
        private Vector3 _boxScale;
        private Vector3 _boxAngle;
        private int _boxLenNum;
        private int _boxWidthNum;
        private int _boxHeightNum;
        private int _boxAisleNum;
        private Mode _boxMode;
        #endregion

        #region Shape Cylinder
        /// <summary>
        /// The cylinder keeps height and radius separately instead of a single mesh size; the arc
        /// count and height count are the point divisions around it and along it.
        /// </summary>
        private float _cylinderMeshHeight;
        private float _cylinderMeshRadius;
        private ShapePivot _cylinderShapePivot;
        private Vector3 _cylinderScale;
        private Vector3 _cylinderAngle;
        private int _cylinderArcNum;
        private int _cylinderHeightNum;
        private int _cylinderAisleNum;
        private Mode _cylinderMode;
        #endregion

        #region Shape Cone
        /// <summary>
        /// The cone group has the same layout as the cylinder and is read from Shape.Cone* keys.
        /// </summary>
        private float _coneMeshHeight;
        private float _coneMeshRadius;
        private ShapePivot _coneShapePivot;
        private Vector3 _coneScale;
        private Vector3 _coneAngle;
        private int _coneArcNum;
        private int _coneHeightNum;
        private int _coneAisleNum;
        private Mode _coneMode;
        #endregion

        #region Shape Frustum
        private float _frustumMeshHeight;
        /// <summary>
        /// The top and bottom radii are loaded independently, and nothing requires one to be larger
        /// than the other.
        /// </summary>
        private float _frustumMeshTopRadius;
        private float _frustumMeshBottomRadius;
        private ShapePivot _frustumShapePivot;
        private Vector3 _frustumScale;
        private Vector3 _frustumAngle;
        private int _frustumArcNum;
        private int _frustumHeightNum;
        private int _frustumAisleNum;
        private Mode _frustumMode;
        #endregion

        #region Shape Sphere
        /// <summary>
        /// The sphere is described by one radius and by separate longitude and latitude counts
        /// instead of length and width counts.
        /// </summary>
        private float _sphereMeshRadius;
        private ShapePivot _sphereShapePivot;
        private Vector3 _sphereScale;
        private Vector3 _sphereAngle;
        private int _sphereLonNum;
        private int _sphereLatNum;
        private int _sphereAisleNum;
        private Mode _sphereMode;
        #endregion

        #region KeyPoint

        /// <summary>
        /// Display and adsorb sizes are read as integers; KeyPointMinNum and KeyPointMaxNum give a
        /// count range whose ordering is not checked here.
        /// </summary>
        private int _keyPointDisplaySize;

        private int _keyPointAdsorbSize;

        private int _keyPointMinNum;

        private int _keyPointMaxNum;

        #endregion

        #region Shape

        private int _shapeMinVector;

        private int _shapeMaxVector;

        private float _shapeMinScale;

        private float _shapeMaxScale;

        #endregion Shape

        #region Preview

        /// <summary>
        /// Brightness bounds for preview are floats taken directly from Preview.MinBrightness and
        /// Preview.MaxBrightness, with no ordering check between them.
        /// </summary>
        private float _minBrightness;

        private float _maxBrightness;

        #endregion Preview

        #region Timer

        /// <summary>
        /// Interval paired with _timerRGBValues and _timerRGBLoopTimes, read as an integer from
        /// Timer.RGBInr.
        /// </summary>
        private int _timerRGBInr;

        /// <summary>
        /// Built by ParseColors from one '|'-separated config string, so its length equals the
        /// number of separators plus one.
        /// </summary>
        private Color[] _timerRGBValues;

        private int _timerRGBLoopTimes;

        #endregion Timer

        #region Socket

        /// <summary>
        /// Although these link timing integers are grouped as socket settings, all of them come
        /// from Timer.* keys. The head codes, ports and UWB address come from Socket.* keys.
        /// </summary>
        private int _connectInr;

        private int _wifiHZ;

        private int _uwbHZ;

        private int _checksumInr;

        private int _sendWifiHeartInr;

        private int _sendIPInr;

        private int _receiveUWBInr;

        private int _timeSynInr;

        private int _sendUSBHeartInr;

        private int _sendUWBHeartInr;

        private int _resendUWBCmdInr;

        private int _resendMaxTimes;

        private int _checkWifiInr;

        /// <summary>
        /// Head codes are stored as single bytes parsed from hexadecimal text, so a configured
        /// value must fit in 0 to 255.
        /// </summary>
        private byte _headCodeWifi;

        private byte _headCodeUwb;

        /// <summary>
        /// Port numbers are parsed as ordinary integers through GetIntValue, not as hexadecimal
        /// like the head codes.
        /// </summary>
        private int _portWifiLocal;

        private int _portWifiTarget;

        private int _portUwbLocal;

        private int _portUwbTarget;

        /// <summary>
        /// Parsed from hexadecimal text into a 64-bit signed integer; see GetLongValue for how
        /// large values are read.
        /// </summary>
        private long _addressUwbTarget;

        #endregion Socket

        #region Control

        /// <summary>
        /// Battery thresholds are floats read independently. Nothing here enforces MaxVoltage &gt;
        /// HighVol &gt; MediumVol &gt; LowVol, so consumers see whatever order the config holds.
        /// </summary>
        private float _maxVoltage;

        private float _highVol;

        private float _mediumVol;

        private float _lowVol;

        /// <summary>
        /// Resend counts are integers; _resendLandDeltaTime is the float kept beside the land
        /// resend count.
        /// </summary>
        private int _resendTaskTimes;

        private int _resendLandTimes;

        private float _resendLandDeltaTime;

        /// <summary>
        /// Extension values along X and Z, read as floats from Control.XExtend and Control.ZExtend.
        /// </summary>
        private float _xExtend;

        private float _zExtend;

        #endregion Control

        #region AudioSetting

        /// <summary>
        /// Audio limits are floats read unscaled from Audio.* keys. The exception is
        /// _audioAllIncluded, which uses the config component's own boolean getter.
        /// </summary>
        private float _audioMinSize;

        private float _audioMaxSize;

        private float _audioMinTime;

        private float _audioMaxTime;

        private float _audioDefVolume;

        private float _audioMinCutTime;

        private float _audioPreviewInrTime;

        private float _audioDefFadeInTime;

        private float _audioDefFadeOutTime;

        private float _audioMinFadeTime;

        private float  _audioMaxFadeTime;

        private float _audioStepFadeTime;

        private bool _audioAllIncluded;

        #endregion AudioSetting

        #region Ground
        /// <summary>
        /// Grid size bounds and the custom grid count are integers from Ground.* keys, with no
        /// ordering check.
        /// </summary>
        private int _minGridSize;
        private int _maxGridSize;
        private int _customGridCount;
        #endregion

        #region SpecificShape

        /// <summary>
        /// 圆环Mesh的高度
        /// </summary>
        private float _circleRingMeshHeight;
        /// <summary>
        /// 圆环Mesh的内半径
        /// </summary>
        private float _circleRingMeshInnerRadius;
        /// <summary>
        /// 圆环Mesh的外半径
        /// </summary>
        private float _circleRingMeshOuterRadius;
        /// <summary>
        /// 圆环Transform的放缩系数
        /// </summary>
        private Vector3 _circleRingScale;
        /// <summary>
        /// 圆环Transform的旋转系数
        /// </summary>
        private Vector3 _circleRingAngle;
        /// <summary>
        /// 圆环的圆弧点数
        /// </summary>
        private int _circleRingArcNum;
        #endregion
        #endregion Param

        #region Property

        /// <summary>
        /// Read-only view of the configured bound. MinDroneCount and MaxDroneCount are not compared
        /// with each other or with DefaultDroneCount anywhere in this component.
        /// </summary>
        public int MinDroneCount => _minDroneCount;

        public int MaxDroneCount => _maxDroneCount;

        /// <summary>
        /// Already localized when InitComponent ran. Because the text is cached, switching language
        /// afterwards does not change this value until InitComponent runs again.
        /// </summary>
        public string DefaultCaseName => _defaultCaseName;

        public int DefaultDroneCount => _defaultDroneCount;

        public int DefaultGridX => _defaultGridX;

        public int DefaultGridZ => _defaultGridZ;

        public int MaxShapeCount => _maxShapeCount;

        public float CalTime => _calTime;

        public float TakeOffTime => _takeOffTime;

        public float MoveTime => _moveTime;

        public float LandTime => _landTime;

        public float HalfAroundTime => _halfAroundTime;

        public float AroundHTime => _aroundHTime;

        public float AroundDTime => _aroundDTime;

        public float BezierCurveTime => _bezierCurveTime;

        public float IntDevTime => _intDevTime;

        public int TakeOffTargetHeight => _takeOffTargetHeight;

        public Color IntDevColor => _intDevColor;

        /// <summary>
        /// Stored in tenths of the configured unit: InitComponent multiplies the config float by 10
        /// and rounds, so 3.7 becomes 37. MaxTime, MinCalTime and MaxCalTime use the same scale.
        /// </summary>
        public int MinTime => _minTime;

        public int MaxTime => _maxTime;

        public int MinCalTime => _minCalTime;

        public int MaxCalTime => _maxCalTime;

        /// <summary>
        /// Unlike MinTime, the speed limits are read straight as integers with no scaling.
        /// </summary>
        public int MinVector => _minVector;

        public int MaxVector => _maxVector;

        public int MinHVector => _minHVector;

        public int MaxHVector => _maxHVector;

        public int TriggerRange => _triggerRange;

        public int DefaultDegree => _defaultDegree;

        public int MinDegree => _minDegree;

        public int MaxDegree => _maxDegree;

        public int MinHalfAroundNum => _minHalfAroundNum;

        public int MaxHalfAroundNum => _maxHalfAroundNum;

        public int ColorGradientTime => _colorGradientTime;

        public Color RGBGradient => _rgbGradient;

        /// <summary>
        /// The three ints are the x, y and z of a Vector3Int parsed from Cmd.HSVGradient, mapped in
        /// that order to H, S and V.
        /// </summary>
        public (int H, int S, int V) HSVGradient => _hsvGradient;

        #region Serial

        public string CommunSerialVID => _communSerialVID;

        public string CommunSerialPID => _communSerialPID;

        public int CommunSerialBaudRate => _communSerialBaudRate;

        #endregion

        #region UWB/Wifi Conmun

        /// <summary>
        /// Uwb Wifi名称
        /// </summary>
        public string UWBWifiName => _uwbWifiName;

        /// <summary>
        /// Uwb Wifi密码
        /// </summary>
        public string UWBWifiPwd => _uwbWifiPwd;

        /// <summary>
        /// Wifi名称
        /// </summary>
        public string WifiName => _wifiName;

        /// <summary>
        /// Wifi密码
        /// </summary>
        public string WifiPwd => _wifiPwd;

        #endregion UWB/Wifi Conmun

        #region Color

        /// <summary>
        /// 鼠标悬浮颜色
        /// </summary>
        public Color GoHoverColor => _goHoverColor;

        /// <summary>
        /// 选中颜色
        /// </summary>
        public Color GoSelectedColor => _goSelectedColor;

        /// <summary>
        /// 拖拽颜色
        /// </summary>
        public Color GoDraggingColor => _goDraggingColor;

        /// <summary>
        /// 形状的颜色
        /// </summary>
        public Color ShapeColor => _shapeColor;

        /// <summary>
        /// 关键点颜色
        /// </summary>
        public Color KeyPointColor => _keyPointColor;

        #endregion Color

        #region Shape Plane
        public float PlaneMeshSize => _planeMeshSize;
        public ShapePivot PlaneShapePivot => _planeShapePivot;
        public Vector3 PlaneScale => _planeScale;
        public Vector3 PlaneAngle => _planeAngle;
        public int PlaneLenNum => _planeLenNum;
        public int PlaneWidthNum => _planeWidthNum;
        public int PlaneAisleNum => _planeAisleNum;
        public Mode PlaneMode => _planeMode;
        #endregion

        #region Shape Box
        public float BoxMeshSize => _boxMeshSize;
        public ShapePivot BoxShapePivot => _boxShapePivot;
        public Vector3 BoxScale => _boxScale;
        public Vector3 BoxAngle => _boxAngle;
        public int BoxLenNum => _boxLenNum;
        public int BoxWidthNum => _boxWidthNum;
        public int BoxHeightNum => _boxHeightNum;
        public int BoxAisleNum => _boxAisleNum;
        public Mode BoxMode => _boxMode;
        #endregion

        #region Shape Cylinder
        public float CylinderMeshHeight => _cylinderMeshHeight;
        public float CylinderMeshRadius => _cylinderMeshRadius;
        public ShapePivot CylinderShapePivot => _cylinderShapePivot;
        public Vector3 CylinderScale => _cylinderScale;
        public Vector3 CylinderAngle => _cylinderAngle;
        public int CylinderArcNum => _cylinderArcNum;
        public int CylinderHeightNum => _cylinderHeightNum;
        public int CylinderAisleNum => _cylinderAisleNum;
        public Mode CylinderMode => _cylinderMode;
        #endregion

        #region Shape Cone
        public float ConeMeshHeight => _coneMeshHeight;
        public float ConeMeshRadius => _coneMeshRadius;
        public ShapePivot ConeShapePivot => _coneShapePivot;
        public Vector3 ConeScale => _coneScale;
        public Vector3 ConeAngle => _coneAngle;
        public int ConeArcNum => _coneArcNum;
        public int ConeHeightNum => _coneHeightNum;
        public int ConeAisleNum => _coneAisleNum;
        public Mode ConeMode => _coneMode;
        #endregion

        #region Shape Frustum
        public float FrustumMeshHeight => _frustumMeshHeight;
        public float FrustumMeshTopRadius => _frustumMeshTopRadius;
        public float FrustumMeshBottomRadius=> _frustumMeshBottomRadius;
        public ShapePivot FrustumShapePivot => _frustumShapePivot;
        public Vector3 FrustumScale => _frustumScale;
        public Vector3 FrustumAngle => _frustumAngle;
        public int FrustumArcNum => _frustumArcNum;
        public int FrustumHeightNum => _frustumHeightNum;
        public int FrustumAisleNum => _frustumAisleNum;
        public Mode FrustumMode => _frustumMode;
        #endregion

        #region Shape Sphere
        public float SphereMeshRadius=> _sphereMeshRadius;
        public ShapePivot SphereShapePivot=> _sphereShapePivot;
        public Vector3 SphereScale=> _sphereScale;
        public Vector3 SphereAngle => _sphereAngle;
        public int SphereLonNum => _sphereLonNum;
        public int SphereLatNum => _sphereLatNum;
        public int SphereAisleNum => _sphereAisleNum;
        public Mode SphereMode => _sphereMode;
        #endregion

        #region KeyPoint

        public int KeyPointDisplaySize => _keyPointDisplaySize;

        public int KeyPointAdsorbSize => _keyPointAdsorbSize;

        public int KeyPointMinNum => _keyPointMinNum;

        public int KeyPointMaxNum => _keyPointMaxNum;

        #endregion KeyPoint

        #region Shape

        public int ShapeMinVector => _shapeMinVector;

        public int ShapeMaxVector => _shapeMaxVector;

        public float ShapeMinScale => _shapeMinScale;

        public float ShapeMaxScale => _shapeMaxScale;

        #endregion Shape

        #region Preview

        public float MinBrightness => _minBrightness;

        public float MaxBrightness => _maxBrightness;

        #endregion Preview

        #region Timer

        public int TimerRGBInr => _timerRGBInr;

        /// <summary>
        /// Returns the cached array itself, so element writes made by one reader are seen by every
        /// other reader of this property.
        /// </summary>
        public Color[] TimerRGBValues => _timerRGBValues;

        public int TimerRGBLoopTimes => _timerRGBLoopTimes;

        #endregion Timer

        #region Socket

        public int ConnectInr => _connectInr;

        public int WifiHZ => _wifiHZ;

        public int UwbHZ => _uwbHZ;

        public int ChecksumInr => _checksumInr;

        public int SendWifiHeartInr => _sendWifiHeartInr;

        public int SendIPInr => _sendIPInr;

        public int ReceiveUwbInr => _receiveUWBInr;

        public int TimeSynInr => _timeSynInr;

        public int SendUSBHeartInr => _sendUSBHeartInr;

        public int SendUWBHeartInr => _sendUWBHeartInr;

        public int ResendUWBCmdInr => _resendUWBCmdInr;

        public int ResendMaxTimes => _resendMaxTimes;

        public int CheckWifiInr => _checkWifiInr;

        /// <summary>
        /// One byte parsed from hexadecimal text; for example, "A5" gives 165.
        /// </summary>
        public byte HeadCodeWifi => _headCodeWifi;

        public byte HeadCodeUwb => _headCodeUwb;

        public int PortWifiLocal => _portWifiLocal;

        public int PortWifiTarget => _portWifiTarget;

        public int PortUwbLocal => _portUwbLocal;

        public int PortUwbTarget => _portUwbTarget;

        /// <summary>
        /// A 64-bit value parsed as hexadecimal from Socket.AddressUwbTarget.
        /// </summary>
        public long AddressUwbTarget => _addressUwbTarget;

        #endregion Socket

        #region Control

        public float MaxVoltage => _maxVoltage;

        public float HighVol => _highVol;

        public float MediumVol => _mediumVol;

        public float LowVol => _lowVol;

        public int ResendTaskTimes => _resendTaskTimes;

        public int ResendLandTimes => _resendLandTimes;

        public float ResendLandDeltaTime => _resendLandDeltaTime;

        public float XExtend => _xExtend;

        public float ZExtend => _zExtend;

        #endregion Control

        #region AudioSetting

        public float AudioMinSize => _audioMinSize;

        public float AudioMaxSize => _audioMaxSize;

        public float AudioMinTime => _audioMinTime;

        public float AudioMaxTime => _audioMaxTime;

        public float AudioDefVolume => _audioDefVolume;

        public float AudioMinCutTime => _audioMinCutTime;

        public float AudioPreviewInrTime => _audioPreviewInrTime;

        public float AudioDefFadeInTime => _audioDefFadeInTime;

        public float AudioDefFadeOutTime => _audioDefFadeOutTime;

        public float AudioMinFadeTime => _audioMinFadeTime;

        public float AudioMaxFadeTime => _audioMaxFadeTime;

        public float AudioStepFadeTime => _audioStepFadeTime;

        public bool AudioAllIncluded => _audioAllIncluded;

        #endregion AudioSetting

        #region Ground

        public int MinGridSize => _minGridSize;

        public int MaxGridSize => _maxGridSize;

        public int CustomGridCount => _customGridCount;

        #endregion

        #region SpecificShape

        /// <summary>
        /// 圆环Mesh的高度
        /// </summary>
        public float CircleRingMeshHeight => _circleRingMeshHeight;
        /// <summary>
        /// 圆环Mesh的内半径
        /// </summary>
        public float CircleRingMeshInnerRadius => _circleRingMeshInnerRadius;
        /// <summary>
        /// 圆环Mesh的外半径
        /// </summary>
        public float CircleRingMeshOuterRadius => _circleRingMeshOuterRadius;
        /// <summary>
        /// 圆环Transform的放缩系数
        /// </summary>
        public Vector3 CircleRingScale => _circleRingScale;
        /// <summary>
        /// 圆环Transform的旋转系数
        /// </summary>
        public Vector3 CircleRingAngle => _circleRingAngle;
        /// <summary>
        /// 圆环的圆弧点数
        /// </summary>
        public int CircleRingArcNum => _circleRingArcNum;


        #endregion

        #endregion Property

        #region Propcess

        /// <summary>
        /// 初始化自定义的参数
        /// </summary>
        public void InitComponent() {
            // These two assignments must stay first, because every helper called below
            // dereferences them.
            _configComponent = GameEntry.ConfigComponent;
            _localizationComponent = GameEntry.LocalizationComponent;

            _minDroneCount = GetIntValue("Case.MinDroneCount");
            _maxDroneCount = GetIntValue("Case.MaxDroneCount");
            // Two-step lookup: the config entry holds a localization key, and the text for the
            // language loaded at this moment is what gets stored.
            _defaultCaseName = GetLocalizationStr("Case.DefaultNameKey");
            _defaultDroneCount = GetIntValue("Case.DefaultDroneCount");
            _defaultGridX = GetIntValue("Case.DefaultGridX");
            _defaultGridZ = GetIntValue("Case.DefaultGridZ");
            _maxShapeCount = GetIntValue("Case.MaxShapeCount");

            _calTime = GetFloatValue("Cmd.CalTime");
            _takeOffTime = GetFloatValue("Cmd.TakeOffTime");
            _moveTime = GetFloatValue("Cmd.MoveTime");
            _landTime = GetFloatValue("Cmd.LandTime");

            _halfAroundTime = GetFloatValue("Cmd.HalfAroundTime");
            _aroundHTime = GetFloatValue("Cmd.AroundHTime");
            _aroundDTime = GetFloatValue("Cmd.AroundDTime");
            _bezierCurveTime = GetFloatValue("Cmd.BezierCurveTime");
            _intDevTime = GetFloatValue("Cmd.IntDevTime");
            _takeOffTargetHeight = GetIntValue("Cmd.TakeOffTargetHeight");
            // ColorUtility.TryParseHtmlString writes straight into the field through its out
            // parameter; the same pattern loads the RGB gradient and the five UI colours below.
            ColorUtility.TryParseHtmlString(_configComponent.GetString("Cmd.IntDevHexColor"), out _intDevColor);

            // Multiplying by 10 before Mathf.RoundToInt stores the limit in tenths. For example,
            // 2.5 becomes 25 and 0.34 becomes 3, so precision finer than one tenth is dropped.
            _minTime = Mathf.RoundToInt(GetFloatValue("Cmd.MinTime") * 10);
            _maxTime = Mathf.RoundToInt(GetFloatValue("Cmd.MaxTime") * 10);
            _minCalTime = Mathf.RoundToInt(GetFloatValue("Cmd.MinCalTime") * 10);
            _maxCalTime = Mathf.RoundToInt(GetFloatValue("Cmd.MaxCalTime") * 10);
            // The speed, half-around and turn-angle limits below are integers taken as written,
            // without the tenths scaling used for times.
            _minVector = GetIntValue("Cmd.MinVector");
            _maxVector = GetIntValue("Cmd.MaxVector");

            _minHalfAroundNum = GetIntValue("Cmd.MinHalfAroundNum");
            _maxHalfAroundNum = GetIntValue("Cmd.MaxHalfAroundNum");

            _minHVector = GetIntValue("Cmd.MinHVector");
            _maxHVector = GetIntValue("Cmd.MaxHVector");

            _triggerRange = GetIntValue("Cmd.TriggerRange");
            _defaultDegree = GetIntValue("Cmd.DefaultDegree");
            _minDegree = GetIntValue("Cmd.MinDegree");
            _maxDegree = GetIntValue("Cmd.MaxDegree");
            _colorGradientTime = GetIntValue("Cmd.ColorGradientTime");
            ColorUtility.TryParseHtmlString(_configComponent.GetString("Cmd.RGBGradient"), out _rgbGradient);
            // GetHSV parses the config string as three integers and returns them as a named tuple.
            _hsvGradient = GetHSV("Cmd.HSVGradient");

            #region Serial

            // Vendor and product IDs are kept as raw strings, while the baud rate is parsed as an
            // integer.
            _communSerialVID = _configComponent.GetString("Commun.Serial.VendorID");

            _communSerialPID = _configComponent.GetString("Commun.Serial.ProductID");

            _communSerialBaudRate = GetIntValue("Commun.Serial.BaudRate");

            #endregion

            #region UWB/Wifi Conmun

            // The two Wi-Fi name and password pairs are read as plain strings and held in fields
            // for the component's lifetime.
            _uwbWifiName = _configComponent.GetString("Commun.Uwb.WifiName");

            _uwbWifiPwd = _configComponent.GetString("Commun.Uwb.WifiPassword");

            _wifiName = _configComponent.GetString("Commun.Wifi.WifiName");

            _wifiPwd = _configComponent.GetString("Commun.Wifi.WifiPassword");

            #endregion UWB/Wifi Conmun

            #region Color

            // Each colour key is parsed with the same HTML colour parser as Cmd.IntDevHexColor.
            ColorUtility.TryParseHtmlString(_configComponent.GetString("Color.GOHover"), out _goHoverColor);

            ColorUtility.TryParseHtmlString(_configComponent.GetString("Color.GOSelected"), out _goSelectedColor);

            ColorUtility.TryParseHtmlString(_configComponent.GetString("Color.GODragging"), out _goDraggingColor);

            ColorUtility.TryParseHtmlString(_configComponent.GetString("Color.Shape"), out _shapeColor);

            ColorUtility.TryParseHtmlString(_configComponent.GetString("Color.KeyPoint"), out _keyPointColor);

            #endregion

            #region Shape Plane
            _planeMeshSize = GetFloatValue("Shape.PlaneMeshSize");
            // The integer is cast straight to the enum; C# does not reject values outside the
            // declared members.
            _planeShapePivot = (ShapePivot)GetIntValue("Shape.PlaneShapePivot");
            // GameUtility.ToVector3 turns the config text into the default transform scale; the
            // angle on the next line is read the same way.
            _planeScale = GetVector3Value("Shape.PlaneScale");
            _planeAngle = GetVector3Value("Shape.PlaneAngle");
            _planeLenNum = GetIntValue("Shape.PlaneLenNum");
            _planeWidthNum = GetIntValue("Shape.PlaneWidthNum");
            _planeAisleNum = GetIntValue("Shape.PlaneAisleNum");
            _planeMode = (Mode)GetIntValue("Shape.PlaneMode");
            #endregion

            #region Shape Box
            _boxMeshSize = GetFloatValue("Shape.BoxMeshSize");
            _boxShapePivot = (ShapePivot)GetIntValue("Shape.BoxShapePivot");
            _boxScale = GetVector3Value("Shape.BoxScale");
            _boxAngle = GetVector3Value("Shape.BoxAngle");
            _boxLenNum = GetIntValue("Shape.BoxLenNum");
            _boxWidthNum = GetIntValue("Shape.BoxWidthNum");
            _boxHeightNum = GetIntValue("Shape.BoxHeightNum");
            _boxAisleNum = GetIntValue("Shape.BoxAisleNum");
            _boxMode = (Mode)GetIntValue("Shape.BoxMode");
            #endregion

            #region Shape Cylinder
            _cylinderMeshHeight = GetFloatValue("Shape.CylinderMeshHeight");
            _cylinderMeshRadius = GetFloatValue("Shape.CylinderMeshRadius");
            _cylinderShapePivot = (ShapePivot)GetIntValue("Shape.CylinderShapePivot");
            _cylinderScale = GetVector3Value("Shape.CylinderScale");
            _cylinderAngle = GetVector3Value("Shape.CylinderAngle");
            _cylinderArcNum = GetIntValue("Shape.CylinderArcNum");
            _cylinderHeightNum = GetIntValue("Shape.CylinderHeightNum");
            _cylinderAisleNum = GetIntValue("Shape.CylinderAisleNum");
            _cylinderMode = (Mode)GetIntValue("Shape.CylinderMode");
            #endregion

            #region Shape Cone
            _coneMeshHeight = GetFloatValue("Shape.ConeMeshHeight");
            _coneMeshRadius = GetFloatValue("Shape.ConeMeshRadius");
            _coneShapePivot = (ShapePivot)GetIntValue("Shape.ConeShapePivot");
            _coneScale = GetVector3Value("Shape.ConeScale");
            _coneAngle = GetVector3Value("Shape.ConeAngle");
            _coneArcNum = GetIntValue("Shape.ConeArcNum");
            _coneHeightNum = GetIntValue("Shape.ConeHeightNum");
            _coneAisleNum = GetIntValue("Shape.ConeAisleNum");
            _coneMode = (Mode)GetIntValue("Shape.ConeMode");
            #endregion

            #region Shape Frustum
            _frustumMeshHeight = GetFloatValue("Shape.FrustumMeshHeight");
            _frustumMeshTopRadius = GetFloatValue("Shape.FrustumMeshTopRadius");
            _frustumMeshBottomRadius = GetFloatValue("Shape.FrustumMeshBottomRadius");
            _frustumShapePivot = (ShapePivot)GetIntValue("Shape.FrustumShapePivot");
            _frustumScale = GetVector3Value("Shape.FrustumScale");
            _frustumAngle = GetVector3Value("Shape.FrustumAngle");
            _frustumArcNum = GetIntValue("Shape.FrustumArcNum");
            _frustumHeightNum = GetIntValue("Shape.FrustumHeightNum");
            _frustumAisleNum = GetIntValue("Shape.FrustumAisleNum");
            _frustumMode = (Mode)GetIntValue("Shape.FrustumMode");
            #endregion

            #region Shape Sphere
            _sphereMeshRadius = GetFloatValue("Shape.SphereMeshRadius");
            _sphereShapePivot = (ShapePivot)GetIntValue("Shape.SphereShapePivot");
            _sphereScale = GetVector3Value("Shape.SphereScale");
            _sphereAngle = GetVector3Value("Shape.SphereAngle");
            _sphereLonNum = GetIntValue("Shape.SphereLonNum");
            _sphereLatNum = GetIntValue("Shape.SphereLatNum");
            _sphereAisleNum = GetIntValue("Shape.SphereAisleNum");
            _sphereMode = (Mode)GetIntValue("Shape.SphereMode");
            #endregion

            #region KeyPoint

            _keyPointDisplaySize = GetIntValue("KeyPoint.DisplaySize");

            _keyPointAdsorbSize = GetIntValue("KeyPoint.AdsorbSize");

            _keyPointMinNum = GetIntValue("KeyPoint.MinNum");

            _keyPointMaxNum = GetIntValue("KeyPoint.MaxNum");

            #endregion KeyPoint

            #region Shape

            _shapeMinVector = GetIntValue("Shape.MinVector");

            _shapeMaxVector = GetIntValue("Shape.MaxVector");

            _shapeMinScale = GetFloatValue("Shape.MinScale");

            _shapeMaxScale = GetFloatValue("Shape.MaxScale");

            #endregion Shape

            #region Preview

            _minBrightness = GetFloatValue("Preview.MinBrightness");

            _maxBrightness = GetFloatValue("Preview.MaxBrightness");

            #endregion Preview

            #region Timer

            _timerRGBInr = GetIntValue("Timer.RGBInr");

            // ParseColors splits the raw string into a colour list; see that method for how each
            // entry is parsed.
            _timerRGBValues = ParseColors(_configComponent.GetString("Timer.RGBValue"));

            _timerRGBLoopTimes = GetIntValue("Timer.RGBLoopTimes");

            #endregion Timer

            #region Socket

            // No unit conversion is applied to these Timer.* values, so each arrives in whatever
            // unit the config uses.
            _connectInr = GetIntValue("Timer.ConnectInr");

            _wifiHZ = GetIntValue("Timer.WifiHZ");

            _uwbHZ = GetIntValue("Timer.UWBHZ");

            _checksumInr = GetIntValue("Timer.ChecksumInr");

            _sendWifiHeartInr = GetIntValue("Timer.SendWifiHeartInr");

            _sendIPInr = GetIntValue("Timer.SendIPInr");

            _receiveUWBInr = GetIntValue("Timer.ReceiveUWBInr");

            _timeSynInr = GetIntValue("Timer.TimeSynInr");

            _sendUSBHeartInr = GetIntValue("Timer.SendUSBHeartInr");

            _sendUWBHeartInr = GetIntValue("Timer.SendUWBHeartInr");

            _resendUWBCmdInr = GetIntValue("Timer.ResendUWBCmdInr");

            _resendMaxTimes = GetIntValue("Timer.ResendMaxTimes");

            _checkWifiInr = GetIntValue("Timer.CheckWifiInr");

            // Parsed as hexadecimal, unlike the port numbers that follow.
            _headCodeWifi = GetByteValue("Socket.HeadCodeWifi");

            _headCodeUwb = GetByteValue("Socket.HeadCodeUwb");

            _portWifiLocal = GetIntValue("Socket.PortWifiLocal");

            _portWifiTarget = GetIntValue("Socket.PortWifiTarget");

            _portUwbLocal = GetIntValue("Socket.PortUwbLocal");

            _portUwbTarget = GetIntValue("Socket.PortUwbTarget");

            // Hexadecimal like the head codes, but widened to 64 bits.
            _addressUwbTarget = GetLongValue("Socket.AddressUwbTarget");

            #endregion Socket

            #region Control

            _maxVoltage = GetFloatValue("Control.MaxVoltage");

            _highVol = GetFloatValue("Control.HighVol");

            _mediumVol = GetFloatValue("Control.MediumVol");

            _lowVol = GetFloatValue("Control.LowVol");

            _resendTaskTimes = GetIntValue("Control.ResendTaskTimes");

            _resendLandTimes = GetIntValue("Control.ResendLandTimes");

            _resendLandDeltaTime = GetFloatValue("Control.ResendLandDeltaTime");

            _xExtend = GetFloatValue("Control.XExtend");

            _zExtend = GetFloatValue("Control.ZExtend");

            #endregion Control

            #region AudioSetting

            _audioMinSize = GetFloatValue("Audio.MinSize");

            _audioMaxSize = GetFloatValue("Audio.MaxSize");

            _audioMinTime = GetFloatValue("Audio.MinTime");

            _audioMaxTime = GetFloatValue("Audio.MaxTime");

            _audioDefVolume = GetFloatValue("Audio.DefVolume");

            _audioMinCutTime = GetFloatValue("Audio.MinCutTime");

            _audioPreviewInrTime = GetFloatValue("Audio.PreviewInrTime");

            _audioDefFadeInTime = GetFloatValue("Audio.DefFadeInTime");

            _audioDefFadeOutTime = GetFloatValue("Audio.DefFadeOutTime");

            _audioMinFadeTime = GetFloatValue("Audio.MinFadeTime");

            _audioMaxFadeTime = GetFloatValue("Audio.MaxFadeTime");

            _audioStepFadeTime = GetFloatValue("Audio.StepFadeTime");

            // Uses the config component's boolean getter directly, not a GameUtility conversion.
            _audioAllIncluded = _configComponent.GetBool("Audio.AllIncluded");

            #endregion AudioSetting

            #region Ground

            _minGridSize = GetIntValue("Ground.MinGridSize");

            _maxGridSize = GetIntValue("Ground.MaxGridSize");

            _customGridCount = GetIntValue("Ground.CustomGridCount");

            #endregion

            #region SpecificShape

            // Circle ring defaults mirror the cylinder layout but use an inner and an outer
            // radius; nothing checks that the inner radius is the smaller one.
            _circleRingMeshHeight = GetFloatValue("SpecificShape.CircleRingMeshHeight");
            _circleRingMeshInnerRadius = GetFloatValue("SpecificShape.CircleRingMeshInnerRadius");
            _circleRingMeshOuterRadius = GetFloatValue("SpecificShape.CircleRingMeshOuterRadius");
            _circleRingScale = GetVector3Value("SpecificShape.CircleRingScale");
            _circleRingAngle = GetVector3Value("SpecificShape.CircleRingAngle");
            _circleRingArcNum = GetIntValue("SpecificShape.CircleRingArcNum");

            #endregion
        }

        /// <summary>
        /// Every integer setting passes through here. The config string is fetched by key and
        /// converted by GameUtility.ToIntWithEn; enum fields reuse this result and cast it.
        /// </summary>
        private int GetIntValue(string configName) {
            return GameUtility.ToIntWithEn(_configComponent.GetString(configName));
        }

        /// <summary>
        /// Float counterpart of GetIntValue, converting with GameUtility.ToFloatWithEn; the
        /// tenths-scaled time limits are built on this result.
        /// </summary>
        private float GetFloatValue(string configName) {
            return GameUtility.ToFloatWithEn(_configComponent.GetString(configName));
        }

        /// <summary>
        /// Converts the config string for a scale or angle field with GameUtility.ToVector3.
        /// </summary>
        private Vector3 GetVector3Value(string configName) {
            return GameUtility.ToVector3(_configComponent.GetString(configName));
        }

        /// <summary>
        /// Convert.ToByte with base 16 reads the text as hexadecimal: "A5" gives 165 and "7F" gives
        /// 127. Text above FF throws OverflowException, and non-hex characters throw
        /// FormatException.
        /// </summary>
        private byte GetByteValue(string configName) {
            return Convert.ToByte(_configComponent.GetString(configName), 16);
        }

        /// <summary>
        /// Convert.ToInt64 with base 16 keeps the bit pattern of up to 16 hex digits. So "1A2B"
        /// gives 6699, while "FFFFFFFFFFFFFFFF" gives -1 rather than overflowing; non-hex text
        /// throws FormatException.
        /// </summary>
        private long GetLongValue(string configName) {
            return Convert.ToInt64(_configComponent.GetString(configName), 16);
        }

        /// <summary>
        /// The config value is a key rather than display text, and that key is then looked up in
        /// the localization component's current dictionary.
        /// </summary>
        private string GetLocalizationStr(string configName) {
            return _localizationComponent.GetString(_configComponent.GetString(configName));
        }

        /// <summary>
        /// Parses the config text as a Vector3Int and repackages x, y and z as a named tuple, so
        /// callers read H, S and V.
        /// </summary>
        private (int H, int S, int V) GetHSV(string configName) {
            Vector3Int value = GameUtility.ToVector3Int(_configComponent.GetString(configName));
            return (value.x, value.y, value.z);
        }

        /// <summary>
        /// Turns one '|'-separated string of HTML colours into an array with one slot per entry,
        /// keeping entry order.
        /// </summary>
        private static Color[] ParseColors(string value) {
            // Every '|' starts a new entry, so "#FF0000|#00FF00|#0000FF" yields three entries and
            // a trailing separator yields an extra one.
            string[] datas = value.Split('|');
            Color[] colors = new Color[datas.Length];

            for (int i = 0; i < datas.Length; i++) {
                // Each entry is parsed on its own and written to the slot with the same index, so
                // the array length always matches the entry count.
                ColorUtility.TryParseHtmlString(datas[i], out Color color);

                colors[i] = color;
            }
            return colors;
        }

        #endregion Propcess
    }
}
