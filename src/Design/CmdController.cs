using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameFramework;
using SolraDor;
using SyriLia.Common;
using SyriLia.UnityTasks;
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// A plain class, not a component: ProcedureDesign drives it, and it does all scene work
    /// through the GameEntry components cached in the constructor, so it must be constructed after
    /// those components exist.
    /// </summary>
    public class CmdController
    {
        /// <summary>
        /// The owning procedure; only its UIController is used, to push command data, pack data,
        /// lock state and selection to the editor panels after each model change.
        /// </summary>
        private readonly ProcedureDesign _procedureDesign;
        
        /// <summary>
        /// Source of the editable limits (MinTime, MaxTime, MinCalTime, MaxCalTime,
        /// MinHalfAroundNum, MaxHalfAroundNum) read by the GetRangeOf methods.
        /// </summary>
        private readonly ConstantComponent _constantComponent;
        /// <summary>
        /// Draws the move gizmo for a selected command or Bezier handle; the SetGLAxis overloads
        /// pick the axes it shows.
        /// </summary>
        private readonly GLAxisComponent _glAxisComponent;
        /// <summary>
        /// Owns the scene items that stand for commands, keyed by the same id strings as _cmdDic;
        /// every position, colour, visibility, selection, load and unload change is forwarded here.
        /// </summary>
        private readonly CmdItemComponent _cmdItemComponent;
        
        /// <summary>
        /// Every live command, movement or colour, keyed by id. Each removal path deletes from here
        /// as well as from the drone's chains, so a later lookup by id never finds a command that
        /// is no longer on a chain. Indexer writes overwrite any entry that already has the same
        /// id.
        /// </summary>
        private readonly Dictionary<string, BaseCmd> _cmdDic;
        /// <summary>
        /// Packs by id. Every pack is also held in its drone's droneToPackList, and adding or
        /// removing a pack updates both places together.
        /// </summary>
        private readonly Dictionary<string, Pack> _packDic;
        /// <summary>
        /// Per drone: ordinaryCmdLinkedList holds the movement commands in play order, each
        /// starting at the previous one's EndTime and EndVector3; colorCmdLinkedList holds all of
        /// that drone's colour commands in the order met by walking the movement chain and each
        /// ColorCmdList in turn; droneToPackList holds that drone's packs. Methods such as
        /// GetTotalTime, SetDronePosition and the removal helpers read First, Last or Previous
        /// without null checks, so they expect a non-empty chain and, when removing, a predecessor.
        /// </summary>
        private readonly Dictionary<int, (LinkedList<OrdinaryCmd> ordinaryCmdLinkedList, LinkedList<BaseCmd> colorCmdLinkedList, List<Pack> droneToPackList)> _droneToCmdDic;
        
        /// <summary>
        /// Only caches component references and creates empty maps; drones are added later through
        /// the LoadCmdItemsCor overloads.
        /// </summary>
        public CmdController(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            _constantComponent = GameEntry.ConstantComponent;
            _glAxisComponent = GameEntry.GLAxisComponent;
            _cmdItemComponent = GameEntry.CmdItemComponent;
            
            _cmdDic = new Dictionary<string, BaseCmd>();
            _packDic = new Dictionary<string, Pack>();
            _droneToCmdDic = new Dictionary<int, (LinkedList<OrdinaryCmd> ordinaryCmdLinkedList, LinkedList<BaseCmd> colorCmdLinkedList, List<Pack> droneToPackList)>();
        }

        #region 内部方法

        /// <summary>
        /// Returns the movement command active at time: the first node whose EndTime is strictly
        /// greater than time, or the last node once time reaches the end of the chain. Example with
        /// EndTimes 10, 25 and 40: time 24 gives the second node, time 25 gives the third because
        /// 25 &lt; 25 fails, and time 99 gives the third through the fallback. An empty chain
        /// yields null.
        /// </summary>
        private static LinkedListNode<OrdinaryCmd> GetLinkedListNode(LinkedList<OrdinaryCmd> ordinaryCmdLinkedList,
            int time)
        {
            for (var node = ordinaryCmdLinkedList.First; node != null; node = node.Next)
            {
                if (time < node.Value.EndTime)
                {
                    return node;
                }
            }

            return ordinaryCmdLinkedList.Last;
        }

        /// <summary>
        /// Returns the first and last node of a window around the command active at time, reaching
        /// up to preCmdCount commands back and nextCmdCount commands forward and stopping at the
        /// ends of the chain. Example: five commands, active index 2, preCmdCount 1 and
        /// nextCmdCount 5 give indices 1 to 4. GetPathData walks from firstNode to lastNode
        /// inclusive. The chain must not be empty, because the walks dereference the active node.
        /// </summary>
        private static (LinkedListNode<OrdinaryCmd> firstNode, LinkedListNode<OrdinaryCmd> lastNode) GetCmdNodes(
            LinkedList<OrdinaryCmd> ordinaryCmdLinkedList, int time, int preCmdCount, int nextCmdCount)
        {
            var tarLinkedListNode = GetLinkedListNode(ordinaryCmdLinkedList, time);
            // -1 is turned into int.MaxValue so that the walk stops only at the end of the chain.
            if (preCmdCount == -1)
            {
                preCmdCount = int.MaxValue;
            }

            if (nextCmdCount == -1)
            {
                nextCmdCount = int.MaxValue;
            }

            var firstCmdNode = tarLinkedListNode;
            // An empty-bodied loop: all the work is in the step clause, which moves one node and
            // spends one unit of the count.
            for (; firstCmdNode.Previous != null && preCmdCount > 0; firstCmdNode = firstCmdNode.Previous, preCmdCount--) ;

            var lastCmdNode = tarLinkedListNode;
            for (; lastCmdNode.Next != null && nextCmdCount > 0; lastCmdNode = lastCmdNode.Next, nextCmdCount--) ;

            return (firstCmdNode, lastCmdNode);
        }

        /// <summary>
        /// Shows or hides a movement command's item together with the items of all its colour
        /// commands, so that in SetCmdEntityActive a command and its lights always share
        /// visibility.
        /// </summary>
        private void SetSelfActive(OrdinaryCmd ordinaryCmd, bool isActive)
        {
            var cmdID = ordinaryCmd.CmdID;
            _cmdItemComponent.SetSelfActive(cmdID, isActive);
            ordinaryCmd.ColorCmdList?.ForEach(colorCmd => { _cmdItemComponent.SetSelfActive(colorCmd.CmdID, isActive); });
        }

        /// <summary>
        /// Appends one movement command's preview geometry to pathData: polyline points along its
        /// path, and labels that pair a world position with the length shown there. Straight
        /// commands add their start and end points, so the join between two consecutive commands
        /// appears twice. Arcs are sampled by angle, and Bezier curves use BezierUtility's samples.
        /// Cal and the colour types add nothing. A CmdType whose command object has an unexpected
        /// class, or an unlisted CmdType, throws ArgumentOutOfRangeException.
        /// </summary>
        private static void ApplyToPathData(OrdinaryCmd ordinaryCmd,
            ref DesignPathComponent.PathData pathData)
        {
            switch (ordinaryCmd.CmdData.CmdType)
            {
                case CmdType.TakeOff:
                case CmdType.Land:
                case CmdType.Move3D:
                    var startPos = ordinaryCmd.StartVector3;
                    var endPos = ordinaryCmd.EndVector3;
                    pathData.points.Add(startPos);
                    pathData.points.Add(endPos);
                    // A straight segment gets one label at its midpoint carrying the straight-line
                    // length.
                    var labelVector3 = (startPos + endPos) * 0.5f;
                    var distance = Vector3.Distance(startPos, endPos);
                    pathData.labels.Add(Tuple.Create(labelVector3, distance));
                    break;
                case CmdType.Around:
                    if (ordinaryCmd is AroundCmd aroundCmd)
                    {
                        var aroundCmdStartPos = aroundCmd.StartVector3;
                        var point = aroundCmd.Point;
                        // One sample per 5 degrees, truncated toward zero: TotalAngle 360 gives 72
                        // samples, and -180 gives 36 because the absolute value is used.
                        var arcCount = (int)Mathf.Abs(aroundCmd.TotalAngle) / 5;
                        for (var i = 0; i < arcCount; i++)
                        {
                            // Dividing by arcCount - 1 puts sample 0 at angle 0 and the last
                            // sample at the full TotalAngle; 72 samples over 360 degrees step by
                            // 360/71, about 5.07 degrees. Rotation is about the world up axis
                            // through Point.
                            var angle = aroundCmd.TotalAngle * i * 1f / (arcCount - 1);
                            pathData.points.Add(OrdinaryCmd.RotateAround(aroundCmdStartPos, point, Vector3.up, angle));
                        }

                        // The label length is pi times the radius, which is half a circumference:
                        // a radius of 10 gives about 31.4, one value per half-turn.
                        var distanceC = Mathf.PI * Vector3.Distance(aroundCmdStartPos, point);
                        var data = aroundCmd.AroundCmdData;
                        // Two or more half-turns cover both sides, so labels go at +90 and -90
                        // degrees from the start. A single half-turn gets one label on the side it
                        // passes through, +90 when IsClockwise and -90 otherwise. Zero half-turns
                        // get no label.
                        if (data.HalfAroundNum >= 2)
                        {
                            var start1 = OrdinaryCmd.RotateAround(aroundCmdStartPos, point, Vector3.up, 90);
                            var start2 = OrdinaryCmd.RotateAround(aroundCmdStartPos, point, Vector3.up, -90);

                            pathData.labels.Add(Tuple.Create(start1, distanceC));
                            pathData.labels.Add(Tuple.Create(start2, distanceC));
                        }
                        else if (data.HalfAroundNum == 1)
                        {
                            var start3 = OrdinaryCmd.RotateAround(aroundCmdStartPos, point, Vector3.up,
                                90 * (data.IsClockwise ? 1 : -1));
                            pathData.labels.Add(Tuple.Create(start3, distanceC));
                        }

                        break;
                    }

                    // Reached only when CmdType says Around but the object is not an AroundCmd.
                    throw new ArgumentOutOfRangeException();
                case CmdType.AroundH:
                    if (ordinaryCmd is AroundHCmd aroundHCmd)
                    {
                        var aroundCmdStartPos = aroundHCmd.StartVector3;
                        var point = aroundHCmd.Point;
                        // Uses the same 5-degree sampling as Around, but each sample's height is
                        // then replaced by a linear climb from the start height.
                        var arcCount = (int)Mathf.Abs(aroundHCmd.TotalAngle) / 5;
                        for (var i = 0; i < arcCount; i++)
                        {
                            var t = i * 1f / (arcCount - 1);
                            var heightOffset =
                                OrdinaryCmd.RotateAround(aroundCmdStartPos, point, Vector3.up, aroundHCmd.TotalAngle * t);
                            // t runs from 0 to 1 across the samples, so the height goes from
                            // StartVector3.y to StartVector3.y + TotalHeight.
                            heightOffset.y = aroundHCmd.TotalHeight * t + aroundHCmd.StartVector3.y;
                            pathData.points.Add(heightOffset);
                        }

                        var distanceC = Mathf.PI * Vector3.Distance(aroundCmdStartPos, point);
                        // The label length treats the half-circle length and the total climb as
                        // the two legs of a right triangle: radius 10 and TotalHeight 20 give
                        // sqrt(31.42^2 + 20^2), about 37.2.
                        var sqrtDistance = Mathf.Sqrt(distanceC * distanceC + aroundHCmd.TotalHeight * aroundHCmd.TotalHeight);

                        var data = aroundHCmd.AroundHCmdData;
                        // Only one label, placed a quarter-turn from the start on the side given
                        // by IsClockwise and lifted to half of the total climb.
                        var start3 = OrdinaryCmd.RotateAround(aroundCmdStartPos, point, Vector3.up,
                            90f * (data.IsClockwise ? 1 : -1));
                        start3.y = aroundHCmd.TotalHeight * .5f + aroundCmdStartPos.y;
                        pathData.labels.Add(Tuple.Create(start3, sqrtDistance));
                        break;
                    }

                    throw new ArgumentOutOfRangeException();
                case CmdType.AroundD:
                    if (ordinaryCmd is AroundDCmd aroundDCmd)
                    {
                        var aroundCmdStartPos = aroundDCmd.StartVector3;
                        var point = aroundDCmd.Point;
                        // Sampled every 2 degrees instead of 5, so a 90-degree turn gets 45
                        // points.
                        var arcCount = (int)Mathf.Abs(aroundDCmd.TotalAngle) / 2;
                        for (var i = 0; i < arcCount; i++)
                        {
                            var t = i * 1f / (arcCount - 1);
                            var heightOffset =
                                OrdinaryCmd.RotateAround(aroundCmdStartPos, point, Vector3.up, aroundDCmd.TotalAngle * t);
                            heightOffset.y = aroundDCmd.TotalHeight * t + aroundDCmd.StartVector3.y;
                            pathData.points.Add(heightOffset);
                        }

                        var degree = aroundDCmd.AroundDCmdData.Degree;
                        // The arc length for Degree degrees is pi * r * Degree / 180: radius 10
                        // and Degree 90 give about 15.7. It is then combined with TotalHeight in
                        // the same way as for AroundH.
                        var distanceC = Mathf.PI * Vector3.Distance(aroundCmdStartPos, point) * degree / 180;
                        var sqrtDistance = Mathf.Sqrt(distanceC * distanceC + aroundDCmd.TotalHeight * aroundDCmd.TotalHeight);

                        var data = aroundDCmd.AroundDCmdData;
                        // The label sits at half of TotalAngle, signed by IsClockwise, and at half
                        // the climb.
                        var start3 = OrdinaryCmd.RotateAround(aroundCmdStartPos, point, Vector3.up,
                            aroundDCmd.TotalAngle / 2f * (data.IsClockwise ? 1 : -1));
                        start3.y = aroundDCmd.TotalHeight * .5f + aroundCmdStartPos.y;

                        pathData.labels.Add(Tuple.Create(start3, sqrtDistance));
                        break;
                    }

                    throw new ArgumentOutOfRangeException();
                case CmdType.BezierCurve:
                    if (ordinaryCmd is BezierCurveCmd bezierCurveCmd)
                    {
                        var start = bezierCurveCmd.StartVector3;
                        var bezier3Point1 = bezierCurveCmd.Bezier3Point1;
                        var bezier4Point1 = bezierCurveCmd.Bezier4Point1;
                        var bezier4Point2 = bezierCurveCmd.Bezier4Point2;
                        var end = bezierCurveCmd.EndVector3;
                        // Bezier3 uses one control point and Bezier4 uses two; the utility returns
                        // the sampled points and the curve length used for the label.
                        var (points, bezierDistance) = bezierCurveCmd.BezierCurveType switch
                        {
                            BezierCurveType.Bezier3 => BezierUtility.GetBezier3Data(start, bezier3Point1, end),
                            BezierCurveType.Bezier4 => BezierUtility.GetBezier4Data(start, bezier4Point1, bezier4Point2,
                                end),
                            _ => throw new ArgumentOutOfRangeException()
                        };
                        pathData.points.AddRange(points);
                        // The label sits on the middle sample: with 21 samples that is index 10.
                        pathData.labels.Add(Tuple.Create(points[points.Length / 2], bezierDistance));
                        break;
                    }

                    throw new ArgumentOutOfRangeException();
                case CmdType.Circle:
                    if (ordinaryCmd is CircleCmd circleCmd)
                    {
                        var circleCmdStartPos = circleCmd.StartVector3;
                        var center = circleCmd.Center;
                        var totalAngle = circleCmd.TotalAngle;
                        var arcCount = (int)Mathf.Abs(totalAngle) / 5;
                        // Circle turns about a normal derived from the centre, the start and
                        // PlaneAngle instead of world up, so the same 5-degree sampling and
                        // half-circle labels as Around lie in a tilted plane.
                        var normal = BezierUtility.GetCircleNormal(center, circleCmdStartPos, circleCmd.CircleCmdData.PlaneAngle);

                        for (var i = 0; i < arcCount; i++)
                        {
                            var angle = totalAngle * i * 1f / (arcCount - 1);
                            pathData.points.Add(
                                OrdinaryCmd.RotateAround(circleCmdStartPos, center, normal, angle));
                        }

                        var distanceC = Mathf.PI * Vector3.Distance(circleCmdStartPos, center);
                        var data = circleCmd.CircleCmdData;
                        if (data.HalfCircleNum >= 2)
                        {
                            var start1 = OrdinaryCmd.RotateAround(circleCmdStartPos, center, normal, 90);
                            var start2 = OrdinaryCmd.RotateAround(circleCmdStartPos, center, normal, -90);

                            pathData.labels.Add(Tuple.Create(start1, distanceC));
                            pathData.labels.Add(Tuple.Create(start2, distanceC));
                        }
                        else if (data.HalfCircleNum == 1)
                        {
                            var start3 = OrdinaryCmd.RotateAround(circleCmdStartPos, center, normal,
                                90 * (data.IsClockwise ? 1 : -1));
                            pathData.labels.Add(Tuple.Create(start3, distanceC));
                        }

                        break;
                    }

                    throw new ArgumentOutOfRangeException();
                // Cal and the colour types do not move the drone and contribute no path.
                case CmdType.Cal:
                case CmdType.RGBGradient:
                case CmdType.HSVGradient:
                case CmdType.IntDev:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Checks that the colour ids in cmdIDList form one unbroken run in the drone's colour
        /// chain, and returns them in chain order. Matched ids are removed from cmdIDList. find
        /// turns on at the first match, finish turns on at the first unmatched command after that,
        /// and any match after finish returns false. The final test returns false whenever more
        /// than one id was collected, so only a single colour command passes as a colour-only
        /// selection. GetSortedIDs uses sortedIDList even when this returns false.
        /// </summary>
        private bool TryGetColorSortedIDs(int ownerDroneID, List<string> cmdIDList, out List<string> sortedIDList)
        {
            sortedIDList = new List<string>();
            // Only the colour chain is walked; any movement ids in cmdIDList are never matched
            // here.
            var (_, cmdLinkedList, _) = _droneToCmdDic[ownerDroneID];
            var find = false;
            var finish = false;
            foreach (var cmd in cmdLinkedList)
            {
                var cmdID = cmd.CmdID;
                if (cmdIDList.Contains(cmdID))
                {
                    cmdIDList.Remove(cmdID);
                    sortedIDList.Add(cmdID);
                    find = true;
                    if (!finish)
                    {
                        continue;
                    }

                    return false;
                }

                if (find && !finish)
                {
                    finish = true;
                }
            }

            if (sortedIDList.Count > 1)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Turns a selection of packs and commands on one drone into the order in which they appear
        /// on the movement chain; a pack shows up once, as its pack id, at the place of its first
        /// command. Each movement command is matched by its own id first and otherwise by its
        /// OwnerPackID. The matches must form one contiguous run: after the first gap (finish), any
        /// further match returns false. Example: for the chain A, then B and C in pack P, then D,
        /// selecting P and D gives [P, D], while selecting A and D fails because B breaks the run.
        /// </summary>
        private bool TryGetSortedIDs(int ownerDroneID, List<string> packIDList, List<string> cmdIDList, out List<string> sortedIDList)
        {
            sortedIDList = new List<string>();
            var (cmdLinkedList, colorCmdLinkedList, droneToPackList) = _droneToCmdDic[ownerDroneID];
            var find = false;
            var finish = false;
            var containStatic = false;
            foreach (var cmd in cmdLinkedList)
            {
                var cmdID = cmd.CmdID;
                var ownerPackID = cmd.OwnerPackID;
                if (cmdIDList.Contains(cmdID))
                {
                    // A static command type may only be the sole entry; the check after the loop
                    // enforces this.
                    if (GameUtility.IsStaticCmd(cmd.CmdData.CmdType))
                    {
                        containStatic = true;
                    }
                    
                    // Matched ids are removed here, so what is left in cmdIDList afterwards is the
                    // ids not found on the movement chain.
                    cmdIDList.Remove(cmdID);
                    sortedIDList.Add(cmdID);

                    find = true;
                    if (!finish)
                    {
                        continue;
                    }

                    return false;
                }
                
                if (packIDList.Contains(ownerPackID))
                {
                    // A pack spans several commands but must appear in the result only once.
                    if (!sortedIDList.Contains(ownerPackID))
                    {
                        sortedIDList.Add(ownerPackID);
                    }
                    
                    find = true;
                    if (!finish)
                    {
                        continue;
                    }

                    return false;
                }
                
                if (find && !finish)
                {
                    finish = true;
                }
            }

            // A static command is accepted only when it is the sole entry; with any other command
            // or pack selected alongside it, the selection is rejected.
            if (sortedIDList.Count > 1 && containStatic)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Returns true when any leftover IntDev, RGBGradient or HSVGradient id belongs to a
        /// movement command whose own id is not in sortedIDList, meaning the colour selection
        /// reaches outside the selected run. The parent is checked only by its command id, so a
        /// parent that sortedIDList represents by its pack id does not count as present. Ids
        /// missing from _cmdDic and commands of other types are skipped.
        /// </summary>
        private bool ContainsExtraColorCmd(List<string> cmdIDList, List<string> sortedIDList)
        {
            foreach (var cmdID in cmdIDList)
            {
                if (_cmdDic.TryGetValue(cmdID, out var baseCmd))
                {
                    switch (baseCmd)
                    {
                        case IntDevCmd intDevCmd:
                        {
                            if (!sortedIDList.Contains(intDevCmd.ParentCmd.CmdID))
                            {
                                return true;
                            }

                            break;
                        }
                        case RGBGradientCmd rgbGradientCmd:
                        {
                            if (!sortedIDList.Contains(rgbGradientCmd.ParentCmd.CmdID))
                            {
                                return true;
                            }

                            break;
                        }
                        case HSVGradientCmd hsvGradientCmd:
                        {
                            if (!sortedIDList.Contains(hsvGradientCmd.ParentCmd.CmdID))
                            {
                                return true;
                            }

                            break;
                        }
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Rebuilds one drone from copied data, keeping the ids stored in the copies. Commands and
        /// packs are read in order, and each movement command starts at the previous one's end time
        /// and end position, beginning at time 0 and the drone's originalPos. Returns every created
        /// command as (id, entity position, data), each movement command followed by its colour
        /// commands; this is the list handed to the item component for loading.
        /// </summary>
        private List<(string cmdID, Vector3 cmdPos, BaseCmdData cmdData)> Generate(DroneCopied droneCopied)
        {
            var droneData = droneCopied.DroneData;
            var ownerDroneID = droneData.droneID;
            var startPos = droneData.originalPos;
            
            var cmdLinkedList = new LinkedList<OrdinaryCmd>();
            var colorCmdLinkedList = new LinkedList<BaseCmd>();
            var droneToPackList = new List<Pack>();
            var cmdItemList = new List<(string cmdID, Vector3 cmdPos, BaseCmdData cmdData)>();
            
            // preEndTime and preEndPos carry the chain forward from one command to the next.
            var preEndTime = 0;
            var preEndPos = startPos;
            foreach (var baseCopied in droneCopied.CmdAndPackCopiedList)
            {
                if (baseCopied is OrdinaryCmdCopied ordinaryCmdCopied)
                {
                    var ordinaryCmdID = ordinaryCmdCopied.OrdinaryCmdTuple.Item1;
                    var ordinaryCmd = CopiedUtility.GenerateOrdinaryCmd(ownerDroneID, preEndTime, preEndPos, ordinaryCmdCopied);
                    // preEndTime is briefly set to this command's StartTime so that the colour
                    // commands created below start together with their parent; it moves on to
                    // EndTime after them.
                    preEndTime = ordinaryCmd.StartTime;
                    preEndPos = ordinaryCmd.EndVector3;
                    cmdLinkedList.AddLast(ordinaryCmd);
                    // Index assignment: an id already in _cmdDic is overwritten, not rejected.
                    _cmdDic[ordinaryCmdID] = ordinaryCmd;
                    cmdItemList.Add((ordinaryCmdID, ordinaryCmd.CmdEntityPos, ordinaryCmd.CmdData));

                    var colorCmdTupleList = ordinaryCmdCopied.ColorCmdTupleList;
                    if (colorCmdTupleList != null)
                    {
                        var colorCmdList = new List<BaseCmd>();
                        foreach (var (colorCmdID, colorCmdData) in colorCmdTupleList)
                        {
                            var colorCmd =
                                CommandUtility.NewColorCmd(ownerDroneID, colorCmdID, preEndTime, colorCmdData, ordinaryCmd);
                            colorCmdLinkedList.AddLast(colorCmd);
                            _cmdDic[colorCmdID] = colorCmd;
                            colorCmdList.Add(colorCmd);
                            cmdItemList.Add((colorCmdID, colorCmd.CmdEntityPos, colorCmd.CmdData));
                        }

                        // ColorCmdList is set only when the copy has colour data, so it can stay
                        // null here; code that reads it uses ?. or a null check.
                        ordinaryCmd.ColorCmdList = colorCmdList;
                    }
                    
                    preEndTime = ordinaryCmd.EndTime;
                }
                else if (baseCopied is PackCopied packCopied)
                {
                    // A pack's commands go onto the same movement chain, in order, right after
                    // whatever came before, and are tagged with the pack id; the pack keeps their
                    // ids in that same order.
                    var packTuple = packCopied.PackTuple;
                    var packID = packTuple.Item1;
                    var packData = packTuple.Item2;
                    var ordinaryCmdIDList = new List<string>();
                    foreach (var packOrdinaryCmdCopied in packCopied.OrdinaryCmdCopiedList)
                    {
                        var ordinaryCmdID = packOrdinaryCmdCopied.OrdinaryCmdTuple.Item1;
                        ordinaryCmdIDList.Add(ordinaryCmdID);
                        
                        var ordinaryCmd = CopiedUtility.GenerateOrdinaryCmd(ownerDroneID, preEndTime, preEndPos,
                            packOrdinaryCmdCopied);
                        ordinaryCmd.OwnerPackID = packID;
                        preEndTime = ordinaryCmd.StartTime;
                        preEndPos = ordinaryCmd.EndVector3;
                        cmdLinkedList.AddLast(ordinaryCmd);
                        _cmdDic[ordinaryCmdID] = ordinaryCmd;
                        cmdItemList.Add((ordinaryCmdID, ordinaryCmd.CmdEntityPos, ordinaryCmd.CmdData));
                        var colorCmdTupleList = packOrdinaryCmdCopied.ColorCmdTupleList;
                        if (colorCmdTupleList != null)
                        {
                            var colorCmdList = new List<BaseCmd>();
                            foreach (var (colorCmdID, colorCmdData) in colorCmdTupleList)
                            {
                                var colorCmd =
                                    CommandUtility.NewColorCmd(ownerDroneID, colorCmdID, preEndTime, colorCmdData, ordinaryCmd);
                                // Colour commands inside a pack carry the pack id too; selection
                                // and the UI use it to send them to the pack row.
                                colorCmd.OwnerPackID = packID;
                                colorCmdLinkedList.AddLast(colorCmd);
                                _cmdDic[colorCmdID] = colorCmd;
                                colorCmdList.Add(colorCmd);
                                cmdItemList.Add((colorCmdID, colorCmd.CmdEntityPos, colorCmd.CmdData));
                            }

                            ordinaryCmd.ColorCmdList = colorCmdList;
                        }
                        
                        preEndTime = ordinaryCmd.EndTime;
                    }

                    var newPack = new Pack(packID, packData, ownerDroneID, ordinaryCmdIDList.ToArray());
                    _packDic[packID] = newPack;
                    droneToPackList.Add(newPack);
                }
            }

            // Replaces any tuple stored earlier for this drone id.
            _droneToCmdDic[ownerDroneID] = (cmdLinkedList, colorCmdLinkedList, droneToPackList);

            return cmdItemList;
        }

        /// <summary>
        /// Builds one drone from file content with fresh GUID ids, starting at time 0 at the item's
        /// x, y and z. Movement commands are created in cmdContents order, with colour commands
        /// extracted from each content. Packs are built afterwards because packageContents refers
        /// to commands by their index in cmdContents, not by id. Returns the items to load in the
        /// same layout as the other Generate.
        /// </summary>
        private List<(string cmdID, Vector3 cmdPos, BaseCmdData cmdData)> Generate(int newDroneID, ItemContent itemContent)
        {
            var cmdLinkedList = new LinkedList<OrdinaryCmd>();
            var colorCmdLinkedList = new LinkedList<BaseCmd>();
            var cmdItemList = new List<(string cmdID, Vector3 cmdPos, BaseCmdData cmdData)>();

            // Maps a cmdContents index to the id created for it, so that package indexes can be
            // resolved once all commands exist.
            var indexToCmdIDDic = new Dictionary<int, string>();
            var preEndTime = 0;
            var preEndPos = new Vector3(itemContent.x, itemContent.y, itemContent.z);
            var cmdContents = itemContent.cmdContents;
            for (var index = 0; index < itemContent.cmdContents.Length; index++)
            {
                var cmdContent = cmdContents[index];
                var ordinaryCmdID = NewCmdID();
                var ordinaryCmd =
                    CmdDataUtility.GenerateOrdinaryCmd(newDroneID, ordinaryCmdID, preEndTime, preEndPos, cmdContent);
                // Same StartTime step as in the copied overload: colour commands take their
                // parent's start time, and preEndTime moves on to EndTime at the end of the loop
                // body.
                preEndTime = ordinaryCmd.StartTime;
                preEndPos = ordinaryCmd.EndVector3;
                cmdLinkedList.AddLast(ordinaryCmd);
                _cmdDic[ordinaryCmdID] = ordinaryCmd;
                cmdItemList.Add((ordinaryCmdID, ordinaryCmd.CmdEntityPos, ordinaryCmd.CmdData));
                indexToCmdIDDic[index] = ordinaryCmdID;
                
                // null means the command has no colour commands, and its ColorCmdList stays unset.
                var colorCmdContents = CommandUtility.GetColorCmdContents(cmdContent);
                if (colorCmdContents != null)
                {
                    var colorCmdList = new List<BaseCmd>();
                    foreach (var colorCmdContent in colorCmdContents)
                    {
                        var colorCmdID = NewCmdID();
                        var colorCmd =
                            CmdDataUtility.GenerateColorCmd(newDroneID, colorCmdID, preEndTime, colorCmdContent,
                                ordinaryCmd);
                        colorCmdLinkedList.AddLast(colorCmd);
                        _cmdDic[colorCmdID] = colorCmd;
                        colorCmdList.Add(colorCmd);
                        cmdItemList.Add((colorCmdID, colorCmd.CmdEntityPos, colorCmd.CmdData));
                    }

                    ordinaryCmd.ColorCmdList = colorCmdList;
                }

                preEndTime = ordinaryCmd.EndTime;
            }

            var droneToPackList = new List<Pack>();
            var packageContents = itemContent.packageContents;
            if (packageContents != null)
            {
                foreach (var packageContent in packageContents)
                {
                    var newPackData = new PackData(packageContent.packageName);
                    var newPackID = NewPackID();
                    // An index that is not in cmdContents throws KeyNotFoundException here.
                    var ordinaryCmdIDs = packageContent.cmdIndexes.Select(cmdIndex => indexToCmdIDDic[cmdIndex])
                        .ToArray();
                    var pack = new Pack(newPackID, newPackData, newDroneID, ordinaryCmdIDs);
                    
                    _packDic[newPackID] = pack;
                    droneToPackList.Add(pack);

                    // Tags each packed movement command and its colour commands with the new pack
                    // id, in the same way as PackageCmds.
                    foreach (var ordinaryCmdID in ordinaryCmdIDs)
                    {
                        var ordinaryCmd = (OrdinaryCmd)_cmdDic[ordinaryCmdID];
                        ordinaryCmd.OwnerPackID = newPackID;
                        ordinaryCmd.ColorCmdList?.ForEach(colorCmd => colorCmd.OwnerPackID = newPackID);
                    }
                }
            }

            _droneToCmdDic[newDroneID] = (cmdLinkedList, colorCmdLinkedList, droneToPackList);

            return cmdItemList;
        }

        /// <summary>
        /// Re-times every command after ordinaryCmd once its duration has changed. Each later
        /// movement command gets the previous one's EndTime as StartTime, its colour commands get
        /// that same StartTime, and each UI row is refreshed; positions are left alone. Example: if
        /// the edited command now ends at 50, the next one starts at 50, and the one after starts
        /// at whatever EndTime the next one then reports. ordinaryCmd must be on its drone's chain,
        /// because the node from Find is used without a null check.
        /// </summary>
        private void OnUpdateCmdDelayTime(OrdinaryCmd ordinaryCmd)
        {
            var ownerDroneID = ordinaryCmd.OwnerDroneID;
            var ordinaryCmdLinkedList = _droneToCmdDic[ownerDroneID].ordinaryCmdLinkedList;
            var ordinaryCmdLinkedListNode = ordinaryCmdLinkedList.Find(ordinaryCmd);
            // Seeded from the edited command's own EndTime; the edited command itself is not
            // changed here.
            var startTime = ordinaryCmd.EndTime;
            for (var next = ordinaryCmdLinkedListNode.Next; next != null; next = next.Next)
            {
                ordinaryCmd = next.Value;
                ordinaryCmd.StartTime = startTime;
                _procedureDesign.UIController.SetCmdData(ownerDroneID, ordinaryCmd.OwnerPackID, ordinaryCmd.CmdID);
                ordinaryCmd.ColorCmdList?.ForEach(colorCmd =>
                {
                    colorCmd.StartTime = startTime;
                    _procedureDesign.UIController.SetCmdData(ownerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
                });
                startTime = ordinaryCmd.EndTime;
            }
        }
        
        /// <summary>
        /// Re-positions every command after ordinaryCmd once its end point has moved. Each later
        /// command gets the previous EndVector3 through SetStartVector3, with isDeltaMove passed
        /// on, and then its scene item, its Bezier handles, its colour items and the UI rows
        /// follow. Times are left alone.
        /// </summary>
        private void OnUpdateCmdVector3(OrdinaryCmd ordinaryCmd, bool isDeltaMove)
        {
            var ownerDroneID = ordinaryCmd.OwnerDroneID;
            var ordinaryCmdLinkedList = _droneToCmdDic[ownerDroneID].ordinaryCmdLinkedList;
            var ordinaryCmdLinkedListNode = ordinaryCmdLinkedList.Find(ordinaryCmd);
            var startVector3 = ordinaryCmd.EndVector3;
            for (var next = ordinaryCmdLinkedListNode.Next; next != null; next = next.Next)
            {
                ordinaryCmd = next.Value;
                ordinaryCmd.SetStartVector3(startVector3, isDeltaMove);
                _cmdItemComponent.SetEntityPos(ordinaryCmd.CmdID, ordinaryCmd.CmdEntityPos);
                UpdateBezierCurve(ordinaryCmd);
                _procedureDesign.UIController.SetCmdData(ownerDroneID, ordinaryCmd.OwnerPackID, ordinaryCmd.CmdID);
                ordinaryCmd.ColorCmdList?.ForEach(colorCmd =>
                {
                    _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                    _procedureDesign.UIController.SetCmdData(ownerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
                });
                startVector3 = ordinaryCmd.EndVector3;
            }
        }
        
        /// <summary>
        /// Combined pass for edits that change both duration and end point, also used after
        /// inserting or removing commands: every later command gets the previous EndTime and
        /// EndVector3, and then its items, handles and UI rows are refreshed. Callers pass either
        /// the edited command itself or the last command left unchanged before the affected span.
        /// </summary>
        private void OnUpdateCmdDelayTimeAndVector3(OrdinaryCmd ordinaryCmd, bool isDeltaMove)
        {
            var ownerDroneID = ordinaryCmd.OwnerDroneID;
            var ordinaryCmdLinkedList = _droneToCmdDic[ownerDroneID].ordinaryCmdLinkedList;
            var ordinaryCmdLinkedListNode = ordinaryCmdLinkedList.Find(ordinaryCmd);
            var startTime = ordinaryCmd.EndTime;
            var startVector3 = ordinaryCmd.EndVector3;
            for (var next = ordinaryCmdLinkedListNode.Next; next != null; next = next.Next)
            {
                ordinaryCmd = next.Value;
                ordinaryCmd.StartTime = startTime;
                ordinaryCmd.SetStartVector3(startVector3, isDeltaMove);
                _cmdItemComponent.SetEntityPos(ordinaryCmd.CmdID, ordinaryCmd.CmdEntityPos);
                UpdateBezierCurve(ordinaryCmd);
                _procedureDesign.UIController.SetCmdData(ownerDroneID, ordinaryCmd.OwnerPackID, ordinaryCmd.CmdID);
                ordinaryCmd.ColorCmdList?.ForEach(colorCmd =>
                {
                    colorCmd.StartTime = startTime;
                    _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                    _procedureDesign.UIController.SetCmdData(ownerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
                });
                startTime = ordinaryCmd.EndTime;
                startVector3 = ordinaryCmd.EndVector3;
            }
        }
        
        /// <summary>
        /// Only Bezier curves have control-point handles that need redrawing after their start has
        /// moved.
        /// </summary>
        private void UpdateBezierCurve(OrdinaryCmd ordinaryCmd)
        {
            if (ordinaryCmd is BezierCurveCmd bezierCurveCmd)
            {
                _cmdItemComponent.SetBezierCurvePoint(ordinaryCmd.CmdID, bezierCurveCmd.BezierCurveCmdData);
            }
        }
        
        /// <summary>
        /// Pasting a pack after a pack: the anchor is the pack's last movement command.
        /// </summary>
        private (string cmdID, Vector3 cmdPos, BaseCmdData cmdData)[] InsertAfterOutPack(Pack pack,
            PackCopied packCopied, bool isDeltaMove)
        {
            var preOrdinaryCmd = _cmdDic[pack.OrdinaryCmdIDList[^1]] as OrdinaryCmd;
            return InsertAfterOutPack(preOrdinaryCmd, packCopied, isDeltaMove);
        }

        /// <summary>
        /// Pastes a whole pack after preOrdinaryCmd, outside any existing pack.
        /// NewPackAndOrdinaryCmds builds the pack and its commands chained from the anchor. They
        /// are then registered and spliced in after the anchor on the movement chain. Their colour
        /// commands go after the last colour command found at or before the anchor, or at the head
        /// of the colour chain when there is none, which keeps the colour chain in movement order.
        /// Returns every new command for loading.
        /// </summary>
        private (string cmdID, Vector3 cmdPos, BaseCmdData cmdData)[] InsertAfterOutPack(
            OrdinaryCmd preOrdinaryCmd,
            PackCopied packCopied, bool isDeltaMove)
        {
            var (newPack, newOrdinaryCmds) = NewPackAndOrdinaryCmds(preOrdinaryCmd, packCopied, isDeltaMove);
            var (cmdLinkedList, colorCmdLinkedList, droneToPackList) =
                _droneToCmdDic[preOrdinaryCmd.OwnerDroneID];
            _packDic[newPack.PackID] = newPack;
            droneToPackList.Add(newPack);
            var ordinaryCmdLinkedListNode = cmdLinkedList.Find(preOrdinaryCmd);
            var preCmd = GetPreColorCmd(preOrdinaryCmd);
            var preColorCmdNode = preCmd == null ? null : colorCmdLinkedList.Find(preCmd);
            var tupleList = new List<(string cmdID, Vector3 cmdPos, BaseCmdData cmdData)>();
            foreach (var ordinaryCmd in newOrdinaryCmds)
            {
                // AddAfter returns the new node, so each following command lands after the
                // previous new one and the copy's order is kept.
                ordinaryCmdLinkedListNode = cmdLinkedList.AddAfter(ordinaryCmdLinkedListNode, ordinaryCmd);
                _cmdDic[ordinaryCmd.CmdID] = ordinaryCmd;
                tupleList.Add((ordinaryCmd.CmdID, ordinaryCmd.CmdEntityPos, ordinaryCmd.CmdData));
                ordinaryCmd.ColorCmdList?.ForEach(colorCmd =>
                {
                    // With no earlier colour command, the first new one becomes the head of the
                    // colour chain and the rest follow it.
                    preColorCmdNode = preColorCmdNode == null ? 
                        colorCmdLinkedList.AddFirst(colorCmd) : 
                        colorCmdLinkedList.AddAfter(preColorCmdNode, colorCmd);
                    _cmdDic[colorCmd.CmdID] = colorCmd;
                    tupleList.Add((colorCmd.CmdID, colorCmd.CmdEntityPos, colorCmd.CmdData));
                });
            }
            
            // Re-chains from the anchor, which re-times and re-positions the new commands and
            // everything after them.
            OnUpdateCmdDelayTimeAndVector3(preOrdinaryCmd, isDeltaMove);
            return tupleList.ToArray();
        }
        
        /// <summary>
        /// Pastes a colour command directly after another colour command. It gets the same parent,
        /// the same start time, the next index in the parent's ColorCmdList and the next node on
        /// the colour chain, and its id comes from the copy. The movement chain is untouched, so no
        /// re-chaining pass is needed.
        /// </summary>
        private (string cmdID, Vector3 cmdPos, BaseCmdData cmdData) InsertAfterOutPack(BaseCmd colorCmd,
            ColorCmdCopied colorCmdCopied)
        {
            var colorCmdOwnerDroneID = colorCmd.OwnerDroneID;
            var (newCmdID, newCmdData) =
                colorCmdCopied.ColorCmdTuple;
            var newStartTime = colorCmd.StartTime;
            var parentCmd = CommandUtility.GetParentCmd(colorCmd);
            var newColorCmd = CommandUtility.NewColorCmd(colorCmdOwnerDroneID, newCmdID, newStartTime, newCmdData, parentCmd);
            var colorCmdList = parentCmd.ColorCmdList;
            var parentCmdIndex = colorCmdList.IndexOf(colorCmd);
            colorCmdList.Insert(parentCmdIndex + 1, newColorCmd);
            var colorCmdLinkedList = _droneToCmdDic[colorCmdOwnerDroneID].colorCmdLinkedList;
            colorCmdLinkedList.AddAfter(colorCmdLinkedList.Find(colorCmd), newColorCmd);
            _cmdDic[newCmdID] = newColorCmd;
            return (newCmdID, newColorCmd.CmdEntityPos, newColorCmd.CmdData);
        }
        
        /// <summary>
        /// Pastes a colour command onto a movement command, where it becomes that command's first
        /// colour command. On the colour chain it goes after the last colour command of any earlier
        /// movement command, which is just before this command's existing colour commands, or at
        /// the head when there is none. This is the counterpart of RemoveColorCmdOutPack, which
        /// returns the parent id when it removes a first colour command.
        /// </summary>
        private (string cmdID, Vector3 cmdPos, BaseCmdData cmdData) InsertAfterOutPack(OrdinaryCmd ordinaryCmd,
            ColorCmdCopied colorCmdCopied)
        {
            var colorCmdOwnerDroneID = ordinaryCmd.OwnerDroneID;
            var (newCmdID, newCmdData) =
                colorCmdCopied.ColorCmdTuple;
            var newStartTime = ordinaryCmd.StartTime;
            var newColorCmd = CommandUtility.NewColorCmd(colorCmdOwnerDroneID, newCmdID, newStartTime, newCmdData, ordinaryCmd);
            var colorCmdList = ordinaryCmd.ColorCmdList;
            // A command loaded without colour data has a null list, so one is created here.
            if (colorCmdList == null)
            {
                colorCmdList = new List<BaseCmd>();
                ordinaryCmd.ColorCmdList = colorCmdList;
            }
            colorCmdList.Insert(0, newColorCmd);
            var (cmdLinkedList, colorCmdLinkedList, _) = _droneToCmdDic[colorCmdOwnerDroneID];
            // The anchor's own colour commands must come after the new one, so the search starts
            // from the previous movement command; the first command of the chain has none.
            var preOrdinaryCmd = cmdLinkedList.Find(ordinaryCmd).Previous?.Value;
            var preColorCmd = preOrdinaryCmd == null ? null : GetPreColorCmd(preOrdinaryCmd);
            if (preColorCmd == null)
            {
                colorCmdLinkedList.AddFirst(newColorCmd);
            }
            else
            {
                colorCmdLinkedList.AddAfter(colorCmdLinkedList.Find(preColorCmd), newColorCmd);
            }
            _cmdDic[newCmdID] = newColorCmd;
            return (newCmdID, newColorCmd.CmdEntityPos, newColorCmd.CmdData);
        }
        
        /// <summary>
        /// Pasting a single movement command after a pack: the anchor is the pack's last command.
        /// </summary>
        private (string cmdID, Vector3 cmdPos, BaseCmdData cmdData)[] InsertAfterOutPack(Pack pack,
            OrdinaryCmdCopied ordinaryCmdCopied, bool isDeltaMove)
        {
            var preOrdinaryCmd = _cmdDic[pack.OrdinaryCmdIDList[^1]] as OrdinaryCmd;
            return InsertAfterOutPack(preOrdinaryCmd, ordinaryCmdCopied, isDeltaMove);
        }
        
        /// <summary>
        /// Pastes one movement command, with its colour commands, after ordinaryCmd and outside any
        /// pack. The new command is built to start at the anchor's end, registered together with
        /// its colour commands, and spliced in after the anchor. Its colour commands are placed
        /// after the last colour command at or before the anchor. Returns the new command followed
        /// by its colour commands, for loading.
        /// </summary>
        private (string cmdID, Vector3 cmdPos, BaseCmdData cmdData)[] InsertAfterOutPack(OrdinaryCmd ordinaryCmd,
            OrdinaryCmdCopied ordinaryCmdCopied, bool isDeltaMove)
        {
            var newOrdCmd = NewOrdinaryCmd(ordinaryCmd, ordinaryCmdCopied, isDeltaMove);
            _cmdDic[newOrdCmd.CmdID] = newOrdCmd;
            newOrdCmd.ColorCmdList?.ForEach(colorCmd => { _cmdDic[colorCmd.CmdID] = colorCmd; });
            var (cmdLinkedList, colorCmdLinkedList, _) = _droneToCmdDic[ordinaryCmd.OwnerDroneID];
            var ordinaryCmdLinkedListNode = cmdLinkedList.Find(ordinaryCmd);
            cmdLinkedList.AddAfter(ordinaryCmdLinkedListNode, newOrdCmd);
            var colorCmdList = newOrdCmd.ColorCmdList;
            if (colorCmdList != null && colorCmdList.Count > 0)
            {
                // NewOrdinaryCmd always sets the list, so only an empty list skips the colour
                // splice.
                var preCmd = GetPreColorCmd(ordinaryCmd);
                var colorCmdLinkedListNode = preCmd == null ? null : colorCmdLinkedList.Find(preCmd);
                foreach (var colorCmd in colorCmdList)
                {
                    colorCmdLinkedListNode = colorCmdLinkedListNode == null
                        ? colorCmdLinkedList.AddFirst(colorCmd)
                        : colorCmdLinkedList.AddAfter(colorCmdLinkedListNode, colorCmd);
                }
            }
            
            // The pass starts at the new command because NewOrdinaryCmd already started it at the
            // anchor's end; only the commands after it need re-chaining.
            OnUpdateCmdDelayTimeAndVector3(newOrdCmd, isDeltaMove);
            
            var tupleList = new List<(string cmdID, Vector3 cmdPos, BaseCmdData cmdData)>();
            tupleList.Add((newOrdCmd.CmdID, newOrdCmd.CmdEntityPos, newOrdCmd.CmdData));
            // The lambda parameter holds any kind of colour command, whatever its name.
            colorCmdList?.ForEach(intDevCmd => { tupleList.Add((intDevCmd.CmdID, intDevCmd.CmdEntityPos, intDevCmd.CmdData)); });
            return tupleList.ToArray();
        }
        
        /// <summary>
        /// In-pack version of pasting after a colour command. It is identical except that the new
        /// command is tagged with ownerPackID; a pack lists movement command ids only, so the
        /// pack's id list does not change.
        /// </summary>
        private (string cmdID, Vector3 cmdPos, BaseCmdData cmdData) InsertAfterInPack(string ownerPackID,
            BaseCmd colorCmd, ColorCmdCopied colorCmdCopied)
        {
            var (newCmdID, newCmdData) =
                colorCmdCopied.ColorCmdTuple;
            var colorCmdOwnerDroneID = colorCmd.OwnerDroneID;
            var newStartTime = colorCmd.StartTime;
            var parentCmd = CommandUtility.GetParentCmd(colorCmd);
            var newColorCmd = CommandUtility.NewColorCmd(colorCmdOwnerDroneID, newCmdID, newStartTime, newCmdData, parentCmd);
            newColorCmd.OwnerPackID = ownerPackID;
            var parentColorCmdList = parentCmd.ColorCmdList;
            var parentCmdIndex = parentColorCmdList.IndexOf(colorCmd);
            parentColorCmdList.Insert(parentCmdIndex + 1, newColorCmd);
            var colorCmdLinkedList = _droneToCmdDic[colorCmdOwnerDroneID].colorCmdLinkedList;
            colorCmdLinkedList.AddAfter(colorCmdLinkedList.Find(colorCmd), newColorCmd);
            _cmdDic[newCmdID] = newColorCmd;
            return (newCmdID, newColorCmd.CmdEntityPos, newColorCmd.CmdData);
        }
        
        /// <summary>
        /// In-pack version of pasting a colour command onto a movement command, at the front of its
        /// ColorCmdList; the new command is tagged with ownerPackID.
        /// </summary>
        private (string cmdID, Vector3 cmdPos, BaseCmdData cmdData) InsertAfterInPack(string ownerPackID,
            OrdinaryCmd ordinaryCmd, ColorCmdCopied colorCmdCopied)
        {
            var (newCmdID, newCmdData) =
                colorCmdCopied.ColorCmdTuple;
            var colorCmdOwnerDroneID = ordinaryCmd.OwnerDroneID;
            var newStartTime = ordinaryCmd.StartTime;
            var newColorCmd = CommandUtility.NewColorCmd(colorCmdOwnerDroneID, newCmdID, newStartTime, newCmdData, ordinaryCmd);
            newColorCmd.OwnerPackID = ownerPackID;
            var colorCmdList = ordinaryCmd.ColorCmdList;
            if (colorCmdList == null)
            {
                colorCmdList = new List<BaseCmd>();
                ordinaryCmd.ColorCmdList = colorCmdList;
            }
            colorCmdList.Insert(0, newColorCmd);
            var (cmdLinkedList, colorCmdLinkedList, _) = _droneToCmdDic[colorCmdOwnerDroneID];
            var preOrdinaryCmd = cmdLinkedList.Find(ordinaryCmd).Previous?.Value;
            var preColorCmd = preOrdinaryCmd == null ? null : GetPreColorCmd(preOrdinaryCmd);
            if (preColorCmd == null)
            {
                colorCmdLinkedList.AddFirst(newColorCmd);
            }
            else
            {
                colorCmdLinkedList.AddAfter(colorCmdLinkedList.Find(preColorCmd), newColorCmd);
            }
            _cmdDic[newCmdID] = newColorCmd;
            return (newCmdID, newColorCmd.CmdEntityPos, newColorCmd.CmdData);
        }
        
        /// <summary>
        /// In-pack version of pasting a movement command. Besides the out-of-pack steps, the new
        /// command and its colour commands are tagged with ownerPackID, and the new id is inserted
        /// into the pack's OrdinaryCmdIDList right after the anchor's id, so the pack keeps its
        /// commands in chain order. The anchor is expected to belong to that pack.
        /// </summary>
        private (string cmdID, Vector3 cmdPos, BaseCmdData cmdData)[] InsertAfterInPack(string ownerPackID,
            OrdinaryCmd ordinaryCmd, OrdinaryCmdCopied ordinaryCmdCopied, bool isDeltaMove)
        {
            var newOrdCmd = NewOrdinaryCmd(ordinaryCmd, ordinaryCmdCopied, isDeltaMove);
            newOrdCmd.OwnerPackID = ownerPackID;
            _cmdDic[newOrdCmd.CmdID] = newOrdCmd;
            var pack = _packDic[ownerPackID];
            var ordinaryCmdIDList = pack.OrdinaryCmdIDList;
            ordinaryCmdIDList.Insert(ordinaryCmdIDList.IndexOf(ordinaryCmd.CmdID) + 1, newOrdCmd.CmdID);
            newOrdCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                colorCmd.OwnerPackID = ownerPackID;
                _cmdDic[colorCmd.CmdID] = colorCmd;
            });
            var (cmdLinkedList, colorCmdLinkedList, _) = _droneToCmdDic[ordinaryCmd.OwnerDroneID];
            var ordinaryCmdLinkedListNode = cmdLinkedList.Find(ordinaryCmd);
            cmdLinkedList.AddAfter(ordinaryCmdLinkedListNode, newOrdCmd);
            var colorCmdList = newOrdCmd.ColorCmdList;
            if (colorCmdList != null && colorCmdList.Count > 0)
            {
                var preCmd = GetPreColorCmd(ordinaryCmd);
                var colorCmdLinkedListNode = preCmd == null ? null : colorCmdLinkedList.Find(preCmd);
                foreach (var colorCmd in colorCmdList)
                {
                    colorCmdLinkedListNode = colorCmdLinkedListNode == null
                        ? colorCmdLinkedList.AddFirst(colorCmd)
                        : colorCmdLinkedList.AddAfter(colorCmdLinkedListNode, colorCmd);
                }
            }
            
            // As in the out-of-pack version, only the commands after the new one are re-chained.
            OnUpdateCmdDelayTimeAndVector3(newOrdCmd, isDeltaMove);
            
            var tupleList = new List<(string cmdID, Vector3 cmdPos, BaseCmdData cmdData)>();
            tupleList.Add((newOrdCmd.CmdID, newOrdCmd.CmdEntityPos, newOrdCmd.CmdData));
            colorCmdList?.ForEach(intDevCmd => { tupleList.Add((intDevCmd.CmdID, intDevCmd.CmdEntityPos, intDevCmd.CmdData)); });
            return tupleList.ToArray();
        }
        
        /// <summary>
        /// Removes a whole pack and all its commands from the model, and returns what an undo
        /// needs: the anchor id to paste after, the pack copy, and every removed id so the items
        /// can be unloaded. The anchor is the command before the pack's first command, reported by
        /// its pack id when that command is packed and by its own id otherwise.
        /// InsertAfterCmdOutPackTask tries pack ids first, so pasting the copy after that anchor
        /// puts the pack back in place. The pack must not start the chain, because Previous.Value
        /// is read without a null check.
        /// </summary>
        private (string ownerCmdID, PackCopied packCopied, string[] unloadCmdIDs) RemovePack(
            Pack pack, bool isDeltaMove)
        {
            var ownerDroneID = pack.OwnerDroneID;
            var (cmdLinkedList, colorCmdLinkedList, droneToPackList) = _droneToCmdDic[ownerDroneID];
            var firstOrdinaryCmd = _cmdDic[pack.OrdinaryCmdIDList[0]] as OrdinaryCmd;
            var preOrdinaryCmd = cmdLinkedList.Find(firstOrdinaryCmd).Previous.Value;
            var ownerCmdID = string.IsNullOrEmpty(preOrdinaryCmd.OwnerPackID) ? preOrdinaryCmd.CmdID : preOrdinaryCmd.OwnerPackID;

            var ordinaryCmds = pack.OrdinaryCmdIDList.Select(ordinaryCmdID => _cmdDic[ordinaryCmdID] as OrdinaryCmd)
                .ToArray();
            // The copy is taken before anything is removed, while all the commands can still be
            // reached through _cmdDic.
            var packCopied = PackCopied.Generate(pack, ordinaryCmds);
            var unloadCmdIDList = new List<string>();
            _packDic.Remove(pack.PackID);
            droneToPackList.Remove(pack);
            foreach (var ordinaryCmdID in pack.OrdinaryCmdIDList)
            {
                var ordinaryCmd = _cmdDic[ordinaryCmdID] as OrdinaryCmd;
                _cmdDic.Remove(ordinaryCmdID);
                cmdLinkedList.Remove(ordinaryCmd);
                unloadCmdIDList.Add(ordinaryCmdID);

                ordinaryCmd.ColorCmdList?.ForEach(ColorCmd =>
                {
                    var colorCmdID = ColorCmd.CmdID;
                    _cmdDic.Remove(colorCmdID);
                    colorCmdLinkedList.Remove(ColorCmd);
                    unloadCmdIDList.Add(colorCmdID);
                });
            }
            
            // The gap is closed by re-chaining from the anchor, so the commands that followed the
            // pack now start at the anchor's end.
            OnUpdateCmdDelayTimeAndVector3(preOrdinaryCmd, isDeltaMove);

            return (ownerCmdID, packCopied, unloadCmdIDList.ToArray());
        }

        /// <summary>
        /// Removes one colour command and returns an undo anchor together with its copy. The anchor
        /// is the previous sibling colour command, or the parent movement command when this was the
        /// first colour command. Those are the two anchor kinds the colour insert paths expect:
        /// insert after the sibling, or at the front of the parent's list. No re-chaining is
        /// needed, because movement times and positions are unchanged.
        /// </summary>
        private (string ownerCmdID, ColorCmdCopied colorCmdCopied) RemoveColorCmdOutPack(BaseCmd colorCmd)
        {
            var parentCmd = CommandUtility.GetParentCmd(colorCmd);
            var colorCmdList = parentCmd.ColorCmdList;
            var colorCmdIndex = colorCmdList.IndexOf(colorCmd);
            var preCmdID = colorCmdIndex == 0 ? parentCmd.CmdID : colorCmdList[colorCmdIndex - 1].CmdID;
            var colorCmdCopied = ColorCmdCopied.Generate(colorCmd);
            colorCmdList.Remove(colorCmd);
            var selectedCmdID = colorCmd.CmdID;
            _cmdDic.Remove(selectedCmdID);
            var (_, colorCmdLinkedList, _) = _droneToCmdDic[colorCmd.OwnerDroneID];
            colorCmdLinkedList.Remove(colorCmd);
            return (preCmdID, colorCmdCopied);
        }

        /// <summary>
        /// Removes one movement command and its colour commands, and returns the previous command's
        /// id plus a copy for undo; when the previous command is in a pack, its pack id is returned,
        /// as RemovePack does. The command must not be first in the chain. Later commands are then
        /// re-chained from the previous command.
        /// </summary>
        private (string ownerCmdID, OrdinaryCmdCopied ordinaryCmdCopied) RemoveCmdOutPack(OrdinaryCmd ordinaryCmd,
            bool isDeltaMove)
        {
            var (cmdLinkedList, colorCmdLinkedList, _) = _droneToCmdDic[ordinaryCmd.OwnerDroneID];
            var preCmd = cmdLinkedList.Find(ordinaryCmd).Previous.Value;
            var ordinaryCmdCopied = OrdinaryCmdCopied.Generate(ordinaryCmd);
            // Colour commands leave the colour chain and _cmdDic but stay in the removed command's
            // ColorCmdList, which callers read afterwards to collect the ids to unload.
            ordinaryCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                var colorCmdID = colorCmd.CmdID;
                _cmdDic.Remove(colorCmdID);
                colorCmdLinkedList.Remove(colorCmd);
            });
            var selectedCmdID = ordinaryCmd.CmdID;
            _cmdDic.Remove(selectedCmdID);
            cmdLinkedList.Remove(ordinaryCmd);
            OnUpdateCmdDelayTimeAndVector3(preCmd, isDeltaMove);
            return (string.IsNullOrEmpty(preCmd.OwnerPackID) ? preCmd.CmdID : preCmd.OwnerPackID, ordinaryCmdCopied);
        }
        
        /// <summary>
        /// Same steps as RemoveColorCmdOutPack; the pack id lives only on the commands, so nothing
        /// in the Pack itself changes.
        /// </summary>
        private (string ownerCmdID, ColorCmdCopied colorCmdCopied) RemoveColorCmdInPack(BaseCmd colorCmd)
        {
            var parentCmd = CommandUtility.GetParentCmd(colorCmd);
            var colorCmdList = parentCmd.ColorCmdList;
            var colorCmdIndex = colorCmdList.IndexOf(colorCmd);
            var preCmdID = colorCmdIndex == 0 ? parentCmd.CmdID : colorCmdList[colorCmdIndex - 1].CmdID;
            var colorCmdCopied = ColorCmdCopied.Generate(colorCmd);
            colorCmdList.Remove(colorCmd);
            var selectedCmdID = colorCmd.CmdID;
            _cmdDic.Remove(selectedCmdID);
            var (_, colorCmdLinkedList, _) = _droneToCmdDic[colorCmd.OwnerDroneID];
            colorCmdLinkedList.Remove(colorCmd);
            return (preCmdID, colorCmdCopied);
        }

        /// <summary>
        /// In-pack removal of a movement command: the same as RemoveCmdOutPack, and the id is also
        /// dropped from the pack's OrdinaryCmdIDList. The pack is looked up through the command's
        /// OwnerPackID, so the command must be packed.
        /// </summary>
        private (string ownerCmdID, OrdinaryCmdCopied ordinaryCmdCopied) RemoveCmdInPack(OrdinaryCmd ordinaryCmd, bool isDeltaMove)
        {
            var pack = _packDic[ordinaryCmd.OwnerPackID];
            var (cmdLinkedList, colorCmdLinkedList, _) = _droneToCmdDic[pack.OwnerDroneID];
            var preCmd = cmdLinkedList.Find(ordinaryCmd).Previous.Value;
            var ordinaryCmdCopied = OrdinaryCmdCopied.Generate(ordinaryCmd);
            ordinaryCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                var colorCmdID = colorCmd.CmdID;
                _cmdDic.Remove(colorCmdID);
                colorCmdLinkedList.Remove(colorCmd);
            });
            var selectedCmdID = ordinaryCmd.CmdID;
            _cmdDic.Remove(selectedCmdID);
            cmdLinkedList.Remove(ordinaryCmd);
            pack.OrdinaryCmdIDList.Remove(ordinaryCmd.CmdID);
            OnUpdateCmdDelayTimeAndVector3(preCmd, isDeltaMove);
            return (preCmd.CmdID, ordinaryCmdCopied);
        }

        /// <summary>
        /// Builds the commands of a copied pack, chaining each off the previous new one starting
        /// from preOrdinaryCmd, plus a Pack holding their ids in order; the pack id and data come
        /// from the copy. Nothing is registered in the maps or chains here; the caller does that.
        /// </summary>
        private static (Pack newPack, OrdinaryCmd[] newOrdinaryCmds) NewPackAndOrdinaryCmds(OrdinaryCmd preOrdinaryCmd,
            PackCopied packCopied,
            bool isDeltaMove)
        {
            var ownerDroneID = preOrdinaryCmd.OwnerDroneID;
            var packTuple = packCopied.PackTuple;
            var ordinaryCmdCopiedList = packCopied.OrdinaryCmdCopiedList;
            var ordinaryCmdIDList = new List<string>();
            var newOrdinaryCmds = new List<OrdinaryCmd>();
            foreach (var ordinaryCmdCopied in ordinaryCmdCopiedList)
            {
                var newOrdCmd = NewOrdinaryCmd(preOrdinaryCmd, ordinaryCmdCopied, isDeltaMove);
                newOrdCmd.OwnerPackID = packTuple.Item1;
                newOrdCmd.ColorCmdList?.ForEach(colorCmd => colorCmd.OwnerPackID = packTuple.Item1);
                ordinaryCmdIDList.Add(newOrdCmd.CmdID);
                newOrdinaryCmds.Add(newOrdCmd);
                // The next command starts at this one's end time and end position.
                preOrdinaryCmd = newOrdCmd;
            }

            return (new Pack(packTuple.Item1, packTuple.Item2, ownerDroneID, ordinaryCmdIDList.ToArray()),
                newOrdinaryCmds.ToArray());
        }

        /// <summary>
        /// Creates a movement command from a copy, starting at the previous command's EndTime and
        /// EndVector3 and keeping the copy's id. The concrete class follows the type of the copy's
        /// data, and an unknown data type throws. Colour commands are created with the new
        /// command's start time.
        /// </summary>
        private static OrdinaryCmd NewOrdinaryCmd(OrdinaryCmd preOrdinaryCmd, OrdinaryCmdCopied ordinaryCmdCopied,
            bool isDeltaMove)
        {
            var ownerDroneID = preOrdinaryCmd.OwnerDroneID;
            var startTime = preOrdinaryCmd.EndTime;
            var startVector3 = preOrdinaryCmd.EndVector3;
            var (ordinaryCmdID, ordinaryCmdData) = ordinaryCmdCopied.OrdinaryCmdTuple;
            
            // With isDeltaMove, AppendDeltaVector3 adjusts the copied data, passed by ref, using
            // the copy's stored DeltaVector3 and the new previous command.
            if (isDeltaMove)
            {
                CmdDataUtility.AppendDeltaVector3(preOrdinaryCmd, ordinaryCmdCopied.DeltaVector3, ref ordinaryCmdData);
            }
            
            OrdinaryCmd ordinaryCmd = ordinaryCmdData switch
            {
                CalCmdData calCmdData => new CalCmd(ownerDroneID, ordinaryCmdID, startTime, startVector3, calCmdData),
                TakeOffCmdData takeOffCmdData => new TakeoffCmd(ownerDroneID, ordinaryCmdID, startTime, startVector3,
                    takeOffCmdData),
                LandCmdData landCmdData => new LandCmd(ownerDroneID, ordinaryCmdID, startTime, startVector3, landCmdData),
                Move3DCmdData move3DCmdData => new Move3DCmd(ownerDroneID, ordinaryCmdID, startTime, startVector3,
                    move3DCmdData),
                AroundCmdData aroundCmdData => new AroundCmd(ownerDroneID, ordinaryCmdID, startTime, startVector3,
                    aroundCmdData),
                AroundHCmdData aroundHCmdData => new AroundHCmd(ownerDroneID, ordinaryCmdID, startTime, startVector3,
                    aroundHCmdData),
                AroundDCmdData aroundDCmdData => new AroundDCmd(ownerDroneID, ordinaryCmdID, startTime, startVector3,
                    aroundDCmdData),
                BezierCurveCmdData bezierCurveCmdData => new BezierCurveCmd(ownerDroneID, ordinaryCmdID, startTime,
                    startVector3, bezierCurveCmdData),
                CircleCmdData circleCmdData => new CircleCmd(ownerDroneID, ordinaryCmdID, startTime, startVector3,
                    circleCmdData),
                _ => throw new ArgumentOutOfRangeException(nameof(ordinaryCmdData))
            };

            // Always assigned, possibly empty, so commands created through this path never have a
            // null ColorCmdList, unlike those from the Generate methods.
            var colorCmdList = new List<BaseCmd>();
            ordinaryCmdCopied.ColorCmdTupleList?.ForEach(tuple =>
            {
                var (colorCmdID, colorCmdData) = tuple;
                var colorCmd = CommandUtility.NewColorCmd(ownerDroneID, colorCmdID, startTime, colorCmdData, ordinaryCmd);
                colorCmdList.Add(colorCmd);
            });
            ordinaryCmd.ColorCmdList = colorCmdList;

            return ordinaryCmd;
        }
        
        /// <summary>
        /// Returns where a packed colour command sits. parentCmdIndex is its parent's offset from
        /// the first chain command that carries the same OwnerPackID, and colorCmdIndex is its
        /// index in the parent's ColorCmdList. Example: in the chain X, P1, P2, P3 with P1 to P3 in
        /// the pack, the second colour command of P3 gives (2, 1). These offsets, together with the
        /// command types, are how matching commands are found in same-named packs on other drones.
        /// </summary>
        private (int parentCmdIndex, int colorCmdIndex) GetColorCmdIndexInPack(BaseCmd colorCmd)
        {
            var ownerDroneID = colorCmd.OwnerDroneID;
            var ownerPackID = colorCmd.OwnerPackID;
            var parentCmd = CommandUtility.GetParentCmd(colorCmd);
            var parentCmdID = parentCmd.CmdID;

            var cmdLinkedList = _droneToCmdDic[ownerDroneID].ordinaryCmdLinkedList;
            // Skips ahead to the first node of the command's pack; offsets are counted from there.
            var node = cmdLinkedList.First;
            for (; node != null; node = node.Next)
            {
                if (node.Value.OwnerPackID == ownerPackID)
                {
                    break;
                }
            }

            // Counts nodes until the parent is reached.
            var parentCmdIndex = 0;
            for (; node != null; node = node.Next)
            {
                if (node.Value.CmdID == parentCmdID)
                {
                    break;
                }

                parentCmdIndex++;
            }

            var colorCmdIndex = CommandUtility.GetParentCmd(colorCmd).ColorCmdList.IndexOf(colorCmd);

            return (parentCmdIndex, colorCmdIndex);
        }

        /// <summary>
        /// Offset of a packed movement command from the first chain command with the same
        /// OwnerPackID; in the chain X, P1, P2, P3, command P3 gives 2.
        /// </summary>
        private int GetCmdIndexInPack(OrdinaryCmd ordinaryCmd)
        {
            var ownerDroneID = ordinaryCmd.OwnerDroneID;
            var ownerPackID = ordinaryCmd.OwnerPackID;

            var cmdLinkedList = _droneToCmdDic[ownerDroneID].ordinaryCmdLinkedList;
            var node = cmdLinkedList.First;
            for (; node != null; node = node.Next)
            {
                if (node.Value.OwnerPackID == ownerPackID)
                {
                    break;
                }
            }

            var parentCmdIndex = 0;
            for (; node != null; node = node.Next)
            {
                if (node.Value.CmdID == ordinaryCmd.CmdID)
                {
                    break;
                }

                parentCmdIndex++;
            }

            return parentCmdIndex;
        }

        /// <summary>
        /// Finds the colour command at (firstIndex, secondIndex) in a pack on another drone,
        /// counting from the pack's first command on that drone's chain. Returns null when a node
        /// before that offset is already outside the pack or the chain ends first. It also returns
        /// null when the parent's CmdType differs from parentCmdType, when the parent has too few
        /// colour commands, or when the colour command's type differs from colorCmdType.
        /// </summary>
        private BaseCmd GetColorCmdInPack(Pack pack, int firstIndex, int secondIndex, CmdType parentCmdType,
            CmdType colorCmdType)
        {
            var ownerDroneID = pack.OwnerDroneID;

            var cmdLinkedList = _droneToCmdDic[ownerDroneID].ordinaryCmdLinkedList;
            var node = cmdLinkedList.First;
            for (; node != null; node = node.Next)
            {
                if (node.Value.OwnerPackID == pack.PackID)
                {
                    break;
                }
            }

            var parentCmdIndex = 0;
            OrdinaryCmd parentCmd = null;
            for (; node != null; node = node.Next)
            {
                if (parentCmdIndex == firstIndex)
                {
                    parentCmd = node.Value;
                    break;
                }

                if (node.Value.OwnerPackID != pack.PackID)
                {
                    break;
                }

                parentCmdIndex++;
            }

            if (parentCmd == null || parentCmd.CmdData.CmdType != parentCmdType)
            {
                return null;
            }

            var colorCmdList = parentCmd.ColorCmdList;
            if (colorCmdList != null && colorCmdList.Count > 0)
            {
                if (colorCmdList.Count <= secondIndex)
                {
                    return null;
                }

                var colorCmd = colorCmdList[secondIndex];
                if (colorCmd.CmdData.CmdType != colorCmdType)
                {
                    return null;
                }

                return colorCmd;
            }

            return null;
        }

        /// <summary>
        /// Movement-command counterpart of GetColorCmdInPack: returns the command at offset index
        /// from the pack's first command, or null when the walk leaves the pack or the chain before
        /// reaching it, or when its CmdType differs from cmdType.
        /// </summary>
        private OrdinaryCmd GetOrdinaryCmdInPack(Pack pack, int index, CmdType cmdType)
        {
            var ownerDroneID = pack.OwnerDroneID;

            var cmdLinkedList = _droneToCmdDic[ownerDroneID].ordinaryCmdLinkedList;
            var node = cmdLinkedList.First;
            for (; node != null; node = node.Next)
            {
                if (node.Value.OwnerPackID == pack.PackID)
                {
                    break;
                }
            }

            var cmdIndex = 0;
            OrdinaryCmd ordinaryCmd = null;
            for (; node != null; node = node.Next)
            {
                if (cmdIndex == index)
                {
                    ordinaryCmd = node.Value;
                    break;
                }

                if (node.Value.OwnerPackID != pack.PackID)
                {
                    break;
                }

                cmdIndex++;
            }

            if (ordinaryCmd == null || ordinaryCmd.CmdData.CmdType != cmdType)
            {
                return null;
            }

            return ordinaryCmd;
        }

        /// <summary>
        /// When colour commands are removed from one pack, finds the matching colour commands in
        /// the first pack with the same name on every other drone. Each selected command is
        /// described by its parent offset, its colour index and both types, and on a given drone
        /// all of them must match, or that drone's list is emptied. A tuple is added for every
        /// same-named pack found, with no movement ids and the matched colour ids, which may be
        /// none.
        /// </summary>
        private (string packID, string[] ordinaryCmdIDs, string[] colorCmdIDs)[] GetSimilarRemoveColorCmdsInOtherPack(
            Pack ownerPack, string[] colorCmdIDs)
        {
            var packName = ownerPack.PackData.PackName;
            var ownerDroneID = ownerPack.OwnerDroneID;
            var tupleList = new List<(string packID, string[] ordinaryCmdIDs, string[] colorCmdIDs)>();
            var findColorCmdIDs = new List<string>();
            // Offsets and types are computed once from the owner pack, before any other drone is
            // examined.
            var colorCmdTypes = colorCmdIDs
                .Select(colorCmdID =>
                {
                    var colorCmd = _cmdDic[colorCmdID];
                    var (parentIndex, colorIndex) = GetColorCmdIndexInPack(colorCmd);
                    return (parentIndex, colorIndex, CommandUtility.GetParentCmd(colorCmd).CmdData.CmdType,
                        colorCmd.CmdData.CmdType);
                })
                .ToArray();
            foreach (var otherDroneID in _droneToCmdDic.Keys)
            {
                if (otherDroneID != ownerDroneID)
                {
                    // Only the first pack with exactly that name is considered on each drone.
                    var pack = _droneToCmdDic[otherDroneID].droneToPackList.FirstOrDefault(pack => pack.PackData.PackName == packName);
                    if (pack != null)
                    {
                        foreach (var (parentIndex, colorIndex, parentCmdType, colorCmdType) in colorCmdTypes)
                        {
                            var colorCmd = GetColorCmdInPack(pack, parentIndex, colorIndex, parentCmdType, colorCmdType);
                            if (colorCmd != null)
                            {
                                findColorCmdIDs.Add(colorCmd.CmdID);
                            }
                            else
                            {
                                findColorCmdIDs.Clear();
                                break;
                            }
                        }
                        
                        // Added even when matching failed, with an empty colour array.
                        tupleList.Add((pack.PackID, Array.Empty<string>(), findColorCmdIDs.ToArray()));
                        findColorCmdIDs.Clear();
                    }
                }
            }

            return tupleList.ToArray();
        }

        /// <summary>
        /// When movement commands are removed from one pack, finds the commands at the same offsets
        /// and with the same types in the first same-named pack on every other drone, together with
        /// their colour commands. If any offset fails to match, that drone's lists are emptied. A
        /// tuple is added only when the matched commands are not every command of that pack.
        /// </summary>
        private (string packID, string[] ordinaryCmdIDs, string[] colorCmdIDs)[] GetSimilarRemoveOrdinaryCmdsInOtherPack(
            Pack ownerPack, string[] ordinaryCmdIDs)
        {
            var packName = ownerPack.PackData.PackName;
            var ownerDroneID = ownerPack.OwnerDroneID;
            var tupleList = new List<(string packID, string[] ordinaryCmdIDs, string[] colorCmdIDs)>();
            var ordinaryCmdIDList = new List<string>();
            var colorCmdIDList = new List<string>();
            var ordinaryCmdTypes = ordinaryCmdIDs
                .Select(ordinaryCmdID =>
                {
                    var ordinaryCmd = _cmdDic[ordinaryCmdID] as OrdinaryCmd;
                    return (GetCmdIndexInPack(ordinaryCmd), ordinaryCmd.CmdData.CmdType);
                })
                .ToArray();
            foreach (var otherDroneID in _droneToCmdDic.Keys)
            {
                if (otherDroneID != ownerDroneID)
                {
                    var pack = _droneToCmdDic[otherDroneID].droneToPackList.FirstOrDefault(pack => pack.PackData.PackName == packName);
                    if (pack != null)
                    {
                        foreach (var (index, cmdType) in ordinaryCmdTypes)
                        {
                            var ordinaryCmd = GetOrdinaryCmdInPack(pack, index, cmdType);
                            if (ordinaryCmd != null)
                            {
                                ordinaryCmdIDList.Add(ordinaryCmd.CmdID);
                                ordinaryCmd.ColorCmdList?.ForEach(colorCmd => { colorCmdIDList.Add(colorCmd.CmdID); });
                            }
                            else
                            {
                                ordinaryCmdIDList.Clear();
                                colorCmdIDList.Clear();
                                break;
                            }
                        }

                        // A pack whose commands would all be matched gets no tuple.
                        if (!pack.OrdinaryCmdIDList.All(cmdID => ordinaryCmdIDList.Contains(cmdID)))
                        {
                            tupleList.Add((pack.PackID, ordinaryCmdIDList.ToArray(), colorCmdIDList.ToArray()));
                        }

                        ordinaryCmdIDList.Clear();
                        colorCmdIDList.Clear();
                    }
                }
            }

            return tupleList.ToArray();
        }

        /// <summary>
        /// Walks backward from preOrdinaryCmd itself and returns the last colour command of the
        /// nearest movement command whose ColorCmdList passes IsNotNullOrEmpty, or null when none
        /// has any. New colour commands for anything placed after preOrdinaryCmd go right after
        /// this node, which keeps the colour chain in movement-chain order.
        /// </summary>
        private BaseCmd GetPreColorCmd(OrdinaryCmd preOrdinaryCmd)
        {
            var ownerDroneID = preOrdinaryCmd.OwnerDroneID;
            var cmdLinkedList = _droneToCmdDic[ownerDroneID].ordinaryCmdLinkedList;
            var node = cmdLinkedList.Find(preOrdinaryCmd);
            BaseCmd preCmd = null;
            for (; node != null; node = node.Previous)
            {
                var currentColorCmdList = node.Value.ColorCmdList;
                if (currentColorCmdList.IsNotNullOrEmpty())
                {
                    preCmd = currentColorCmdList[^1];
                    break;
                }
            }

            return preCmd;
        }
        #endregion

        /// <summary>
        /// A new GUID string, so generated ids do not repeat across drones.
        /// </summary>
        public string NewCmdID()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Pack ids take the same GUID form as command ids and are kept apart only by being stored
        /// in different maps; InsertAfterCmdOutPackTask relies on this when it tries _packDic
        /// first.
        /// </summary>
        public string NewPackID()
        {
            return Guid.NewGuid().ToString();
        }

        #region 对外接口

        /// <summary>
        /// 移动起点
        /// </summary>
        /// <param name="droneID"></param>
        /// <param name="position"></param>
        /// <param name="isDeltaMove"></param>
        public void SetDronePosition(int droneID, Vector3 position, bool isDeltaMove)
        {
            // Moves the drone's starting point. The first movement command gets the new start,
            // absolute or as a delta depending on isDeltaMove; its item, handles, colour items and
            // UI rows are refreshed; then the change is pushed down the chain. Unknown drone ids
            // are ignored, and a known drone must have at least one command.
            if (_droneToCmdDic.TryGetValue(droneID, out var valueTuple))
            {
                var firstCmd = valueTuple.ordinaryCmdLinkedList.First.Value;
                firstCmd.SetStartVector3(position, isDeltaMove);
                _cmdItemComponent.SetEntityPos(firstCmd.CmdID, firstCmd.CmdEntityPos);
                UpdateBezierCurve(firstCmd);
                _procedureDesign.UIController.SetCmdData(firstCmd.OwnerDroneID, firstCmd.OwnerPackID, firstCmd.CmdID);
                firstCmd.ColorCmdList?.ForEach(colorCmd =>
                {
                    _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                    _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
                });
                OnUpdateCmdVector3(firstCmd, isDeltaMove);
            }
        }
        
        /// <summary>
        /// Moves every command's start in one pass with SetForceStartVector3, each from the
        /// previous command's end. No items, handles or UI rows are refreshed, and unknown drone
        /// ids are ignored.
        /// </summary>
        public void SetForceDronePosition(int droneID, Vector3 position)
        {
            if (_droneToCmdDic.TryGetValue(droneID, out var valueTuple))
            {
                for (var node = valueTuple.ordinaryCmdLinkedList.First; node != null; node = node.Next)
                {
                    var ordinaryCmd = node.Value;
                    ordinaryCmd.SetForceStartVector3(position);
                    position = ordinaryCmd.EndVector3;
                }
            }
        }
        
        #region Get

        /// <summary>
        /// 获取所在无人机的ID
        /// </summary>
        /// <param name="packID"></param>
        /// <returns></returns>
        public int GetOwnerDroneIDOfPack(string packID)
        {
            if (_packDic.TryGetValue(packID, out var pack))
            {
                return pack.OwnerDroneID;
            }

            // -1 means the pack id is unknown.
            return -1;
        }

        /// <summary>
        /// 获取所在无人机ID
        /// </summary>
        /// <param name="cmdID"></param>
        /// <returns></returns>
        public int GetOwnerDroneIDOfCmd(string cmdID)
        {
            if (this._cmdDic.TryGetValue(cmdID, out var ordinaryCmd))
            {
                return ordinaryCmd.OwnerDroneID;
            }

            // -1 for an unknown command id; colour commands are answered as well, since _cmdDic
            // holds both kinds.
            return -1;
        }

        /// <summary>
        /// 获取所在无人机打包ID
        /// </summary>
        /// <param name="cmdID"></param>
        /// <returns></returns>
        public string GetOwnerPackIDOfCmd(string cmdID)
        {
            if (this._cmdDic.TryGetValue(cmdID, out var ordinaryCmd))
            {
                return ordinaryCmd.OwnerPackID;
            }

            // An empty string for an unknown id, which is also the value an unpacked command may
            // carry, so the two cases cannot be told apart here.
            return string.Empty;
        }

        /// <summary>
        /// 获取指令类型
        /// </summary>
        /// <param name="cmdID"></param>
        /// <returns></returns>
        public CmdType GetCmdType(string cmdID)
        {
            if (this._cmdDic.TryGetValue(cmdID, out var ordinaryCmd))
            {
                return ordinaryCmd.CmdData.CmdType;
            }

            // Unknown ids report Cal, so a caller cannot tell an unknown id from a Cal command.
            return CmdType.Cal;
        }

        /// <summary>
        /// 获取是否警告无人机
        /// </summary>
        /// <param name="droneID"></param>
        /// <returns></returns>
        public bool GetIsWarn(int droneID)
        {
            // A drone warns when any movement command reports IsWarn, or when two of its colour
            // commands share an EndTime. Example: colour EndTimes 100, 200 and 200 warn through
            // the grouping. Unknown drones never warn.
            if (this._droneToCmdDic.TryGetValue(droneID, out var valueTuple))
            {
                var ordinaryCmdLinkedList = valueTuple.ordinaryCmdLinkedList;
                if (!ordinaryCmdLinkedList.Any(cmd => cmd.IsWarn))
                {
                    var colorCmdLinkedList = valueTuple.colorCmdLinkedList;
                    return colorCmdLinkedList.GroupBy(cmd => cmd.EndTime).Any(group => group.Count() > 1);
                }

                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Flags a colour command whose immediate neighbour on the colour chain has the same
        /// EndTime; only the previous and next nodes are compared. The drone is taken from the
        /// parent command, and the command must be on that drone's colour chain.
        /// </summary>
        public bool GetColorCmdIsWarn(BaseCmd colorCmd)
        {
            var ownerDroneID = CommandUtility.GetParentCmd(colorCmd).OwnerDroneID;
            if (_droneToCmdDic.TryGetValue(ownerDroneID, out var valueTuple))
            {
                var colorCmdLinkedList = valueTuple.colorCmdLinkedList;
                var findNode = colorCmdLinkedList.Find(colorCmd);
                if (findNode.Previous != null && findNode.Previous.Value.EndTime == colorCmd.EndTime)
                {
                    return true;
                }
                
                if (findNode.Next != null && findNode.Next.Value.EndTime == colorCmd.EndTime)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 获取当前序列最长时间
        /// </summary>
        /// <returns></returns>
        public int GetTotalTime()
        {
            // The length of the longest drone: the highest EndTime of a last command across all
            // drones. Enumerable.Max throws on an empty sequence, so at least one drone must be
            // loaded, and each drone needs at least one command.
            return _droneToCmdDic.Values.Max(item => item.ordinaryCmdLinkedList.Last.Value.EndTime);
        }

        /// <summary>
        /// 闪烁时间范围
        /// </summary>
        /// <param name="cmdID"></param>
        /// <returns></returns>
        public (int beginTime, int endTime) GetRGBGradientTimeRange(string cmdID)
        {
            // For an RGBGradient command, the range runs from the previous colour command's
            // EndTime on the drone's colour chain, which may belong to an earlier movement
            // command, or from 0 for the first, up to its own EndTime. Other ids give (0, 0).
            if (_cmdDic.TryGetValue(cmdID, out var cmd) && cmd is RGBGradientCmd)
            {
                var ownerDroneID = cmd.OwnerDroneID;
                var colorCmdLinkedList = _droneToCmdDic[ownerDroneID].colorCmdLinkedList;
                var node = colorCmdLinkedList.Find(cmd);
                var beginTime = 0;
                if (node.Previous != null)
                {
                    beginTime = node.Previous.Value.EndTime;
                }

                var endTime = cmd.EndTime;
                return (beginTime, endTime);
            }

            return (0, 0);
        }

        /// <summary>
        /// 获取指令数据
        /// </summary>
        /// <param name="droneID"></param>
        /// <returns></returns>
        public (OrdinaryCmd[] ordinaryCmds, Pack[] packs) GetCmdAndPackDatas(int droneID)
        {
            if (this._droneToCmdDic.TryGetValue(droneID, out var valueTuple))
            {
                return (valueTuple.ordinaryCmdLinkedList.ToArray(), valueTuple.droneToPackList.ToArray());
            }

            // An unknown drone gives a tuple whose two arrays are both null.
            return default;
        }

        /// <summary>
        /// Filters a mixed selection down to one drone; every id must exist in its map, or the
        /// indexer throws.
        /// </summary>
        public (string[] cmdIDs, string[] packIDs) GetSelectedIDsInDrone(IEnumerable<string> selectedCmdIDs,
            IEnumerable<string> selectedPackIDs, int droneID)
        {
            var cmdIDs = selectedCmdIDs.Where(cmdID => _cmdDic[cmdID].OwnerDroneID == droneID).ToArray();
            var packIDs = selectedPackIDs.Where(packID => _packDic[packID].OwnerDroneID == droneID).ToArray();
            return (cmdIDs, packIDs);
        }

        /// <summary>
        /// Keeps the selected commands whose OwnerPackID is one of packIDs.
        /// </summary>
        public string[] GetSelectedCmdIDsInPacks(IEnumerable<string> selectedCmdIDs, params string[] packIDs)
        {
            return selectedCmdIDs.Where(cmdID => packIDs.Contains(_cmdDic[cmdID].OwnerPackID)).ToArray();
        }

        /// <summary>
        /// Keeps the selected commands that are in no pack, whether OwnerPackID is null or empty.
        /// </summary>
        public string[] GetSelectedCmdIDsOutPack(IEnumerable<string> selectedCmdIDs)
        {
            return selectedCmdIDs.Where(cmdID => string.IsNullOrEmpty(_cmdDic[cmdID].OwnerPackID)).ToArray();
        }

        /// <summary>
        /// 获取打包数据
        /// </summary>
        /// <param name="packID"></param>
        /// <returns></returns>
        public Pack GetPack(string packID) =>
            _packDic.GetValueOrDefault(packID);

        /// <summary>
        /// 获取指令
        /// </summary>
        /// <param name="cmdID"></param>
        /// <returns></returns>
        public OrdinaryCmd GetOrdinaryCmd(string cmdID)
        {
            // null both for unknown ids and for colour commands.
            return _cmdDic.TryGetValue(cmdID, out var cmd) ? (cmd as OrdinaryCmd) : null;
        }

        /// <summary>
        /// 获取指令
        /// </summary>
        /// <param name="cmdID"></param>
        /// <returns></returns>
        public BaseCmd GetColorCmd(string cmdID)
        {
            // null for unknown ids and for commands that CommandUtility.IsColorCmd rejects.
            return _cmdDic.TryGetValue(cmdID, out var cmd) && CommandUtility.IsColorCmd(cmd) ? cmd : null;
        }

        public BaseCmdData GetCmdData(string cmdID)
        {
            if (_cmdDic.TryGetValue(cmdID, out var cmd))
            {
                return cmd.CmdData;
            }

            return null;
        }

        /// <summary>
        /// 获取某指令的当前位置
        /// </summary>
        /// <param name="cmdID"></param>
        /// <returns></returns>
        public Vector3 GetCmdEntityPos(string cmdID)
        {
            // Throws for unknown ids, unlike the TryGetValue-based getters above.
            return _cmdDic[cmdID].CmdEntityPos;
        }

        /// <summary>
        /// 获取计算偏移量最大最小值
        /// </summary>
        /// <param name="calCmdID"></param>
        public (int minTime, int maxTime) GetRangeOfCalDelayTime(string calCmdID)
        {
            // Editable range for a Cal command's DelayTime: the configured Cal limits, with the
            // minimum raised to the last colour command's DelayTime so that the command cannot end
            // before its last light change. Example: MinCalTime 10 and a last colour DelayTime of
            // 30 give (30, MaxCalTime).
            var minTime = _constantComponent.MinCalTime;
            var maxTime = _constantComponent.MaxCalTime;
            var minTime1 = minTime;
            var maxTime1 = maxTime;
            var calCmd = _cmdDic[calCmdID] as CalCmd;
            var childCmdList = calCmd.ColorCmdList;
            if (childCmdList != null && childCmdList.Count > 0)
            {
                var lastCmdDelayTime = childCmdList.Last().CmdData.DelayTime;
                if (lastCmdDelayTime > minTime1)
                {
                    minTime1 = lastCmdDelayTime;
                }
            }

            return (minTime1, maxTime1);
        }

        /// <summary>
        /// 环绕半周，半圆周，直线和CmdUI直线长度最大最小值
        /// </summary>
        /// <param name="cmdID"></param>
        public (int minTime, int maxTime) GetRangeOfHalfTime(string cmdID)
        {
            // Range for an Around or Circle half-turn time: the configured limits, with the
            // minimum raised so that the command's half-turns still cover the last colour
            // command's DelayTime, rounding up. Example: a last DelayTime of 25 with 2 half-turns
            // gives 25 / 2 = 12 remainder 1, so 13, and 2 x 13 = 26 covers 25.
            var minTime = _constantComponent.MinTime;
            var maxTime = _constantComponent.MaxTime;
            var minTime1 = minTime;
            var maxTime1 = maxTime;
            var calCmd = _cmdDic[cmdID] as OrdinaryCmd;
            var halfCircleNum = 0;
            switch (calCmd)
            {
                case AroundCmd aroundCmd:
                    halfCircleNum = aroundCmd.AroundCmdData.HalfAroundNum;
                    break;
                case CircleCmd circleCmd:
                    halfCircleNum = circleCmd.CircleCmdData.HalfCircleNum;
                    break;
            }

            var childCmdList = calCmd.ColorCmdList;
            if (childCmdList != null && childCmdList.Count > 0)
            {
                var lastCmdDelayTime = childCmdList.Last().CmdData.DelayTime;
                var minHalfCircleCmdTime = lastCmdDelayTime % halfCircleNum == 0
                    ? lastCmdDelayTime / halfCircleNum
                    : lastCmdDelayTime / halfCircleNum + 1;
                if (minHalfCircleCmdTime > minTime1)
                {
                    minTime1 = minHalfCircleCmdTime;
                }
            }

            return (minTime1, maxTime1);
        }

        /// <summary>
        /// 环绕半周，半圆周，直线和CmdUI半数数量最大最小值
        /// </summary>
        /// <param name="cmdID"></param>
        public (int minTime, int maxTime) GetRangeOfHalfNum(string cmdID)
        {
            // Range for the number of half-turns: the minimum is raised so that this number times
            // the current half-turn time covers the last colour command's DelayTime, rounding up.
            // Example: a last DelayTime of 25 with a half-turn time of 10 gives 3.
            var minTime = _constantComponent.MinHalfAroundNum;
            var maxTime = _constantComponent.MaxHalfAroundNum;
            var minTime1 = minTime;
            var maxTime1 = maxTime;
            var calCmd = _cmdDic[cmdID] as OrdinaryCmd;
            var halfCircleTime = 0;
            switch (calCmd)
            {
                case AroundCmd aroundCmd:
                    halfCircleTime = aroundCmd.AroundCmdData.HalfAroundTime;
                    break;
                case CircleCmd circleCmd:
                    halfCircleTime = circleCmd.CircleCmdData.HalfCircleTime;
                    break;
            }

            var childCmdList = calCmd.ColorCmdList;
            if (childCmdList != null && childCmdList.Count > 0)
            {
                var lastCmdDelayTime = childCmdList.LastOrDefault().CmdData.DelayTime;
                var minHalfCircleCmdTime = lastCmdDelayTime % halfCircleTime == 0
                    ? lastCmdDelayTime / halfCircleTime
                    : lastCmdDelayTime / halfCircleTime + 1;
                if (minHalfCircleCmdTime > minTime1)
                {
                    minTime1 = minHalfCircleCmdTime;
                }
            }

            return (minTime1, maxTime1);
        }
        
        /// <summary>
        /// 获取普通指令切换偏移量最大最小值
        /// </summary>
        /// <param name="ordinaryCmdID"></param>
        /// <returns></returns>
        public (int minTime, int maxTime) GetRangeOfOrdinaryDelayTime(string ordinaryCmdID)
        {
            // Same rule as the Cal range, but with the general MinTime and MaxTime limits.
            var minTime = _constantComponent.MinTime;
            var maxTime = _constantComponent.MaxTime;
            var minTime1 = minTime;
            var maxTime1 = maxTime;
            var ordinaryCmd = _cmdDic[ordinaryCmdID] as OrdinaryCmd;
            var childCmdList = ordinaryCmd.ColorCmdList;
            if (childCmdList != null && childCmdList.Count > 0)
            {
                var lastCmdDelayTime = childCmdList.Last().CmdData.DelayTime;
                if (lastCmdDelayTime > minTime1)
                {
                    minTime1 = lastCmdDelayTime;
                }
            }

            return (minTime1, maxTime1);
        }

        /// <summary>
        /// 获取闪灯色系偏移量最大最小值
        /// </summary>
        /// <param name="colorCmdID"></param>
        /// <returns></returns>
        public (int minTime, int maxTime) GetRangeOfColorDelayTime(string colorCmdID)
        {
            // A colour command's DelayTime may move only between its neighbours in the parent's
            // ColorCmdList: from the previous sibling's DelayTime (0 for the first) to the next
            // sibling's DelayTime, or to the parent's DelayTime for the last. RGBGradient windows
            // are capped at 250 past the minimum. Example: a last colour command whose previous
            // sibling is at 10, with parent DelayTime 400, gets (10, 400), or (10, 260) if it is
            // an RGBGradient.
            int minTime, maxTime;
            var childCmd = _cmdDic[colorCmdID];
            var parentCmd = CommandUtility.GetParentCmd(childCmd);
            var childCmdList = parentCmd.ColorCmdList;
            var index = childCmdList.IndexOf(childCmd);
            if (index == 0)
            {
                minTime = 0;
                maxTime = childCmdList.Count == 1 
                    ? parentCmd.CmdData.DelayTime
                    : childCmdList[1].CmdData.DelayTime;
            }
            else
            {
                minTime = childCmdList[index - 1].CmdData.DelayTime;
                maxTime = index == childCmdList.Count - 1
                    ? parentCmd.CmdData.DelayTime
                    : childCmdList[index + 1].CmdData.DelayTime;
            }

            if (childCmd.CmdData.CmdType == CmdType.RGBGradient && maxTime - minTime > 250)
            {
                maxTime = minTime + 250;
            }
            
            return (minTime, maxTime);
        }

        /// <summary>
        /// 获取色系时间范围
        /// </summary>
        /// <param name="cmdID"></param>
        /// <returns></returns>
        public (int beginTime, int endTime) GetColorTimeRange(string cmdID)
        {
            // The time window a command's colour covers, relative to its parent. For a movement
            // command it runs from 0 to its first colour command's DelayTime, or over its whole
            // DelayTime when it has no colour commands. For a colour command it runs from its own
            // DelayTime to the next sibling's, or to the parent's DelayTime when it is last.
            // Unknown ids give (0, 0), and a null ColorCmdList counts as having no colour
            // commands.
            if (_cmdDic.TryGetValue(cmdID, out var cmd))
            {
                if (cmd is OrdinaryCmd ordinaryCmd)
                {
                    var colorCmdList = ordinaryCmd.ColorCmdList;
                    if (colorCmdList == null || colorCmdList.Count == 0)
                    {
                        return (0, ordinaryCmd.CmdData.DelayTime);
                    }
                    else
                    {
                        return (0, colorCmdList[0].CmdData.DelayTime);
                    }
                }
                else
                {
                    var parentCmd = CommandUtility.GetParentCmd(cmd);
                    var colorCmdList = parentCmd.ColorCmdList;
                    var index = colorCmdList.IndexOf(cmd);
                    if (index == colorCmdList.Count - 1)
                    {
                        return (cmd.CmdData.DelayTime, parentCmd.CmdData.DelayTime);
                    }
                    else
                    {
                        return (cmd.CmdData.DelayTime, colorCmdList[index + 1].CmdData.DelayTime);
                    }
                }
            }

            return (0, 0);
        }

        /// <summary>
        /// 获取前一个指令
        /// </summary>
        /// <param name="ordinaryCmdID"></param>
        public OrdinaryCmd GetPreOrdinaryCmd(string ordinaryCmdID)
        {
            // The command must not be first in its chain; Previous is read without a null check.
            var ordinaryCmd = (OrdinaryCmd)_cmdDic[ordinaryCmdID];
            var ownerDroneID = ordinaryCmd.OwnerDroneID;
            var (cmdLinkedList, _, _) = _droneToCmdDic[ownerDroneID];
            return cmdLinkedList.Find(ordinaryCmd).Previous.Value;
        }

        /// <summary>
        /// 获取后一个指令
        /// </summary>
        /// <param name="ordinaryCmdID"></param>
        /// <returns></returns>
        public OrdinaryCmd GetNextOrdinaryCmd(string ordinaryCmdID)
        {
            // The command must not be last in its chain; Next is read without a null check.
            var ordinaryCmd = (OrdinaryCmd)_cmdDic[ordinaryCmdID];
            var ownerDroneID = ordinaryCmd.OwnerDroneID;
            var (cmdLinkedList, _, _) = _droneToCmdDic[ownerDroneID];
            return cmdLinkedList.Find(ordinaryCmd).Next.Value;
        }

        /// <summary>
        /// 获取某指令在其他打包的对应指令
        /// </summary>
        /// <param name="cmdID"></param>
        /// <returns></returns>
        public BaseCmd[] GetSimilarCmdInOtherPack(string cmdID)
        {
            // Dispatches on the kind of command: colour commands are matched by parent offset and
            // colour index, movement commands by offset. Unknown ids give an empty array.
            if (_cmdDic.TryGetValue(cmdID, out var cmd))
            {
                if (cmd is IntDevCmd or RGBGradientCmd or HSVGradientCmd)
                {
                    return GetSimilarColorCmdInOtherPack(cmd);
                }

                if (cmd is OrdinaryCmd ordinaryCmd)
                {
                    return GetSimilarCmdInOtherPack(ordinaryCmd)
                        .Select<OrdinaryCmd, BaseCmd>(ordCmd => ordCmd)
                        .ToArray();
                }
            }

            return Array.Empty<BaseCmd>();
        }

        /// <summary>
        /// Finds the matching colour commands in the first same-named pack of every other drone,
        /// using the same offsets and both types. The command must be packed, since its pack is
        /// looked up through OwnerPackID.
        /// </summary>
        public BaseCmd[] GetSimilarColorCmdInOtherPack(BaseCmd colorCmd)
        {
            var ownerDroneID = colorCmd.OwnerDroneID;
            var ownerPackID = colorCmd.OwnerPackID;
            var (parentCmdIndex, colorCmdIndex) = GetColorCmdIndexInPack(colorCmd);
            var parentCmdType = CommandUtility.GetParentCmd(colorCmd).CmdData.CmdType;
            var packName = _packDic[ownerPackID].PackData.PackName;
            var cmds = new List<BaseCmd>();
            foreach (var otherDroneID in _droneToCmdDic.Keys)
            {
                if (otherDroneID != ownerDroneID)
                {
                    var pack = _droneToCmdDic[otherDroneID].droneToPackList.FirstOrDefault(pack => pack.PackData.PackName == packName);
                    if (pack != null)
                    {
                        var cmdType = colorCmd.CmdData.CmdType;
                        var intDevCmd = GetColorCmdInPack(pack, parentCmdIndex, colorCmdIndex, parentCmdType, cmdType);
                        if (intDevCmd != null)
                        {
                            cmds.Add(intDevCmd);
                        }
                    }
                }
            }

            return cmds.ToArray();
        }
        
        /// <summary>
        /// Finds the matching movement commands in the first same-named pack of every other drone,
        /// at the same offset and of the same type. The command must be packed.
        /// </summary>
        public OrdinaryCmd[] GetSimilarCmdInOtherPack(OrdinaryCmd ordinaryCmd)
        {
            var ownerDroneID = ordinaryCmd.OwnerDroneID;
            var ownerPackID = ordinaryCmd.OwnerPackID;
            var cmdIndex = GetCmdIndexInPack(ordinaryCmd);
            var cmdType = ordinaryCmd.CmdData.CmdType;
            var packName = _packDic[ownerPackID].PackData.PackName;
            var cmds = new List<OrdinaryCmd>();
            foreach (var otherDroneID in _droneToCmdDic.Keys)
            {
                if (otherDroneID != ownerDroneID)
                {
                    var pack = _droneToCmdDic[otherDroneID].droneToPackList.FirstOrDefault(pack => pack.PackData.PackName == packName);
                    if (pack != null)
                    {
                        var ordCmd = GetOrdinaryCmdInPack(pack, cmdIndex, cmdType);
                        if (ordCmd != null)
                        {
                            cmds.Add(ordCmd);
                        }
                    }
                }
            }

            return cmds.ToArray();
        }

        /// <summary>
        /// With no movement ids the colour path runs. Otherwise only the movement path runs and
        /// colorCmdIDs is not read; matched movement commands bring their own colour commands
        /// along.
        /// </summary>
        public (string packID, string[] ordinaryCmdIDs, string[] colorCmdIDs)[] GetSimilarRemoveCmdsInOtherPack(
            string ownerPackID, string[] ordinaryCmdIDs, string[] colorCmdIDs)
        {
            var ownerPack = _packDic[ownerPackID];
            if (ordinaryCmdIDs.Length == 0)
            {
                return GetSimilarRemoveColorCmdsInOtherPack(ownerPack, colorCmdIDs);
            }

            return GetSimilarRemoveOrdinaryCmdsInOtherPack(ownerPack, ordinaryCmdIDs);
        }

        /// <summary>
        /// 获取指定时间的实体位置和颜色
        /// </summary>
        /// <param name="droneID"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public (Vector3 entityPos, Color32 entityColor, bool containsMove) GetEntityValuesAtTime(int droneID,
            int time)
        {
            // Samples one drone at a given time. The position comes from the first movement
            // command whose EndTime is at or after time, or from the last command once time is
            // past the end. containsMove is true if that command or any command before it is not a
            // static type. The colour is found by replaying the colour chain. Unknown drones give
            // the origin, black and false.
            var entityPos = Vector3.zero;
            var entityColor = Color.black;
            var containsMove = false;
            
            // Replays the colour chain up to time. Each colour command ends at its EndTime and
            // begins at the previous one's EndTime, or at 0 for the first. Inside an IntDev window
            // the previous colour is kept, so the IntDev's own colour shows only from its EndTime
            // onward. Gradients compute their colour from the previous colour across their window.
            // Other types leave the colour black. Example: with an IntDev ending at 100 followed
            // by a gradient ending at 200, time 50 is black, and time 150 is the gradient's colour
            // from the IntDev's end colour with begin time 100.
            void setEntityColor(LinkedList<BaseCmd> colorCmdLinkedList)
            {
                if (colorCmdLinkedList.Count > 0)
                {
                    var cmdBeginTime = 0;
                    var lastCmd = colorCmdLinkedList.Last.Value;
                    // Past the last EndTime the drone shows the last command's end colour, with
                    // the begin time taken from the command before it, or 0 when there is only
                    // one.
                    if (time >= lastCmd.EndTime)
                    {
                        if (colorCmdLinkedList.Count > 1)
                        {
                            cmdBeginTime = colorCmdLinkedList.Last.Previous.Value.EndTime;
                        }
                        
                        entityColor = CommandUtility.GetEndColor(lastCmd, cmdBeginTime);
                        return;
                    }

                    var node = colorCmdLinkedList.First;
                    var preColor = Color.black;
                    for (; node != null; node = node.Next)
                    {
                        var baseCmd = node.Value;
                        if (time < baseCmd.EndTime)
                        {
                            switch (baseCmd)
                            {
                                case IntDevCmd:
                                    entityColor = preColor;
                                    return;
                                case RGBGradientCmd rgbGradientCmd:
                                    entityColor = rgbGradientCmd.GetColor32(preColor, cmdBeginTime, time);
                                    return;
                                case HSVGradientCmd hsvGradientCmd:
                                    entityColor = hsvGradientCmd.GetColor(preColor, cmdBeginTime, time);
                                    return;
                                default:
                                    return;
                            }
                        }
                        
                        preColor = CommandUtility.GetEndColor(baseCmd, cmdBeginTime);
                        cmdBeginTime = baseCmd.EndTime;
                    }
                }
            }

            if (this._droneToCmdDic.TryGetValue(droneID, out var valueTuple))
            {
                var (ordinaryCmdLinkedList, colorCmdLinkedList, _) = valueTuple;
                for (var node = ordinaryCmdLinkedList.First; node != null; node = node.Next)
                {
                    var ordinaryCmd = node.Value;
                    if (!GameUtility.IsStaticCmd(ordinaryCmd.CmdData.CmdType))
                    {
                        containsMove = true;
                    }
                    
                    // <= means a time exactly on a boundary belongs to the earlier command.
                    if (time <= ordinaryCmd.EndTime || node.Next == null)
                    {
                        entityPos = ordinaryCmd.GetVector3(time);
                        break;
                    }
                }
                
                setEntityColor(colorCmdLinkedList);
            }

            return (entityPos, entityColor, containsMove);
        }

        /// <summary>
        /// Returns true when both times fall within the same movement command, judged by StartTime.
        /// The times are put in order first, then the chain is walked from the end: the first
        /// command whose StartTime is at most posTime decides, and the answer is true if preTime is
        /// also at or after that start. Example with starts 0, 50 and 100: (60, 80) gives true and
        /// (40, 80) gives false. Times before the first start, and unknown drones, give false.
        /// </summary>
        public bool InSameCmd(int droneID, int preTime, int posTime)
        {
            if (_droneToCmdDic.TryGetValue(droneID, out var valueTuple))
            {
                var (ordinaryCmdLinkedList, _, _) = valueTuple;
                LinkedListNode<OrdinaryCmd> node;
                if (preTime > posTime)
                {
                    (posTime, preTime) = (preTime, posTime);
                }

                for (node = ordinaryCmdLinkedList.Last; node != null; node = node.Previous)
                {
                    var startTime = node.Value.StartTime;
                    if (preTime >= startTime)
                    {
                        return true;
                    }

                    if (posTime >= startTime)
                    {
                        return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Orders a selection on one drone for packing and similar actions, and returns an empty
        /// array when the selection is not acceptable. The inputs are copied into lists because the
        /// Try methods remove the ids they match, leaving only ids that are not on the movement
        /// chain. If nothing matched the movement chain, a single leftover id is returned
        /// unchanged, and several leftover ids go through the colour-run check. Otherwise the
        /// leftover colour commands must all belong to commands in the result, and they are not
        /// themselves returned.
        /// </summary>
        public string[] GetSortedIDs(int ownerDroneID, string[] packIDs, string[] cmdIDs)
        {
            var packIDList = new List<string>(packIDs.Length);
            packIDList.AddRange(packIDs);
            var cmdIDList = new List<string>(cmdIDs.Length);
            cmdIDList.AddRange(cmdIDs);
            if (TryGetSortedIDs(ownerDroneID, packIDList, cmdIDList, out var sortedIDList))
            {
                if (sortedIDList.Count == 0)
                {
                    if (cmdIDList.Count == 1)
                    {
                        sortedIDList.AddRange(cmdIDList);
                    }
                    else
                    {
                        // The colour result is returned whatever the Try method reports.
                        TryGetColorSortedIDs(ownerDroneID, cmdIDList, out sortedIDList);
                        return sortedIDList.ToArray();
                    }
                }
                else
                {
                    if (ContainsExtraColorCmd(cmdIDList, sortedIDList))
                    {
                        return Array.Empty<string>();
                    }
                }

                return sortedIDList.ToArray();
            }
            
            return Array.Empty<string>();
        }
        
        #endregion
        
        #region UI
        /// <summary>
        /// 取消选中某个指令
        /// </summary>
        /// <param name="cmdID"></param>
        public void DeselectCmdOnly(string cmdID)
        {
            // Clears one command's selection on its item and then in the UI: a packed command is
            // deselected on its pack row by pack id, any other command on its drone row by drone
            // id. The gizmo is hidden even for an id that is not in _cmdDic; a null or empty id
            // does nothing.
            if (string.IsNullOrEmpty(cmdID))
            {
                return;
            }

            _cmdItemComponent.DeselectCmdOnly(cmdID);
            if (this._cmdDic.TryGetValue(cmdID, out var baseCmd))
            {
                var ownerDroneID = baseCmd.OwnerDroneID;
                var ownerCmdID = baseCmd.OwnerPackID;
                if (string.IsNullOrEmpty(ownerCmdID))
                {
                    _procedureDesign.UIController.DeselectCmd(ownerDroneID, cmdID);
                }
                else
                {
                    _procedureDesign.UIController.DeselectCmd(ownerCmdID, cmdID);
                }
            }
            
            _glAxisComponent.HideCmdGLAxis(cmdID);
        }

        /// <summary>
        /// 取消选中某个打包
        /// </summary>
        /// <param name="packID"></param>
        public void DeselectPackOnly(string packID)
        {
            // Only the UI controller is told; no item or gizmo is touched here.
            if (string.IsNullOrEmpty(packID))
            {
                return;
            }
            
            if (_packDic.TryGetValue(packID, out var pack))
            {
                var ownerDroneID = pack.OwnerDroneID;
                _procedureDesign.UIController.DeselectPack(ownerDroneID, packID);
            }
        }
        
        /// <summary>
        /// 取消选中某个贝塞尔点
        /// </summary>
        /// <param name="cmdID"></param>
        public void DeselectBezierPointOnly(string cmdID, BezierPointType bezierPointType)
        {
            // Bezier handle selection lives only on the item component and the shared handle
            // gizmo.
            if (string.IsNullOrEmpty(cmdID))
            {
                return;
            }

            _cmdItemComponent.DeselectBezierPointOnly(cmdID, bezierPointType);
            _glAxisComponent.HideBezierPointGLAxis();
        }
        
        /// <summary>
        /// 选中打包
        /// </summary>
        /// <param name="packIDs"></param>
        public void SelectPacksOnly(params string[] packIDs)
        {
            // All the packs are sent with the first pack's drone, so they are expected to belong
            // to the same drone.
            if (packIDs.Length == 0)
            {
                return;
            }

            var ownerDroneID = _packDic[packIDs[0]].OwnerDroneID;
            _procedureDesign.UIController.SelectPacks(ownerDroneID, packIDs);
        }

        /// <summary>
        /// 选中指令
        /// </summary>
        /// <param name="cmdIDs"></param>
        public void SelectCmdsOnly(params string[] cmdIDs)
        {
            // Selects the items, then splits the ids for the UI into unpacked ones, reported per
            // drone, and packed ones, reported per pack. Only the last drone id and the last pack
            // id seen are used, so the ids are expected to come from one drone and at most one
            // pack. Unknown ids throw.
            if (cmdIDs.Length == 0)
            {
                return;
            }
            
            var preCmdIDList = new List<string>();
            var ownerCmdIDList = new List<string>();
            
            int ownerDroneID = -1;
            var ownerCmdID = String.Empty;
            foreach (var cmdID in cmdIDs)
            {
                _cmdItemComponent.SelectCmdOnly(cmdID);
                var cmd = _cmdDic[cmdID];
                if (string.IsNullOrEmpty(cmd.OwnerPackID))
                {
                    preCmdIDList.Add(cmdID);
                    ownerDroneID = cmd.OwnerDroneID;
                }
                else
                {
                    ownerCmdIDList.Add(cmdID);
                    ownerCmdID = cmd.OwnerPackID;
                }
            }

            if (ownerDroneID != -1)
            {
                _procedureDesign.UIController.SelectCmds(ownerDroneID, preCmdIDList);
            }
            
            if (!string.IsNullOrEmpty(ownerCmdID))
            {
                _procedureDesign.UIController.SelectCmds(ownerCmdID, ownerCmdIDList);
            }
        }

        /// <summary>
        /// 选中贝塞尔控制点
        /// </summary>
        /// <param name="cmdID"></param>
        public void SelectBezierPointOnly(string cmdID, BezierPointType bezierPointType)
        {
            if (string.IsNullOrEmpty(cmdID))
            {
                return;
            }

            _cmdItemComponent.SelectBezierPointOnly(cmdID, bezierPointType);
        }

        /// <summary>
        /// 打包
        /// </summary>
        public void PackageCmds(string newPackID, PackData newPackData, int ownerDroneID, string[] sortedOrdinaryCmdIDs)
        {
            // Creates a pack over the given ids, which should be the contiguous, chain-ordered run
            // produced by GetSortedIDs, and tags those commands and their colour commands. The
            // chains are not reordered, and no UI or item update happens here.
            var newPack = new Pack(newPackID, newPackData, ownerDroneID, sortedOrdinaryCmdIDs);
            _packDic[newPackID] = newPack;
            _droneToCmdDic[ownerDroneID].droneToPackList.Add(newPack);
            foreach (var cmdID in sortedOrdinaryCmdIDs)
            {
                var ordinaryCmd = (OrdinaryCmd)_cmdDic[cmdID];
                ordinaryCmd.OwnerPackID = newPackID;
                ordinaryCmd.ColorCmdList?.ForEach(colorCmd => { colorCmd.OwnerPackID = newPackID; });
            }
        }

        /// <summary>
        /// 解除打包
        /// </summary>
        public void UnpackCmds(string packID)
        {
            // Removes the pack and clears OwnerPackID on its commands and their colour commands;
            // the commands themselves stay where they are on the chains.
            var pack = _packDic[packID];
            var ownerDroneID = pack.OwnerDroneID;
            _packDic.Remove(packID);
            _droneToCmdDic[ownerDroneID].droneToPackList.Remove(pack);
            foreach (var cmdID in pack.OrdinaryCmdIDList)
            {
                var ordinaryCmd = (OrdinaryCmd)_cmdDic[cmdID];
                ordinaryCmd.OwnerPackID = string.Empty;
                ordinaryCmd.ColorCmdList?.ForEach(colorCmd => { colorCmd.OwnerPackID = string.Empty; });
            }
        }

        /// <summary>
        /// 设置重命名
        /// </summary>
        public void SetPackName(string packID, string packName)
        {
            // Renames in place; unknown ids are ignored, and the UI is not refreshed here.
            if (_packDic.TryGetValue(packID, out var pack))
            {
                pack.PackData.PackName = packName;
            }
        }

        /// <summary>
        /// 设置是否锁定
        /// </summary>
        public void SetIsLocked(string cmdID, bool isLocked)
        {
            // Stores the lock flag on the data of the command types that have one. For TakeOff,
            // Land, Cal and colour commands nothing is stored, but the UI is still told.
            var ordinaryCmd = _cmdDic[cmdID];
            switch (ordinaryCmd.CmdData)
            {
                case Move3DCmdData move3DCmdData:
                    move3DCmdData.IsLocked = isLocked;
                    break;
                case AroundCmdData aroundCmdData:
                    aroundCmdData.IsLocked = isLocked;
                    break;
                case AroundHCmdData aroundHCmdData:
                    aroundHCmdData.IsLocked = isLocked;
                    break;
                case AroundDCmdData aroundDCmdData:
                    aroundDCmdData.IsLocked = isLocked;
                    break;
                case BezierCurveCmdData bezierCurveCmdData:
                    bezierCurveCmdData.IsLocked = isLocked;
                    break;
                case CircleCmdData circleCmdData:
                    circleCmdData.IsLocked = isLocked;
                    break;
            }

            _procedureDesign.UIController.SetIsLocked(ordinaryCmd.OwnerDroneID, cmdID, isLocked);
        }
        
        /// <summary>
        /// 设置普通指令偏移量
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="delayTime"></param>
        public void SetOrdinaryDelayTime(string cmdID, int delayTime)
        {
            // Changes a movement command's duration: its colour items are repositioned, its UI row
            // is refreshed, and so is its pack row if it is packed; then later commands are
            // re-timed. Positions further down the chain do not depend on this change, so no
            // position pass runs.
            var ordinaryCmd = (OrdinaryCmd)_cmdDic[cmdID];
            ordinaryCmd.CmdData.DelayTime = delayTime;
            ordinaryCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                var colorCmdID = colorCmd.CmdID;
                var pos = colorCmd.CmdEntityPos;
                _cmdItemComponent.SetEntityPos(colorCmdID, pos);
            });
            var ownerDroneID = ordinaryCmd.OwnerDroneID;
            var ownerCmd = ordinaryCmd.OwnerPackID;
            _procedureDesign.UIController.SetCmdData(ownerDroneID, ownerCmd, cmdID);
            // A packed command also refreshes its pack row, which shows pack-level data.
            if (!string.IsNullOrEmpty(ownerCmd))
            {
                _procedureDesign.UIController.SetPackData(ownerDroneID, ownerCmd, _packDic[ownerCmd].PackData);
            }
            
            OnUpdateCmdDelayTime(ordinaryCmd);
        }

        /// <summary>
        /// 设置闪灯指令偏移量
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="delayTime"></param>
        public void SetColorDelayTime(string cmdID, int delayTime)
        {
            // No re-timing runs here, because a colour DelayTime is an offset within its parent
            // (bounded by GetRangeOfColorDelayTime) and so the movement chain does not move.
            var colorCmd = _cmdDic[cmdID];
            colorCmd.CmdData.DelayTime = delayTime;
            _cmdItemComponent.SetEntityPos(cmdID, colorCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, cmdID);
        }

        /// <summary>
        /// 设置起飞高度
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="height"></param>
        /// <param name="isDeltaMove"></param>
        public void SetTakeOffHeight(string cmdID, int height, bool isDeltaMove)
        {
            // Changing the take-off height moves only the end point, so a position pass follows
            // and times stay as they are.
            var takeoffCmd = _cmdDic[cmdID] as TakeoffCmd;
            takeoffCmd.TakeOffCmdData.TargetHeight = height;
            _cmdItemComponent.SetEntityPos(cmdID, takeoffCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(takeoffCmd.OwnerDroneID, takeoffCmd.OwnerPackID, takeoffCmd.CmdID);
            takeoffCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            OnUpdateCmdVector3(takeoffCmd, isDeltaMove);
        }

        /// <summary>
        /// 设置3D移动指令的终点
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="target"></param>
        /// <param name="isDeltaMove"></param>
        public void SetMove3DTarget(string cmdID, Vector3Int target, bool isDeltaMove)
        {
            // The target is stored as separate integer coordinates; only positions further down
            // the chain change.
            var move3DCmd = _cmdDic[cmdID] as Move3DCmd;
            var data = move3DCmd.Move3DCmdData;
            data.TargetX = target.x;
            data.TargetY = target.y;
            data.TargetZ = target.z;
            _cmdItemComponent.SetEntityPos(cmdID, move3DCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(move3DCmd.OwnerDroneID, move3DCmd.OwnerPackID, move3DCmd.CmdID);
            move3DCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            OnUpdateCmdVector3(move3DCmd, isDeltaMove);
        }

        /// <summary>
        /// 设置环绕半周，半圆周，直线时间
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="halfTime"></param>
        public void SetAroundHalfTime(string cmdID, int halfTime)
        {
            // The half-turn time changes the duration only: colour items are repositioned, rows
            // are refreshed, and then a time pass runs.
            var aroundCmd = _cmdDic[cmdID] as AroundCmd;
            aroundCmd.AroundCmdData.HalfAroundTime = halfTime;
            aroundCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                var colorCmdID = colorCmd.CmdID;
                var pos = colorCmd.CmdEntityPos;
                _cmdItemComponent.SetEntityPos(colorCmdID, pos);
            });
            var ownerDroneID = aroundCmd.OwnerDroneID;
            var ownerCmd = aroundCmd.OwnerPackID;
            _procedureDesign.UIController.SetCmdData(ownerDroneID, ownerCmd, cmdID);
            if (!string.IsNullOrEmpty(ownerCmd))
            {
                _procedureDesign.UIController.SetPackData(ownerDroneID, ownerCmd, _packDic[ownerCmd].PackData);
            }

            OnUpdateCmdDelayTime(aroundCmd);
        }

        /// <summary>
        /// 设置环绕指令的中心点
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="point"></param>
        /// <param name="isDeltaMove"></param>
        public void SetAroundPoint(string cmdID, Vector2Int point, bool isDeltaMove)
        {
            // The centre is stored as two integers, PointX and PointY; the end point can move, so
            // positions further down the chain follow.
            var aroundCmd = _cmdDic[cmdID] as AroundCmd;
            var data = aroundCmd.AroundCmdData;
            data.PointX = point.x;
            data.PointY = point.y;
            _cmdItemComponent.SetEntityPos(cmdID, aroundCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(aroundCmd.OwnerDroneID, aroundCmd.OwnerPackID, aroundCmd.CmdID);
            aroundCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            OnUpdateCmdVector3(aroundCmd, isDeltaMove);
        }

        /// <summary>
        /// 设置环绕半周，半圆周，直线数量
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="halfNum"></param>
        /// <param name="isDeltaMove"></param>
        public void SetAroundHalfNum(string cmdID, int halfNum, bool isDeltaMove)
        {
            // The number of half-turns changes both the duration and the end point, so the
            // combined pass runs.
            var aroundCmd = _cmdDic[cmdID] as AroundCmd;
            aroundCmd.AroundCmdData.HalfAroundNum = halfNum;
            var ownerDroneID = aroundCmd.OwnerDroneID;
            var ownerCmd = aroundCmd.OwnerPackID;
            _cmdItemComponent.SetEntityPos(cmdID, aroundCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(ownerDroneID, ownerCmd, aroundCmd.CmdID);
            aroundCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            if (!string.IsNullOrEmpty(ownerCmd))
            {
                _procedureDesign.UIController.SetPackData(ownerDroneID, ownerCmd, _packDic[ownerCmd].PackData);
            }
            OnUpdateCmdDelayTimeAndVector3(aroundCmd, isDeltaMove);
        }

        /// <summary>
        /// 设置环绕方向
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="isClockwise"></param>
        public void SetAroundIsClockwise(string cmdID, bool isClockwise)
        {
            // Only the data and the UI row change; no item update, position pass or time pass runs
            // here.
            var aroundCmd = _cmdDic[cmdID] as AroundCmd;
            aroundCmd.AroundCmdData.IsClockwise = isClockwise;
            _procedureDesign.UIController.SetCmdData(aroundCmd.OwnerDroneID, aroundCmd.OwnerPackID, aroundCmd.CmdID);
        }

        /// <summary>
        /// 环绕上升
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="point"></param>
        /// <param name="height"></param>
        /// <param name="isDeltaMove"></param>
        public void SetAroundHPoint(string cmdID, Vector2Int point, int height, bool isDeltaMove)
        {
            // Sets the centre and the target height together, then runs a position pass.
            var aroundHCmd = _cmdDic[cmdID] as AroundHCmd;
            var data = aroundHCmd.AroundHCmdData;
            data.PointX = point.x;
            data.PointY = point.y;
            aroundHCmd.AroundHCmdData.TargetHeight = height;
            _cmdItemComponent.SetEntityPos(cmdID, aroundHCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(aroundHCmd.OwnerDroneID, aroundHCmd.OwnerPackID, aroundHCmd.CmdID);
            aroundHCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            OnUpdateCmdVector3(aroundHCmd, isDeltaMove);
        }

        /// <summary>
        /// 环绕上升方向
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="isClockwise"></param>
        public void SetAroundHIsClockwise(string cmdID, bool isClockwise)
        {
            var aroundHCmd = _cmdDic[cmdID] as AroundHCmd;
            aroundHCmd.AroundHCmdData.IsClockwise = isClockwise;
            _procedureDesign.UIController.SetCmdData(aroundHCmd.OwnerDroneID, aroundHCmd.OwnerPackID, aroundHCmd.CmdID);
        }

        /// <summary>
        /// 螺旋环绕中心点
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="point"></param>
        /// <param name="height"></param>
        /// <param name="isDeltaMove"></param>
        public void SetAroundDPoint(string cmdID, Vector2Int point, int height, bool isDeltaMove)
        {
            // Same steps as SetAroundHPoint, for an AroundD command.
            var aroundDCmd = _cmdDic[cmdID] as AroundDCmd;
            var data = aroundDCmd.AroundDCmdData;
            data.PointX = point.x;
            data.PointY = point.y;
            data.TargetHeight = height;
            _cmdItemComponent.SetEntityPos(cmdID, aroundDCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(aroundDCmd.OwnerDroneID, aroundDCmd.OwnerPackID, aroundDCmd.CmdID);
            aroundDCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            OnUpdateCmdVector3(aroundDCmd, isDeltaMove);
        }

        /// <summary>
        /// 螺旋环绕度数
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="degree"></param>
        /// <param name="isDeltaMove"></param>
        public void SetAroundDegree(string cmdID, int degree, bool isDeltaMove)
        {
            // Degree sets the length of the arc and so the end point; a position pass follows.
            var aroundDCmd = _cmdDic[cmdID] as AroundDCmd;
            aroundDCmd.AroundDCmdData.Degree = degree;
            _cmdItemComponent.SetEntityPos(cmdID, aroundDCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(aroundDCmd.OwnerDroneID, aroundDCmd.OwnerPackID, aroundDCmd.CmdID);
            aroundDCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            OnUpdateCmdVector3(aroundDCmd, isDeltaMove);
        }

        /// <summary>
        /// 螺旋环绕方向
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="isClockwise"></param>
        /// <param name="isDeltaMove"></param>
        public void SetAroundDIsClockwise(string cmdID, bool isClockwise, bool isDeltaMove)
        {
            // Unlike the Around and AroundH direction setters, this one runs a position pass after
            // the change.
            var aroundDCmd = _cmdDic[cmdID] as AroundDCmd;
            aroundDCmd.AroundDCmdData.IsClockwise = isClockwise;
            _procedureDesign.UIController.SetCmdData(aroundDCmd.OwnerDroneID, aroundDCmd.OwnerPackID, aroundDCmd.CmdID);
            OnUpdateCmdVector3(aroundDCmd, isDeltaMove);
        }

        /// <summary>
        /// 贝塞尔曲线设置终点
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="target"></param>
        /// <param name="isDeltaMove"></param>
        public void SetBezierCurveTarget(string cmdID, Vector3Int target, bool isDeltaMove)
        {
            // Sets the end point, re-positions later commands, and redraws this curve's handles
            // last.
            var bezierCurveCmd = _cmdDic[cmdID] as BezierCurveCmd;
            var data = bezierCurveCmd.BezierCurveCmdData;
            data.TargetX = target.x;
            data.TargetY = target.y;
            data.TargetZ = target.z;
            _cmdItemComponent.SetEntityPos(cmdID, bezierCurveCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(bezierCurveCmd.OwnerDroneID, bezierCurveCmd.OwnerPackID,
                bezierCurveCmd.CmdID);
            bezierCurveCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            OnUpdateCmdVector3(bezierCurveCmd, isDeltaMove);
            _cmdItemComponent.SetBezierCurvePoint(cmdID, data);
        }

        /// <summary>
        /// 贝塞尔曲线设置类型
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="bezierCurveType"></param>
        public void SetBezierCurveType(string cmdID, BezierCurveType bezierCurveType)
        {
            // Switching between Bezier3 and Bezier4 leaves the end point where it is, so no pass
            // runs; the item component redraws the curve for the new type.
            var bezierCurveCmd = _cmdDic[cmdID] as BezierCurveCmd;
            var data = bezierCurveCmd.BezierCurveCmdData;
            data.BezierCurveType = bezierCurveType;
            _cmdItemComponent.SetBezierCurveType(cmdID, data);
            _procedureDesign.UIController.SetCmdData(bezierCurveCmd.OwnerDroneID, bezierCurveCmd.OwnerPackID,
                bezierCurveCmd.CmdID);
            bezierCurveCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
        }

        /// <summary>
        /// 贝塞尔曲线设置控制点1
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="point1"></param>
        public void SetBezierCurvePoint1(string cmdID, Vector3Int point1)
        {
            // Control point 1 is written to the slot of the current curve type. Bezier3 and
            // Bezier4 keep separate point-1 fields, so switching type later uses the other type's
            // stored point. Any other type throws.
            var bezierCurveCmd = _cmdDic[cmdID] as BezierCurveCmd;
            var data = bezierCurveCmd.BezierCurveCmdData;
            switch (data.BezierCurveType)
            {
                case BezierCurveType.Bezier3:
                    data.Bezier3Point1X = point1.x;
                    data.Bezier3Point1Y = point1.y;
                    data.Bezier3Point1Z = point1.z;
                    break;
                case BezierCurveType.Bezier4:
                    data.Bezier4Point1X = point1.x;
                    data.Bezier4Point1Y = point1.y;
                    data.Bezier4Point1Z = point1.z;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            _cmdItemComponent.SetBezierCurvePoint(cmdID, data);
            _procedureDesign.UIController.SetCmdData(bezierCurveCmd.OwnerDroneID, bezierCurveCmd.OwnerPackID,
                bezierCurveCmd.CmdID);
            bezierCurveCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
        }

        /// <summary>
        /// 贝塞尔曲线设置控制点2
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="point2"></param>
        public void SetBezierCurvePoint2(string cmdID, Vector3Int point2)
        {
            // Point 2 exists only for Bezier4; it is written whatever the current type is.
            var bezierCurveCmd = _cmdDic[cmdID] as BezierCurveCmd;
            var data = bezierCurveCmd.BezierCurveCmdData;
            data.Bezier4Point2X = point2.x;
            data.Bezier4Point2Y = point2.y;
            data.Bezier4Point2Z = point2.z;
            _cmdItemComponent.SetBezierCurvePoint(cmdID, data);
            _procedureDesign.UIController.SetCmdData(bezierCurveCmd.OwnerDroneID, bezierCurveCmd.OwnerPackID,
                bezierCurveCmd.CmdID);
            bezierCurveCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
        }

        /// <summary>
        /// 贝塞尔曲线设置控制点
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        public void SetBezierCurvePoint(string cmdID, Vector3Int point1, Vector3Int point2)
        {
            // Writes both Bezier4 control points at once and leaves the Bezier3 point alone.
            var bezierCurveCmd = _cmdDic[cmdID] as BezierCurveCmd;
            var data = bezierCurveCmd.BezierCurveCmdData;
            data.Bezier4Point1X = point1.x;
            data.Bezier4Point1Y = point1.y;
            data.Bezier4Point1Z = point1.z;
            data.Bezier4Point2X = point2.x;
            data.Bezier4Point2Y = point2.y;
            data.Bezier4Point2Z = point2.z;
            _cmdItemComponent.SetBezierCurvePoint(cmdID, data);
            _procedureDesign.UIController.SetCmdData(bezierCurveCmd.OwnerDroneID, bezierCurveCmd.OwnerPackID,
                bezierCurveCmd.CmdID);
            bezierCurveCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
        }

        /// <summary>
        /// 贝塞尔曲线选中后是否镜像
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="isSymmetry"></param>
        public void SetBezierSymmetry(string cmdID, bool isSymmetry)
        {
            // Only the flag and the UI row change.
            var bezierCurveCmd = _cmdDic[cmdID] as BezierCurveCmd;
            bezierCurveCmd.BezierCurveCmdData.ISSymmetry = isSymmetry;
            _procedureDesign.UIController.SetCmdData(bezierCurveCmd.OwnerDroneID, bezierCurveCmd.OwnerPackID,
                bezierCurveCmd.CmdID);
        }

        /// <summary>
        /// 设置闪灯颜色
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="color32"></param>
        public void SetIntDevColor(string cmdID, Color32 color32)
        {
            // Stores R, G and B; the alpha of color32 is not kept.
            var intDevCmd = _cmdDic[cmdID] as IntDevCmd;
            var data = intDevCmd.IntDevCmdData;
            data.R = color32.r;
            data.G = color32.g;
            data.B = color32.b;
            _cmdItemComponent.SetEntityColor(cmdID, color32);
            _procedureDesign.UIController.SetCmdData(intDevCmd.OwnerDroneID, intDevCmd.OwnerPackID, intDevCmd.CmdID);
        }

        /// <summary>
        /// 设置rgb渐变闪烁
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="flicker"></param>
        public void SetRGBGradientFlicker(string cmdID, bool flicker)
        {
            // Only the flag and the UI row change; no item, position or timing update runs.
            var rgbGradientCmd = _cmdDic[cmdID] as RGBGradientCmd;
            rgbGradientCmd.RGBGradientCmdData.Flicker = flicker;
            _procedureDesign.UIController.SetCmdData(rgbGradientCmd.OwnerDroneID, rgbGradientCmd.OwnerPackID,
                rgbGradientCmd.CmdID);
        }

        /// <summary>
        /// 设置rgb渐变闪烁控制灯数
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="flickerCount"></param>
        public void SetRGBGradientFlickerCount(string cmdID, int flickerCount)
        {
            // Stored as given, with no range check here.
            var rgbGradientCmd = _cmdDic[cmdID] as RGBGradientCmd;
            rgbGradientCmd.RGBGradientCmdData.FlickerCount = flickerCount;
            _procedureDesign.UIController.SetCmdData(rgbGradientCmd.OwnerDroneID, rgbGradientCmd.OwnerPackID,
                rgbGradientCmd.CmdID);
        }

        /// <summary>
        /// 设置rgb渐变目标颜色
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="color32"></param>
        public void SetRGBGradientColor(string cmdID, Color32 color32)
        {
            // Stores R, G and B and recolours the item; the alpha is not kept.
            var rgbGradientCmd = _cmdDic[cmdID] as RGBGradientCmd;
            var data = rgbGradientCmd.RGBGradientCmdData;
            data.R = color32.r;
            data.G = color32.g;
            data.B = color32.b;
            _cmdItemComponent.SetEntityColor(cmdID, color32);
            _procedureDesign.UIController.SetCmdData(rgbGradientCmd.OwnerDroneID, rgbGradientCmd.OwnerPackID,
                rgbGradientCmd.CmdID);
        }

        /// <summary>
        /// 设置hsv渐变闪烁
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="flicker"></param>
        public void SetHSVGradientFlicker(string cmdID, bool flicker)
        {
            var hsvGradientCmd = _cmdDic[cmdID] as HSVGradientCmd;
            hsvGradientCmd.HSVGradientCmdData.Flicker = flicker;
            _procedureDesign.UIController.SetCmdData(hsvGradientCmd.OwnerDroneID, hsvGradientCmd.OwnerPackID,
                hsvGradientCmd.CmdID);
        }

        /// <summary>
        /// 设置hsv渐变闪烁控制灯数量
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="flickCount"></param>
        public void SetHSVGradientFlickerCount(string cmdID, int flickCount)
        {
            var hsvGradientCmd = _cmdDic[cmdID] as HSVGradientCmd;
            hsvGradientCmd.HSVGradientCmdData.FlickerCount = flickCount;
            _procedureDesign.UIController.SetCmdData(hsvGradientCmd.OwnerDroneID, hsvGradientCmd.OwnerPackID,
                hsvGradientCmd.CmdID);
        }

        /// <summary>
        /// 设置hsv渐变闪烁控制目标HSV
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="hsv"></param>
        public void SetHSVGradientColor(string cmdID, (int h, int s, int v) hsv)
        {
            // H, S and V are stored as integers, and the item is recoloured through
            // CommandUtility.HSVToRGB.
            var hsvGradientCmd = _cmdDic[cmdID] as HSVGradientCmd;
            var data = hsvGradientCmd.HSVGradientCmdData;
            data.H = hsv.h;
            data.S = hsv.s;
            data.V = hsv.v;
            _cmdItemComponent.SetEntityColor(cmdID, CommandUtility.HSVToRGB(hsv));
            _procedureDesign.UIController.SetCmdData(hsvGradientCmd.OwnerDroneID, hsvGradientCmd.OwnerPackID,
                hsvGradientCmd.CmdID);
        }

        /// <summary>
        /// 设置圆周圆周半周时间
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="halfTime"></param>
        public void SetCircleHalfTime(string cmdID, int halfTime)
        {
            // Circle counterpart of SetAroundHalfTime: the duration changes, then a time pass
            // runs.
            var circleCmd = _cmdDic[cmdID] as CircleCmd;
            circleCmd.CircleCmdData.HalfCircleTime = halfTime;
            circleCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                var colorCmdID = colorCmd.CmdID;
                var pos = colorCmd.CmdEntityPos;
                _cmdItemComponent.SetEntityPos(colorCmdID, pos);
            });
            
            var ownerDroneID = circleCmd.OwnerDroneID;
            var ownerCmd = circleCmd.OwnerPackID;
            _procedureDesign.UIController.SetCmdData(ownerDroneID, ownerCmd, cmdID);
            if (!string.IsNullOrEmpty(ownerCmd))
            {
                _procedureDesign.UIController.SetPackData(ownerDroneID, ownerCmd, _packDic[ownerCmd].PackData);
            }
            
            OnUpdateCmdDelayTime(circleCmd);
        }

        /// <summary>
        /// 设置圆周中心点
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="center"></param>
        /// <param name="isDeltaMove"></param>
        public void SetCircleCenter(string cmdID, Vector3Int center, bool isDeltaMove)
        {
            // The centre has three integer coordinates; a position pass follows.
            var circleCmd = _cmdDic[cmdID] as CircleCmd;
            var data = circleCmd.CircleCmdData;
            data.CenterX = center.x;
            data.CenterY = center.y;
            data.CenterZ = center.z;
            _cmdItemComponent.SetEntityPos(cmdID, circleCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(circleCmd.OwnerDroneID, circleCmd.OwnerPackID, circleCmd.CmdID);
            circleCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            OnUpdateCmdVector3(circleCmd, isDeltaMove);
        }

        /// <summary>
        /// 设定圆周半周数量
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="halfNum"></param>
        /// <param name="isDeltaMove"></param>
        public void SetHalfCircleNum(string cmdID, int halfNum, bool isDeltaMove)
        {
            // Circle counterpart of SetAroundHalfNum: both the duration and the end point change,
            // so the combined pass runs.
            var circleCmd = _cmdDic[cmdID] as CircleCmd;
            circleCmd.CircleCmdData.HalfCircleNum = halfNum;
            var ownerDroneID = circleCmd.OwnerDroneID;
            var ownerCmd = circleCmd.OwnerPackID;
            _cmdItemComponent.SetEntityPos(cmdID, circleCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(ownerDroneID, ownerCmd, circleCmd.CmdID);
            circleCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            if (!string.IsNullOrEmpty(ownerCmd))
            {
                _procedureDesign.UIController.SetPackData(ownerDroneID, ownerCmd, _packDic[ownerCmd].PackData);
            }
            OnUpdateCmdDelayTimeAndVector3(circleCmd, isDeltaMove);
        }

        /// <summary>
        /// 设定圆周平面角度
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="planeAngle"></param>
        public void SetCirclePlaneAngle(string cmdID, float planeAngle)
        {
            // Tilts the circle's plane; colour items and UI rows are refreshed, but the command's
            // own item and the later commands are not moved here.
            var circleCmd = _cmdDic[cmdID] as CircleCmd;
            circleCmd.CircleCmdData.PlaneAngle = planeAngle;
            var ownerDroneID = circleCmd.OwnerDroneID;
            var ownerCmd = circleCmd.OwnerPackID;
            _procedureDesign.UIController.SetCmdData(ownerDroneID, ownerCmd, circleCmd.CmdID);
            circleCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
        }

        /// <summary>
        /// 设定圆周方向
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="isClockwise"></param>
        public void SetCircleIsClockwise(string cmdID, bool isClockwise)
        {
            // Only the data and the UI row change.
            var circleCmd = _cmdDic[cmdID] as CircleCmd;
            circleCmd.CircleCmdData.IsClockwise = isClockwise;
            _procedureDesign.UIController.SetCmdData(circleCmd.OwnerDroneID, circleCmd.OwnerPackID, circleCmd.CmdID);
        }

        /// <summary>
        /// 设置GLAxis
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="glAxis"></param>
        public void SetGLAxis(string cmdID, GLAxis glAxis)
        {
            // Shows the gizmo for a command, adjusting glAxis by type. Requesting the axis that is
            // already shown resets AroundH, AroundD, Move3D and BezierCurve commands to XYZ.
            // TakeOff always gets Y only. Around drops Y and falls back to XZ when nothing is
            // left: XY becomes X, and Y alone becomes XZ. Move3D, AroundH, AroundD, BezierCurve
            // and Circle use glAxis as it then stands, and other types get no gizmo.
            var originGLAxis = _glAxisComponent.GetCmdGLAxis(cmdID);
            var cmd = _cmdDic[cmdID];
            var cmdType = cmd.CmdData.CmdType;
            if (originGLAxis == glAxis)
            {
                if (cmdType is CmdType.AroundH or CmdType.AroundD or CmdType.Move3D or CmdType.BezierCurve)
                {
                    glAxis = GLAxis.XYZ;
                }
            }

            var pos = cmd.CmdEntityPos;
            Vector3? centerPos = null;
            switch (cmdType)
            {
                case CmdType.TakeOff:
                    centerPos = pos;
                    glAxis = GLAxis.Y;
                    break;
                case CmdType.Move3D:
                case CmdType.AroundH:
                case CmdType.AroundD:
                case CmdType.BezierCurve:
                case CmdType.Circle:
                    centerPos = pos;
                    break;
                case CmdType.Around:
                    centerPos = pos;
                    if ((glAxis & GLAxis.Y) == GLAxis.Y)
                    {
                        glAxis &= ~GLAxis.Y;
                    }

                    if (glAxis == 0)
                    {
                        glAxis = GLAxis.XZ;
                    }

                    break;
            }

            if (centerPos != null)
            {
                _glAxisComponent.SetCmdGLAxis(cmdID, centerPos.Value, cmdType, glAxis);
            }
        }

        /// <summary>
        /// 设置GlAxis
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="bezierPointType"></param>
        /// <param name="glAxis"></param>
        public void SetGLAxis(string cmdID, BezierPointType bezierPointType, GLAxis glAxis)
        {
            // Bezier handle counterpart: requesting the axis already shown resets it to XYZ, and
            // no gizmo appears when the item component returns no handle position.
            if (_glAxisComponent.BezierPointGLAxis == glAxis)
            {
                glAxis = GLAxis.XYZ;
            }
            
            var pos = _cmdItemComponent.GetBezierPointPos(cmdID, bezierPointType);
            if (pos != null)
            {
                _glAxisComponent.SetBezierPointGLAxis(pos.Value, glAxis);
            }
        }
        #endregion
        
        /// <summary>
        /// 设置是否显示指令实体
        /// </summary>
        /// <param name="showCmd"></param>
        public void SetAllShowCmd(bool showCmd)
        {
            // The keys are copied first, so the loop does not enumerate _cmdDic while the item
            // component runs.
            foreach (var cmdID in _cmdDic.Keys.ToArray())
            {
                _cmdItemComponent.SetGroupActive(cmdID, showCmd);
            }
        }

        /// <summary>
        /// 设置是否显示贝塞尔点
        /// </summary>
        /// <param name="droneID"></param>
        /// <param name="isActive"></param>
        public void SetBezierPointSelfActive(int droneID, bool isActive)
        {
            // Tried for every movement command of this drone only; other drones' handles are
            // untouched.
            if (this._droneToCmdDic.TryGetValue(droneID, out var valueTuple))
            {
                var ordinaryCmdLinkedList = valueTuple.ordinaryCmdLinkedList;
                foreach (var ordinaryCmd in ordinaryCmdLinkedList)
                {
                    _cmdItemComponent.TrySetBezierPointSelfActive(ordinaryCmd.CmdID, isActive);
                }
            }
        }

        /// <summary>
        /// 设置闪灯实体偏移
        /// </summary>
        /// <param name="droneID"></param>
        /// <param name="time"></param>
        /// <param name="preCmdCount"></param>
        /// <param name="nextCmdCount"></param>
        public void SetCmdEntityActive(int droneID, int time, int preCmdCount, int nextCmdCount)
        {
            // Shows only a window of the drone's commands around time. Everything is hidden first;
            // then the command active at time is shown, along with up to preCmdCount commands
            // before it and nextCmdCount after it, where -1 means no limit. Example: active index
            // 5, preCmdCount 2 and nextCmdCount 0 show indices 3 to 5.
            if (this._droneToCmdDic.TryGetValue(droneID, out var valueTuple))
            {
                var ordinaryCmdLinkedList = valueTuple.ordinaryCmdLinkedList;
                var tarLinkedListNode = GetLinkedListNode(ordinaryCmdLinkedList, time);
                foreach (var ordinaryCmd in ordinaryCmdLinkedList)
                {
                    SetSelfActive(ordinaryCmd, false);
                }
                SetSelfActive(tarLinkedListNode.Value, true);
                
                if (preCmdCount == -1)
                {
                    preCmdCount = int.MaxValue;
                }

                if (nextCmdCount == -1)
                {
                    nextCmdCount = int.MaxValue;
                }

                for (var node = tarLinkedListNode.Previous; node != null && preCmdCount > 0; node = node.Previous, preCmdCount--)
                {
                    SetSelfActive(node.Value, true);
                }

                for (var node = tarLinkedListNode.Next; node != null && nextCmdCount > 0; node = node.Next, nextCmdCount--)
                {
                    SetSelfActive(node.Value, true);
                }
            }
        }

        /// <summary>
        /// Builds the path preview for the same window that SetCmdEntityActive shows, concatenating
        /// each command's points and labels in chain order. The PathData is acquired from
        /// GameFramework's ReferencePool; unknown drones give null.
        /// </summary>
        public DesignPathComponent.PathData GetPathData(int droneID, int time, int preCmdCount, int nextCmdCount)
        {
            if (this._droneToCmdDic.TryGetValue(droneID, out var valueTuple))
            {
                var pathData = ReferencePool.Acquire<DesignPathComponent.PathData>();
                var ordinaryCmdLinkedList = valueTuple.ordinaryCmdLinkedList;
                var (firstCmdNode, lastCmdNode) =
                    GetCmdNodes(ordinaryCmdLinkedList, time, preCmdCount, nextCmdCount);
                for (var node = firstCmdNode; node != null; node = node.Next)
                {
                    ApplyToPathData(node.Value, ref pathData);

                    if (node == lastCmdNode)
                    {
                        break;
                    }
                }

                return pathData;
            }

            return null;
        }

        #endregion

        #region 对接IO
        
        /// <summary>
        /// 生成无人机
        /// </summary>
        /// <returns></returns>
        public IEnumerator LoadCmdItemsCor(DroneCopied droneCopied, bool showCmd)
        {
            // This is an iterator method, so Generate runs when the coroutine is first advanced,
            // not when the method is called; the model change and the start of item loading happen
            // in the same step.
            var tupleList = Generate(droneCopied);
            yield return _cmdItemComponent.LoadCmdItemsCor(tupleList.ToArray(), showCmd);
        }

        /// <summary>
        /// 生成无人机
        /// </summary>
        /// <returns></returns>
        public IEnumerator LoadCmdItemsCor(int newDroneID, ItemContent itemContent, bool showCmd)
        {
            // Deferred in the same way: the drone is built when the coroutine is first advanced.
            var tupleList = Generate(newDroneID, itemContent);
            yield return _cmdItemComponent.LoadCmdItemsCor(tupleList.ToArray(), showCmd);
        }

        
        /// <summary>
        /// 生成无人机
        /// </summary>
        /// <returns></returns>
        public IEnumerator LoadCmdItemsCor((int droneID, ItemContent itemContent)[] itemContentTuples)
        {
            // Builds many drones from file content and loads all their items in one hidden batch.
            var tupleList = new List<(string cmdID, Vector3 cmdPos, BaseCmdData cmdData)>();
            foreach (var (droneID, itemContent) in itemContentTuples)
            {
                tupleList.AddRange(Generate(droneID, itemContent));
            }
            yield return _cmdItemComponent.LoadCmdItemsCor(tupleList.ToArray(), false);
        }

        #region Set

        /// <summary>
        /// Replaces the pack's data object and refreshes its row.
        /// </summary>
        public void SetPackData(string packID, PackData packData)
        {
            var pack = _packDic[packID];
            pack.PackData = packData;
            _procedureDesign.UIController.SetPackData(pack.OwnerDroneID, packID, packData);
        }
        
        // 普通指令
        public void SetCalCmdData(string calCmdID, CalCmdData calCmdData)
        {
            // Only DelayTime is taken from the new data.
            SetOrdinaryDelayTime(calCmdID, calCmdData.DelayTime);
        }

        public void SetTakeOffCmdData(string takeOffCmdID, TakeOffCmdData takeOffCmdData, bool isDeltaMove)
        {
            // Replaces the whole data object, which may change both the height and the timing, so
            // the combined pass runs.
            var takeOffCmd = _cmdDic[takeOffCmdID] as TakeoffCmd;
            takeOffCmd.TakeOffCmdData = takeOffCmdData;
            _cmdItemComponent.SetEntityPos(takeOffCmdID, takeOffCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(takeOffCmd.OwnerDroneID, takeOffCmd.OwnerPackID, takeOffCmdID);
            takeOffCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            OnUpdateCmdDelayTimeAndVector3(takeOffCmd, isDeltaMove);
        }

        /// <summary>
        /// Only DelayTime is taken from the new data.
        /// </summary>
        public void SetLandCmdData(string landCmdID, LandCmdData landCmdData)
        {
            SetOrdinaryDelayTime(landCmdID, landCmdData.DelayTime);
        }

        public void SetMove3DCmdData(string move3DCmdID, Move3DCmdData move3DCmdData, bool isDeltaMove)
        {
            // Replaces the whole data object, which may change both the target and the timing,
            // then refreshes the items and runs the combined pass.
            var move3DCmd = _cmdDic[move3DCmdID] as Move3DCmd;
            move3DCmd.Move3DCmdData = move3DCmdData;
            _cmdItemComponent.SetEntityPos(move3DCmdID, move3DCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(move3DCmd.OwnerDroneID, move3DCmd.OwnerPackID, move3DCmdID);
            move3DCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            OnUpdateCmdDelayTimeAndVector3(move3DCmd, isDeltaMove);
        }

        public void SetAroundCmdData(string aroundCmdID, AroundCmdData aroundCmdData, bool isDeltaMove)
        {
            // Replaces the whole data object, then refreshes the items and runs the combined pass.
            var aroundCmd = _cmdDic[aroundCmdID] as AroundCmd;
            aroundCmd.AroundCmdData = aroundCmdData;
            _cmdItemComponent.SetEntityPos(aroundCmdID, aroundCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(aroundCmd.OwnerDroneID, aroundCmd.OwnerPackID, aroundCmdID);
            aroundCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            OnUpdateCmdDelayTimeAndVector3(aroundCmd, isDeltaMove);
        }

        public void SetAroundHCmdData(string aroundHCmdID, AroundHCmdData aroundHCmdData, bool isDeltaMove)
        {
            // Replaces the whole data object, then refreshes the items and runs the combined pass.
            var aroundHCmd = _cmdDic[aroundHCmdID] as AroundHCmd;
            aroundHCmd.AroundHCmdData = aroundHCmdData;
            _cmdItemComponent.SetEntityPos(aroundHCmdID, aroundHCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(aroundHCmd.OwnerDroneID, aroundHCmd.OwnerPackID, aroundHCmdID);
            aroundHCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            OnUpdateCmdDelayTimeAndVector3(aroundHCmd, isDeltaMove);
        }

        public void SetAroundDCmdData(string aroundDCmdID, AroundDCmdData aroundDCmdData, bool isDeltaMove)
        {
            // Replaces the whole data object, then refreshes the items and runs the combined pass.
            var aroundDCmd = _cmdDic[aroundDCmdID] as AroundDCmd;
            aroundDCmd.AroundDCmdData = aroundDCmdData;
            _cmdItemComponent.SetEntityPos(aroundDCmdID, aroundDCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(aroundDCmd.OwnerDroneID, aroundDCmd.OwnerPackID, aroundDCmdID);
            aroundDCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            OnUpdateCmdDelayTimeAndVector3(aroundDCmd, isDeltaMove);
        }

        public void SetBezierCurveCmdData(string bezierCurveCmdID, BezierCurveCmdData bezierCurveCmdData, bool isDeltaMove)
        {
            // Bezier data also redraws the curve type and the handles before the pass.
            var bezierCurveCmd = _cmdDic[bezierCurveCmdID] as BezierCurveCmd;
            bezierCurveCmd.BezierCurveCmdData = bezierCurveCmdData;
            _cmdItemComponent.SetEntityPos(bezierCurveCmdID, bezierCurveCmd.CmdEntityPos);
            _cmdItemComponent.SetBezierCurveType(bezierCurveCmdID, bezierCurveCmdData);
            _cmdItemComponent.SetBezierCurvePoint(bezierCurveCmdID, bezierCurveCmdData);
            _procedureDesign.UIController.SetCmdData(bezierCurveCmd.OwnerDroneID, bezierCurveCmd.OwnerPackID,  bezierCurveCmdID);
            bezierCurveCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            OnUpdateCmdDelayTimeAndVector3(bezierCurveCmd, isDeltaMove);
        }

        public void SetCircleCmdData(string circleCmdID, CircleCmdData circleCmdData, bool isDeltaMove)
        {
            // Replaces the whole data object, then refreshes the items and runs the combined pass.
            var circleCmd = _cmdDic[circleCmdID] as CircleCmd;
            circleCmd.CircleCmdData = circleCmdData;
            _cmdItemComponent.SetEntityPos(circleCmdID, circleCmd.CmdEntityPos);
            _procedureDesign.UIController.SetCmdData(circleCmd.OwnerDroneID, circleCmd.OwnerPackID, circleCmdID);
            circleCmd.ColorCmdList?.ForEach(colorCmd =>
            {
                _cmdItemComponent.SetEntityPos(colorCmd.CmdID, colorCmd.CmdEntityPos);
                _procedureDesign.UIController.SetCmdData(colorCmd.OwnerDroneID, colorCmd.OwnerPackID, colorCmd.CmdID);
            });
            OnUpdateCmdDelayTimeAndVector3(circleCmd, isDeltaMove);
        }
        
        // 颜色指令
        public void SetColorCmdData(string colorCmdID, BaseCmdData cmdData)
        {
            // Dispatches on the data's type; unlisted types are ignored.
            switch (cmdData)
            {
                case IntDevCmdData intDevCmdData:
                    SetIntDevCmdData(colorCmdID, intDevCmdData);
                    break;
                case RGBGradientCmdData rgbGradientCmdData:
                    SetRGBGradientCmdData(colorCmdID, rgbGradientCmdData);
                    break;
                case HSVGradientCmdData hsvGradientCmdData:
                    SetHSVGradientCmdData(colorCmdID, hsvGradientCmdData);
                    break;
            }
        }

        public void SetIntDevCmdData(string intDevCmdID, IntDevCmdData intDevCmdData)
        {
            // Replaces the data, moves the item and recolours it with the command's end colour; no
            // timing pass runs for colour commands.
            var intDevCmd = _cmdDic[intDevCmdID] as IntDevCmd;
            intDevCmd.IntDevCmdData = intDevCmdData;
            _cmdItemComponent.SetEntityPos(intDevCmdID, intDevCmd.CmdEntityPos);
            _cmdItemComponent.SetEntityColor(intDevCmdID, intDevCmd.EndColor32);
            _procedureDesign.UIController.SetCmdData(intDevCmd.OwnerDroneID, intDevCmd.OwnerPackID, intDevCmdID);
        }

        public void SetRGBGradientCmdData(string rgbGradientCmdID, RGBGradientCmdData rgbGradientCmdData)
        {
            // Replaces the data, moves the item and recolours it with the command's target colour;
            // no timing pass runs.
            var rgbGradientCmd = _cmdDic[rgbGradientCmdID] as RGBGradientCmd;
            rgbGradientCmd.RGBGradientCmdData = rgbGradientCmdData;
            _cmdItemComponent.SetEntityPos(rgbGradientCmdID, rgbGradientCmd.CmdEntityPos);
            _cmdItemComponent.SetEntityColor(rgbGradientCmdID, rgbGradientCmd.Color32);
            _procedureDesign.UIController.SetCmdData(rgbGradientCmd.OwnerDroneID, rgbGradientCmd.OwnerPackID, rgbGradientCmdID);
        }
        
        public void SetHSVGradientCmdData(string hsvGradientCmdID, HSVGradientCmdData hsvGradientCmdData)
        {
            // Replaces the data, moves the item and recolours it; no timing pass runs.
            var hsvGradientCmd = _cmdDic[hsvGradientCmdID] as HSVGradientCmd;
            hsvGradientCmd.HSVGradientCmdData = hsvGradientCmdData;
            _cmdItemComponent.SetEntityPos(hsvGradientCmdID, hsvGradientCmd.CmdEntityPos);
            _cmdItemComponent.SetEntityColor(hsvGradientCmdID, hsvGradientCmd.Color);
            _procedureDesign.UIController.SetCmdData(hsvGradientCmd.OwnerDroneID, hsvGradientCmd.OwnerPackID, hsvGradientCmdID);
        }
        #endregion
        
        #region Insert
        
        /// <summary>
        /// Pastes a movement command after a pack's last command. The insert runs inside the
        /// lambda, so the model changes only when that lambda is invoked, right before the items
        /// load; the colour variants below change the model before the task is built.
        /// </summary>
        public UnityTask InsertAfterPackTask(string packID,
            OrdinaryCmdCopied ordinaryCmdCopied,
            bool isDeltaMove, bool showCmd)
        {
            var pack = _packDic[packID];
            return UnityTask.Run(() =>
                _cmdItemComponent.LoadCmdItemsCor(InsertAfterOutPack(pack, ordinaryCmdCopied, isDeltaMove), showCmd));
        }

        /// <summary>
        /// The colour command is inserted at once; only loading its item is deferred into the task.
        /// </summary>
        public UnityTask InsertAfterColorCmdOutPackTask(string colorCmdID, ColorCmdCopied colorCmdCopied, bool showCmd)
        {
            var cmd = _cmdDic[colorCmdID];
            var (cmdID, pos, cmdData) = InsertAfterOutPack(cmd, colorCmdCopied);
            return UnityTask.Run(() => _cmdItemComponent.LoadCmdItemCor(cmdID, pos, cmdData, showCmd));
        }
        
        /// <summary>
        /// A colour command pasted at the front of a movement command's list: the model changes
        /// now, and the item loads in the task.
        /// </summary>
        public UnityTask InsertAfterOrdinaryCmdOutPackTask(string ordinaryCmdID, ColorCmdCopied colorCmdCopied, bool showCmd)
        {
            var cmd = _cmdDic[ordinaryCmdID] as OrdinaryCmd;
            var (cmdID, pos, cmdData) = InsertAfterOutPack(cmd, colorCmdCopied);
            return UnityTask.Run(() => _cmdItemComponent.LoadCmdItemCor(cmdID, pos, cmdData, showCmd));
        }
        
        /// <summary>
        /// The model change is deferred into the lambda, as in InsertAfterPackTask.
        /// </summary>
        public UnityTask InsertAfterOrdinaryCmdOutPackTask(string ordinaryCmdID, OrdinaryCmdCopied ordinaryCmdCopied,
            bool isDeltaMove, bool showCmd)
        {
            var ordinaryCmd = _cmdDic[ordinaryCmdID] as OrdinaryCmd;
            return UnityTask.Run(() =>
                _cmdItemComponent.LoadCmdItemsCor(InsertAfterOutPack(ordinaryCmd, ordinaryCmdCopied, isDeltaMove),
                    showCmd));
        }

        /// <summary>
        /// In-pack paste after a colour command: the model changes now.
        /// </summary>
        public UnityTask InsertAfterColorCmdInPackTask(string ownerPackID, string colorCmdID,
            ColorCmdCopied colorCmdCopied, bool showCmd)
        {
            var cmd = _cmdDic[colorCmdID];
            var (cmdID, pos, cmdData) = InsertAfterInPack(ownerPackID, cmd, colorCmdCopied);
            return UnityTask.Run(() => _cmdItemComponent.LoadCmdItemCor(cmdID, pos, cmdData, showCmd));
        }
        /// <summary>
        /// Batch version: all inserts run now, in array order, and all the items load in one call.
        /// </summary>
        public UnityTask InsertAfterColorCmdInPackTask((string ownerPackID, string colorCmdID, ColorCmdCopied
            colorCmdCopied)[] tuples, bool showCmd)
        {
            var tupleList = new List<(string cmdID, Vector3 cmdPos, BaseCmdData cmdData)>();
            foreach (var tuple in tuples)
            {
                var ownerPackID = tuple.ownerPackID;
                var colorCmdID = tuple.colorCmdID;
                var colorCmdCopied = tuple.colorCmdCopied;
                var cmd = _cmdDic[colorCmdID];
                tupleList.Add(InsertAfterInPack(ownerPackID, cmd, colorCmdCopied));
            }

            return UnityTask.Run(() => _cmdItemComponent.LoadCmdItemsCor(tupleList.ToArray(), showCmd));
        }
        
        /// <summary>
        /// In-pack paste onto a movement command's colour list: the model changes now.
        /// </summary>
        public UnityTask InsertAfterOrdinaryCmdInPackTask(string ownerPackID, string ordinaryCmdID,
            ColorCmdCopied colorCmdCopied, bool showCmd)
        {
            var cmd = _cmdDic[ordinaryCmdID] as OrdinaryCmd;
            var (cmdID, pos, cmdData) = InsertAfterInPack(ownerPackID, cmd, colorCmdCopied);
            return UnityTask.Run(() => _cmdItemComponent.LoadCmdItemCor(cmdID, pos, cmdData, showCmd));
        }
        
        /// <summary>
        /// Batch version: all inserts run now, and the items load together.
        /// </summary>
        public UnityTask InsertAfterOrdinaryCmdInPackTask((string ownerPackID, string ordinaryCmdID, ColorCmdCopied
            colorCmdCopied)[] tuples, bool showCmd)
        {
            var tupleList = new List<(string cmdID, Vector3 cmdPos, BaseCmdData cmdData)>();
            foreach (var tuple in tuples)
            {
                var ownerPackID = tuple.ownerPackID;
                var ordinaryCmdID = tuple.ordinaryCmdID;
                var colorCmdCopied = tuple.colorCmdCopied;
                var cmd = _cmdDic[ordinaryCmdID] as OrdinaryCmd;
                tupleList.Add(InsertAfterInPack(ownerPackID, cmd, colorCmdCopied));
            }

            return UnityTask.Run(() => _cmdItemComponent.LoadCmdItemsCor(tupleList.ToArray(), showCmd));
        }
        
        /// <summary>
        /// The model change is deferred into the lambda.
        /// </summary>
        public UnityTask InsertAfterOrdinaryCmdInPackTask(string ownerPackID, string ordinaryCmdID,
            OrdinaryCmdCopied ordinaryCmdCopied, bool isDeltaMove, bool showCmd)
        {
            var ordinaryCmd = _cmdDic[ordinaryCmdID] as OrdinaryCmd;
            return UnityTask.Run(() =>
                _cmdItemComponent.LoadCmdItemsCor(
                    InsertAfterInPack(ownerPackID, ordinaryCmd, ordinaryCmdCopied, isDeltaMove), showCmd));
        }
        
        /// <summary>
        /// Batch version: each paste runs in order, so a later tuple whose anchor is a command
        /// pasted earlier already finds it on the chain.
        /// </summary>
        public UnityTask InsertAfterOrdinaryCmdInPackTask((string ownerPackID, string ordinaryCmdID,
            OrdinaryCmdCopied ordinaryCmdCopied)[] tuples, bool isDeltaMove, bool showCmd)
        {
            var tupleList = new List<(string cmdID, Vector3 cmdPos, BaseCmdData cmdData)>();
            foreach (var tuple in tuples)
            {
                var ownerPackID = tuple.ownerPackID;
                var ordinaryCmdID = tuple.ordinaryCmdID;
                var ordinaryCmdCopied = tuple.ordinaryCmdCopied;
                var ordinaryCmd = _cmdDic[ordinaryCmdID] as OrdinaryCmd;
                tupleList.AddRange(InsertAfterInPack(ownerPackID, ordinaryCmd, ordinaryCmdCopied, isDeltaMove));
            }

            return UnityTask.Run(() => _cmdItemComponent.LoadCmdItemsCor(tupleList.ToArray(), showCmd));
        }

        /// <summary>
        /// Pastes items outside any pack, each after its anchor id. The anchor is tried as a pack
        /// id first and otherwise as a command id, matching the anchors returned by RemovePack,
        /// RemoveCmdOutPack and RemoveColorCmdOutPack. A pack anchor takes a pack or a movement
        /// command after its last command; a colour anchor takes only a colour command; a movement
        /// anchor takes a colour command at the front of its list, or a movement command or pack
        /// after it. Other pairs are skipped, except an unknown copy type after a movement command,
        /// which throws.
        /// </summary>
        public UnityTask InsertAfterCmdOutPackTask((string ownerCmdID, BaseCopied copied)[] tuples,bool isDeltaMove, bool showCmd)
        {
            var tupleList = new List<(string cmdID, Vector3 cmdPos, BaseCmdData cmdData)>();
            foreach (var tuple in tuples)
            {
                var ownerCmdID = tuple.ownerCmdID;
                var copied = tuple.copied;
                
                // _packDic is tried first, so a pack id used as the anchor pastes after the pack.
                if (_packDic.TryGetValue(ownerCmdID, out var pack))
                {
                    switch (copied)
                    {
                        case PackCopied packCopied:
                            tupleList.AddRange(InsertAfterOutPack(pack, packCopied, isDeltaMove));
                            break;
                        case OrdinaryCmdCopied ordinaryCmdCopied:
                            tupleList.AddRange(InsertAfterOutPack(pack, ordinaryCmdCopied, isDeltaMove));
                            break;
                    }
                }
                else
                {
                    // Otherwise the id must be a command id; an unknown id throws.
                    var cmd = _cmdDic[ownerCmdID];
                    switch (cmd)
                    {
                        case IntDevCmd or RGBGradientCmd or HSVGradientCmd:
                        {
                            if (copied is ColorCmdCopied colorCmdCopied)
                            {
                                tupleList.Add(InsertAfterOutPack(_cmdDic[ownerCmdID], colorCmdCopied));
                            }
                        }
                            break;
                        case OrdinaryCmd ordinaryCmd:
                        {
                            switch (copied)
                            {
                                case ColorCmdCopied colorCmdCopied:
                                    tupleList.Add(InsertAfterOutPack(ordinaryCmd, colorCmdCopied));
                                    break;
                                case OrdinaryCmdCopied ordinaryCmdCopied:
                                    tupleList.AddRange(InsertAfterOutPack(ordinaryCmd, ordinaryCmdCopied, isDeltaMove));
                                    break;
                                case PackCopied packCopied:
                                    tupleList.AddRange(InsertAfterOutPack(ordinaryCmd, packCopied, isDeltaMove));
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException(nameof(copied));
                            }
                        }
                            break;
                    }
                }
            }

            return UnityTask.Run(() => _cmdItemComponent.LoadCmdItemsCor(tupleList.ToArray(), showCmd));
        }

        /// <summary>
        /// Pastes commands into one pack; only colour and movement copies are handled, and other
        /// copy types are skipped.
        /// </summary>
        public UnityTask InsertAfterCmdInPackTask(
            string ownerPackID, (string ownerCmdID, BaseCopied copied)[] tuples, bool isDeltaMove, bool showCmd)
        {
            var tupleList = new List<(string cmdID, Vector3 cmdPos, BaseCmdData cmdData)>();
            foreach (var tuple in tuples)
            {
                var ownerCmdID = tuple.ownerCmdID;
                var copied = tuple.copied;
                var cmd = _cmdDic[ownerCmdID];
                switch (cmd)
                {
                    case IntDevCmd or RGBGradientCmd or HSVGradientCmd:
                    {
                        if (copied is ColorCmdCopied colorCmdCopied)
                        {
                            tupleList.Add(InsertAfterInPack(ownerPackID, _cmdDic[ownerCmdID], colorCmdCopied));
                        }
                    }
                        break;
                    case OrdinaryCmd ordinaryCmd:
                    {
                        switch (copied)
                        {
                            case ColorCmdCopied colorCmdCopied:
                                tupleList.Add(InsertAfterInPack(ownerPackID, ordinaryCmd, colorCmdCopied));
                                break;
                            case OrdinaryCmdCopied ordinaryCmdCopied:
                                tupleList.AddRange(
                                    InsertAfterInPack(ownerPackID, ordinaryCmd, ordinaryCmdCopied, isDeltaMove));
                                break;
                        }
                    }
                        break;
                }
            }

            return UnityTask.Run(() => _cmdItemComponent.LoadCmdItemsCor(tupleList.ToArray(), showCmd));
        }

        /// <summary>
        /// Same as the single-pack version, for several packs in one batch.
        /// </summary>
        public UnityTask InsertAfterCmdInPackTask(
            (string packID, (string ownerCmdID, BaseCopied copied)[] tuples)[] copiedTuples,
            bool isDeltaMove, bool showCmd)
        {
            var tupleList = new List<(string cmdID, Vector3 cmdPos, BaseCmdData cmdData)>();
            foreach (var (packID, tuples) in copiedTuples)
            {
                foreach (var tuple in tuples)
                {
                    var ownerCmdID = tuple.ownerCmdID;
                    var copied = tuple.copied;
                    var cmd = _cmdDic[ownerCmdID];
                    switch (cmd)
                    {
                        case IntDevCmd or RGBGradientCmd or HSVGradientCmd:
                        {
                            if (copied is ColorCmdCopied colorCmdCopied)
                            {
                                tupleList.Add(InsertAfterInPack(packID, _cmdDic[ownerCmdID], colorCmdCopied));
                            }
                        }
                            break;
                        case OrdinaryCmd ordinaryCmd:
                        {
                            switch (copied)
                            {
                                case ColorCmdCopied colorCmdCopied:
                                    tupleList.Add(InsertAfterInPack(packID, ordinaryCmd, colorCmdCopied));
                                    break;
                                case OrdinaryCmdCopied ordinaryCmdCopied:
                                    tupleList.AddRange(
                                        InsertAfterInPack(packID, ordinaryCmd, ordinaryCmdCopied, isDeltaMove));
                                    break;
                            }
                        }
                            break;
                    }
                }
            }

            return UnityTask.Run(() => _cmdItemComponent.LoadCmdItemsCor(tupleList.ToArray(), showCmd));
        }
        #endregion

        #region Remove
        
        /// <summary>
        /// Removes packs, then colour commands, then movement commands outside packs, collecting
        /// the undo tuples in that order along with every removed id. The model changes now; the
        /// task only unloads the items and then yields the undo tuples.
        /// </summary>
        public UnityTask<(string ownerCmdID, BaseCopied copied)[]> RemoveCmdsOutPackTask(string[] packDs,
            string[] ordinaryCmdIDs, string[] colorCmdIDs, bool isDeltaMove)
        {
            var result = new List<(string ownerCmdID, BaseCopied copied)>();
            var unloadCmdIDList = new List<string>();
            foreach (var packID in packDs)
            {
                var pack = _packDic[packID];
                var (ownerCmdID, packCopied, unloadCmdIDs) = RemovePack(pack, isDeltaMove);
                result.Add((ownerCmdID, packCopied));
                unloadCmdIDList.AddRange(unloadCmdIDs);
            }
            foreach (var colorCmdID in colorCmdIDs)
            {
                var colorCmd = _cmdDic[colorCmdID];
                result.Add(RemoveColorCmdOutPack(colorCmd));
                unloadCmdIDList.Add(colorCmdID);
            }
            foreach (var ordinaryCmdID in ordinaryCmdIDs)
            {
                var ordinaryCmd = _cmdDic[ordinaryCmdID] as OrdinaryCmd;
                result.Add(RemoveCmdOutPack(ordinaryCmd, isDeltaMove));
                unloadCmdIDList.Add(ordinaryCmdID);
                // The removed command still holds its ColorCmdList, so its colour ids can be
                // collected for unloading after the removal.
                ordinaryCmd.ColorCmdList?.ForEach(colorCmd =>
                {
                    unloadCmdIDList.Add(colorCmd.CmdID);
                });
            }

            return UnityTask.Run(() => _cmdItemComponent.UnloadCmdItemsCor(unloadCmdIDList.ToArray()))
                .ContinueWith(_ => result.ToArray());
        }

        /// <summary>
        /// In-pack removal: colour commands first, then movement commands with their colour
        /// commands; otherwise the same as the out-of-pack version.
        /// </summary>
        public UnityTask<(string ownerCmdID, BaseCopied copied)[]> RemoveCmdsInPackTask(
            string[] ordinaryCmdIDs, string[] colorCmdIDs, bool isDeltaMove)
        {
            var result = new List<(string ownerCmdID, BaseCopied copied)>();
            var unloadCmdIDList = new List<string>();
            foreach (var colorCmdID in colorCmdIDs)
            {
                var colorCmd = _cmdDic[colorCmdID];
                result.Add(RemoveColorCmdInPack(colorCmd));
                unloadCmdIDList.Add(colorCmdID);
            }

            foreach (var ordinaryCmdID in ordinaryCmdIDs)
            {
                var ordinaryCmd = _cmdDic[ordinaryCmdID] as OrdinaryCmd;
                result.Add(RemoveCmdInPack(ordinaryCmd, isDeltaMove));
                unloadCmdIDList.Add(ordinaryCmdID);
                ordinaryCmd.ColorCmdList?.ForEach(colorCmd => { unloadCmdIDList.Add(colorCmd.CmdID); });
            }

            return UnityTask.Run(() => _cmdItemComponent.UnloadCmdItemsCor(unloadCmdIDList.ToArray()))
                .ContinueWith(_ => result.ToArray());
        }
        
        /// <summary>
        /// Removal across several packs, with the undo tuples grouped per pack.
        /// </summary>
        public UnityTask<(string ownerPackID, (string ownerCmdID, BaseCopied copied)[] copiedTuples)[]>
            RemoveCmdsInPackTask((string ownerPackID, string[] ordinaryCmdIDs, string[] colorCmdIDs)[] tuples,
                bool isDeltaMove)
        {
            var result = new List<(string ownerPackID, (string ownerCmdID, BaseCopied copied)[] copiedTuples)>();
            var unloadCmdIDList = new List<string>();
            var copiedTupleList = new List<(string ownerCmdID, BaseCopied copied)>();
            foreach (var tuple in tuples)
            {
                var ownerPackID = tuple.ownerPackID;
                var ordinaryCmdIDs = tuple.ordinaryCmdIDs;
                var colorCmdIDs = tuple.colorCmdIDs;
                foreach (var colorCmdID in colorCmdIDs)
                {
                    var colorCmd = _cmdDic[colorCmdID];
                    copiedTupleList.Add(RemoveColorCmdInPack(colorCmd));
                    unloadCmdIDList.Add(colorCmdID);
                }

                foreach (var ordinaryCmdID in ordinaryCmdIDs)
                {
                    var ordinaryCmd = _cmdDic[ordinaryCmdID] as OrdinaryCmd;
                    copiedTupleList.Add(RemoveCmdInPack(ordinaryCmd, isDeltaMove));
                    unloadCmdIDList.Add(ordinaryCmdID);
                    ordinaryCmd.ColorCmdList?.ForEach(colorCmd => { unloadCmdIDList.Add(colorCmd.CmdID); });
                }

                // ToArray takes a snapshot of the tuples before the shared list is cleared for the
                // next pack.
                result.Add((ownerPackID, copiedTupleList.ToArray()));
                copiedTupleList.Clear();
            }

            return UnityTask.Run(() => _cmdItemComponent.UnloadCmdItemsCor(unloadCmdIDList.ToArray()))
                .ContinueWith(_ => result.ToArray());
        }
        
        #endregion
        
        /// <summary>
        /// Drops a drone: its tuple, every command id on both of its chains and its packs leave the
        /// maps now, and the task unloads the items.
        /// </summary>
        public UnityTask UnloadAllCmdsTask(int droneID)
        {
            var (cmdLinkedList, colorCmdLinkedList, droneToPackList) = _droneToCmdDic[droneID];
            _droneToCmdDic.Remove(droneID);

            var cmdIDList = new List<string>();
            foreach (var ordinaryCmd in cmdLinkedList)
            {
                var cmdID = ordinaryCmd.CmdID;
                cmdIDList.Add(cmdID);
                _cmdDic.Remove(cmdID);
            }

            foreach (var colorCmd in colorCmdLinkedList)
            {
                var cmdID = colorCmd.CmdID;
                cmdIDList.Add(cmdID);
                _cmdDic.Remove(cmdID);
            }

            foreach (var pack in droneToPackList)
            {
                _packDic.Remove(pack.PackID);
            }

            return UnityTask.Run(() => _cmdItemComponent.UnloadCmdItemsCor(cmdIDList.ToArray()));
        }

        /// <summary>
        /// Not an iterator method, so the maps are cleared as soon as it is called; only unloading
        /// the items is left to the returned enumerator.
        /// </summary>
        public IEnumerator UnloadAllCmdsCor()
        {
            _cmdDic.Clear();
            _packDic.Clear();
            _droneToCmdDic.Clear();
            return _cmdItemComponent.UnloadAllCmdItemsCor();
        }
        #endregion

    }
}
