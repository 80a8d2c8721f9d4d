/*
 * Turns the exported command data (DataUtility.ConvertToCommandData, or an imported command file)
 * into a FormationCommand: per drone, in file order with codes 1, 2, 3..., the flight tasks decoded
 * from their 18-byte payloads, the colour commands, and the start position. Payload fields are
 * 16-bit little-endian centimetres with command y (ground) and z (height) swapped relative to
 * Unity; the decoded task data is in Unity metres, as the preview plays it. Times stay in 0.1 s.
 */
using System;
using System.Linq;

namespace SolraDor
{
    public static class FormationUtility
    {
        public static FormationCommand ToFormationCommand(this CommandData commandData)
        {
            var itemCount = commandData.cmdSequence.Length;
            var itemCommands = new Tuple<int, TaskCommand[], DevCommand[], Tuple<float, float>>[itemCount];
            for (var i = 0; i < itemCount; i++)
            {
                var cmdSequence = commandData.cmdSequence[i];
                var taskCommands = new TaskCommand[cmdSequence.Length];
                for (var j = 0; j < cmdSequence.Length; j++)
                {
                    var taskType = (TaskType)cmdSequence[j];
                    var data = commandData.dataSequence[i][j];
                    taskCommands[j] = new TaskCommand
                    {
                        taskType = taskType,
                        time = commandData.timeSequence[i][j],
                        taskData = ToTaskData(taskType, data),
                    };
                }

                var colors = commandData.color[i];
                var devCommands = new DevCommand[colors.Length];
                for (var j = 0; j < colors.Length; j++)
                {
                    devCommands[j] = ToDevCommand(colors[j], commandData.colorTime[i][j]);
                }

                var start = commandData.starts[i];
                itemCommands[i] = Tuple.Create(i + 1, taskCommands, devCommands, Tuple.Create(start[0] * 0.01f, start[1] * 0.01f));
            }

            return new FormationCommand { itemCommands = itemCommands };
        }

        /// <summary>
        /// The last task or colour time over all drones, in 0.1 s; 0 for an empty formation.
        /// </summary>
        public static int GetEndTime(FormationCommand formationCommand)
        {
            var endTime = 0;
            foreach (var (_, taskCommands, devCommands, _) in formationCommand.itemCommands)
            {
                if (taskCommands.Length > 0)
                    endTime = Math.Max(endTime, taskCommands.Max(p => p.time));
                if (devCommands.Length > 0)
                    endTime = Math.Max(endTime, devCommands.Max(p => p.time));
            }

            return endTime;
        }

        /// <summary>
        /// Decodes the payload laid out by DataUtility.ToByte18Data. Around, AroundH and AroundD
        /// send the centre y first, then x; Move3D likewise y, x, height; a Bezier sends control
        /// point 1, control point 2 and the end point, each x, y, height.
        /// </summary>
        private static TaskData ToTaskData(TaskType taskType, byte[] data)
        {
            switch (taskType)
            {
                case TaskType.Cal:
                    return new CalibrationData(data);
                case TaskType.TakeOff:
                    return new TakeOffData(data, Metre(data, 0));
                case TaskType.Land:
                    return new LandData(data, 0f);
                case TaskType.Move3D:
                    return new Move3DData(data, Metre(data, 2), Metre(data, 4), Metre(data, 0));
                case TaskType.Around:
                    return new AroundData(data, Metre(data, 2), 0f, Metre(data, 0), UShort(data, 6), data[8] == 0);
                case TaskType.AroundH:
                    return new AroundHData(data, Metre(data, 2), 0f, Metre(data, 0), Metre(data, 6), data[8] == 0);
                case TaskType.AroundD:
                    return new AroundDData(data, Metre(data, 2), 0f, Metre(data, 0), Metre(data, 6), data[8] == 0, UShort(data, 10));
                case TaskType.BezierCurve:
                    return new BezierCurveData(data, Metre(data, 12), Metre(data, 16), Metre(data, 14),
                        Metre(data, 0), Metre(data, 4), Metre(data, 2),
                        Metre(data, 6), Metre(data, 10), Metre(data, 8));
                default:
                    throw new ArgumentOutOfRangeException(nameof(taskType), taskType, null);
            }
        }

        /// <summary>
        /// Three bytes are a direct RGB colour; 18 bytes are a gradient whose last byte is 0x10
        /// (RGB: r, g, b, flicker, count) or 0x11 (HSV: h as two bytes, s, v, flicker, count).
        /// </summary>
        private static DevCommand ToDevCommand(byte[] data, int time)
        {
            if (data.Length == 3)
            {
                return new DevCommand { taskType = TaskType.IntDev, time = time, taskData = new IntDevData(data, data[0], data[1], data[2]) };
            }

            switch (data[data.Length - 1])
            {
                case 0x10:
                    return new DevCommand { taskType = TaskType.RGBGradient, time = time, taskData = new RGBGradientData(data, data[0], data[1], data[2], data[3] != 0, data[4]) };
                case 0x11:
                    return new DevCommand { taskType = TaskType.HSVGradient, time = time, taskData = new HSVGradientData(data, UShort(data, 0), data[2], data[3], data[4] != 0, data[5]) };
                default:
                    throw new ArgumentOutOfRangeException(nameof(data), data[data.Length - 1], null);
            }
        }

        private static float Metre(byte[] data, int index)
        {
            return (short)(data[index] | data[index + 1] << 8) * 0.01f;
        }

        private static int UShort(byte[] data, int index)
        {
            return data[index] | data[index + 1] << 8;
        }
    }
}
