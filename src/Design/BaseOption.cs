/*
 * Describes hierarchy-panel items and the actions allowed on them: shapes, drones, shape points, a
 * drone's commands and packs, commands inside a pack, or nothing. Every option is immutable after
 * construction, and Clone builds a new instance from the same values. The two command options hold
 * ID arrays. Their constructors keep the caller's arrays as given, while Clone copies each array
 * with ToArray so the clone's arrays are separate from the original's.
 */
using System.Linq;

namespace SolraDor.Design
{
    #region BaseOption

    public abstract class BaseOption
    {
        public abstract BaseOption Clone();
    }

    #endregion

    #region NoneOption

    /// <summary>
    /// Carries no data; Clone returns a fresh empty instance.
    /// </summary>
    public sealed class NoneOption : BaseOption
    {
        public override BaseOption Clone()
        {
            return new NoneOption();
        }
    }

    #endregion

    #region ShapeOption

    /// <summary>
    /// The fields are readonly and exposed only through getters, so a ShapeOption never changes
    /// after construction. Duplicate and delete default to allowed.
    /// </summary>
    public sealed class ShapeOption : BaseOption
    {
        private readonly int _shapeID;
        private readonly bool _canDuplicate;
        private readonly bool _canDelete;

        public int ShapeID => _shapeID;
        public bool CanDuplicate => _canDuplicate;
        public bool CanDelete => _canDelete;

        public ShapeOption(int shapeID, bool canDuplicate = true, bool canDelete = true)
        {
            _shapeID = shapeID;
            _canDuplicate = canDuplicate;
            _canDelete = canDelete;
        }

        public override BaseOption Clone()
        {
            return new ShapeOption(_shapeID, _canDuplicate, _canDelete);
        }
    }

    #endregion

    #region DroneOption

    /// <summary>
    /// Same layout as ShapeOption but keyed by drone ID; duplicate and delete are allowed unless
    /// the caller passes false.
    /// </summary>
    public sealed class DroneOption : BaseOption
    {
        private readonly int _droneID;
        private readonly bool _canDuplicate;
        private readonly bool _canDelete;

        public int DroneID => _droneID;
        public bool CanDuplicate => _canDuplicate;
        public bool CanDelete => _canDelete;

        public DroneOption(int droneID, bool canDuplicate = true, bool canDelete = true)
        {
            _droneID = droneID;
            _canDuplicate = canDuplicate;
            _canDelete = canDelete;
        }

        public override BaseOption Clone()
        {
            return new DroneOption(_droneID, _canDuplicate, _canDelete);
        }
    }

    #endregion

    #region CmdAndPack

    #region CmdAndPackOption

    /// <summary>
    /// Options for the command-and-pack list of the drone given by OwnerDroneID. It holds pack IDs,
    /// command IDs and a third, sorted ID array. It also holds one flag per insertable command
    /// type, plus flags for packaging, unpacking, copying and deleting.
    /// </summary>
    public sealed class CmdAndPackOption : BaseOption
    {
        private readonly int _ownerDroneID;
        /// <summary>
        /// readonly fixes only the array references. The getters return these same arrays, so
        /// callers can still change their elements.
        /// </summary>
        private readonly string[] _packIDs;
        private readonly string[] _cmdIDs;
        private readonly string[] _sortedIDs;
        private readonly bool _canInsertMove3D;
        private readonly bool _canInsertAround;
        private readonly bool _canInsertAroundH;
        private readonly bool _canInsertAroundD;
        private readonly bool _canInsertBezierCurve;
        private readonly bool _canInsertCircle;
        private readonly bool _canInsertColor;
        private readonly bool _canPackage;
        private readonly bool _canUnpack;
        private readonly bool _canCopy;
        private readonly bool _canDelete;

        public int OwnerDroneID => _ownerDroneID;
        public string[] PackIDs => _packIDs;
        public string[] CmdIDs => _cmdIDs;
        public string[] SortedIDs => _sortedIDs;
        public bool CanInsertMove3D => _canInsertMove3D;
        public bool CanInsertAround => _canInsertAround;
        public bool CanInsertAroundH => _canInsertAroundH;
        public bool CanInsertAroundD => _canInsertAroundD;
        public bool CanInsertBezierCurve => _canInsertBezierCurve;
        public bool CanInsertCircle => _canInsertCircle;
        public bool CanInsertColor => _canInsertColor;
        public bool CanPackage => _canPackage;
        public bool CanUnpack => _canUnpack;
        public bool CanCopy => _canCopy;
        public bool CanDelete => _canDelete;

        /// <summary>
        /// Every flag is required, with no defaults. The arrays are stored without copying, so
        /// changes the caller makes to them afterwards show through the getters.
        /// </summary>
        public CmdAndPackOption(int ownerDroneID,
            string[] packIDs, string[] cmdIDs, string[] sortedIDs,
            bool canInsertMove3D, bool canInsertAround, bool canInsertAroundH,
            bool canInsertAroundD, bool canInsertBezierCurve, bool canInsertCircle,
            bool canInsertColor, bool canPackage, bool canUnpack, bool canCopy, bool canDelete)
        {
            _ownerDroneID = ownerDroneID;
            _packIDs = packIDs;
            _cmdIDs = cmdIDs;
            _sortedIDs = sortedIDs;
            _canInsertMove3D = canInsertMove3D;
            _canInsertAround = canInsertAround;
            _canInsertAroundH = canInsertAroundH;
            _canInsertAroundD = canInsertAroundD;
            _canInsertBezierCurve = canInsertBezierCurve;
            _canInsertCircle = canInsertCircle;
            _canInsertColor = canInsertColor;
            _canPackage = canPackage;
            _canUnpack = canUnpack;
            _canCopy = canCopy;
            _canDelete = canDelete;
        }

        /// <summary>
        /// ToArray throws if any of the three arrays is null, so an option built with a null array
        /// cannot be cloned. An empty array clones to an empty array.
        /// </summary>
        public override BaseOption Clone()
        {
            return new CmdAndPackOption(_ownerDroneID, _packIDs.ToArray(), _cmdIDs.ToArray(), _sortedIDs.ToArray(),
                _canInsertMove3D, _canInsertAround, _canInsertAroundH, _canInsertAroundD,
                _canInsertBezierCurve,
                _canInsertCircle, _canInsertColor, _canPackage, _canUnpack, _canCopy, _canDelete);
        }
    }

    #endregion

    #region CmdInPackOption

    /// <summary>
    /// Counterpart of CmdAndPackOption for commands inside one pack. It is owned by a pack ID
    /// string rather than a drone ID, holds command IDs and a sorted command ID array, and has no
    /// package or unpack flags.
    /// </summary>
    public sealed class CmdInPackOption : BaseOption
    {
        private readonly string _OwnerPackID;
        private readonly string[] _cmdIDs;
        private readonly string[] _sortedCmdIDs;
        private readonly bool _canInsertMove3D;
        private readonly bool _canInsertAround;
        private readonly bool _canInsertAroundH;
        private readonly bool _canInsertAroundD;
        private readonly bool _canInsertBezierCurve;
        private readonly bool _canInsertCircle;
        private readonly bool _canInsertColor;
        private readonly bool _canCopy;
        private readonly bool _canDelete;

        public string OwnerPackID => _OwnerPackID;
        public string[] CmdIDs => _cmdIDs;
        public string[] SortedCmdIDs => _sortedCmdIDs;
        public bool CanInsertMove3D => _canInsertMove3D;
        public bool CanInsertAround => _canInsertAround;
        public bool CanInsertAroundH => _canInsertAroundH;
        public bool CanInsertAroundD => _canInsertAroundD;
        public bool CanInsertBezierCurve => _canInsertBezierCurve;
        public bool CanInsertCircle => _canInsertCircle;
        public bool CanInsertColor => _canInsertColor;
        public bool CanCopy => _canCopy;
        public bool CanDelete => _canDelete;

        public CmdInPackOption(string ownerPackID,
            string[] cmdIDs, string[] sortedCmdIDs,
            bool canInsertMove3D, bool canInsertAround, bool canInsertAroundH,
            bool canInsertAroundD, bool canInsertBezierCurve, bool canInsertCircle,
            bool canInsertColor, bool canCopy, bool canDelete)
        {
            _OwnerPackID = ownerPackID;
            _cmdIDs = cmdIDs;
            _sortedCmdIDs = sortedCmdIDs;
            _canInsertMove3D = canInsertMove3D;
            _canInsertAround = canInsertAround;
            _canInsertAroundH = canInsertAroundH;
            _canInsertAroundD = canInsertAroundD;
            _canInsertBezierCurve = canInsertBezierCurve;
            _canInsertCircle = canInsertCircle;
            _canInsertColor = canInsertColor;
            _canCopy = canCopy;
            _canDelete = canDelete;
        }

        /// <summary>
        /// Copies both ID arrays with ToArray, so neither may be null; the owner pack ID string is
        /// passed through unchanged.
        /// </summary>
        public override BaseOption Clone()
        {
            return new CmdInPackOption(_OwnerPackID, _cmdIDs.ToArray(), _sortedCmdIDs.ToArray(),
                _canInsertMove3D, _canInsertAround, _canInsertAroundH, _canInsertAroundD, _canInsertBezierCurve,
                _canInsertCircle, _canInsertColor, _canCopy, _canDelete);
        }
    }

    #endregion

    #endregion

    /// <summary>
    /// Identifies a point by its own ID and by the ID of the shape that owns it. Unlike the other
    /// options, this class is not sealed.
    /// </summary>
    public class ShapePointOption : BaseOption
    {
        private readonly int _ownerShapeID;
        private readonly int _shapePointID;
        private readonly bool _canDuplicate;
        private readonly bool _canDelete;

        public int OwnerShapeID => _ownerShapeID;
        public int ShapePointID => _shapePointID;
        public bool CanDuplicate => _canDuplicate;
        public bool CanDelete => _canDelete;
        
        public ShapePointOption(int ownerShapeID, int shapePointID, bool canDuplicate = true, bool canDelete = true)
        {
            _ownerShapeID = ownerShapeID;
            _shapePointID = shapePointID;
            _canDuplicate = canDuplicate;
            _canDelete = canDelete;
        }

        public override BaseOption Clone()
        {
            return new ShapePointOption(_ownerShapeID, _shapePointID, _canDuplicate, _canDelete);
        }
    }
}
