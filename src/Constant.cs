/*
 * Holds the shared constants for the program: file suffixes without a dot, Unity layer names and
 * IDs, asset load priorities, and the string keys used to find configuration values, data tables,
 * case folders, localized text, procedure data and saved settings. Nothing here runs logic of its
 * own. Every member is a const or a static readonly field, read directly by other code. The const
 * values are compiled into each place that uses them. The static readonly members are computed
 * once, when their class is first initialized: the two suffix arrays and the Layer IDs obtained
 * from LayerMask.NameToLayer. NameToLayer returns -1 for a name missing from the project's layer
 * settings. The Layer IDs repeat the name strings instead of reusing the name constants, so a
 * layer rename must change both places. Each key string must match its configuration, dictionary
 * or setting entry character for character, including the dotted prefix such as "Cmd." or
 * "Message.".
 */
using GameFramework;
using UnityEngine;

namespace SolraDor
{
    /// <summary>
    /// 全局常量
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// 地面网格高度
        /// </summary>
        public const float Y_GROUND_BLOCK = -0.15f;

        /// <summary>
        /// 地面标记块
        /// </summary>
        public const float Y_MARK_BLOCK = 0f;

        /// <summary>
        /// 敌我最小距离
        /// </summary>
        public const float MIN_DRONE_DISTANCE = 0.45f;

        /// <summary>
        /// The suffix is stored without a leading dot. A caller building a file name must insert
        /// the dot itself: "CaseData" + "." + this value gives "CaseData.json". A caller that
        /// compares against an extension string that still has its dot must strip it first, or the
        /// strings will never be equal.
        /// </summary>
        public const string JSON_FILE_SUFFIX = "json";

        /// <summary>
        /// This suffix has no dot, like the others. The file name DesignCase.CaseDataFileName
        /// writes "bin" as a literal inside "CaseData.bin" instead of building it from this
        /// constant. Changing this value therefore leaves that case data file name as it is. Both
        /// must be edited together if they are meant to stay in step.
        /// </summary>
        public const string BIN_FILE_SUFFIX = "bin";

        /// <summary>
        /// This is a separate suffix from BIN_FILE_SUFFIX, not a variant of it. An exact string
        /// test for "bin" does not match "zbin", so code that accepts both has to check each
        /// constant. Because this is a const, its text is compiled into every caller. Code built
        /// against an older value keeps that value until it is recompiled.
        /// </summary>
        public const string ZBIN_FILE_SUFFIX = "zbin";

        /// <summary>
        /// Unlike the other suffixes, this value starts with a capital letter. An ordinal or
        /// otherwise case-sensitive comparison treats "Item" and "item" as different strings. A
        /// file whose extension was written in lower case would only match if the caller compares
        /// without regard to case.
        /// </summary>
        public const string ITEM_FILE_SUFFIX = "Item";

        #region 音频文件后缀
        /// <summary>
        /// Each audio suffix constant appears once in AudioSuffixes below, and in the same order as
        /// these declarations. This one is the first entry, so AudioSuffixes[0] is "wav". Editing
        /// the value here changes that array entry automatically, because the array initializer
        /// refers to the constant and does not copy its text.
        /// </summary>
        public const string WAV_AUDIO_SUFFIX = "wav";

        /// <summary>
        /// This suffix is stored in lower case. An exact match against AudioSuffixes therefore
        /// accepts "mp3" but not "MP3", unless the caller lowers the case of the extension first.
        /// It is the second array entry, AudioSuffixes[1].
        /// </summary>
        public const string MP3_AUDIO_SUFFIX = "mp3";

        /// <summary>
        /// This is the third entry in AudioSuffixes, at index 2. As with the other suffixes, it has
        /// no leading dot. A file path's extension has to have its dot removed before it is
        /// compared with this value, or the test fails even for a real ".ogg" file.
        /// </summary>
        public const string OGG_AUDIO_SUFFIX = "ogg";

        /// <summary>
        /// This is the fourth entry in AudioSuffixes, at index 3. Declaring a new audio suffix
        /// constant nearby does not add it to the array. A new format is only included in whatever
        /// code walks AudioSuffixes once it is also written into the array initializer below.
        /// </summary>
        public const string FLAC_AUDIO_SUFFIX = "flac";

        /// <summary>
        /// This value is the exact three letters shown, and it sits at index 4 of AudioSuffixes.
        /// Any extension test built on the array uses this string as written. A file is accepted
        /// under this entry only if its extension text is equal to it.
        /// </summary>
        public const string AAC_AUDIO_SUFFIX = "aac";

        /// <summary>
        /// This is the sixth entry in AudioSuffixes, at index 5. It is a lower-case string with no
        /// dot, the same form as every other suffix in this class.
        /// </summary>
        public const string WMA_AUDIO_SUFFIX = "wma";

        /// <summary>
        /// This is the last entry in AudioSuffixes, at index 6, which makes the array length 7. The
        /// four-letter form is stored. A shorter spelling of the same extension is not in the
        /// array, so an exact comparison would not match it.
        /// </summary>
        public const string AIFF_AUDIO_SUFFIX = "aiff";

        /// <summary>
        /// This array gathers the seven audio suffix constants, in declaration order, from "wav" at
        /// index 0 to "aiff" at index 6. It can refer to the consts whatever their position in the
        /// file, because const values are fixed when the code is compiled. Readonly only stops the
        /// field from being pointed at another array. The elements can still be written to, and
        /// every user shares this one instance. Callers should therefore only read from it, and
        /// copy it before making any change.
        /// </summary>
        public static readonly string[] AudioSuffixes = new string[]
        {
            WAV_AUDIO_SUFFIX, MP3_AUDIO_SUFFIX, OGG_AUDIO_SUFFIX,
            FLAC_AUDIO_SUFFIX, AAC_AUDIO_SUFFIX, WMA_AUDIO_SUFFIX,
            AIFF_AUDIO_SUFFIX
        };

        #endregion

        #region 图片文件后缀
        /// <summary>
        /// This is the first of five image suffix constants and the first entry of ImageSuffixes,
        /// at index 0. It is lower case with no leading dot, following the same rules as the audio
        /// suffixes.
        /// </summary>
        public const string JPG_IMAGE_SUFFIX = "jpg";

        /// <summary>
        /// "jpeg" is kept as its own entry next to "jpg" because the two strings are different. An
        /// exact comparison against "jpg" does not accept "jpeg", so both must be in ImageSuffixes
        /// for either spelling to match. This one sits at index 1.
        /// </summary>
        public const string JPEG_IMAGE_SUFFIX = "jpeg";

        /// <summary>
        /// This is the third image entry, ImageSuffixes[2]. Like the others, it only matches an
        /// extension that has already had its dot removed and has the same case.
        /// </summary>
        public const string PNG_IMAGE_SUFFIX = "png";

        /// <summary>
        /// This is the fourth image entry, at index 3. A new image format needs both a constant
        /// here and an entry in the ImageSuffixes initializer. Declaring the constant alone does
        /// not make code that goes through the array see it.
        /// </summary>
        public const string BMP_IMAGE_SUFFIX = "bmp";

        /// <summary>
        /// This is the last image entry, at index 4, so ImageSuffixes has 5 elements. The
        /// four-letter spelling is what is stored, and an exact comparison does not match the
        /// shorter three-letter form of this extension.
        /// </summary>
        public const string TIFF_IMAGE_SUFFIX = "tiff";

        /// <summary>
        /// This array collects the five image suffixes, from "jpg" at index 0 to "tiff" at index 4.
        /// It is set up once, when Constant is first initialized, and all callers share the same
        /// instance. The readonly modifier does not freeze its elements. Code that wants a changed
        /// list should copy the array instead of writing into it.
        /// </summary>
        public static readonly string[] ImageSuffixes = new string[]
        {
            JPG_IMAGE_SUFFIX, JPEG_IMAGE_SUFFIX, PNG_IMAGE_SUFFIX,
            BMP_IMAGE_SUFFIX, TIFF_IMAGE_SUFFIX
        };
        #endregion

        /// <summary>
        /// 层级常量
        /// </summary>
        public static class Layer
        {
            /// <summary>
            /// 默认层名
            /// </summary>
            public const string DefaultLayerName = "Default";

            /// <summary>
            /// 界面的层名
            /// </summary>
            public const string UILayerName = "UI";

            /// <summary>
            /// 地面层名
            /// </summary>
            public const string GroundLayerName = "Ground";

            /// <summary>
            /// 标记块
            /// </summary>
            public const string MarkLayerName = "Mark";

            /// <summary>
            /// 无人机层名
            /// </summary>
            public const string DroneLayerName = "Drone";

            /// <summary>
            /// 指令层名名
            /// </summary>
            public const string CmdLayerName = "Command";

            /// <summary>
            /// 形状层名
            /// </summary>
            public const string ShapeLayerName = "Shape";

            /// <summary>
            /// 关键点层
            /// </summary>
            public const string KeyPointLayerName = "KeyPoint";

            /// <summary>
            /// 形状关键点层名
            /// </summary>
            public const string ShapePointLayerName = "ShapePoint";

            /// <summary>
            /// 特定形状关键点
            /// </summary>
            public const string SpecificShapePointLayerName = "SpecificShapePoint";

            /// <summary>
            /// 默认层ID
            /// </summary>
            public static readonly int DefaultLayerID = LayerMask.NameToLayer("Default");

            /// <summary>
            /// 界面的层ID
            /// </summary>
            public static readonly int UILayerID = LayerMask.NameToLayer("UI");

            /// <summary>
            /// 地面的层ID
            /// </summary>
            public static readonly int GroundLayerID = LayerMask.NameToLayer("Ground");

            /// <summary>
            /// 标记块ID
            /// </summary>
            public static readonly int MarkLayerID = LayerMask.NameToLayer("Mark");

            /// <summary>
            /// 无人机层ID
            /// </summary>
            public static readonly int DroneLayerID = LayerMask.NameToLayer("Drone");

            /// <summary>
            /// 指令层ID
            /// </summary>
            public static readonly int CmdLayerID = LayerMask.NameToLayer("Command");

            /// <summary>
            /// 形状层ID
            /// </summary>
            public static readonly int ShapeLayerID = LayerMask.NameToLayer("Shape");

            /// <summary>
            /// 关键点层ID
            /// </summary>
            public static readonly int KeyPointLayerID = LayerMask.NameToLayer("KeyPoint");

            /// <summary>
            /// 形状关键点层ID
            /// </summary>
            public static readonly int ShapePointLayerID = LayerMask.NameToLayer("ShapePoint");

            /// <summary>
            /// 特定形状关键点
            /// </summary>
            public static readonly int SpecificShapePointLayerID = LayerMask.NameToLayer("SpecificShapePoint");
        }

        /// <summary>
        /// 资源优先级
        /// </summary>
        public static class AssetPriority
        {
            /// <summary>
            /// Load priority for configuration assets. At 100, it is the highest number in this
            /// class. The values only mean something in relation to each other when they are passed
            /// to the loader. This one is above every other entry here, and 10 above the next tier
            /// at 90.
            /// </summary>
            public const int ConfigAsset = 100;

            /// <summary>
            /// Localization assets share the value 90 with data tables, build info, ground blocks
            /// and mark blocks. These priority numbers alone do not set an order among those five
            /// kinds of asset. Raising or lowering this value moves localization out of that shared
            /// tier.
            /// </summary>
            public const int LocalizationAsset = 90;

            /// <summary>
            /// Data table assets use 90, the same as localization, build info, ground block and
            /// mark block assets. Between equal values, this number alone gives no order. Any
            /// ordering among them has to come from somewhere other than this class.
            /// </summary>
            public const int DataTableAsset = 90;

            /// <summary>
            /// Build info assets are at 90, in the same tier as localization and data tables. That
            /// puts them 10 below ConfigAsset and 10 above DroneAsset, which is 80.
            /// </summary>
            public const int BuildInfoAsset = 90;

            /// <summary>
            /// Font assets use 70, the same as CmdAsset. They sit below the 80 used for drones and
            /// above the 60 shared by UI forms, shapes and shape points.
            /// </summary>
            public const int FontAsset = 70;

            /// <summary>
            /// UI form assets use 60, which they share with ShapeAsset and ShapePointAsset. That
            /// places them above sound at 50 and scene at 40, and below font and command assets at
            /// 70.
            /// </summary>
            public const int UIFormAsset = 60;

            /// <summary>
            /// Sound assets use 50. Only SceneAsset, at 40, has a lower number in this class.
            /// </summary>
            public const int SoundAsset = 50;

            /// <summary>
            /// Scene assets use 40, the smallest priority number defined here. It is 60 below
            /// ConfigAsset, at the opposite end of the range from 40 to 100 that these values
            /// cover.
            /// </summary>
            public const int SceneAsset = 40;

            /// <summary>
            /// Ground block assets share 90 with localization, data tables, build info and mark
            /// blocks. They sit above the drone, command and shape assets, whose numbers are lower.
            /// </summary>
            public const int GroundBlockAsset = 90;

            /// <summary>
            /// Mark block assets are given 90, the same number as ground blocks. These values alone
            /// do not separate the two kinds of block.
            /// </summary>
            public const int MarkBlockAsset = 90;

            /// <summary>
            /// Drone assets use 80, a tier of their own. It is below the group at 90 that includes
            /// the ground and mark blocks, and above command assets at 70.
            /// </summary>
            public const int DroneAsset = 80;

            /// <summary>
            /// Command assets use 70, the same as FontAsset. That is 10 below drones at 80 and 10
            /// above shapes at 60.
            /// </summary>
            public const int CmdAsset = 70;

            /// <summary>
            /// Shape assets use 60, the same number as ShapePointAsset and UIFormAsset. These
            /// values alone give no order between shapes and their key points.
            /// </summary>
            public const int ShapeAsset = 60;

            /// <summary>
            /// 地面关键点优先级
            /// </summary>
            public const int ShapePointAsset = 60;
        }

        /// <summary>
        /// 配置表常量
        /// </summary>
        public static class Config
        {
            #region 设计模块
            /// <summary>
            /// 案例的配置名
            /// </summary>
            public const string DesignConfigName = "DesignConfig";

            /// <summary>
            /// 案例最少无人机数量
            /// </summary>
            public const string Design_MinDroneCount = "Case.MinDroneCount";

            /// <summary>
            /// 案例最多无人机数量
            /// </summary>
            public const string Design_MaxDroneCount = "Case.MaxDroneCount";

            /// <summary>
            /// 默认案例名
            /// </summary>
            public const string Design_DefaultNameKey = "Case.DefaultNameKey";

            /// <summary>
            /// 默认无人机数量
            /// </summary>
            public const string Design_DefaultDroneCount = "Case.DefaultDroneCount";

            /// <summary>
            /// 默认宽度
            /// </summary>
            public const string Design_DefaultGridX = "Case.DefaultGridX";

            /// <summary>
            /// 默认长度
            /// </summary>
            public const string Design_DefaultGridZ = "Case.DefaultGridZ";

            /// <summary>
            /// 形状的最大数量
            /// </summary>
            public const string Design_MaxShapeCount = "Case.MaxShapeCount";

            /// <summary>
            /// 指令默认执行时间
            /// </summary>
            public const string Cmd_CalTime = "Cmd.CalTime";

            /// <summary>
            /// 起飞默认时间
            /// </summary>
            public const string Cmd_TakeOffTime = "Cmd.TakeOffTime";

            /// <summary>
            /// 移动默认时间
            /// </summary>
            public const string Cmd_MoveTime = "Cmd.MoveTime";

            /// <summary>
            /// 降落默认时间
            /// </summary>
            public const string Cmd_LandTime = "Cmd.LandTime";

            /// <summary>
            /// 半绕飞执行时间
            /// </summary>
            public const string Cmd_HalfAroundTime = "Cmd.HalfAroundTime";

            /// <summary>
            /// 绕正圆飞执行时间
            /// </summary>
            public const string Cmd_AroundHTime = "Cmd.AroundHTime";

            /// <summary>
            /// 绕斜圆飞20度执行弧度时间
            /// </summary>
            public const string Cmd_AroundDTime = "Cmd.AroundDTime";

            /// <summary>
            /// 贝塞尔曲线默认运动时间
            /// </summary>
            public const string Cmd_BezierCurveTime = "Cmd.BezierCurveTime";

            /// <summary>
            /// 任务间隔默认时间
            /// </summary>
            public const string Cmd_IntDevTime = "Cmd.IntDevTime";

            /// <summary>
            /// 起飞默认高度
            /// </summary>
            public const string Cmd_TakeOffTargetHeight = "Cmd.TakeOffTargetHeight";

            /// <summary>
            /// 任务间隔默认颜色
            /// </summary>
            public const string Cmd_IntDevHexColor = "Cmd.IntDevHexColor";

            /// <summary>
            /// 指令最小执行时间
            /// </summary>
            public const string Cmd_MinTime = "Cmd.MinTime";

            /// <summary>
            /// 指令最大执行时间
            /// </summary>
            public const string Cmd_MaxTime = "Cmd.MaxTime";

            /// <summary>
            /// 解算最小时间
            /// </summary>
            public const string Cmd_MinCalTime = "Cmd.MinCalTime";

            /// <summary>
            /// 解算最大时间
            /// </summary>
            public const string Cmd_MaxCalTime = "Cmd.MaxCalTime";

            /// <summary>
            /// 直线最小矢量值
            /// </summary>
            public const string Cmd_MinVector = "Cmd.MinVector";

            /// <summary>
            /// 直线最大矢量值
            /// </summary>
            public const string Cmd_MaxVector = "Cmd.MaxVector";

            /// <summary>
            /// 半绕飞最小圈数
            /// </summary>
            public const string Cmd_MinHalfAroundNum = "Cmd.MinHalfAroundNum";

            /// <summary>
            /// 半绕飞最大圈数
            /// </summary>
            public const string Cmd_MaxHalfAroundNum = "Cmd.MaxHalfAroundNum";

            /// <summary>
            /// 高度最小矢量值
            /// </summary>
            public const string Cmd_MinHVector = "Cmd.MinHVector";

            /// <summary>
            /// 高度最大矢量值
            /// </summary>
            public const string Cmd_MaxHVector = "Cmd.MaxHVector";

            /// <summary>
            /// 触发默认范围
            /// </summary>
            public const string Cmd_TriggerRange = "Cmd.TriggerRange";

            /// <summary>
            /// 最小角度
            /// </summary>
            public const string cmd_MinDegree = "Cmd.MinDegree";

            /// <summary>
            /// 最大角度
            /// </summary>
            public const string Cmd_MaxDegree = "Cmd.MaxDegree";

            /// <summary>
            /// 默认角度
            /// </summary>
            public const string Cmd_DefaultDegree = "Cmd.DefaultDegree";

            /// <summary>
            /// 指令颜色渐变执行时间
            /// </summary>
            public const string Cmd_ColorGradientTime = "Cmd.ColorGradientTime";

            /// <summary>
            /// RGB渐变
            /// </summary>
            public const string Cmd_RGBGradient = "Cmd.RGBGradient";

            /// <summary>
            /// HSV渐变
            /// </summary>
            public const string Cmd_HSVGradient = "Cmd.HSVGradient";

            /// <summary>
            /// 地面主题色
            /// </summary>
            public const string Color_GOHover = "Color.GOHover";

            /// <summary>
            /// 地面主题色
            /// </summary>
            public const string Color_GOSelected = "Color.GOSelected";

            /// <summary>
            /// 地面主题色
            /// </summary>
            public const string Color_GODragging = "Color.GODragging";

            /// <summary>
            /// 形状的颜色
            /// </summary>
            public const string Color_Shape = "Color.Shape";

            /// <summary>
            /// 关键点的颜色
            /// </summary>
            public const string Color_KeyPoint = "Color.KeyPoint";

            /// <summary>
            /// 形状关键点显示大小
            /// </summary>
            public const string KeyPoint_DisplaySize = "KeyPoint.DisplaySize";

            /// <summary>
            /// 形状关键点吸附大小
            /// </summary>
            public const string KeyPoint_AdsorbSize = "KeyPoint.AdsorbSize";

            /// <summary>
            /// (行数或列数)最少数量
            /// </summary>
            public const string KeyPoint_MinNum = "KeyPoint.MinNum";

            /// <summary>
            /// (行数或列数)最多数量
            /// </summary>
            public const string KeyPoint_MaxNum = "KeyPoint.MaxNum";

            // Shape Plane
            /// <summary>
            /// 平面Mesh长宽
            /// </summary>
            public const string Shape_PlaneMeshSize = "Shape.PlaneMeshSize";

            /// <summary>
            /// 平面对称点(百分比)
            /// </summary>
            public const string Shape_PlaneShapePivot = "Shape.PlaneShapePivot";

            /// <summary>
            /// 平面缩放比
            /// </summary>
            public const string Shape_PlaneScale = "Shape.PlaneScale";

            /// <summary>
            /// 平面旋转角度
            /// </summary>
            public const string Shape_PlaneAngle = "Shape.PlaneAngle";

            /// <summary>
            /// 平面-长度最少最多数量 
            /// </summary>
            public const string Shape_PlaneLenNum = "Shape.PlaneLenNum";

            /// <summary>
            /// 平面-宽度最少最多数量 
            /// </summary>
            public const string Shape_PlaneWidthNum = "Shape.PlaneWidthNum";

            /// <summary>
            /// 平面-通道最少最多数量 
            /// </summary>
            public const string Shape_PlaneAisleNum = "Shape.PlaneAisleNum";

            /// <summary>
            /// 平面默认生成模式
            /// </summary>
            public const string Shape_PlaneMode = "Shape.PlaneMode";

            // Shape Box
            /// <summary>
            /// 方体Mesh(长方形)长宽高
            /// </summary>
            public const string Shape_BoxMeshSize = "Shape.BoxMeshSize";

            /// <summary>
            /// 方体对称点
            /// </summary>
            public const string Shape_BoxShapePivot = "Shape.BoxShapePivot";

            /// <summary>
            /// 方体缩放比
            /// </summary>
            public const string Shape_BoxScale = "Shape.BoxScale";

            /// <summary>
            /// 方体旋转角度
            /// </summary>
            public const string Shape_BoxAngle = "Shape.BoxAngle";

            /// <summary>
            /// 方体-长度最少最多数量 
            /// </summary>
            public const string Shape_BoxLenNum = "Shape.BoxLenNum";

            /// <summary>
            /// 方体-宽度最少最多数量 
            /// </summary>
            public const string Shape_BoxWidthNum = "Shape.BoxWidthNum";

            /// <summary>
            /// 方体-高度最少最多数量 
            /// </summary>
            public const string Shape_BoxHeightNum = "Shape.BoxHeightNum";

            /// <summary>
            /// 方体-通道最少最多数量 
            /// </summary>
            public const string Shape_BoxAisleNum = "Shape.BoxAisleNum";

            /// <summary>
            /// 方体默认生成模式
            /// </summary>
            public const string Shape_BoxMode = "Shape.BoxMode";

            // Shape Cylinder
            /// <summary>
            /// 圆柱Mesh高度
            /// </summary>
            public const string Shape_CylinderMeshHeight = "Shape.CylinderMeshHeight";

            /// <summary>
            /// 圆柱Mesh半径
            /// </summary>
            public const string Shape_CylinderMeshRadius = "Shape.CylinderMeshRadius";

            /// <summary>
            /// 圆柱对称点
            /// </summary>
            public const string Shape_CylinderShapePivot = "Shape.CylinderShapePivot";

            /// <summary>
            /// 圆柱缩放比
            /// </summary>
            public const string Shape_CylinderScale = "Shape.CylinderScale";

            /// <summary>
            /// 圆柱旋转角度
            /// </summary>
            public const string Shape_CylinderAngle = "Shape.CylinderAngle";

            /// <summary>
            /// 圆柱-弧上最少最多数量
            /// </summary>
            public const string Shape_CylinderArcNum = "Shape.CylinderArcNum";

            /// <summary>
            /// 圆柱-长度最少最多数量
            /// </summary>
            public const string Shape_CylinderHeightNum = "Shape.CylinderHeightNum";

            /// <summary>
            /// 圆柱-通道最少最多数量
            /// </summary>
            public const string Shape_CylinderAisleNum = "Shape.CylinderAisleNum";

            /// <summary>
            /// 圆柱默认生成模式
            /// </summary>
            public const string Shape_CylinderMode = "Shape.CylinderMode";


            // Shape Cone
            /// <summary>
            /// 圆锥Mesh高度
            /// </summary>
            public const string Shape_ConeMeshHeight = "Shape.ConeMeshHeight";

            /// <summary>
            /// 圆锥Mesh半径
            /// </summary>
            public const string Shape_ConeMeshRadius = "Shape.ConeMeshRadius";

            /// <summary>
            /// 圆锥对称点
            /// </summary>
            public const string Shape_ConeShapePivot = "Shape.ConeShapePivot";

            /// <summary>
            /// 圆锥缩放比
            /// </summary>
            public const string Shape_ConeScale = "Shape.ConeScale";

            /// <summary>
            /// 圆锥旋转角度
            /// </summary>
            public const string Shape_ConeAngle = "Shape.ConeAngle";

            /// <summary>
            /// 圆锥-弧上最少最多数量
            /// </summary>
            public const string Shape_ConeArcNum = "Shape.ConeArcNum";

            /// <summary>
            /// 圆锥-长度最少最多数量
            /// </summary>
            public const string Shape_ConeHeightNum = "Shape.ConeHeightNum";

            /// <summary>
            /// 圆锥-通道最少最多数量
            /// </summary>
            public const string Shape_ConeAisleNum = "Shape.ConeAisleNum";

            /// <summary>
            /// 圆锥默认生成模式
            /// </summary>
            public const string Shape_ConeMode = "Shape.ConeMode";

            // Shape Frustum
            /// <summary>
            /// 圆台Mesh高度
            /// </summary>
            public const string Shape_FrustumMeshHeight = "Shape.FrustumMeshHeight";

            /// <summary>
            /// 圆台Mesh上半径
            /// </summary>
            public const string Shape_FrustumMeshTopRadius = "Shape.FrustumMeshTopRadius";

            /// <summary>
            /// 圆台Mesh下半径
            /// </summary>
            public const string Shape_FruMeshBottomRadius = "Shape.FrustumMeshBottomRadius";

            /// <summary>
            /// 圆台对称点
            /// </summary>
            public const string Shape_FrustumShapePivot = "Shape.FrustumShapePivot";

            /// <summary>
            /// 圆台缩放比
            /// </summary>
            public const string Shape_FrustumScale = "Shape.FrustumScale";

            /// <summary>
            /// 圆台旋转角度
            /// </summary>
            public const string Shape_FrustumAngle = "Shape.FrustumAngle";

            /// <summary>
            /// 圆台-弧上最少最多数量
            /// </summary>
            public const string Shape_FrustumArcNum = "Shape.FrustumArcNum";

            /// <summary>
            /// 圆台-长度最少最多数量
            /// </summary>
            public const string Shape_FrustumHeightNum = "Shape.FrustumHeightNum";

            /// <summary>
            /// 圆台-通道最少最多数量
            /// </summary>
            public const string Shape_FrustumAisleNum = "Shape.FrustumAisleNum";

            /// <summary>
            /// 圆台默认生成模式
            /// </summary>
            public const string Shape_FrustumMode = "Shape.FrustumMode";

            // Shape Sphere
            /// <summary>
            /// 球体Mesh半径
            /// </summary>
            public const string Shape_SphereMeshRadius = "Shape.SphereMeshRadius";

            /// <summary>
            /// 球体对称点
            /// </summary>
            public const string Shape_SphereShapePivot = "Shape.SphereShapePivot";

            /// <summary>
            /// 球体缩放比
            /// </summary>
            public const string Shape_SphereScale = "Shape.SphereScale";

            /// <summary>
            /// 球体旋转角度
            /// </summary>
            public const string Shape_SphereAngle = "Shape.SphereAngle";

            /// <summary>
            /// 球体-经线最少最多数量
            /// </summary>
            public const string Shape_SphereLonNum = "Shape.SphereLonNum";

            /// <summary>
            /// 球体-纬线最少最多数量
            /// </summary>
            public const string Shape_SphereLatNum = "Shape.SphereLatNum";

            /// <summary>
            /// 球体-通道最少最多数量
            /// </summary>
            public const string Shape_SphereAisleNum = "Shape.SphereAisleNum";

            /// <summary>
            /// 球体默认生成模式
            /// </summary>
            public const string Shape_SphereMode = "Shape.SphereMode";

            /// <summary>
            /// 形状的最小随机区域
            /// </summary>
            public const string Shape_MinVector = "Shape.MinVector";

            /// <summary>
            /// 形状的最大随机区域
            /// </summary>
            public const string Shape_MaxVector = "Shape.MaxVector";

            /// <summary>
            /// 形状的最小缩放数量
            /// </summary>
            public const string Shape_MinScale = "Shape.MinScale";

            /// <summary>
            /// 形状的最大缩放数量
            /// </summary>
            public const string Shape_MaxScale = "Shape.MaxScale";
            #endregion

            #region 音频音乐

            /// <summary>
            /// 音频最小大小
            /// </summary>
            public const string Audio_MinSize = "Audio.MinSize";

            /// <summary>
            /// 音频最大大小
            /// </summary>
            public const string Audio_MaxSize = "Audio.MaxSize";

            /// <summary>
            /// 最小时间
            /// </summary>
            public const string Audio_MinTime = "Audio.MinTime";

            /// <summary>
            /// 最大时间
            /// </summary>
            public const string Audio_MaxTime = "Audio.MaxTime";

            /// <summary>
            /// 默认音量
            /// </summary>
            public const string Audio_DefVolume = "Audio.DefVolume";

            /// <summary>
            /// 最小剪辑时间
            /// </summary>
            public const string Audio_MinCutTime = "Audio.MinCutTime";

            /// <summary>
            /// 播放音频前奏时间
            /// </summary>
            public const string Audio_PreviewInrTime = "Audio.PreviewInrTime";

            /// <summary>
            /// 默认淡入
            /// </summary>
            public const string Audio_DefFadeInTime = "Audio.DefFadeInTime";

            /// <summary>
            /// 默认淡出
            /// </summary>
            public const string Audio_DefFadeOutTime = "Audio.DefFadeOutTime";

            /// <summary>
            /// 最小时间
            /// </summary>
            public const string Audio_MinFadeTime = "Audio.MinFadeTime";

            /// <summary>
            /// 最大时间
            /// </summary>
            public const string Audio_MaxFadeTime = "Audio.MaxFadeTime";

            /// <summary>
            /// 步长
            /// </summary>
            public const string Audio_StepFadeTime = "Audio.StepFadeTime";

            /// <summary>
            /// 包括时间
            /// </summary>
            public const string Audio_AllIncluded = "Audio.AllIncluded";
            #endregion

            #region 地面
            /// <summary>
            /// 每块地块最小尺寸
            /// </summary>
            public const string Ground_MinGridSize = "Ground.MinGridSize";

            /// <summary>
            /// 每块地块最大尺寸
            /// </summary>
            public const string Ground_MaxGridSize = "Ground.MaxGridSize";

            /// <summary>
            /// 地块自定义行/列数
            /// </summary>
            public const string Ground_CustomGridCount = "Ground.CustomGridCount";

            #region 特定形状
            /// <summary>
            /// 圆环Mesh高度
            /// </summary>
            public const string SpecificShape_CircleRingMeshHeight = "SpecificShape.CircleRingMeshHeight";

            /// <summary>
            /// 圆环Mesh可见内半径
            /// </summary>
            public const string SpecificShape_CircleRingMeshInnerRadius = "SpecificShape.CircleRingMeshInnerRadius";

            /// <summary>
            /// 圆环Mesh可见外半径
            /// </summary>
            public const string SpecificShape_CircleRingMeshOuterRadius = "SpecificShape.CircleRingMeshOuterRadius";

            /// <summary>
            /// 圆环缩放比例
            /// </summary>
            public const string SpecificShape_CircleRingScale = "SpecificShape.CircleRingScale";

            /// <summary>
            /// 圆环旋转角度
            /// </summary>
            public const string SpecificShape_CircleRingAngle = "SpecificShape.CircleRingAngle";

            /// <summary>
            /// 圆环-孤上关键点数量
            /// </summary>
            public const string SpecificShape_CircleRingArcNum = "SpecificShape.CircleRingArcNum";
            #endregion

            #endregion

            #region 预览
            /// <summary>
            /// 预览配置
            /// </summary>
            public const string PreviewConfigName = "PreviewConfig";

            /// <summary>
            /// 最小亮度
            /// </summary>
            public const string Preview_MinBrightness = "Preview.MinBrightness";

            /// <summary>
            /// 最大日光亮度
            /// </summary>
            public const string Preview_MaxBrightness = "Preview.MaxBrightness";
            #endregion

            #region 控制
            /// <summary>
            /// 控制配置
            /// </summary>
            public const string ControlConfigName = "ControlConfig";

            /// <summary>
            /// 最大电压
            /// </summary>
            public const string Control_MaxVoltage = "Control.MaxVoltage";

            /// <summary>
            /// 高电压
            /// </summary>
            public const string Control_HighVol = "Control.HighVol";

            /// <summary>
            /// 中等电压
            /// </summary>
            public const string Control_MediumVol = "Control.MediumVol";

            /// <summary>
            /// 低电压
            /// </summary>
            public const string Control_LowVol = "Control.LowVol";

            /// <summary>
            /// 重发任务次数
            /// </summary>
            public const string Control_ResendTaskTimes = "Control.ResendTaskTimes";

            /// <summary>
            /// 重发降落次数
            /// </summary>
            public const string Control_ResendLandTimes = "Control.ResendLandTimes";

            /// <summary>
            /// 重发降落间隔
            /// </summary>
            public const string Control_ResendLandDeltaTime = "Control.ResendLandDeltaTime";

            /// <summary>
            /// 不限制x
            /// </summary>
            public const string Control_XExtend = "Control.XExtend";

            /// <summary>
            /// 不限制y
            /// </summary>
            public const string Control_ZExtend = "Control.ZExtend";
            #endregion

            #region 数据传输
            /// <summary>
            /// usb串口厂商ID
            /// </summary>
            public const string Commun_Serial_VID = "Commun.Serial.VendorID";

            /// <summary>
            /// usb串口产品ID
            /// </summary>
            public const string Commun_Serial_PID = "Commun.Serial.ProductID";

            /// <summary>
            /// usb串口波特率
            /// </summary>
            public const string Commun_Serial_BaudRate = "Commun.Serial.BaudRate";

            /// <summary>
            /// uwb连接wifi名称
            /// </summary>
            public const string Commun_Uwb_WifiName = "Commun.Uwb.WifiName";

            /// <summary>
            /// uwb连接wifi密码
            /// </summary>
            public const string Commun_Uwb_WifiPassword = "Commun.Uwb.WifiPassword";

            /// <summary>
            /// wifi连接wifi名称
            /// </summary>
            public const string Commun_Wifi_WifiName = "Commun.Wifi.WifiName";

            /// <summary>
            /// wifi连接wifi密码
            /// </summary>
            public const string Commun_Wifi_WifiPassword = "Commun.Wifi.WifiPassword";

            /// <summary>
            /// wifi协议头码
            /// </summary>
            public const string Socket_HeadCodeWifi = "Socket.HeadCodeWifi";

            /// <summary>
            /// uwb协议头码
            /// </summary>
            public const string Socket_HeadCodeUwb = "Socket.HeadCodeUwb";

            /// <summary>
            /// wifi本端端口
            /// </summary>
            public const string Socket_PortWifiLocal = "Socket.PortWifiLocal";

            /// <summary>
            /// wifi对端端口
            /// </summary>
            public const string Socket_PortWifiTarget = "Socket.PortWifiTarget";

            /// <summary>
            /// uwb本端端口
            /// </summary>
            public const string Socket_PortUwbLocal = "Socket.PortUwbLocal";

            /// <summary>
            /// uwb对端端口
            /// </summary>
            public const string Socket_PortUwbTarget = "Socket.PortUwbTarget";

            /// <summary>
            /// uwb目标地址
            /// </summary>
            public const string Socket_AddressUwbTarget = "Socket.AddressUwbTarget";

            /// <summary>
            /// 呼吸灯间隔
            /// </summary>
            public const string Timer_RGBInr = "Timer.RGBInr";

            /// <summary>
            /// 呼吸灯数值
            /// </summary>
            public const string Timer_RGBValue = "Timer.RGBValue";

            /// <summary>
            /// 呼吸灯循环次数
            /// </summary>
            public const string Timer_RGBLoopTimes = "Timer.RGBLoopTimes";

            /// <summary>
            /// 连接间隔
            /// </summary>
            public const string Timer_ConnectInr = "Timer.ConnectInr";

            /// <summary>
            /// 无人机-wifi定位返回频率
            /// </summary>
            public const string Timer_WifiHZ = "Timer.WifiHZ";

            /// <summary>
            /// 无人机-uwb定位返回频率
            /// </summary>
            public const string Timer_UWbHZ = "Timer.UWBHZ";

            /// <summary>
            /// 校验间隔
            /// </summary>
            public const string Timer_ChecksumInr = "Timer.ChecksumInr";

            /// <summary>
            /// 心跳包间隔
            /// </summary>
            public const string Timer_SendWifiHeartInr = "Timer.SendWifiHeartInr";

            /// <summary>
            /// 设置ip间隔
            /// </summary>
            public const string Timer_SendIPInr = "Timer.SendIPInr";

            /// <summary>
            /// 接收uwb间隔
            /// </summary>
            public const string Timer_ReceiveUWBInr = "Timer.ReceiveUWBInr";

            /// <summary>
            /// 时间同步间隔
            /// </summary>
            public const string Timer_TimeSynInr = "Timer.TimeSynInr";

            /// <summary>
            /// 发送usb心跳间隔
            /// </summary>
            public const string Timer_SendUSBHeartInr = "Timer.SendUSBHeartInr";

            /// <summary>
            /// 发送uwb心跳间隔
            /// </summary>
            public const string Timer_SendUWBHeartInr = "Timer.SendUWBHeartInr";

            /// <summary>
            /// 数据重发间隔
            /// </summary>
            public const string Timer_ResendUWBCmdInr = "Timer.ResendUWBCmdInr";

            /// <summary>
            /// 重发最大值
            /// </summary>
            public const string Timer_ResendMaxTimes = "Timer.ResendMaxTimes";

            /// <summary>
            /// 检查wifi间隔
            /// </summary>
            public const string Timer_CheckWifiInr = "Timer.CheckWifiInr";
            #endregion
        }

        /// <summary>
        /// 数据库
        /// </summary>
        public static class DataTable
        {
            /// <summary>
            /// UI表名
            /// </summary>
            public const string UIFormName = "UIForm";

            /// <summary>
            /// 快捷键
            /// </summary>
            public const string HotKeyName = "HotKey";

            /// <summary>
            /// 场景表名
            /// </summary>
            public const string SceneName = "Scene";

            /// <summary>
            /// 用户
            /// </summary>
            public const string User = "User";

            /// <summary>
            /// 实体
            /// </summary>
            public const string Entity = "Entity";

            /// <summary>
            /// 路径颜色
            /// </summary>
            public const string PathColor = "PathColor";

            /// <summary>
            /// 网格
            /// </summary>
            public const string Grid = "Grid";

            /// <summary>
            /// 环境
            /// </summary>
            public const string Environment = "Environment";

            /// <summary>
            /// 指令颜色
            /// </summary>
            public const string CmdColor = "CmdColor";

            /// <summary>
            /// 冲突碰撞
            /// </summary>
            public const string CheckCollide = "CheckCollide";

            /// <summary>
            /// 速度检测
            /// </summary>
            public const string CheckSpeed = "CheckSpeed";

            /// <summary>
            /// 时间比例
            /// </summary>
            public const string TimeScale = "TimeScale";

            /// <summary>
            /// LP模式
            /// </summary>
            public const string LPMode = "LPMode";

            /// <summary>
            /// 灯光颜色
            /// </summary>
            public const string LightColor = "LightColor";

            /// <summary>
            /// 遥控距离增量
            /// </summary>
            public const string DisDelta = "DisDelta";

            /// <summary>
            /// 遥控时间增量
            /// </summary>
            public const string TimeDelta = "TimeDelta";
        }

        #region 案例文件夹

        /// <summary>
        /// 设计案例
        /// </summary>
        public static class DesignCase
        {
            /// <summary>
            /// 文件夹名
            /// </summary>
            public const string FolderName = "DesignCase";

            /// <summary>
            /// 配置文件名
            /// </summary>
            public const string ConfigName = "Config.txt";

            /// <summary>
            /// 音频文件夹
            /// </summary>
            public const string AudioFolderName = "Audio";

            /// <summary>
            /// 音频配置文件
            /// </summary>
            public const string AudioConfigName = "AudioConfig.txt";

            /// <summary>
            /// 原音频文件夹
            /// </summary>
            public const string OriginAudioFolderName = "OriginAudio";

            /// <summary>
            /// 案例数据文件名
            /// </summary>
            public const string CaseDataFileName = "CaseData.bin";

            /// <summary>
            /// 形状图片素材存放文件夹名
            /// </summary>
            public const string ShapeTextureFolderName = "ShapeTexture";
        }

        /// <summary>
        /// 执行材料文件夹
        /// </summary>
        public static class ExeCase
        {
            /// <summary>
            /// 文件夹名
            /// </summary>
            public const string FolderName = "ExeCase";

            /// <summary>
            /// 配置文件名
            /// </summary>
            public const string ConfigName = "Config.txt";
        }
        #endregion

        /// <summary>
        /// 本地化字典常量
        /// </summary>
        public static class Localization
        {
            /// <summary>
            /// 默认本地化字典名
            /// </summary>
            public const string DefaultDictionaryName = "Default";

            /// <summary>
            /// 构建信息
            /// </summary>
            public const string BuildInfoDictionaryName = "BuildInfo";

            /// <summary>
            /// 用户名
            /// </summary>
            public const string UserDictionaryName = "User";

            /// <summary>
            /// 枚举
            /// </summary>
            public const string EnumDictionaryName = "Enum";

            /// <summary>
            /// 其它
            /// </summary>
            public const string OtherDictionaryName = "Other";

            /// <summary>
            /// 设置模块：语言列表
            /// </summary>
            public const string LanguageDictionaryName = "Language";

            #region 构建信息
            /// <summary>
            /// 公司名称
            /// </summary>
            public const string BuildInfo_CompanyName = "BuildInfo.CompanyName";

            /// <summary>
            /// 产品名称
            /// </summary>
            public const string BuildInfo_ProductName = "BuildInfo.ProductName";

            /// <summary>
            /// 发布日期
            /// </summary>
            public const string BuildInfo_ReleaseDate = "BuildInfo.ReleaseDate";

            /// <summary>
            /// 网址
            /// </summary>
            public const string BuildInfo_WebsiteUrl = "BuildInfo.WebsiteUrl";

            /// <summary>
            /// 描述
            /// </summary>
            public const string BuildInfo_Describe = "BuildInfo.Describe";
            #endregion

            #region 用户名
            /// <summary>
            /// 默认账号
            /// </summary>
            public const string User_DefaultAccount = "User.DefaultAccount";

            /// <summary>
            /// 默认密码
            /// </summary>
            public const string User_DefaultPassword = "User.DefaultPassword";
            #endregion

            #region 其它
            /// <summary>
            /// 指令树的标题
            /// </summary>
            public const string Other_CmdTreeTitle = "Other.CmdTreeTitle";

            /// <summary>
            /// 副本
            /// </summary>
            public const string Other_Copy = "Other.Copy";

            /// <summary>
            /// 导入案例
            /// </summary>
            public const string Windows_ImportCase = "Other.Windows.DialogTitle.ImportCase";

            /// <summary>
            /// 导出案例
            /// </summary>
            public const string Windows_ExportCase = "Other.Windows.DialogTitle.ExportCase";

            /// <summary>
            /// 导出执行材料包
            /// </summary>
            public const string Windows_ExportAs = "Other.Windows.DialogTitle.ExportAsCmd";

            /// <summary>
            /// 导入音频
            /// </summary>
            public const string Windows_ImportAudio = "Other.Windows.DialogTitle.ImportAudio";

            /// <summary>
            /// 导入图片
            /// </summary>
            public const string Windows_ImportTexture = "Other.Windows.DialogTitle.ImportTexture";

            /// <summary>
            /// 导出文件
            /// </summary>
            public const string Windows_ExportItem = "Other.Windows.DialogTitle.ExportItem";

            /// <summary>
            /// 导入文件
            /// </summary>
            public const string Windows_ImportItem = "Other.Windows.DialogTitle.ImportItem";

            /// <summary>
            /// 包裹器默认名
            /// </summary>
            public const string Package_DefaultName = "Package.DefaultName";
            #endregion
        }

        /// <summary>
        /// 提示信息本地化字典常量
        /// </summary>
        public static class Message
        {
            /// <summary>
            /// 提示信息字典名
            /// </summary>
            public const string MessageDictionaryName = "Message";

            #region 对话框
            /// <summary>
            /// 对话框类型-一般
            /// </summary>
            public const string DialogType_Normal = "Message.DialogType.Normal";

            /// <summary>
            /// 对话框类型-成功
            /// </summary>
            public const string DialogType_Success = "Message.DialogType.Success";

            /// <summary>
            /// 对话框类型-警告
            /// </summary>
            public const string DialogType_Warn = "Message.DialogType.Warn";

            /// <summary>
            /// 对话框类型-失败
            /// </summary>
            public const string DialogType_Fail = "Message.DialogType.Fail";

            /// <summary>
            /// 对话框类型-错误
            /// </summary>
            public const string DialogType_Error = "Message.DialogType.Error";

            /// <summary>
            /// 对话框按钮-确定
            /// </summary>
            public const string DialogBtn_Confirm = "Message.DialogBtn.Confirm";

            /// <summary>
            /// 对话框按钮-取消
            /// </summary>
            public const string DialogBtn_Cancel = "Message.DialogBtn.Cancel";

            /// <summary>
            /// 对话框按钮-重试
            /// </summary>
            public const string DialogBtn_Retry = "Message.DialogBtn.Retry";

            /// <summary>
            /// 对话框按钮-是
            /// </summary>
            public const string DialogBtn_Yes = "Message.DialogBtn.Yes";

            /// <summary>
            /// 对话框按钮-否
            /// </summary>
            public const string DialogBtn_No = "Message.DialogBtn.No";
            #endregion

            #region 标点符号
            /// <summary>
            /// 逗号
            /// </summary>
            public const string Punctuation_Comma = "Message.Punctuation.Comma";

            /// <summary>
            /// 问号
            /// </summary>
            public const string Punctuation_Question = "Message.Punctuation.Question";

            /// <summary>
            /// 感叹号
            /// </summary>
            public const string Punctuation_Exclamation = "Message.Punctuation.Exclamation";

            /// <summary>
            /// 句号
            /// </summary>
            public const string Punctuation_FullStop = "Message.Punctuation.FullStop";

            /// <summary>
            /// 省略号
            /// </summary>
            public const string Punctuation_Dots = "Message.Punctuation.Dots";

            /// <summary>
            /// 上引号
            /// </summary>
            public const string Punctuation_UpperQuote = "Message.Punctuation.UpperQuote";

            /// <summary>
            /// 下引号
            /// </summary>
            public const string Punctuation_LowerQuote = "Message.Punctuation.LowerQuote";

            /// <summary>
            /// 左括号
            /// </summary>
            public const string Punctuation_LeftParen = "Message.Punctuation.LeftParen";

            /// <summary>
            /// 右括号
            /// </summary>
            public const string Punctuation_RightParen = "Message.Punctuation.RightParen";

            /// <summary>
            /// 冒号
            /// </summary>
            public const string Punctuation_Colon = "Message.Punctuation.Colon";
            #endregion

            #region 登陆模块
            /// <summary>
            /// 登陆失败
            /// </summary>
            public const string LoginFail = "Message.LoginFail";

            /// <summary>
            /// 用户名或密码为空
            /// </summary>
            public const string UserNameOrPwdEmpty = "Message.UserNameOrPwdEmpty";

            /// <summary>
            /// 用户名或密码错误
            /// </summary>
            public const string UserNameOrPwdError = "Message.UserNameOrPwdError";

            /// <summary>
            /// 登陆成功
            /// </summary>
            public const string LoginSuccessful = "Message.LoginSuccessful";
            #endregion

            #region 场景模块
            /// <summary>
            /// 无法创建案例
            /// </summary>
            public const string UnableNewCase = "Message.UnableNewCase";

            /// <summary>
            /// 案例名为空
            /// </summary>
            public const string CaseNameEmpty = "Message.CaseNameEmpty";

            /// <summary>
            /// 创建案例成功
            /// </summary>
            public const string NewCaseSuccessful = "Message.NewCaseSuccessful";

            /// <summary>
            /// 打开案例成功
            /// </summary>
            public const string OpenCaseSuccessful = "Message.OpenCaseSuccessful";
            #endregion

            #region 设计模块
            /// <summary>
            /// 发送起飞命令
            /// </summary>
            public const string SendTakeOffCmd = "Message.SendTakeOffCmd";

            /// <summary>
            /// 发送降落命令
            /// </summary>
            public const string SendLandCmd = "Message.SendLandCmd";

            /// <summary>
            /// 超出电子围栏线
            /// </summary>
            public const string BeyondEfence = "Message.BeyondEfence";

            /// <summary>
            /// 自动降落
            /// </summary>
            public const string AutoLand = "Message.AutoLand";

            /// <summary>
            /// 取消发送帧任务
            /// </summary>
            public const string CancelSendFrmTask = "Message.CancelSendFrmTask";

            /// <summary>
            /// 发送帧任务完毕
            /// </summary>
            public const string CompletedSendFrmTask = "Message.CompletedSendFrmTask";

            /// <summary>
            /// 校验失败
            /// </summary>
            public const string ChecksumFail = "Message.ChecksumFail";

            /// <summary>
            /// 校验值为空
            /// </summary>
            public const string ChecksumEmpty = "Message.ChecksumEmpty";

            /// <summary>
            /// 灯光测试失败
            /// </summary>
            public const string SendRGBCmdFail = "Message.SendRGBCmdFail";

            /// <summary>
            /// 发送帧任务
            /// </summary>
            public const string SendFrmTask = "Message.SendFrmTask";

            /// <summary>
            /// 是否保存该案例
            /// </summary>
            public const string WhetherSaveCase = "Message.WhetherSaveCase";
            #endregion

            #region 案例相关
            /// <summary>
            /// 未保存该案例
            /// </summary>
            public const string CaseNotSaved = "Message.CaseNotSaved";

            /// <summary>
            /// 该案例不可删除
            /// </summary>
            public const string CannotDelCurCase = "Message.CannotDelCurCase";

            /// <summary>
            /// 是否删除该案例
            /// </summary>
            public const string WhetherDelCase = "Message.WhetherDelCase";

            /// <summary>
            /// 该案例无法恢复
            /// </summary>
            public const string CannotRecoveredCase = "Message.CannotRecoveredCase";

            /// <summary>
            /// 是否退出该模块
            /// </summary>
            public const string WhetherExitModule = "Message.WhetherExitModule";
            #endregion

            #region 无人机相关
            /// <summary>
            /// 添加无人机失败
            /// </summary>
            public const string AddDroneFail = "Message.AddDroneFail";

            /// <summary>
            /// 最多无人机数量
            /// </summary>
            public const string MaxDroneCount = "Message.MaxDroneCount";

            /// <summary>
            /// 最少无人机数量
            /// </summary>
            public const string MinDroneCount = "Message.MinDroneCount";

            /// <summary>
            /// 无法获取可用位置
            /// </summary>
            public const string UnableGetValidPos = "Message.UnableGetValidPos";
            #endregion

            #region 形状相关
            /// <summary>
            /// 添加形状失败
            /// </summary>
            public const string AddShapeFail = "Message.AddShapeFail";

            /// <summary>
            /// 最多形状数量
            /// </summary>
            public const string MaxShapeCount = "Message.MaxShapeCount";

            /// <summary>
            /// 不可删除无人机
            /// </summary>
            public const string CannotDelDrone = "Message.CannotDelDrone";
            #endregion

            #region 设备相关
            /// <summary>
            /// 打开案例失败
            /// </summary>
            public const string OpenCaseFail = "Message.OpenCaseFail";

            /// <summary>
            /// 没有找到对应的案例
            /// </summary>
            public const string NotFindCase = "Message.NotFindCase";

            /// <summary>
            /// 是否删除该设备记录
            /// </summary>
            public const string WhetherDelDeviceRecord = "Message.WhetherDelDeviceRecord";

            /// <summary>
            /// 该设备记录无法恢复
            /// </summary>
            public const string CannotRecoveredRecord = "Message.CannotRecoveredRecord";

            /// <summary>
            /// 无法设置_设备掉线
            /// </summary>
            public const string DeviceNotOnline = "Message.DeviceNotOnline";

            /// <summary>
            /// 无法灯光测试_没有已校验成功的设备
            /// </summary>
            public const string UnableLight = "Message.UnableLight";

            /// <summary>
            /// 无法降落_没有在线设备
            /// </summary>
            public const string UnableLand = "Message.UnableLand";

            /// <summary>
            /// 没有在线的设备
            /// </summary>
            public const string NoneDeviceOnline = "Message.NoneDeviceOnline";

            /// <summary>
            /// 无法起飞
            /// </summary>
            public const string UnableTakeOff = "Message.UnableTakeOff";
            #endregion

            #region 控制模块
            /// <summary>
            /// 正在发送帧任务
            /// </summary>
            public const string SendingFrmTask = "Message.SendingFrmTask";

            /// <summary>
            /// 通信还未启动
            /// </summary>
            public const string CommNotStart = "Message.CommNotStart";

            /// <summary>
            /// 无人机-全部校验失败
            /// </summary>
            public const string AllChecksumFail = "Message.AllChecksumFail";

            /// <summary>
            /// 没有找到无人机-未开机或者没有解算完成
            /// </summary>
            public const string UnopenedOrNotCalCompleted = "Message.UnopenedOrNotCalCompleted";

            /// <summary>
            /// 是否重发帧任务
            /// </summary>
            public const string WhetherResendFrmTask = "Message.WhetherResendFrmTask";

            /// <summary>
            /// 打开串口失败
            /// </summary>
            public const string OpenSerialFail = "Message.OpenSerialFail";

            /// <summary>
            /// 无法发送帧任务
            /// </summary>
            public const string UnableSendFrmTask = "Message.UnableSendFrmTask";

            /// <summary>
            /// 无人机-没有在线或者校验成功的
            /// </summary>
            public const string NoneDeviceOnlineOrChecksumSuccess = "Message.NoneDeviceOnlineOrChecksumSuccess";

            /// <summary>
            /// 发送帧失败
            /// </summary>
            public const string SendFrmFail = "Message.SendFrmFail";

            /// <summary>
            /// 无法切换通信模式
            /// </summary>
            public const string UnableSwitchCommType = "Message.UnableSwitchCommType";

            /// <summary>
            /// 是否继续发送帧任务
            /// </summary>
            public const string WhetherContinueSendFrmTask = "Message.WhetherContinueSendFrmTask";

            /// <summary>
            /// 并非全部的无人机都在线
            /// </summary>
            public const string NotAllDeviceOnline = "Message.NotAllDeviceOnline";

            /// <summary>
            /// 是否继续发送起飞命令
            /// </summary>
            public const string WhetherContinueSendTakeOffCmd = "Message.WhetherContinueSendTakeOffCmd";

            #region 脚本
            /// <summary>
            /// 没有全部的无人机都校验成功
            /// </summary>
            public const string NotAllCheckSuccess = "Message.NotAllCheckSuccess";

            /// <summary>
            /// 部分无人机没有开始运行
            /// </summary>
            public const string SomeDeviceIsNotRunning = "Message.SomeDeviceIsNotRunning";

            /// <summary>
            /// 起飞停止
            /// </summary>
            public const string TakeOffIsStopped = "Message.TakeOffIsStopped";

            /// <summary>
            /// 无人机数量（在线/校验/运行/总记录）
            /// </summary>
            public const string DeviceNumbersAre = "Message.DeviceNumbersAre";
            #endregion
            #endregion

            #region 数据传输模块
            /// <summary>
            /// 无法发送命令
            /// </summary>
            public const string CannotSendCmd = "Message.CannotSendCmd";

            /// <summary>
            /// 连接wifi失败
            /// </summary>
            public const string ConnWifiFail = "Message.ConnWifiFail";

            /// <summary>
            /// 没有找到wifi
            /// </summary>
            public const string FindNotWifi = "Message.FindNotWifi";
            #endregion

            #region 操作结果
            /// <summary>
            /// 保存案例成功
            /// </summary>
            public const string SaveCaseSuccessful = "Message.SaveCaseSuccessful";

            /// <summary>
            /// 另存为新案例成功
            /// </summary>
            public const string SaveCaseAsNewSuccessful = "Message.SaveCaseAsNewSuccessful";

            /// <summary>
            /// 取消导入案例
            /// </summary>
            public const string CancelImportCase = "Message.CancelImportCase";

            /// <summary>
            /// 导入案例成功
            /// </summary>
            public const string ImportCaseSuccessful = "Message.ImportCaseSuccessful";

            /// <summary>
            /// 导入案例失败
            /// </summary>
            public const string ImportCaseFail = "Message.ImportCaseFail";

            /// <summary>
            /// 取消导出案例
            /// </summary>
            public const string CancelExportCase = "Message.CancelExportCase";

            /// <summary>
            /// 导出案例成功
            /// </summary>
            public const string ExportCaseSuccessful = "Message.ExportCaseSuccessful";

            /// <summary>
            /// 导出文件成功
            /// </summary>
            public const string ExportItemSuccessful = "Message.ExportItemSuccessful";

            /// <summary>
            /// 导出案例失败
            /// </summary>
            public const string ExportCaseFail = "Message.ExportCaseFail";

            /// <summary>
            /// 取消导出执行材料包
            /// </summary>
            public const string CancelExportAsCmd = "Message.CancelExportAsCmd";

            /// <summary>
            /// 导出执行材料包成功
            /// </summary>
            public const string ExportAsCmdSuccessful = "Message.ExportAsCmdSuccessful";

            /// <summary>
            /// 导出执行材料包失败
            /// </summary>
            public const string ExportAsCmdFail = "Message.ExportAsCmdFail";

            /// <summary>
            /// 添加无人机成功
            /// </summary>
            public const string AddDroneSuccessful = "Message.AddDroneSuccessful";

            /// <summary>
            /// 复制无人机成功
            /// </summary>
            public const string DupDroneSuccessful = "Message.DupDroneSuccessful";

            /// <summary>
            /// 删除无人机成功
            /// </summary>
            public const string DelDroneSuccessful = "Message.DelDroneSuccessful";

            /// <summary>
            /// 修改编号成功
            /// </summary>
            public const string ModifyNumberSuccessful = "Message.ModifyNumberSuccessful";

            /// <summary>
            /// 复制指令成功
            /// </summary>
            public const string CopyCmdSuccessful = "Message.CopyCmdSuccessful";

            /// <summary>
            /// 粘贴指令数值成功
            /// </summary>
            public const string PasteCmdValueSuccessful = "Message.PasteCmdValueSuccessful";

            /// <summary>
            /// 粘贴为新指令成功
            /// </summary>
            public const string PasteCmdAsNewSuccessful = "Message.PasteCmdAsNewSuccessful";

            /// <summary>
            /// 插入指令成功
            /// </summary>
            public const string InsertCmdSuccessful = "Message.InsertCmdSuccessful";

            /// <summary>
            /// 删除指令成功
            /// </summary>
            public const string DelCmdSuccessful = "Message.DelCmdSuccessful";

            /// <summary>
            /// 添加形状成功
            /// </summary>
            public const string AddShapeSuccessful = "Message.AddShapeSuccessful";

            /// <summary>
            /// 复制形状成功
            /// </summary>
            public const string DupShapeSuccessful = "Message.DupShapeSuccessful";

            /// <summary>
            /// 删除形状成功
            /// </summary>
            public const string DelShapeSuccessful = "Message.DelShapeSuccessful";

            /// <summary>
            /// 通信正在运行
            /// </summary>
            public const string CommIsRunning = "Message.CommIsRunning";

            /// <summary>
            /// 无法一键解算
            /// </summary>
            public const string UnableOneKeyCal = "Message.UnableOneKeyCal";

            /// <summary>
            /// 通信类型不正确
            /// </summary>
            public const string InCorrectCommunType = "Message.InCorrectCommunType";

            /// <summary>
            /// 一键解算失败
            /// </summary>
            public const string OneKeyCalFail = "Message.OneKeyCalFail";

            /// <summary>
            /// 没有应答
            /// </summary>
            public const string NoneAck = "Message.NoneAck";

            /// <summary>
            /// 一键解算超时
            /// </summary>
            public const string OneKeyTimeOut = "Message.OneKeyTimeOut";

            /// <summary>
            /// 一键解算成功
            /// </summary>
            public const string OneKeySuccessful = "Message.OneKeySuccessful";

            /// <summary>
            /// 数值异常
            /// </summary>
            public const string NumericAnomalies = "Message.NumericAnomalies";

            /// <summary>
            /// usb未打开
            /// </summary>
            public const string UsbUnopened = "Message.UsbUnopened";

            /// <summary>
            /// 是否继续切换案例
            /// </summary>
            public const string WhetherContinueSwitchCase = "Message.WhetherContinueSwitchCase";

            /// <summary>
            /// 是否继续切换通信方式
            /// </summary>
            public const string WhetherContinueSwitchCommun = "Message.WhetherContinueSwitchCommun";
            #endregion


            #region 音频模块
            /// <summary>
            /// 取消导入音频
            /// </summary>
            public const string CancelImportAudio = "Message.CancelImportAudio";

            /// <summary>
            /// 导入音频失败
            /// </summary>
            public const string ImportAudioFail = "Message.ImportAudioFail";

            /// <summary>
            /// 音频最小大小
            /// </summary>
            public const string MinAudioSize = "Message.MinAudioSize";

            /// <summary>
            /// 音频最大大小
            /// </summary>
            public const string MaxAudioSize = "Message.MaxAudioSize";

            /// <summary>
            /// 音频最小时间
            /// </summary>
            public const string MinAudioTime = "Message.MinAudioTime";

            /// <summary>
            /// 音频最大时间
            /// </summary>
            public const string MaxAudioTime = "Message.MaxAudioTime";

            /// <summary>
            /// 加载音频失败
            /// </summary>
            public const string LoadAudioFail = "Message.LoadAudioFail";

            /// <summary>
            /// 是否删除原音频
            /// </summary>
            public const string WhetherDelOrgAudio = "Message.WhetherDelOrgAudio";

            /// <summary>
            /// 该音频被其它案例关联
            /// </summary>
            public const string AudLinkedOtherCase = "Message.AudLinkedOtherCase";

            /// <summary>
            /// 是否删除剪辑音频
            /// </summary>
            public const string WhetherDelClipAudio = "Message.WhetherDelClipAudio";

            /// <summary>
            /// 当前音频已被删除将要回到音频列表
            /// </summary>
            public const string CurAudioBeenDel = "Message.CurAudioBeenDel";

            /// <summary>
            /// 没有找到该音频
            /// </summary>
            public const string NotFindAudio = "Message.NotFindAudio";

            /// <summary>
            /// 保存失败
            /// </summary>
            public const string SaveAudioFail = "Message.SaveAudioFail";

            /// <summary>
            /// 不保存音频
            /// </summary>
            public const string NotSaveAudio = "Message.NotSaveAudio";

            /// <summary>
            /// 是否退出该剪辑
            /// </summary>
            public const string WhetherExitCutAudio = "Message.WhetherExitCutAudio";

            /// <summary>
            /// 案例里已经绑定有音频存在
            /// </summary>
            public const string AlreadyBindAudio = "Message.AlreadyBindAudio";

            /// <summary>
            /// 同名音频
            /// </summary>
            public const string SameAudioName = "Message.SameAudioName";

            /// <summary>
            /// 是否继续导入音频
            /// </summary>
            public const string WhetherContinueImportAudio = "Message.WhetherContinueImportAudio";
            #endregion

            #region 案例包裹器
            /// <summary>
            /// 没有正确的案例记录性的文件
            /// </summary>
            public const string NoneWriteTaskData = "Message.NoneWriteTaskData";

            /// <summary>
            /// 没有正确的案例文件域
            /// </summary>
            public const string NoneReadTaskData = "Message.NoneReadTaskData";

            /// <summary>
            /// 写入任务数据成功
            /// </summary>
            public const string WriteTaskData = "Message.WriteTaskData";

            /// <summary>
            /// 读取任务数据成功
            /// </summary>
            public const string ReadTaskData = "Message.ReadTaskData";

            /// <summary>
            /// 打包指令成功
            /// </summary>
            public const string PackCmdsSuccessful = "Message.PackCmdsSuccessful";

            /// <summary>
            /// 解压指令成功
            /// </summary>
            public const string UnpackCmdsSuccessful = "Message.UnpackCmdsSuccessful";
            #endregion

            #region 灯光设置
            /// <summary>
            /// 没有无人机数据
            /// </summary>
            public const string NoneDroneData = "Message.NoneDroneData";

            /// <summary>
            /// 无法自动排序
            /// </summary>
            public const string UnableAutoSort = "Message.UnableAutoSort";

            /// <summary>
            /// 无法灯光颜色变换
            /// </summary>
            public const string UnableLightColor = "Message.UnableLightColor";

            /// <summary>
            /// 无法应用自动排序
            /// </summary>
            public const string UnableApplyAutoSort = "Message.UnableApplyAutoSort";

            /// <summary>
            /// 应用自动排序成功
            /// </summary>
            public const string ApplyAutoSortSuccessful = "Message.ApplyAutoSortSuccessful";

            /// <summary>
            /// 自动排序成功
            /// </summary>
            public const string AutoSortSuccessful = "Message.AutoSortSuccessful";

            /// <summary>
            /// 没有应用自动排序
            /// </summary>
            public const string AutoSortNotApplied = "Message.AutoSortNotApplied";

            /// <summary>
            /// 是否应用自动排序
            /// </summary>
            public const string WhetherApplyAutoSort = "Message.WhetherApplyAutoSort";

            /// <summary>
            /// 灯状模式切换提示消息
            /// </summary>
            public const string ChangeLPMode = "Message.ChangeLPMode";
            #endregion

            #region 其它
            /// <summary>
            /// 取消导入图片
            /// </summary>
            public const string CancelImportTexture = "Message.CancelImportTexture";

            /// <summary>
            /// 导入动态图失败
            /// </summary>
            public const string ImportTextureFail = "Message.ImportTextureFail";

            /// <summary>
            /// 正在发送帧任务 正在重发帧任务 正在校验 正在加载 正在解算
            /// 正在连接
            /// </summary>
            public const string IsSendingFrmTask = "Message.IsSendingFrmTask";

            /// <summary>
            /// This key sits in the group of progress messages described by the summary above
            /// IsSendingFrmTask. Like every key in Message, it is the member name with a "Message."
            /// prefix. The entry in the "Message" dictionary must be spelled exactly the same, or
            /// the lookup will not find that text.
            /// </summary>
            public const string IsResendFrmTask = "Message.IsResendFrmTask";

            /// <summary>
            /// This key is another progress message from the same group. Its string is "Message."
            /// followed by the member name. The localized text must be stored under exactly that
            /// key, including case.
            /// </summary>
            public const string IsCheckingChecksum = "Message.IsCheckingChecksum";

            /// <summary>
            /// This is the loading-state key in the same progress group. It is a const, so callers
            /// have the key text compiled into them. Renaming the dictionary entry requires
            /// changing this value and rebuilding the code that uses it.
            /// </summary>
            public const string IsLoading = "Message.IsLoading";

            /// <summary>
            /// This key is one of the progress messages listed in the summary above
            /// IsSendingFrmTask. It follows the same "Message." plus member-name pattern used by
            /// the other keys in this group.
            /// </summary>
            public const string IsOneKeyCalling = "Message.IsOneKeyCalling";

            /// <summary>
            /// This key is the last entry in the progress group whose states are listed in the
            /// summary above IsSendingFrmTask. It needs a matching entry in the "Message"
            /// dictionary, just as the other keys in that group do.
            /// </summary>
            public const string IsCnctWifi = "Message.IsCnctWifi";

            /// <summary>
            /// 正在导入音频 正在加载音频图 正在加载音频 正在保存音频 正在导出案例
            /// </summary>
            public const string IsImportAudio = "Message.IsImportAudio";

            /// <summary>
            /// This key belongs to the group of audio and export progress messages listed in the
            /// summary above IsImportAudio. Its value is the "Message." prefix followed by the
            /// member name, and the dictionary entry has to use exactly that string.
            /// </summary>
            public const string IsLoadAudioTex = "Message.IsLoadAudioTex";

            /// <summary>
            /// This is the audio-loading progress key in the IsImportAudio group. Next to it,
            /// IsLoadAudioTex is a different key, so each of these two keys needs its own
            /// dictionary entry.
            /// </summary>
            public const string IsLoadAudio = "Message.IsLoadAudio";

            /// <summary>
            /// This is the audio-saving progress key in the same group. It is kept apart from the
            /// failure message key SaveAudioFail. The progress message and the failure message are
            /// separate dictionary entries.
            /// </summary>
            public const string IsSaveAudio = "Message.IsSaveAudio";

            /// <summary>
            /// This key is the export-case entry, the last in the group listed in the summary above
            /// IsImportAudio. It is separate from ExportCaseSuccessful and ExportCaseFail. Progress
            /// text and result text are looked up under different keys.
            /// </summary>
            public const string IsExportCase = "Message.IsExportCase";
            #endregion

            #region 高频提示信息
            /// <summary>
            /// 悬浮按钮模块-无当前模块
            /// </summary>
            public const string HoverNoFunction = "Message.Hover.NoFunction";

            /// <summary>
            /// 悬浮按钮模块-退出该模块
            /// </summary>
            public const string HoverExitMod = "Message.Hover.ExitMod";

            /// <summary>
            /// 悬浮按钮模块-已连接无人机台数
            /// </summary>
            public const string HoverCnctCount = "Message.Hover.CnctCount";

            /// <summary>
            /// 悬浮按钮模块-已校验无人机台数
            /// </summary>
            public const string HoverChecksumCount = "Message.Hover.ChecksumCount";

            /// <summary>
            /// 已运行的无人机台数
            /// </summary>
            public const string HoverRunTaskerCount = "Message.Hover.RunTaskerCount";

            /// <summary>
            /// 当前进度状态与进度
            /// </summary>
            public const string HoverCurCommunStateFormat = "Message.Hover.CurCommunStateFormat";

            /// <summary>
            /// 悬浮按钮模块-尝试设置一件解算
            /// </summary>
            public const string HoverOneKeyCal = "Message.Hover.OneKeyCal";

            /// <summary>
            /// 悬浮按钮模块-尝试灯光测试
            /// </summary>
            public const string HoverLightTest = "Message.Hover.LightTest";

            /// <summary>
            /// 悬浮按钮模块-尝试降落
            /// </summary>
            public const string HoverLand = "Message.Hover.Land";

            /// <summary>
            /// 悬浮按钮模块-无人机任务正常
            /// </summary>
            public const string HoverTaskerStatTrue = "Message.Hover.TaskerStatTrue";

            /// <summary>
            /// 悬浮按钮模块-无人机任务异常
            /// </summary>
            public const string HoverTaskerStatFalse = "Message.Hover.TaskerStatFalse";

            /// <summary>
            /// 悬浮按钮模块-无人机传感器正常
            /// </summary>
            public const string HoverSensorStatTrue = "Message.Hover.SensorStatTrue";

            /// <summary>
            /// 悬浮按钮模块-无人机传感器异常
            /// </summary>
            public const string HoverSensorStatFalse = "Message.Hover.SensorStatFalse";

            /// <summary>
            /// 悬浮按钮模块-无人机状态正常
            /// </summary>
            public const string HoverPosStatTrue = "Message.Hover.PosStatTrue";

            /// <summary>
            /// 悬浮按钮模块-无人机状态异常
            /// </summary>
            public const string HoverPosStatFalse = "Message.Hover.PosStatFalse";

            /// <summary>
            /// 悬浮按钮模块-尝试删除无人机设备记录
            /// </summary>
            public const string HoverRemoveRecord = "Message.Hover.RemoveRecord";

            /// <summary>
            /// 悬浮按钮模块-滚动设置高度
            /// </summary>
            public const string HoverCurHeight = "Message.Hover.CurHeight";

            /// <summary>
            /// 悬浮按钮模块-尝试灯光切换
            /// </summary>
            public const string HoverBulb = "Message.Hover.Bulb";

            /// <summary>
            /// 悬浮按钮模块-尝试预览
            /// </summary>
            public const string HoverPreview = "Message.Hover.Preview";

            /// <summary>
            /// 悬浮按钮模块-尝试连接
            /// </summary>
            public const string HoverStartCnct = "Message.Hover.StartCnct";
            #endregion

            #region 单位
            /// <summary>
            /// 秒
            /// </summary>
            public const string UnitTimeSecond = "Unit.Time.Second";
            #endregion
        }

        /// <summary>
        /// 流程常量
        /// </summary>
        public static class Procedure
        {
            #region 流程数据名键名
            /// <summary>
            /// 下一场景ID
            /// </summary>
            public const string DataName_NextScene = "NextScene";

            /// <summary>
            /// 要使用的UIForm界面路径
            /// </summary>
            public const string DataName_UseForm = "UseForm";

            /// <summary>
            /// 前一个流程
            /// </summary>
            public const string DataName_PreProcedure = "PreProcedure";

            /// <summary>
            /// 下一个流程
            /// </summary>
            public const string DataName_NextProcedure = "NextProcedure";

            /// <summary>
            /// 案例ID
            /// </summary>
            public const string DataName_CaseID = "CaseID";
            #endregion

            #region 流程名称
            /// <summary>
            /// 预加载
            /// </summary>
            public const string ProcedurePreloadName = "ProcedurePreload";

            /// <summary>
            /// 登陆
            /// </summary>
            public const string ProcedureLoginName = "ProcedureLogin";

            /// <summary>
            /// 模块菜单
            /// </summary>
            public const string ProcedureModuleMenuName = "ProcedureModuleMenu";

            /// <summary>
            /// 设计
            /// </summary>
            public const string ProcedureDesignName = "ProcedureDesign";

            /// <summary>
            /// 预览
            /// </summary>
            public const string ProcedurePreviewName = "ProcedurePreview";

            /// <summary>
            /// 控制
            /// </summary>
            public const string ProcedureControllerName = "ProcedureController";
            #endregion
        }

        /// <summary>
        /// 数据设置
        /// </summary>
        public static class Setting
        {
            /// <summary>
            /// 语言
            /// </summary>
            public const string Language = "Setting.Language";

            /// <summary>
            /// 账号
            /// </summary>
            public const string Account = "Setting.Account";

            /// <summary>
            /// 密码
            /// </summary>
            public const string Password = "Setting.Password";

            /// <summary>
            /// 网格自定义网格数据
            /// </summary>
            public const string CustomGridDatas = "CustomGridDatas";

            #region 设计
            /// <summary>
            /// 无人机编号
            /// </summary>
            public const string Design_ShowNum = "Setting.Design.ShowNum";

            /// <summary>
            /// 显示无人机指令
            /// </summary>
            public const string Design_ShowCmd = "Setting.Design.ShowCmd";

            /// <summary>
            /// 显示无人机指令尺子
            /// </summary>
            public const string Design_ShowLen = "Setting.Design.ShowLen";

            /// <summary>
            /// 显示无人机
            /// </summary>
            public const string Design_ShowDrone = "Setting.Design.ShowDrone";

            /// <summary>
            /// 设计环境-显示触发范围
            /// </summary>
            public const string Design_ShowTrigger = "Setting.Design.ShowTrigger";

            /// <summary>
            /// 设计环境-显示形状关键点的触发范围
            /// </summary>
            public const string Design_ShapePointShowTrigger = "Setting.Design.ShapePointShowTrigger";

            /// <summary>
            /// 设计环境-是否显示电子围栏
            /// </summary>
            public const string Design_ShowElectricFence = "Setting.Design.ShowElectricFence";

            /// <summary>
            /// 设计环境
            /// </summary>
            public const string Design_Env = "Setting.Design.Env";

            /// <summary>
            /// 指令树中预览指令数量
            /// </summary>
            public const string Design_PreCmdCount = "Setting.Design.PreCmdCount";

            /// <summary>
            /// 指令树中预览指令数量
            /// </summary>
            public const string Design_NextCmdCount = "Setting.Design.NextCmdCount";

            /// <summary>
            /// 拖拽是否偏移无人机
            /// </summary>
            public const string Design_IsDeltaMove = "Setting.Design.IsDeltaMove";

            /// <summary>
            /// 运行轨迹(总)-是否显示
            /// </summary>
            public const string Design_ShowAllPath = "Setting.Design.ShowAllPath";

            /// <summary>
            /// 运行轨迹(单个无人机)-是否显示
            /// </summary>
            public const string Design_ShowOnePath = "Setting.Design.ShowOnePath";

            /// <summary>
            /// 轨迹颜色
            /// </summary>
            public const string Design_PathColor = "Setting.Design.PathColor";
            #endregion

            #region 预览

            /// <summary>
            /// 是否显示触发范围
            /// </summary>
            public const string Preview_ShowRange = "Setting.Preview.ShowRange";

            /// <summary>
            /// 轨迹显示条数
            /// </summary>
            public const string Preview_ShowNum = "Setting.Preview.ShowNum";

            /// <summary>
            /// 天空盒材质
            /// </summary>
            public const string Preview_Skybox = "Setting.Preview.Skybox";

            /// <summary>
            /// 地面材质
            /// </summary>
            public const string Preview_GroundTex = "Setting.Preview.GroundTex";

            /// <summary>
            /// 预览环境-长度
            /// </summary>
            public const string Preview_GridX = "Setting.Preview.GridX";

            /// <summary>
            /// 预览环境-长度
            /// </summary>
            public const string Preview_GridZ = "Setting.Preview.GridZ";

            /// <summary>
            /// 灯光-亮度
            /// </summary>
            public const string Preview_Brightness = "Setting.Preview.Brightness";

            /// <summary>
            /// 是否检查速度
            /// </summary>
            public const string Preview_CheckSpeed = "Setting.Preview.CheckSpeed";

            /// <summary>
            /// 是否检查碰撞
            /// </summary>
            public const string Preview_CheckCollide = "Setting.Preview.CheckCollide";
            #endregion

            #region 控制模块

            /// <summary>
            /// 默认通信类型
            /// </summary>
            public const string Control_CommType = "Setting.Control.CommType";

            /// <summary>
            /// 是否存在记录
            /// </summary>
            public const string Control_Record = "Setting.Control.Record";

            /// <summary>
            /// 绑定无人机记录
            /// </summary>
            public const string Control_BindRecord = "Setting.Control.BindRecord";

            /// <summary>
            /// 无人机记录
            /// </summary>
            public const string Control_DroneRecord = "Setting.Control.DroneRecord";

            /// <summary>
            /// 灯光模式
            /// </summary>
            public const string Control_LPMode = "Setting.Control.LPMode";

            /// <summary>
            /// 最近遥控距离增量
            /// </summary>
            public const string Control_DisDelta = "Setting.Control.DisDelta";

            /// <summary>
            /// 最近遥控时间增量
            /// </summary>
            public const string Control_TimeDelta = "Setting.Control.TimeDelta";

            /// <summary>
            /// 灯光颜色编辑器
            /// </summary>
            public const string Control_LightColor = "Setting.Control.LightColor";

            /// <summary>
            /// 是否打开电子围栏
            /// </summary>
            public const string Control_EnableEfence = "Setting.Control.EnableEfence";

            /// <summary>
            /// 是否打开偏航
            /// </summary>
            public const string Control_OpenYaw = "Setting.Control.OpenYaw";

            /// <summary>
            /// 显示原始数据
            /// </summary>
            public const string Control_ShowOriginal = "Setting.Control.ShowOriginal";

            /// <summary>
            /// 自动排序模式
            /// </summary>
            public const string Control_AutoSortType = "Setting.Control.AutoSortType";
            #endregion
        }

        /// <summary>
        /// 语言变体
        /// </summary>
        public static class Variant
        {
            /// <summary>
            /// 英语
            /// </summary>
            public const string English = "en-us";

            /// <summary>
            /// 简体中文
            /// </summary>
            public const string ChineseSimplified = "zh-cn";

            /// <summary>
            /// 繁体中文（台湾）
            /// </summary>
            public const string ChineseTraditional = "zh-tw";

            /// <summary>
            /// 日本語
            /// </summary>
            public const string Japanese = "ja";
        }
    }
}
