/*
 * Holds entity group names and maps shapes and entity type ids to assets. GetAssetName reads the
 * entity data table row for an id and resolves its asset name through AssetUtility, and
 * GenerateSerialID hands out increasing ids.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public static class EntityUtility
    {
        /// <summary>
        /// 无人机实体组名
        /// </summary>
        public const string DRONE_GROUP_NAME = "Drone";
        /// <summary>
        /// 无人机实体组名（用于时间轴）
        /// </summary>
        public const string DRONE_TIME_GROUP_NAME = "DroneTime";

        /// <summary>
        /// 命令实体组名
        /// </summary>
        public const string COMMAND_GROUP_NAME = "Command";

        /// <summary>
        /// 无人机造型实体组名
        /// </summary>
        public const string SHAPE_GROUP_NAME = "Shape";

        /// <summary>
        /// 无人机预览实体组名
        /// </summary>
        public const string PREVIEW_DRONE_GROUP_NAME = "PreviewDrone";

        /// <summary>
        /// 造型节点组名
        /// </summary>
        public const string SHAPE_POINT_GROUP_NAME = "ShapePoint";

        /// <summary>
        /// Shared counter for GenerateSerialID; it starts at 0 and is never reset.
        /// </summary>
        private static int _serialId;
        public static string GetAssetName(int entityTypeId) => AssetUtility.GetEntityAsset(GameEntry
            .DataTableComponent
            .GetDataTable<DataRowEntity>()
            .GetDataRow(entityTypeId).AssetName);
        
        /// <summary>
        /// Gives a fixed id per shape, usable with GetAssetName; unlisted shapes throw.
        /// </summary>
        public static int GetEntityTypeID(ShapeType shapeType) => shapeType switch
        {
            ShapeType.Plane => 204,
            ShapeType.Box => 200,
            ShapeType.Cylinder => 202,
            ShapeType.Cone => 201,
            ShapeType.Frustum => 203,
            ShapeType.Sphere => 205,
            _ => throw new ArgumentOutOfRangeException(nameof(shapeType), shapeType, null)
        };
        
        /// <summary>
        /// Post-increment, so the first call returns 0 and the next returns 1.
        /// </summary>
        public static int GenerateSerialID() => _serialId++;
    }
}
