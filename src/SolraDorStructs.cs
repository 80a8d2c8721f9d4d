/*
 * Shared SolraDor types: the four points of a cubic Bezier segment, numeric ids for keyboard
 * shortcuts, and ICommun. ICommun lists the operations every communication channel provides: start
 * and close, take-off and landing, lighting, sending and reading task data, calibration and yaw
 * control.
 */
using UnityEngine;

namespace SolraDor
{
	/// <summary>
	/// 三阶贝塞尔曲线
	/// </summary>
	public struct Bezier3D
	{
		/// <summary>
		/// The curve runs from startPoint to endPoint. The two control points shape it but in
		/// general do not lie on it.
		/// </summary>
		public Vector3 startPoint;
		public Vector3 controlPoint1;
		public Vector3 controlPoint2;
		public Vector3 endPoint;
	}

	/// <summary>
	/// 快捷键ID
	/// </summary>
	public enum HotKeyID
	{
		/// <summary>
		/// Ids are grouped by range: camera 1 to 16, design 101 to 131 and preview 201 to 205,
		/// which leaves room to add ids within each group.
		/// </summary>
		Camera_TopView = 1,
		Camera_FrontView = 2,
		Camera_BackView = 3,
		Camera_LeftView = 4,
		Camera_RightView = 5,
		Camera_TopView1 = 6,
		Camera_MoveForward = 7,
		Camera_MoveBack = 8,
		Camera_MoveLeft = 9,
		Camera_MoveRight = 10,
		Camera_MoveUp = 11,
		Camera_MoveDown = 12,
		Camera_LookAround = 13,
		Camera_Orbit = 14,
		Camera_Pan = 15,
		Camera_FocusCenter = 16,

		Design_ToXAxis = 101,
		Design_ToYAxis = 102,
		Design_ToZAxis = 103,
		Design_ToXYPlane = 104,
		Design_ToXZPlane = 105,
		Design_ToYZPlane = 106,
		Design_Package = 107,
		Design_Unpack = 108,
		Design_Copy = 109,
		Design_PasteValue = 110,
		Design_PasteAsNew = 111,
		Design_Duplicate = 112,
		Design_Delete = 113,
		Design_NewCase = 114,
		Design_Open = 115,
		Design_Save = 116,
		Design_SaveAs = 117,
		Design_ImportCase = 118,
		Design_ExportCase = 119,
		Design_Undo = 120,
		Design_Redo = 121,
		Design_TimeIncrease = 122,
		Design_TimeDecrement = 123,
		Design_FocusView = 124,
		Design_SelectPreItem = 125,
		Design_SelectNextItem = 126,
		Design_Quick = 127,
		Design_KeyTime = 128,
		Design_ShapePoint = 129,
		Design_Projection = 130,
        Design_PointCollision = 131,

        Preview_PlayOrPause = 201,
		Preview_PreSkybox = 202,
		Preview_NextSkybox = 203,
		Preview_PreGroundTex = 204,
		Preview_NextGroundTex = 205,
	}

	/// <summary>
	/// 通讯方式
	/// </summary>
	public interface ICommun
	{
		void Start();
		void Close();
		/// <summary>
		/// This is the only member that reports success, as a bool; the other send methods return
		/// nothing.
		/// </summary>
		bool SendStartCmd();
		void SendLandCmd(int droneId);
		void SendEfenceLandCmd(int droneId);
		void SendLandAllCmd();
		void SendTakeOffAllCmd();
		void StartLightRGBCmd(int droneId);
		void SendOneLightRGBCmd(int droneID, Color32 color32);
		void SendLightRGBCmd(int[] droneIDs, Color32 color32);
		/// <summary>
		/// Each tuple holds one drone's task and device commands, its id, and a flag for whether
		/// the drone takes the new task-item format. resendTaskTimes applies to the whole batch.
		/// </summary>
		void SendCommands(System.Collections.Generic.List<(TaskCommand[] taskCommands, DevCommand[] devCommands, int droneId, bool useNewTaskItem)> packList, int resendTaskTimes);
		void OneKeyCal();
		void SendReadTaskCmd(int[] droneIDs);
		/// <summary>
		/// The write command takes a case id as well as the drone ids, unlike the read command.
		/// </summary>
		void SendWriteTaskCmd(int[] droneIDs, string caseID);
        void SendOpenAllYawCmd();
		void SendCloseAllYawCmd();
    }
}
