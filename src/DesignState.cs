using UnityEngine;
using System;

using GameFramework;
using GameFramework.DataTable;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.Localization;
using GameFramework.Procedure;
using UnityGameFramework.Runtime;




namespace SolraDor
{
    /// <summary>
    /// Describes one audio track in a plain Serializable class, not a protobuf contract, so it is
    /// never written inside the CaseContent message tree. It repeats the identity, timestamp,
    /// duration, size and type fields of AudioContent, but it has no relativePath or volume field.
    /// Code that needs those two values must therefore take them from an AudioContent, not from
    /// this record.
    /// </summary>
    [System.Serializable]
    public class AudioInfo
    {
        /// <summary>
        /// Display name of the track. Nothing here requires names to be unique, so two records can
        /// share a name while holding different audioID values.
        /// </summary>
        public string audioName;
        /// <summary>
        /// String key of the track, the same kind of value held in AudioContent.audioID and
        /// DesignCaseInfo.curAudioID. Matching records by this key, not by audioName, avoids
        /// confusing two tracks that happen to share a name.
        /// </summary>
        public string audioID;
        /// <summary>
        /// Carries the same flag as AudioContent.isOrigin, whose comment marks built-in music. A
        /// newly constructed record starts at false, so a built-in track must have this set
        /// explicitly.
        /// </summary>
        public bool isOrigin;
        /// <summary>
        /// Creation moment kept as a raw long tick count rather than a DateTime, matching
        /// AudioContent.createTimeTicks. The unit comes from whatever writes it. Ordering records
        /// by this value is only meaningful when every writer uses the same tick source.
        /// </summary>
        public long createTimeTicks;
        /// <summary>
        /// Last-change moment as a raw long tick count, paired with createTimeTicks. Nothing here
        /// enforces lastTimeTicks &gt;= createTimeTicks. A record that was never updated keeps the
        /// default 0, which sorts before every real timestamp.
        /// </summary>
        public long lastTimeTicks;

        /// <summary>
        /// Track duration as a float, mirroring AudioContent.time. The code gives no unit, so it
        /// must be read the same way wherever AudioContent.time is read.
        /// </summary>
        public float time;
        /// <summary>
        /// File size as a float, mirroring AudioContent.size, whose comment gives kilobytes.
        /// Fractions are allowed; for example, 3584.5 means 3584.5 KB, which is about 3.5 MB after
        /// dividing by 1024.
        /// </summary>
        public float size;
        /// <summary>
        /// Audio type as free-form text. No enum or check limits its values, so comparisons against
        /// it depend on the exact spelling stored.
        /// </summary>
        public string type;
    }


    /// <summary>
    /// 单个案例数据
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class CaseContent
    {
        /// <summary>
        /// 案例ID
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)] public string caseID;
        /// <summary>
        /// 案例名
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(2)] public string caseName;
        /// <summary>
        /// 阵列X大小
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(3)] public int gridX;
        /// <summary>
        /// 阵列Z大小
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public int gridZ;
        /// <summary>
        /// 应用程序版本
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5)] public string version;
        /// <summary>
        /// 无人机数组
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(6)] public ItemContent[] itemContents;
        /// <summary>
        /// 模型数据
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(7)] public ShapeContent shapeContent;
        /// <summary>
        /// 当前选择的音乐信息
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(8)] public AudioContent curAudioContent;
        /// <summary>
        /// 所有音频信息列表
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(9)] public AudioContent[] audioContents;
        /// <summary>
        /// 所有电子围栏信息
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(10)] public EfenceContent efenceContent;
    }


    /// <summary>
    /// 模型数据
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class ShapeContent
    {
        /// <summary>
        /// 是否显示
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)] public bool isShow;
        /// <summary>
        /// 文本模型数据列表
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(2)] public BaseShapeContent[] shapeContents;
        /// <summary>
        /// 特效模型数据列表
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(3)] public BaseSpecificShapeContent[] specificShapeContents;
    }


    /// <summary>
    /// 文本模型基础数据
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    [ProtoBuf.ProtoInclude(101, typeof(PlaneShapeContent))] // 平面
    [ProtoBuf.ProtoInclude(102, typeof(BoxShapeContent))] // 立方体
    [ProtoBuf.ProtoInclude(103, typeof(CylinderShapeContent))] // 圆柱
    [ProtoBuf.ProtoInclude(104, typeof(ConeShapeContent))] // 圆锥
    [ProtoBuf.ProtoInclude(105, typeof(FrustumShapeContent))] // 圆台
    [ProtoBuf.ProtoInclude(106, typeof(SphereShapeContent))] // 球体
    public class BaseShapeContent
    {
        /// <summary>
        /// 模型类型
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)] public ShapeType shapeType;
        /// <summary>
        /// 旋转基点类型
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(2)] public ShapePivot shapePivot;
        /// <summary>
        /// 坐标X
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(3)] public float posX;
        /// <summary>
        /// 坐标Y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public float posY;
        /// <summary>
        /// 坐标Z
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5)] public float posZ;
        /// <summary>
        /// 角度X
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(6)] public float angleX;
        /// <summary>
        /// 角度Y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(7)] public float angleY;
        /// <summary>
        /// 角度Z
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(8)] public float angleZ;
        /// <summary>
        /// 缩放大小X
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(9)] public float scaleX;
        /// <summary>
        /// 缩放大小Y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(10)] public float scaleY;
        /// <summary>
        /// 缩放大小Z
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(11)] public float scaleZ;
        /// <summary>
        /// 流水灯模式
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(12)] public Mode mode;
        /// <summary>
        /// 阵列间隔距离 默认1
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(13)] public int aisleNum;
        /// <summary>
        /// 是否显示
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(14)] public bool isShow;
        /// <summary>
        /// 透明度
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(21), System.ComponentModel.DefaultValue(100)] public int alpha = 100;
        /// <summary>
        /// 是否隐藏关键点
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(22)] public bool hideKeyPoint;
        /// <summary>
        /// 贴图数据
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(23)] public ShapeTextureContent shapeTextureContent = new ShapeTextureContent();
        /// <summary>
        /// 四个控制点
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(24)] public ShapePointContent[] shapePointContents;
        /// <summary>
        /// 是否锁定数据 灯光改变
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(25)] public bool isLocked;
    }
    /// <summary>
    /// 平面模型
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class PlaneShapeContent : BaseShapeContent
    {
        /// <summary>
        /// 平面边长x
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(15)] public float xSize;
        /// <summary>
        /// 平面边长z
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(16)] public float zSize;
        /// <summary>
        /// x方向灯珠数量
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(17)] public int lenNum;
        /// <summary>
        /// z方向灯珠数量
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(18)] public int widthNum;
    }
    /// <summary>
    /// 立方体模型
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class BoxShapeContent : BaseShapeContent
    {
        /// <summary>
        /// 立方体边长x
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(15)] public float xSize;
        /// <summary>
        /// 立方体边长y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(16)] public float ySize;
        /// <summary>
        /// 立方体边长z
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(17)] public float zSize;
        /// <summary>
        /// x方向灯珠数量
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(18)] public int lenNum;
        /// <summary>
        /// z方向灯珠数量
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(19)] public int widthNum;
        /// <summary>
        /// y方向灯珠数量
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(20)] public int heightNum;
    }
    /// <summary>
    /// 圆柱体模型
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class CylinderShapeContent : BaseShapeContent
    {
        /// <summary>
        /// 圆柱体高度
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(15)] public float height;
        /// <summary>
        /// 圆柱体半径
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(16)] public float radius;
        /// <summary>
        /// 横向灯珠数量
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(17)] public int arcNum;
        /// <summary>
        /// 纵向灯珠数量
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(18)] public int heightNum;
    }
    /// <summary>
    /// 圆锥体模型
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class ConeShapeContent : BaseShapeContent
    {
        /// <summary>
        /// 圆锥体高度
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(15)] public float height;
        /// <summary>
        /// 圆锥体半径
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(16)] public float radius;
        /// <summary>
        /// 横向灯珠数量
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(17)] public int arcNum;
        /// <summary>
        /// 纵向灯珠数量
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(18)] public int heightNum;
    }
    /// <summary>
    /// 圆台模型
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class FrustumShapeContent : BaseShapeContent
    {
        /// <summary>
        /// 圆台体高度
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(15)] public float height;
        /// <summary>
        /// 圆台上底半径
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(16)] public float topRadius;
        /// <summary>
        /// 圆台下底半径
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(17)] public float bottomRadius;
        /// <summary>
        /// 横向灯珠数量
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(18)] public int arcNum;
        /// <summary>
        /// 纵向灯珠数量
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(19)] public int heightNum;
    }
    /// <summary>
    /// 球体模型
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class SphereShapeContent : BaseShapeContent
    {
        /// <summary>
        /// 球体半径
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(15)] public float radius;
        /// <summary>
        /// 经线灯珠数量
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(16)] public int longitude;
        /// <summary>
        /// 纬线灯珠数量
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(17)] public int latitude;
    }
    /// <summary>
    /// 贴图信息
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class ShapeTextureContent
    {
        /// <summary>
        /// 贴图id
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)] public string textureID;
        /// <summary>
        /// 贴图x方向重复数
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(2), System.ComponentModel.DefaultValue(1f)] public float tilingX = 1;
        /// <summary>
        /// 贴图y方向重复数
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(3), System.ComponentModel.DefaultValue(1f)] public float tilingY = 1; 
        /// <summary>
        /// 贴图x方向偏移值
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public float offsetX;
        /// <summary>
        /// 贴图y方向偏移值
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5)] public float offsetY;
    }
    /// <summary>
    /// 控制点模型数据
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class ShapePointContent
    {
        /// <summary>
        /// 坐标X
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)] public float posX;
        /// <summary>
        /// 坐标Y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(2)] public float posY;
        /// <summary>
        /// 坐标Z
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(3)] public float posZ;
    }


    /// <summary>
    /// 特效模型基础数据
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    [ProtoBuf.ProtoInclude(101, typeof(CircleRingShapeContent))]
    public class BaseSpecificShapeContent
    {
        /// <summary>
        /// 特效模型类型
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)] public SpecificShapeType specificShapeType;
        /// <summary>
        /// 坐标X
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(2)] public float posX;
        /// <summary>
        /// 坐标Y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(3)] public float posY;
        /// <summary>
        /// 坐标Z
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public float posZ;
        /// <summary>
        /// 角度X
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5)] public float angleX;
        /// <summary>
        /// 角度Y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(6)] public float angleY;
        /// <summary>
        /// 角度Z
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(7)] public float angleZ;
        /// <summary>
        /// 缩放大小X
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(8)] public float scaleX;
        /// <summary>
        /// 缩放大小Y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(9)] public float scaleY;
        /// <summary>
        /// 缩放大小Z
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(10)] public float scaleZ;
        /// <summary>
        /// 是否显示
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(11)] public bool isShow;
        /// <summary>
        /// 透明度
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(12), System.ComponentModel.DefaultValue(100)] public int alpha = 100;
        /// <summary>
        /// 是否锁定数据 灯光改变
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(13)] public bool isLocked;
    }
    /// <summary>
    /// 圆环模型
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class CircleRingShapeContent : BaseSpecificShapeContent
    {
        /// <summary>
        /// 圆环高度
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(51)] public float height;
        /// <summary>
        /// 圆环内半径
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(52)] public float innerRadius;
        /// <summary>
        /// 圆环外半径
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(53)] public float outerRadius;
        /// <summary>
        /// 环向灯珠数量
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(54)] public int arcNum;
    }


    /// <summary>
    /// 单架无人机指令数据
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class ItemContent
    {
        /// <summary>
        /// 编号
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(2)] public int itemNumber;
        /// <summary>
        /// 初始x坐标
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(3)] public float x;
        /// <summary>
        /// 初始y坐标
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public float y;
        /// <summary>
        /// 初始z坐标
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5)] public float z;
        /// <summary>
        /// 指令集
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(6)] public BaseCmdContent[] cmdContents;
        /// <summary>
        /// 每个指令的分包名和包含指令索引
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(7)] public PackageContent[] packageContents;
    }


    /// <summary>
    /// 基础指令信息
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    [ProtoBuf.ProtoInclude(101, typeof(CalCmdContent))] // 计算指令
    [ProtoBuf.ProtoInclude(102, typeof(TakeOffCmdContent))] // 起飞指令
    [ProtoBuf.ProtoInclude(103, typeof(LandCmdContent))] // 降落指令
    [ProtoBuf.ProtoInclude(104, typeof(Move3DCmdContent))] // 三维移动指令
    [ProtoBuf.ProtoInclude(105, typeof(AroundCmdContent))] // 绕某水平点环绕指令
    [ProtoBuf.ProtoInclude(106, typeof(AroundHCmdContent))] // 绕某水平点高度升降环绕指令
    [ProtoBuf.ProtoInclude(107, typeof(IntDevCmdContent))] // 硬件设置类指令
    [ProtoBuf.ProtoInclude(108, typeof(AroundDCmdContent))] // 绕某点环绕指令
    [ProtoBuf.ProtoInclude(109, typeof(BezierCurveCmdContent))] // 贝塞尔曲线指令
    [ProtoBuf.ProtoInclude(110, typeof(RGBGradientContent))] // RGB颜色变化指令
    [ProtoBuf.ProtoInclude(111, typeof(HSVGradientContent))] // HSV颜色变化指令
    [ProtoBuf.ProtoInclude(112, typeof(CircleCmdContent))] // 绕某垂直轴环绕指令
    public class BaseCmdContent
    {
        /// <summary>
        /// 延迟时间
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)] public int delayTime;
        /// <summary>
        /// 指令类型
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(2)] public CmdType cmdType;
        /// <summary>
        /// 灯光指令集合
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(3)] public IntDevCmdContent[] intDevCmdContents;
        /// <summary>
        /// 颜色渐变指令集合
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public BaseCmdContent[] colorCmdContents;
    }
    /// <summary>
    /// 计算指令，计算无人机的移动路径
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class CalCmdContent : BaseCmdContent
    {
    }
    /// <summary>
    /// 起飞指令
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class TakeOffCmdContent : BaseCmdContent
    {
        /// <summary>
        /// 目标点高度
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public int targetHeight;
    }
    /// <summary>
    /// 降落指令
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class LandCmdContent : BaseCmdContent
    {
    }
    /// <summary>
    /// 三维移动指令
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class Move3DCmdContent : BaseCmdContent
    {
        /// <summary>
        /// 目标点坐标x
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public int targetX;
        /// <summary>
        /// 目标点坐标y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5)] public int targetY;
        /// <summary>
        /// 目标点坐标z
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(6)] public int targetZ;
        /// <summary>
        /// 是否锁定数据 灯光改变
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(7)] public bool isLocked;
    }
    /// <summary>
    /// 绕某水平点环绕指令
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class AroundCmdContent : BaseCmdContent
    {
        /// <summary>
        /// 环绕中心点坐标x
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public int pointX;
        /// <summary>
        /// 环绕中心点坐标y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5)] public int pointY;
        /// <summary>
        /// 环绕半圈的时间
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(6)] public int halfAroundTime;
        /// <summary>
        /// 环绕半圈的数量
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(7)] public int halfAroundNum;
        /// <summary>
        /// 是否顺时针
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(8)] public bool isClockwise;
        /// <summary>
        /// 是否锁定数据 灯光改变
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(9)] public bool isLocked;
    }
    /// <summary>
    /// 绕某水平点高度升降环绕指令
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class AroundHCmdContent : BaseCmdContent
    {
        /// <summary>
        /// 环绕中心点坐标x
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public int pointX;
        /// <summary>
        /// 环绕中心点坐标y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5)] public int pointY;
        /// <summary>
        /// 移动目标的Z坐标
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(6)] public int targetHeight;
        /// <summary>
        /// 是否顺时针
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(7)] public bool isClockwise;
        /// <summary>
        /// 是否锁定数据 灯光改变
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(8)] public bool isLocked;
    }
    /// <summary>
    /// 绕某水平点降低环绕指令
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class AroundDCmdContent : BaseCmdContent
    {
        /// <summary>
        /// 环绕中心点坐标x
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public int pointX;
        /// <summary>
        /// 环绕中心点坐标y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5)] public int pointY;
        /// <summary>
        /// 移动目标的Z坐标
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(6)] public int targetHeight;
        /// <summary>
        /// 是否顺时针
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(7)] public bool isClockwise;
        /// <summary>
        /// 旋转角度
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(8)] public int degree;
        /// <summary>
        /// 是否锁定数据 灯光改变
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(9)] public bool isLocked;
    }
    /// <summary>
    /// 贝塞尔曲线指令
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class BezierCurveCmdContent : BaseCmdContent
    {
        /// <summary>
        /// 目标点坐标x
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public int targetX;
        /// <summary>
        /// 目标点坐标y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5)] public int targetY;
        /// <summary>
        /// 目标点坐标z
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(6)] public int targetZ;
        /// <summary>
        /// 贝塞尔曲线类型
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(7)] public BezierCurveType bezierCurveType;
        /// <summary>
        /// 三阶贝塞尔曲线控制点1坐标x
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(8)] public int bezier3Point1X;
        /// <summary>
        /// 三阶贝塞尔曲线控制点1坐标y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(9)] public int bezier3Point1Y;
        /// <summary>
        /// 三阶贝塞尔曲线控制点1坐标z
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(10)] public int bezier3Point1Z;
        /// <summary>
        /// 四阶贝塞尔曲线控制点1坐标x
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(11)] public int bezier4Point1X;
        /// <summary>
        /// 四阶贝塞尔曲线控制点1坐标y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(12)] public int bezier4Point1Y;
        /// <summary>
        /// 四阶贝塞尔曲线控制点1坐标z
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(13)] public int bezier4Point1Z;
        /// <summary>
        /// 四阶贝塞尔曲线控制点2坐标x
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(14)] public int bezier4Point2X;
        /// <summary>
        /// 四阶贝塞尔曲线控制点2坐标y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(15)] public int bezier4Point2Y;
        /// <summary>
        /// 四阶贝塞尔曲线控制点2坐标z
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(16)] public int bezier4Point2Z;
        /// <summary>
        /// 两个控制点是否对称
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(17)] public bool isSymmetry;
        /// <summary>
        /// 是否锁定数据 灯光改变
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(18)] public bool isLocked;
    }
    /// <summary>
    /// 灯光渐变指令
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class IntDevCmdContent : BaseCmdContent
    {
        /// <summary>
        /// R值
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public byte r;
        /// <summary>
        /// G值
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5)] public byte g;
        /// <summary>
        /// B值
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(6)] public byte b;
    }
    /// <summary>
    /// RGB颜色渐变指令
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class RGBGradientContent : BaseCmdContent
    {
        /// <summary>
        /// R值
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public byte r;
        /// <summary>
        /// G值
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5)] public byte g;
        /// <summary>
        /// B值
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(6)] public byte b;
        /// <summary>
        /// 闪烁开关
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(7)] public bool flicker;
        /// <summary>
        /// 闪烁次数
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(8)] public int flickerCount;
    }
    /// <summary>
    /// HSV颜色渐变指令
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class HSVGradientContent : BaseCmdContent
    {
        /// <summary>
        /// H值
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public int h;
        /// <summary>
        /// S值
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5)] public int s;
        /// <summary>
        /// V值
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(6)] public int v;
        /// <summary>
        /// 闪烁开关
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(7)] public bool flicker;
        /// <summary>
        /// 闪烁次数
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(8)] public int flickerCount;
    }
    /// <summary>
    /// 绕某垂直轴环绕指令
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class CircleCmdContent : BaseCmdContent
    {
        /// <summary>
        /// 环绕圆心坐标x
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public int centerX;
        /// <summary>
        /// 环绕圆心坐标y
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5)] public int centerY;
        /// <summary>
        /// 环绕圆心坐标z
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(6)] public int centerZ;
        /// <summary>
        /// 环绕半圈的时间
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(7)] public int halfCircleTime;
        /// <summary>
        /// 环绕半圈的数量
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(8)] public int halfCircleNum;
        /// <summary>
        /// 圆周所在平面的倾角
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(9)] public float planeAngle;
        /// <summary>
        /// 是否顺时针
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(10)] public bool isClockwise;
        /// <summary>
        /// 是否锁定数据 灯光改变
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(11)] public bool isLocked;
    }

    /// <summary>
    /// 音频信息
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class AudioContent
    {
        /// <summary>
        /// 音频id
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)] public string audioID;
        /// <summary>
        /// 音频名称
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(2)] public string audioName;
        /// <summary>
        /// 音频存放的相对路径
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(3)] public string relativePath;
        /// <summary>
        /// 是否是内部音乐
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public bool isOrigin;
        /// <summary>
        /// 音量 0 -1
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5)] public float volume;
        /// <summary>
        /// 创建时间
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(6)] public long createTimeTicks;
        /// <summary>
        /// 最后修改时间
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(7)] public long lastTimeTicks;

        /// <summary>
        /// 持续时间
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(8)] public float time;
        /// <summary>
        /// 文件大小 以kb为单位
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(9)] public float size;
        /// <summary>
        /// 音频类型
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(10)] public string type;
    }
    /// <summary>
    /// 每个指令的分包名和包含指令索引
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class PackageContent
    {
        /// <summary>
        /// 分包名
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)] public string packageName;
        /// <summary>
        /// 该分包包含的所有指令index集合
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(2)] public int[] cmdIndexes;
    }
    /// <summary>
    /// 电子围栏信息, 这里x轴对应unity的Z轴, y对应unity的X轴
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class EfenceContent
    {
        /// <summary>
        /// Lower bound of the fence on its x axis, as a whole number. Together with maxX it gives
        /// the fence length: minX -50 and maxX 150 span 150 - (-50) = 200 units. Nothing here
        /// checks that minX &lt;= maxX.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)] public int minX;
        /// <summary>
        /// Upper bound on the x axis, paired with minX. A freshly constructed EfenceContent has all
        /// four bounds at 0, which is a zero-size area at the origin. CaseContent.efenceContent has
        /// no initializer, so a case saved without fence data loads with null there, not with an
        /// empty fence.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(2)] public int maxX;
        /// <summary>
        /// Lower bound on the y axis, also an int, so fractional coordinates cannot be stored. With
        /// maxY it gives the fence width: minY 0 and maxY 80 give a width of 80.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(3)] public int minY;
        /// <summary>
        /// Upper bound on the y axis, paired with minY. As with the x bounds, the ordering minY
        /// &lt;= maxY is not enforced by this class.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(4)] public int maxY;

        /// <summary>
        /// Returns a separate EfenceContent with the same four bounds. A caller can edit the copy,
        /// for example while adjusting the fence, and discard it without changing the original.
        /// Calling it through a null efenceContent throws NullReferenceException like any instance
        /// call.
        /// </summary>
        public EfenceContent Clone()
        {
            // MemberwiseClone makes a shallow copy and returns object, hence the cast. Shallow is
            // enough here because every field is an int value type, so original and copy share
            // nothing. A reference-type field added to this class would be shared by both objects
            // after Clone.
            return (EfenceContent)this.MemberwiseClone();
        }
    }




    /// <summary>
    /// 临时保存文件信息
    /// </summary>
    [Serializable]
    public class DesignCaseInfo
    {
        /// <summary>
        /// Case name for listing. It holds the same kind of value as CaseContent.caseName but is a
        /// separate field, so renaming a case changes this copy only if it is written here as well.
        /// </summary>
        public string caseName;
        /// <summary>
        /// String key of the case, the same kind of value as CaseContent.caseID. It is the field
        /// that ties this summary record to a full case, since names can repeat.
        /// </summary>
        public string caseID;
        /// <summary>
        /// Creation moment as a raw long tick count, like the other *TimeTicks fields in this
        /// namespace. It starts at 0 until set.
        /// </summary>
        public long createTimeTicks;
        /// <summary>
        /// Last-change moment as a raw long tick count. Sorting summaries by it orders cases by
        /// most recent edit only if every writer updates it on save with the same tick source.
        /// </summary>
        public long lastTimeTicks;
        /// <summary>
        /// Audio key for the case, the same kind of value as AudioContent.audioID. Nothing in this
        /// class links it to an AudioContent entry. A null or unmatched value simply finds no track
        /// when looked up.
        /// </summary>
        public string curAudioID;
    }
}
