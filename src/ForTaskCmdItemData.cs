/*
 * Precomputes the path of one flight command as one position per whole time unit and interpolates
 * between those samples for fractional times. The constructor receives the previous segment's end
 * time and position. GetValue picks the path shape from the task type and payload and also yields
 * an average speed. The GetVector3 overloads read the samples, and a path with a single sample
 * marks a segment where the drone holds still.
 */
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace SolraDor
{
    public class ForTaskCmdItemData
    {
        private readonly int _startTime;
        private readonly int _endTime;

        private readonly Vector3 _startVector3;

        private readonly float _avgSpeed;
        public float AvgSpeed => _avgSpeed;

        /// <summary>
        /// Sample k is the position at StartTime + k + 1, so the last sample is the position at
        /// EndTime.
        /// </summary>
        private readonly Vector3[] _vector3s;

        public Vector3 EndVector3 => _vector3s.Last();

        private readonly bool _isStatic;

        private readonly TaskType _taskType;
        public TaskType TaskType => _taskType;

        public int StartTime => _startTime;

        public int EndTime => _endTime;

        public ForTaskCmdItemData([NotNull] TaskCommand taskCommand, int startTime, Vector3 startVector3)
        {
            _startTime = startTime;
            _endTime = taskCommand.time;
            _startVector3 = startVector3;
            (_avgSpeed, _vector3s) = GetValue(taskCommand, startTime, startVector3);
            // A single sample comes from Cal and from moves whose target equals the start; such
            // segments return that one point at every time.
            _isStatic = _vector3s.Length == 1;
            _taskType = taskCommand.taskType;
        }

        public Vector3 GetVector3(int time)
        {
            // Valid for StartTime < time <= EndTime: with StartTime 10, time 11 reads sample 0,
            // while time 10 would read index -1.
            return _isStatic ? _vector3s[0] : _vector3s[time - _startTime - 1];
        }

        private float tempDeltaTime;
        private int tempTime;

        public Vector3 GetVector3(float time)
        {
            if (_isStatic)
            {
                return _vector3s[0];
            }

            // Splits the offset into whole and fractional parts: StartTime 10 and time 12.25 give
            // 2 and 0.25, so the result blends the samples for 12 and 13 by a quarter.
            tempDeltaTime = time - _startTime;
            tempTime = Mathf.FloorToInt(tempDeltaTime);
            // An offset that is nearly whole reads its sample directly, which gives this overload
            // the same lower bound as the integer one.
            if (Mathf.Approximately(tempTime, tempDeltaTime))
            {
                return _vector3s[tempTime - 1];
            }

            // In the first time unit there is no earlier sample, so the blend starts from the
            // segment's start position.
            return Vector3.Lerp(tempTime == 0 ? _startVector3 : _vector3s[tempTime - 1], _vector3s[tempTime], tempDeltaTime - tempTime);
        }

        private static (float avgSpeed, Vector3[] vector3Array) GetValue([NotNull] TaskCommand taskCommand, int startTime, Vector3 startVector3)
        {
            // Duration in whole time units, which is also the sample count for every moving path.
            var num = taskCommand.time - startTime;
            var distance = 0f;
            Vector3[] vectors = null;
            // A type that is not listed, or one without a matching payload, leaves vectors null,
            // and the constructor then throws when it reads the Length.
            switch (taskCommand.taskType)
            {
                case TaskType.Cal:
                    vectors = new[] {startVector3};
                    break;
                case TaskType.TakeOff when taskCommand.taskData is TakeOffData takeOffData:
                {
                    // Take-off, land and height change move straight up or down to the payload
                    // height at constant x and z. Sample i lies (i + 1) / num of the way, so with
                    // num 4 the fractions are 0.25, 0.5, 0.75 and 1, and the last sample lands
                    // exactly on the end point.
                    var endVector3 = new Vector3(startVector3.x, takeOffData.height, startVector3.z);
                    distance = Vector3.Distance(startVector3, endVector3);
                    vectors = new Vector3[num];
                    var deltaVector3 = endVector3 - startVector3;
                    for (var i = 0; i < num; i++)
                    {
                        vectors[i] = (i + 1) * 1f / num * deltaVector3 + startVector3;
                    }

                    break;
                }
                case TaskType.Land when taskCommand.taskData is LandData landData:
                {
                    var endVector3 = new Vector3(startVector3.x, landData.height, startVector3.z);
                    distance = Vector3.Distance(startVector3, endVector3);
                    vectors = num > 0 ? new Vector3[num] : new[] {endVector3};
                    var deltaVector3 = endVector3 - startVector3;
                    for (var i = 0; i < num; i++)
                    {
                        vectors[i] = (i + 1) * 1f / num * deltaVector3 + startVector3;
                    }

                    break;
                }
                case TaskType.Move2D when taskCommand.taskData is Move2DData move2DData:
                {
                    var endVector3 = new Vector3(move2DData.x, startVector3.y, move2DData.z);
                    distance = Vector3.Distance(startVector3, endVector3);
                    // A zero-length move collapses to one still sample instead of num identical
                    // ones; take-off and land always produce num samples.
                    if (startVector3 == endVector3)
                    {
                        vectors = new[] {endVector3};
                    }
                    else
                    {
                        vectors = new Vector3[num];
                        var deltaVector3 = endVector3 - startVector3;
                        for (var i = 0; i < num; i++)
                        {
                            vectors[i] = (i + 1) * 1f / num * deltaVector3 + startVector3;
                        }
                    }

                    break;
                }
                case TaskType.Height when taskCommand.taskData is HeightData heightData:
                {
                    var endVector3 = new Vector3(startVector3.x, heightData.height, startVector3.z);
                    distance = Vector3.Distance(startVector3, endVector3);
                    if (startVector3 == endVector3)
                    {
                        vectors = new[] {endVector3};
                    }
                    else
                    {
                        vectors = new Vector3[num];
                        var deltaVector3 = endVector3 - startVector3;
                        for (var i = 0; i < num; i++)
                        {
                            vectors[i] = (i + 1) * 1f / num * deltaVector3 + startVector3;
                        }
                    }

                    break;
                }
                case TaskType.Move3D when taskCommand.taskData is Move3DData move3DData:
                {
                    var endVector3 = new Vector3(move3DData.x, move3DData.y, move3DData.z);
                    distance = Vector3.Distance(startVector3, endVector3);
                    if (startVector3 == endVector3)
                    {
                        vectors = new[] {endVector3};
                    }
                    else
                    {
                        vectors = new Vector3[num];
                        var deltaVector3 = endVector3 - startVector3;
                        for (var i = 0; i < num; i++)
                        {
                            vectors[i] = (i + 1) * 1f / num * deltaVector3 + startVector3;
                        }
                    }

                    break;
                }
                case TaskType.Around when taskCommand.taskData is AroundData aroundData:
                {
                    // The circle centre takes the start height, so the radius is the horizontal
                    // distance from the start to that centre.
                    var aroundCenter = new Vector3(aroundData.x, startVector3.y, aroundData.z);
                    var radius = Vector3.Distance(startVector3, aroundCenter);
                    // Each unit of aroundNum is a half turn of 180 degrees, so the path length is
                    // pi times the radius per unit; isClockwise makes the angle positive.
                    distance = Mathf.PI * radius * aroundData.aroundNum;
                    vectors = new Vector3[num];
                    var degree = aroundData.aroundNum * 180f * (aroundData.isClockwise ? 1 : -1);
                    for (var i = 0; i < num; i++)
                    {
                        vectors[i] = RotateAround(startVector3, aroundCenter, Vector3.up, degree * (i + 1) / num);
                    }

                    break;
                }
                case TaskType.AroundH when taskCommand.taskData is AroundHData aroundHData:
                {
                    var aroundCenter = new Vector3(aroundHData.x, startVector3.y, aroundHData.z);
                    var radius = Vector3.Distance(startVector3, aroundCenter);
                    // AroundH makes a fixed half turn while the height changes linearly. Its
                    // length treats the half circle and the climb as the two sides of a right
                    // triangle, so radius 1 and climb 3 give about sqrt(9.87 + 9) ≈ 4.34.
                    var deltaY = Mathf.Abs(aroundHData.height - startVector3.y);
                    distance = Mathf.Sqrt(Mathf.PI * radius * Mathf.PI * radius + deltaY * deltaY);
                    vectors = new Vector3[num];
                    var degree = 180f * (aroundHData.isClockwise ? 1 : -1);
                    var endY = aroundHData.height - startVector3.y;
                    for (var i = 0; i < num; i++)
                    {
                        var percentAll = (i + 1) * 1f / num;
                        var vector3 = RotateAround(startVector3, aroundCenter, Vector3.up, degree * percentAll);
                        vectors[i] = new Vector3(vector3.x, endY * percentAll + startVector3.y, vector3.z);
                    }

                    break;
                }
                case TaskType.AroundD when taskCommand.taskData is AroundDData aroundDData:
                {
                    var aroundCenter = new Vector3(aroundDData.x, startVector3.y, aroundDData.z);
                    var radius = Vector3.Distance(startVector3, aroundCenter);
                    var deltaY = Mathf.Abs(aroundDData.height - startVector3.y);
                    var arcLength = Mathf.Abs(aroundDData.degree) * Mathf.Deg2Rad * radius;
                    distance = Mathf.Sqrt(arcLength * arcLength + deltaY * deltaY);
                    vectors = new Vector3[num];
                    // AroundD turns by the payload degree instead of a half turn, with the same
                    // linear height change; its length uses the arc of that degree.
                    var degree = aroundDData.degree * (aroundDData.isClockwise ? 1 : -1);
                    var endY = aroundDData.height - startVector3.y;
                    for (var i = 0; i < num; i++)
                    {
                        var percentAll = (i + 1) * 1f / num;
                        var vector3 = RotateAround(startVector3, aroundCenter, Vector3.up, degree * percentAll);
                        vectors[i] = new Vector3(vector3.x, endY * percentAll + startVector3.y, vector3.z);
                    }

                    break;
                }
                case TaskType.BezierCurve when taskCommand.taskData is BezierCurveData bezierCurveData:
                {
                    var startVector3Temp = startVector3;
                    var point1Vector3 = new Vector3(bezierCurveData.bezier4Point1X, bezierCurveData.bezier4Point1Y, bezierCurveData.bezier4Point1Z);
                    var point2Vector3 = new Vector3(bezierCurveData.bezier4Point2X, bezierCurveData.bezier4Point2Y, bezierCurveData.bezier4Point2Z);
                    var endVector3 = new Vector3(bezierCurveData.x, bezierCurveData.y, bezierCurveData.z);
                    (vectors, distance) = BezierUtility.GetBezier4Data(startVector3Temp, point1Vector3, point2Vector3, endVector3, num);
                    break;
                }
            }

            // Average speed is distance * 10 / num, so a distance of 5 over 20 units gives 2.5; a
            // segment with no duration reports -1.
            return (num <= 0 ? -1 : distance * 10 / num, vectors);
        }

        private static Vector3 RotateAround(Vector3 target, Vector3 point, Vector3 axis, float angle)
        {
            // Rotates the offset from the pivot by angle degrees about the axis and adds the pivot
            // back, so the distance to the pivot is kept.
            return Quaternion.AngleAxis(angle, axis) * (target - point) + point;
        }
    }
}
