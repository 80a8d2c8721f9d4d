/*
 * Shows and drives the ground-station screen for a drone show: a grid with one cell per show slot,
 * and side panels for the link, the show summary, the selected drone and the audio. Drone reports
 * reach the public callbacks of ControllerForm, which pass them to MainBroad. MainBroad maps each
 * drone id to an OrderItem slot. Each slot keeps its state in an OrderItemParam and repaints it
 * onto whichever of four cell layouts is active. Operator actions flow the other way, through the
 * ProcedureController taken from the current procedure in OnOpen. Every panel needs OnInit once,
 * then OnOpen with the controller before use, and OnRecycle when the form closes.
 */
#region Using

using System;
using GameFramework;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameFramework.DataTable;
using SolraDor.Design;
using SyriLia.Common;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Processor;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using Input = UnityEngine.Input;
using Object = UnityEngine.Object;

#endregion

namespace SolraDor
{
    /// <summary>
    /// Top-level form. OnInit builds each nested panel once. MainBroad also receives the InfoPanel,
    /// so that selecting a grid cell can fill the detail view. The public On* methods are thin
    /// pass-throughs to MainBroad or CommunPanel. The private handlers check online and checksum
    /// state before they ask the controller to send anything.
    /// </summary>
    public class ControllerForm : FormBase
    {
        /// <summary>
        /// One visual layout of a grid cell. All four layouts of a slot share the same
        /// OrderItemParam, given in OnInit. Every Apply method reads only from that param, so
        /// callers must update the param first and then call Apply to repaint.
        /// </summary>
        public abstract class BaseOrderMono : MonoBehaviour
        {
            /// <summary>
            /// Indicator colour sets for signal quality, checksum, tasker state and battery. Each
            /// Apply method maps an enum value to one of these, and a value outside the listed
            /// cases throws ArgumentOutOfRangeException instead of keeping the old colour.
            /// </summary>
            protected static readonly Color32 NONE_SQ_COLOR = new(0xEB, 0x4D, 0x46, 0xFF);
            protected static readonly Color32 LOW_SQ_COLOR = new(0xF6, 0x9E, 0x2E, 0xFF);
            protected static readonly Color32 MID_SQ_COLOR = new(0XF9, 0XEA, 0X43, 0XFF);
            protected static readonly Color32 HIGH_SQ_COLOR = new(0X5F, 0XDD, 0X3D, 0XFF);
            protected static readonly Color32 NONE_CHECK_COLOR = new(0X38, 0X38, 0X38, 0XFF);
            protected static readonly Color32 FAIL_CHECK_COLOR = new(0XEB, 0X4D, 0X46, 0XFF);
            protected static readonly Color32 RUN_CHECK_COLOR = new(0XF9, 0XEA, 0X43, 0XFF);
            protected static readonly Color32 SUC_CHECK_COLOR = new(0X5F, 0XDD, 0X3D, 0XFF);
            protected static readonly Color32 NONE_TASKER_COLOR = new(0X38, 0X38, 0X38, 0XFF);
            protected static readonly Color32 RUN_TASKER_COLOR = new(0X5F, 0XDD, 0X3D, 0XFF);
            protected static readonly Color32 NONE_BAT_COLOR = new(0XEB, 0X4D, 0X46, 0XFF);
            protected static readonly Color32 LOW_BAT_COLOR = new(0XF6, 0X9E, 0X2E, 0XFF);
            protected static readonly Color32 MID_BAT_COLOR = new(0XF9, 0XEA, 0X43, 0XFF);
            protected static readonly Color32 HIGH_BAT_COLOR = new(0X5F, 0XDD, 0X3D, 0XFF);

            /// <summary>
            /// Background colours for the three link-state images. While a cell is selected,
            /// CHECKED_BG_COLOR replaces all three, and Deselect restores each image's own colour.
            /// </summary>
            protected static readonly Color32 UNCHECK_UNCNCT_BG_COLOR = new(0XAE, 0XAE, 0XAE, 0XFF);
            protected static readonly Color32 UNCHECK_CNCTED_BG_COLOR = new(0XEF, 0XEF, 0XEF, 0XFF);
            protected static readonly Color32 UNCHECK_DISCNCT_BG_COLOR = new(0XAE, 0XAE, 0XAE, 0XFF);
            protected static readonly Color32 CHECKED_BG_COLOR = new(0XE8, 0X87, 0X29, 0XFF);
            protected static readonly Color32 NONE_LED_COLOR = new(0X38, 0X38, 0X38, 0XFF);

            /// <summary>
            /// Only one of these three link-state images is active at a time. SetUncnct, SetCncted
            /// and SetDiscnct each switch on exactly one of them.
            /// </summary>
            protected Image _uncnct;
            protected Image _cncted;
            protected Image _discnct;

            protected Image _sigQuaImg;
            protected Image _checksumImg;
            protected Image _taskerStatImg;
            protected Image _batteryImg;
            protected Text _identityTxt;

            protected Button _removeBtn;

            /// <summary>
            /// Overlay shown while OrderItemParam.showWarnMask is true. OrderItem.SetFrmInfo
            /// derives that flag.
            /// </summary>
            protected Image _warnMask;

            protected MainBroad _mainBroad;
            protected OrderItemParam _orderItemParam;

            /// <summary>
            /// Read from GameEntry on each access instead of being cached, so the hover lambdas use
            /// whatever component is current when they fire.
            /// </summary>
            protected LocalizationComponent localizationComponent => GameEntry.LocalizationComponent;

            /// <summary>
            /// InitItem must run first, because AddListeners and the _uncnct call below dereference
            /// the image fields that InitItem fills through RecursionSetValue. The method returns
            /// this so OrderItem can initialise and store a layout in one expression.
            /// </summary>
            public BaseOrderMono OnInit(MainBroad mainBroad, OrderItemParam orderItemParam)
            {
                _mainBroad = mainBroad;
                InitItem();
                AddListeners();
                _uncnct.SetActive(true);
                // The hover and click handlers read _orderItemParam only when they fire, so
                // assigning it after AddListeners is enough. An Apply call made before this line
                // would dereference null.
                _orderItemParam = orderItemParam;

                return this;
            }

            /// <summary>
            /// Returns the cell to its blank look: all link images hidden and reset to their
            /// unselected colours, every indicator at its None colour and the warning mask off.
            /// Subclasses extend this to clear their text and LED.
            /// </summary>
            public virtual void OnRecycle()
            {
                _uncnct.SetActive(false);
                _uncnct.color = UNCHECK_UNCNCT_BG_COLOR;
                _cncted.SetActive(false);
                _cncted.color = UNCHECK_CNCTED_BG_COLOR;
                _discnct.SetActive(false);
                _discnct.color = UNCHECK_DISCNCT_BG_COLOR;

                _sigQuaImg.color = NONE_SQ_COLOR;
                _checksumImg.color = NONE_CHECK_COLOR;
                _taskerStatImg.color = NONE_TASKER_COLOR;
                _batteryImg.color = NONE_BAT_COLOR;
                _warnMask.SetActive(false);
            }

            public void SetUncnct()
            {
                _uncnct.SetActive(true);
                _cncted.SetActive(false);
                _discnct.SetActive(false);
            }

            public void SetCncted()
            {
                _uncnct.SetActive(false);
                _cncted.SetActive(true);
                _discnct.SetActive(false);
            }

            /// <summary>
            /// Calls OnRecycle first, so the last telemetry colours and texts are wiped before the
            /// disconnected image shows. A lost drone therefore never keeps showing its old battery
            /// or checksum state. OnRecycle also resets the background colours, so any selection
            /// highlight is dropped here.
            /// </summary>
            public void SetDiscnct()
            {
                OnRecycle();
                _uncnct.SetActive(false);
                _cncted.SetActive(false);
                _discnct.SetActive(true);
            }

            /// <summary>
            /// Recolours all three images, not only the active one, so the highlight stays when a
            /// later link-state change activates a different image.
            /// </summary>
            public void Selected()
            {
                _uncnct.color = CHECKED_BG_COLOR;
                _cncted.color = CHECKED_BG_COLOR;
                _discnct.color = CHECKED_BG_COLOR;
            }

            public void Deselect()
            {
                _uncnct.color = UNCHECK_UNCNCT_BG_COLOR;
                _cncted.color = UNCHECK_CNCTED_BG_COLOR;
                _discnct.color = UNCHECK_DISCNCT_BG_COLOR;
            }

            /// <summary>
            /// Shows Identity, which is the 1-based slot number: index 0 shows "1".
            /// </summary>
            public void ApplyIndex()
            {
                _identityTxt.text = _orderItemParam.Identity.ToString();
            }

            public void ApplySignalQuality()
            {
                _sigQuaImg.color = _orderItemParam.sigQua switch
                {
                    SignalQuality.High   => HIGH_SQ_COLOR,
                    SignalQuality.Medium => MID_SQ_COLOR,
                    SignalQuality.Low    => LOW_SQ_COLOR,
                    SignalQuality.None   => NONE_SQ_COLOR,
                    _                    => throw new ArgumentOutOfRangeException()
                };
            }

            public void ApplyChecksum()
            {
                _checksumImg.color = _orderItemParam.checksumStatus switch
                {
                    ChecksumStatus.None    => NONE_CHECK_COLOR,
                    ChecksumStatus.Sending => RUN_CHECK_COLOR,
                    ChecksumStatus.Fail    => FAIL_CHECK_COLOR,
                    ChecksumStatus.Success => SUC_CHECK_COLOR,
                    _                      => throw new ArgumentOutOfRangeException()
                };
            }

            /// <summary>
            /// taskerStat is a plain bool, so there are only two colours here and no out-of-range
            /// case.
            /// </summary>
            public void ApplyTaskerStat()
            {
                _taskerStatImg.color = _orderItemParam.taskerStat
                    ? RUN_TASKER_COLOR
                    : NONE_TASKER_COLOR;
            }

            /// <summary>
            /// batPower comes from the voltage through GetBatteryPower. Voltage is 0 while no
            /// report is held, which maps to whatever level GetBatteryPower gives for 0.
            /// </summary>
            public virtual void ApplyBatteryPower()
            {
                _batteryImg.color = _orderItemParam.batPower switch
                {
                    BatteryPower.High   => HIGH_BAT_COLOR,
                    BatteryPower.Medium => MID_BAT_COLOR,
                    BatteryPower.Low    => LOW_BAT_COLOR,
                    BatteryPower.None   => NONE_BAT_COLOR,
                    _                   => throw new ArgumentOutOfRangeException()
                };
            }

            /// <summary>
            /// Hook that does nothing in the base class. Only the 32 and 50 layouts, which have an
            /// LED icon, override it, so on the 128 and 200 layouts a reported LED colour is not
            /// shown.
            /// </summary>
            public virtual void SetRGBColor(Color32 color32)
            {
            }

            public void ApplyWarnMask()
            {
                _warnMask.SetActive(_orderItemParam.showWarnMask);
            }

            /// <summary>
            /// Each layout decides whether it shows height. The compact layouts implement this as a
            /// no-op.
            /// </summary>
            public abstract void ApplyHeight();

            protected abstract void InitItem();

            /// <summary>
            /// Each indicator gets a PointerEnter handler that builds a localized tip from the
            /// param at hover time, so the tip matches the latest report. A PointerExit handler
            /// hides the tip again. The remove button also gets its click handler here. Subclasses
            /// that override this must call the base version to keep these handlers.
            /// </summary>
            protected virtual void AddListeners()
            {
                _sigQuaImg.AddEventTriggerHandler(EventTriggerType.PointerEnter,
                                                  _ =>
                                                  {
                                                      string tip = LocalizationExtension.GetString(localizationComponent,
                                                                                                   _orderItemParam.sigQua);
                                                      TipShowForm.Instance.ShowMessage(tip);
                                                  });
                _sigQuaImg.AddEventTriggerHandler(EventTriggerType.PointerExit,
                                                  _ => { TipShowForm.Instance.HideMessage(); });
                _checksumImg.AddEventTriggerHandler(EventTriggerType.PointerEnter,
                                                    _ =>
                                                    {
                                                        string tip =
                                                            LocalizationExtension.GetString(localizationComponent,
                                                                 _orderItemParam.checksumStatus);
                                                        TipShowForm.Instance.ShowMessage(tip);
                                                    });
                _checksumImg.AddEventTriggerHandler(EventTriggerType.PointerExit,
                                                    _ => { TipShowForm.Instance.HideMessage(); });
                _taskerStatImg.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ =>
                {
                    string tip = _orderItemParam.taskerStat
                        ? localizationComponent.GetString("Message.Hover.TaskerStatTrue")
                        : localizationComponent.GetString("Message.Hover.TaskerStatFalse");
                    TipShowForm.Instance.ShowMessage(tip);
                });
                _taskerStatImg.AddEventTriggerHandler(EventTriggerType.PointerExit,
                                                      _ => { TipShowForm.Instance.HideMessage(); });
                _removeBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ =>
                {
                    string tip = localizationComponent.GetString("Message.Hover.RemoveRecord");
                    TipShowForm.Instance.ShowMessage(tip);
                });
                _removeBtn.AddEventTriggerHandler(EventTriggerType.PointerExit,
                                                  _ => { TipShowForm.Instance.HideMessage(); });
                _removeBtn.onClick.AddListener(OnClickRemoveBtnHandler);
            }

            /// <summary>
            /// Passes only the slot identity on. MainBroad.RemoveDroneRecord(int) asks for
            /// confirmation and acts only on a slot whose status is Disconnect.
            /// </summary>
            protected void OnClickRemoveBtnHandler()
            {
                _mainBroad.RemoveDroneRecord(_orderItemParam.Identity);
            }
        }

        /// <summary>
        /// Compact layout for the 128 grid. It has no height or voltage text, so ApplyHeight does
        /// nothing and the base battery colour is the only battery display.
        /// </summary>
        public class Order128Mono : BaseOrderMono
        {
            public override void ApplyHeight()
            {
            }

            protected override void InitItem()
            {
                transform.RecursionSetValue(this);
            }
        }

        /// <summary>
        /// Compact layout for the 200 grid. Like Order128Mono, it has no height display, so
        /// ApplyHeight does nothing.
        /// </summary>
        public class Order200Mono : BaseOrderMono
        {
            public override void ApplyHeight()
            {
            }

            protected override void InitItem()
            {
                transform.RecursionSetValue(this);
            }
        }

        /// <summary>
        /// Large layout that adds voltage text, height text and a clickable LED icon to the base
        /// indicators. OnRecycle must also clear these extra parts, or a reused cell would show a
        /// previous drone's values.
        /// </summary>
        public class Order32Mono : BaseOrderMono
        {
            private Text _batteryTxt;
            private Text _heightTxt;

            private Transform _led;
            private Image _ledIcon;

            public override void OnRecycle()
            {
                base.OnRecycle();
                _batteryTxt.text = string.Empty;
                _heightTxt.text = string.Empty;

                _ledIcon.color = NONE_LED_COLOR;
            }

            /// <summary>
            /// The base call sets the battery colour, and then the raw voltage is written with one
            /// decimal: 11.84 shows as "11.8v". With no report held, voltage is 0 and shows "0.0v".
            /// </summary>
            public override void ApplyBatteryPower()
            {
                base.ApplyBatteryPower();
                _batteryTxt.text = $"{_orderItemParam.voltage:F1}v";
            }

            /// <summary>
            /// Height is frmInfo.pos.z, or 0 without a report. It goes through ToUnityVector and is
            /// printed with the default fixed-point format plus "m".
            /// </summary>
            public override void ApplyHeight()
            {
                _heightTxt.text = $"{_orderItemParam.height.ToUnityVector():F}m";
            }

            protected override void InitItem()
            {
                transform.RecursionSetValue(this);
            }

            /// <summary>
            /// Calls the base hook and then tints the LED icon, so the icon shows the last colour
            /// reported for this drone.
            /// </summary>
            public override void SetRGBColor(Color32 color32)
            {
                base.SetRGBColor(color32);
                _ledIcon.color = color32;
            }

            /// <summary>
            /// Keeps the base tooltips and remove button and adds an LED click, which asks
            /// MainBroad to start the RGB light command for this slot's identity.
            /// </summary>
            protected override void AddListeners()
            {
                base.AddListeners();
                _led.AddEventTriggerHandler(EventTriggerType.PointerClick,
                                            _ => { _mainBroad.StartLightRGBCmd(_orderItemParam.Identity); });
            }
        }

        /// <summary>
        /// Layout for the 50 grid, with the same extra parts and behaviour as Order32Mono: voltage
        /// and height text plus a clickable LED.
        /// </summary>
        public class Order50Mono : BaseOrderMono
        {
            private Text _batteryTxt;
            private Text _heightTxt;

            private Transform _led;
            private Image _ledIcon;

            public override void OnRecycle()
            {
                base.OnRecycle();
                _batteryTxt.text = string.Empty;
                _heightTxt.text = string.Empty;

                _ledIcon.color = NONE_LED_COLOR;
            }

            public override void ApplyBatteryPower()
            {
                base.ApplyBatteryPower();
                _batteryTxt.text = $"{_orderItemParam.voltage:F1}v";
            }

            public override void ApplyHeight()
            {
                _heightTxt.text = $"{_orderItemParam.height.ToUnityVector():F}m";
            }

            protected override void InitItem()
            {
                transform.RecursionSetValue(this);
            }

            public override void SetRGBColor(Color32 color32)
            {
                base.SetRGBColor(color32);
                _ledIcon.color = color32;
            }

            protected override void AddListeners()
            {
                base.AddListeners();
                _led.AddEventTriggerHandler(EventTriggerType.PointerClick,
                                            _ => { _mainBroad.StartLightRGBCmd(_orderItemParam.Identity); });
            }
        }

        /// <summary>
        /// One show slot in the grid. It holds the four layout children and shows exactly one of
        /// them. Its OrderItemParam is the single source of truth, so switching layouts or being
        /// reused from the pool never loses or leaks state as long as it goes through SetOrderType
        /// and OnRecycle.
        /// </summary>
        public class OrderItem : MonoBehaviour
        {
            /// <summary>
            /// Created once and handed by reference to all four layouts, so writing a field here is
            /// seen by whichever layout repaints next.
            /// </summary>
            private readonly OrderItemParam _orderItemParam = new();

            private Transform _order32;
            private Transform _order50;
            private Transform _order128;
            private Transform _order200;

            private BaseOrderMono _order32Mono;
            private BaseOrderMono _order50Mono;
            private BaseOrderMono _order128Mono;
            private BaseOrderMono _order200Mono;

            private BaseOrderMono _curOrderMono;

            private bool _isSelected;
            /// <summary>
            /// Four check codes computed in ReloadItemsCor from this slot's commands. CheckCode
            /// picks one of them to compare with what the drone reports.
            /// </summary>
            private ushort _waitCheckCode;
            private ushort _orgCheckCode;
            private ushort _crc16CheckCode;
            private ushort _newCrc16CheckCode;
            /// <summary>
            /// Case code of the show that was loaded when the slot was opened. A report whose
            /// caseCode differs is not compared, unless the slot is already verified.
            /// </summary>
            private string _caseCode;
            /// <summary>
            /// True when this slot's task list contains AroundD or BezierCurve commands. Together
            /// with the drone's useNewTaskItem flag it decides showWarnMask.
            /// </summary>
            private bool _has16versionCmd;

            public OrderItemParam OrderItemParam => _orderItemParam;

            /// <summary>
            /// ResetData runs before the param is handed to the layouts, so they start from
            /// defaults. SetOrderType runs last because it needs all four layout fields to be set.
            /// </summary>
            public void OnInit(MainBroad mainBroad, OrderType orderType)
            {
                transform.RecursionSetValue(this);

                _orderItemParam.ResetData();
                _order32Mono = _order32.GetComponentSafely<Order32Mono>().OnInit(mainBroad, _orderItemParam);
                _order50Mono = _order50.GetComponentSafely<Order50Mono>().OnInit(mainBroad, _orderItemParam);
                _order128Mono = _order128.GetComponentSafely<Order128Mono>().OnInit(mainBroad, _orderItemParam);
                _order200Mono = _order200.GetComponentSafely<Order200Mono>().OnInit(mainBroad, _orderItemParam);

                SetOrderType(orderType);
            }

            /// <summary>
            /// Binds the slot to position index in the grid and to command entry cmdItemIndex, and
            /// stores the codes used later by CheckCode. It then repaints the active layout,
            /// because the slot may come from the pool with a layout that was painted while reset.
            /// </summary>
            public void OnOpen(int index, int cmdItemIndex, ushort orgCheckCode, string caseCode,
                               Vector3 originalPos, ushort crc16CheckCode, ushort newCrc16CheckCode,
                               bool has16versionCmd, ushort waitCheckCode)
            {
                _orderItemParam.index = index;
                _orderItemParam.cmdItemIndex = cmdItemIndex;
                _orderItemParam.originalPos = originalPos;
                _waitCheckCode = waitCheckCode;
                _orgCheckCode = orgCheckCode;
                _crc16CheckCode = crc16CheckCode;
                _newCrc16CheckCode = newCrc16CheckCode;
                _caseCode = caseCode;
                _has16versionCmd = has16versionCmd;

                _curOrderMono.ApplyIndex();
                _curOrderMono.ApplySignalQuality();
                _curOrderMono.ApplyChecksum();
                _curOrderMono.ApplyTaskerStat();
                _curOrderMono.ApplyBatteryPower();
                _curOrderMono.ApplyHeight();
                _curOrderMono.ApplyWarnMask();
            }

            /// <summary>
            /// Blanks and hides only the current layout; SetOrderType has already hidden the
            /// others. ResetData also returns any held FormationInfo to the ReferencePool, so
            /// nothing may keep using this slot's frmInfo after recycling.
            /// </summary>
            public void OnRecycle()
            {
                _curOrderMono.OnRecycle();
                _curOrderMono.SetActive(false);
                _isSelected = false;
                _orderItemParam.ResetData();
            }

            /// <summary>
            /// The status is written to the param before the view, so that a later SetOrderType can
            /// restore it. The same order holds in SetCncted and SetDiscnct.
            /// </summary>
            public void SetUncnct()
            {
                _orderItemParam.itemStatus = ItemStatus.Unconnect;
                _curOrderMono.SetUncnct();
            }

            public void SetCncted()
            {
                _orderItemParam.itemStatus = ItemStatus.Connected;
                _curOrderMono.SetCncted();
            }

            public void SetDiscnct()
            {
                _orderItemParam.itemStatus = ItemStatus.Disconnect;
                _curOrderMono.SetDiscnct();
            }

            /// <summary>
            /// The flag is kept apart from the view, so SetOrderType can re-apply the highlight on
            /// a newly activated layout.
            /// </summary>
            public void Selected()
            {
                _isSelected = true;
                _curOrderMono.Selected();
            }

            public void Deselect()
            {
                _isSelected = false;
                _curOrderMono.Deselect();
            }

            /// <summary>
            /// Switches the visible layout. It blanks and hides the old one, activates the new one,
            /// repaints every indicator from the param, then restores the link state and the
            /// selection. Without the last two steps a layout switch would show every cell as
            /// unconnected and unselected.
            /// </summary>
            public void SetOrderType(OrderType orderType)
            {
                // This is null only on the first call, made from OnInit.
                if (_curOrderMono != null)
                {
                    _curOrderMono.OnRecycle();
                    _curOrderMono.SetActive(false);
                }

                _curOrderMono = orderType switch
                {
                    OrderType.Order_32  => _order32Mono,
                    OrderType.Order_50  => _order50Mono,
                    OrderType.Order_128 => _order128Mono,
                    OrderType.Order_200 => _order200Mono,
                    _                   => throw new ArgumentOutOfRangeException(nameof(orderType), orderType, null)
                };

                _curOrderMono.SetActive(true);

                _curOrderMono.ApplyIndex();
                _curOrderMono.ApplySignalQuality();
                _curOrderMono.ApplyChecksum();
                _curOrderMono.ApplyTaskerStat();
                _curOrderMono.ApplyBatteryPower();
                _curOrderMono.ApplyHeight();
                _curOrderMono.ApplyWarnMask();

                // The param always holds one of the three statuses. ResetData sets Unconnect, and
                // only SetUncnct, SetCncted and SetDiscnct change it.
                switch (_orderItemParam.itemStatus)
                {
                    case ItemStatus.Unconnect:
                        _curOrderMono.SetUncnct();
                        break;
                    case ItemStatus.Connected:
                        _curOrderMono.SetCncted();
                        break;
                    case ItemStatus.Disconnect:
                        _curOrderMono.SetDiscnct();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                if (_isSelected)
                {
                    _curOrderMono.Selected();
                }
                else
                {
                    _curOrderMono.Deselect();
                }
            }

            /// <summary>
            /// Stores a new drone report and recomputes the checksum state. Examples: check 0 gives
            /// None. A nonzero check with a matching caseCode gives Success when CheckCode agrees
            /// and Sending when it does not. A mismatched caseCode leaves a Fail as Fail, but turns
            /// None into Sending.
            /// </summary>
            public void SetFrmInfo(FormationInfo frmInfo)
            {
                // Ownership of frmInfo passes to the param, which releases the report it held
                // before. A caller must not use an older report after a newer one for the same
                // slot has arrived.
                _orderItemParam.SetFrmInfo(frmInfo);

                if (frmInfo.check == 0)
                {
                    _orderItemParam.checksumStatus = ChecksumStatus.None;
                }
                else
                {
                    // Compares codes only when the drone names a case code and that code belongs
                    // to the loaded show, or when the slot was already verified. After a success,
                    // a differing caseCode is therefore still checked, and can drop the state back
                    // to Sending.
                    if (!string.IsNullOrEmpty(frmInfo.caseCode) && (frmInfo.caseCode == _caseCode ||
                                                                    _orderItemParam.checksumStatus ==
                                                                    ChecksumStatus.Success))
                    {
                        _orderItemParam.checksumStatus = CheckCode(frmInfo)
                            ? ChecksumStatus.Success
                            : ChecksumStatus.Sending;
                    }

                    // Any nonzero check that was not judged above, when the state was None, is
                    // shown as Sending, so the drone is marked as holding some task data.
                    if (_orderItemParam.checksumStatus == ChecksumStatus.None)
                    {
                        _orderItemParam.checksumStatus = ChecksumStatus.Sending;
                    }
                }

                _orderItemParam.taskerStat = frmInfo.status.taskerStat;
                // The mask shows when the drone does not report useNewTaskItem but this slot's
                // tasks use AroundD or BezierCurve. HasCannotSendCmd and GetPackList read it
                // through CannotSendCmd.
                _orderItemParam.showWarnMask = !frmInfo.useNewTaskItem && _has16versionCmd;

                // Signal quality is not repainted here, because it arrives through
                // SetSignalQuality and not in the report.
                _curOrderMono.ApplyChecksum();
                _curOrderMono.ApplyTaskerStat();
                _curOrderMono.ApplyBatteryPower();
                _curOrderMono.ApplyHeight();
                _curOrderMono.ApplyWarnMask();
            }

            public void SetSignalQuality(SignalQuality sigQua, int sigQuaNum)
            {
                _orderItemParam.sigQua = sigQua;
                _orderItemParam.sigQuaNum = sigQuaNum;
                _curOrderMono.ApplySignalQuality();
            }

            /// <summary>
            /// Wi-Fi and USB quality are only stored in the param; no cell layout paints them.
            /// </summary>
            public void SetWifiSignalQuality(SignalQuality sigQua, int sigQuaNum)
            {
                _orderItemParam.wifiSigQua = sigQua;
                _orderItemParam.wifiSigQuaNum = sigQuaNum;
            }

            public void SetUsbSignalQuality(SignalQuality sigQua, int sigQuaNum)
            {
                _orderItemParam.usbSigQua = sigQua;
                _orderItemParam.usbSigQuaNum = sigQuaNum;
            }

            public void SetRGBColor(Color32 color32)
            {
                _curOrderMono.SetRGBColor(color32);
            }

            /// <summary>
            /// Reached after a clear command completes, so the slot shows no task data until the
            /// next report with a nonzero check.
            /// </summary>
            public void SetSetChecksumStatusNone()
            {
                _orderItemParam.checksumStatus = ChecksumStatus.None;
                _curOrderMono.ApplyChecksum();
            }

            /// <summary>
            /// Final result of a checksum exchange. Unlike SetFrmInfo, it can set Fail. A later
            /// SetFrmInfo with a matching caseCode can replace the result.
            /// </summary>
            public void OnChecksumCompleted(bool success)
            {
                _orderItemParam.checksumStatus = success
                    ? ChecksumStatus.Success
                    : ChecksumStatus.Fail;
                _curOrderMono.ApplyChecksum();
            }

            /// <summary>
            /// Picks which of the four stored codes to compare with frmInfo.check. useNewTaskItem
            /// selects the new CRC16 code; otherwise useCrcCheckCode selects the CRC16 code;
            /// otherwise the original code is used, or, for a drone that does not report
            /// useNewCal, the one over the Wait commands it was sent. All four come from
            /// MKLinkPilotUtility in ReloadItemsCor.
            /// </summary>
            private bool CheckCode(FormationInfo frmInfo)
            {
                if (frmInfo.useNewTaskItem)
                {
                    return _newCrc16CheckCode == frmInfo.check;
                }

                return frmInfo.useCrcCheckCode ? _crc16CheckCode == frmInfo.check : frmInfo.check == (frmInfo.useNewCal ? _orgCheckCode : _waitCheckCode);
            }
        }

        /// <summary>
        /// Plain data for one slot. The layouts read it, MainBroad and InfoPanel query it, and only
        /// OrderItem writes it.
        /// </summary>
        public class OrderItemParam
        {
            public int index;
            public int cmdItemIndex;
            /// <summary>
            /// Latest report for the slot, taken from the ReferencePool. The param owns it and
            /// returns it to the pool in SetFrmInfo and ResetData.
            /// </summary>
            public FormationInfo frmInfo;

            public int sigQuaNum;
            public int wifiSigQuaNum;
            public int usbSigQuaNum;
            public SignalQuality sigQua;
            public SignalQuality wifiSigQua;
            public SignalQuality usbSigQua;

            public ChecksumStatus checksumStatus;
            public ItemStatus itemStatus;
            public bool taskerStat;

            public Vector3 originalPos;
            public bool showWarnMask;

            /// <summary>
            /// 1-based slot number: index 0 gives Identity 1. StartLightRGBCmd, Land,
            /// RemoveDroneRecord and ApplyRecords find slots by this value.
            /// </summary>
            public int Identity => index + 1;

            /// <summary>
            /// These properties read straight from frmInfo and fall back to 0 or false while no
            /// report is held, so the layouts can paint before a drone has ever reported.
            /// </summary>
            public float voltage => frmInfo?.vol ?? 0;
            public BatteryPower batPower => voltage.GetBatteryPower();
            public int height => frmInfo?.pos.z ?? 0;
            public bool useNewCal => frmInfo is { useNewCal: true };
            public bool useNewTaskItem => frmInfo is { useNewTaskItem: true };
            /// <summary>
            /// isRunning reads the report directly, while taskerStat is a copy made in SetFrmInfo.
            /// Both come from the same report's status.taskerStat.
            /// </summary>
            public bool isRunning => frmInfo is { status: { taskerStat: true } };

            public bool CannotSendCmd => showWarnMask;

            /// <summary>
            /// Clears everything that describes a drone, so a reused slot starts as Unconnect with
            /// no report. originalPos is left as it is, because OnOpen always writes it before the
            /// slot is shown again.
            /// </summary>
            public void ResetData()
            {
                index = 0;
                cmdItemIndex = 0;
                sigQuaNum = 0;
                wifiSigQuaNum = 0;
                usbSigQuaNum = 0;
                sigQua = SignalQuality.None;
                wifiSigQua = SignalQuality.None;
                usbSigQua = SignalQuality.None;
                checksumStatus = ChecksumStatus.None;
                itemStatus = ItemStatus.Unconnect;
                taskerStat = false;
                showWarnMask = false;

                if (frmInfo != null)
                {
                    ReferencePool.Release(frmInfo);
                    frmInfo = null;
                }
            }

            /// <summary>
            /// Releases the old report before taking the new one. If the same instance is passed
            /// twice, it is released while it is still referenced.
            /// </summary>
            public void SetFrmInfo(FormationInfo p_frmInfo)
            {
                if (frmInfo != null)
                {
                    ReferencePool.Release(frmInfo);
                }

                frmInfo = p_frmInfo;
            }
        }

        /// <summary>
        /// Audio controls: volume and time sliders, play and pause buttons, and a looping sprite
        /// animation that runs only while playing. The sliders and buttons only ask the
        /// ProcedureController to act. The controller reports back through SetVolume, SetAudioTime
        /// and SetAudioPlayOrPause, which update the view without firing listeners.
        /// </summary>
        public class AudioPanel : MonoBehaviour
        {
            /// <summary>
            /// Seconds per animation frame, so 20 frames a second. With 40 sprites one loop takes 2
            /// seconds.
            /// </summary>
            private const float INTERVAL_TIME = 0.05f;

            private Image _audioImg;

            private Slider _volumeSlider;
            private Slider _timeSlider;
            private Text _timeTxt;

            private Button _playBtn;
            private Button _pauseBtn;

            private ProcedureController _procedureController;
            private float _timer;
            private int _index;
            private bool _isPlay;

            private Sprite[] _audioSprites;

            /// <summary>
            /// Runs on unscaled time, so the animation keeps going while Time.timeScale is 0. The
            /// timer is reset to 0 instead of being reduced by the interval, so any time left over
            /// in a frame is dropped.
            /// </summary>
            private void Update()
            {
                if (!_isPlay || _audioSprites.IsNullOrEmpty())
                    return;

                _timer += Time.unscaledDeltaTime;
                if (_timer >= INTERVAL_TIME)
                {
                    _timer = 0.0f;
                    _index++;
                    if (_index >= _audioSprites.Length)
                        _index = 0;

                    _audioImg.sprite = _audioSprites[_index];
                }
            }

            public AudioPanel OnInit()
            {
                transform.RecursionSetValue(this);
                AddListeners();

                return this;
            }

            /// <summary>
            /// Loads the sprites on first open: it starts the shared load if GameEntry has none
            /// yet, or copies what is already there. On later opens it only rewinds to the first
            /// frame.
            /// </summary>
            public void OnOpen(ProcedureController procedureController)
            {
                _procedureController = procedureController;

                if (_audioSprites.IsNullOrEmpty())
                {
                    if (GameEntry.LoadedComponent.AudioSprites == null)
                    {
                        // The continuation runs after the load completes. Until then _audioSprites
                        // is empty, and Update skips the animation.
                        GameEntry.LoadedComponent.LoadAudioSpritesTask()
                                 .ContinueWith(_ => { ApplyLoadedAudioSprites(); });
                    }
                    else
                    {
                        ApplyLoadedAudioSprites();
                    }
                }
                else
                {
                    _audioImg.sprite = _audioSprites[0];
                    _timer = 0.0f;
                    _index = 0;
                }
            }

            public void OnRecycle()
            {
                _playBtn.SetActive(true);
                _pauseBtn.SetActive(false);
                _isPlay = false;
            }

            /// <summary>
            /// Ignores a show without audio. The time slider's listeners are removed while maxValue
            /// and the value are reset, so these changes do not reach the controller as seek
            /// requests; the listener is then added back.
            /// </summary>
            public void SetValue(Audio audInfo)
            {
                if (audInfo == null)
                    return;

                _volumeSlider.SetValueWithoutNotify(audInfo.volume);
                _timeSlider.onValueChanged.RemoveAllListeners();
                _timeSlider.maxValue = audInfo.time.GetStdTime();
                _timeSlider.SetValueWithoutNotify(0.0f);
                _timeSlider.onValueChanged.AddListener(OnValueChangedTimeSliderHandler);
                _timeTxt.text = 0.GetStdTimeStr();
                _playBtn.SetActive(true);
                _pauseBtn.SetActive(false);
                _isPlay = false;
            }

            /// <summary>
            /// Only updates the buttons and the animation flag. It is called back by the controller
            /// after OnClickPlayBtnHandler or OnClickPauseBtnHandler asks for the change.
            /// </summary>
            public void SetAudioPlayOrPause(bool isPlay)
            {
                _playBtn.SetActive(!isPlay);
                _pauseBtn.SetActive(isPlay);
                _isPlay = isPlay;
            }

            public void SetVolume(float volume)
            {
                _volumeSlider.SetValueWithoutNotify(volume);
            }

            /// <summary>
            /// Moves the slider without notifying, so a playback position reported by the
            /// controller is not sent back as a seek.
            /// </summary>
            public void SetAudioTime(int time)
            {
                _timeSlider.SetValueWithoutNotify(time);
                _timeTxt.text = time.GetStdTimeStr();
            }

            private void AddListeners()
            {
                _volumeSlider.onValueChanged.AddListener(OnValueChangedVolumeSliderHandler);
                _playBtn.onClick.AddListener(OnClickPlayBtnHandler);
                _pauseBtn.onClick.AddListener(OnClickPauseBtnHandler);
            }

            private void OnValueChangedVolumeSliderHandler(float value)
            {
                _procedureController.SetAudioVolume(value);
            }

            /// <summary>
            /// Floors the slider value before seeking: 12.7 becomes 12.
            /// </summary>
            private void OnValueChangedTimeSliderHandler(float value)
            {
                _procedureController.SetAudioTime((int)Mathf.Floor(value), true);
            }

            private void OnClickPlayBtnHandler()
            {
                _procedureController.SetAudioPlayOrPause(true);
            }

            private void OnClickPauseBtnHandler()
            {
                _procedureController.SetAudioPlayOrPause(false);
            }

            /// <summary>
            /// Sorts the sprites by name to get frame order. Names are compared as strings, so
            /// "f_10" sorts before "f_2" and frame numbers need padding. The method indexes [0], so
            /// the loaded set must not be empty.
            /// </summary>
            private void ApplyLoadedAudioSprites()
            {
                _audioSprites = GameEntry.LoadedComponent.AudioSprites
                                         .OrderBy(sprite => sprite.name)
                                         .ToArray();
                _audioImg.sprite = _audioSprites[0];
                _timer = 0.0f;
                _index = 0;
            }
        }

        /// <summary>
        /// Link panel: choice of link type, status icons for router, UWB and USB, Wi-Fi state, the
        /// choice of LP mode and the start and one-key buttons. Which controls can be used depends
        /// on the link type, through SetCommType.
        /// </summary>
        public class CommunPanel : MonoBehaviour
        {
            /// <summary>
            /// DISABLE_COLOR and ABLE_COLOR tint the status icons for a link that is down or up.
            /// </summary>
            private static readonly Color32 DISABLE_COLOR = new(0XD1, 0XD0, 0XD0, 0XFF);
            private static readonly Color32 ABLE_COLOR = new(0X3D, 0XA4, 0X29, 0XFF);

            private Image _routerIcon;
            private Image _uwbIcon;
            private Image _usbIcon;

            private Transform _wifi;
            private Transform _noWifi;
            private Transform _wifiOn;
            private Transform _wifiOff;
            private Text _wifiSignalTxt;

            /// <summary>
            /// Dropdown index = CommType value − 1, so the first option stands for enum value 1.
            /// SetCommType and OnValueChangedCommunDLHandler both use this offset.
            /// </summary>
            private Dropdown _communDL;
            private Dropdown _lpModeDown;
            private Button _startBtn;
            private Button _oneKeyBtn;

            private LocalizationComponent _localizationComponent;
            private ProcedureController _procedureController;

            /// <summary>
            /// RecursionSetValue fills the fields before AddListeners and the colour setup use
            /// them. The link dropdown is built here once, while the LP modes are rebuilt on every
            /// OnOpen.
            /// </summary>
            public CommunPanel OnInit()
            {
                _localizationComponent = GameEntry.LocalizationComponent;
                transform.RecursionSetValue(this);
                AddListeners();

                _noWifi.GetComponent<Image>().color = DISABLE_COLOR;
                _wifiOn.GetComponent<Image>().color = ABLE_COLOR;
                _wifiOff.GetComponent<Image>().color = new Color32(0X38, 0x38, 0x38, 0XFF);

                InitCommunDropDown();

                return this;
            }

            /// <summary>
            /// The LP modes are rebuilt from the controller each time the form opens, because the
            /// list lives in the controller.
            /// </summary>
            public void OnOpen(ProcedureController procedureController)
            {
                _procedureController = procedureController;
                InitLPMode();
            }

            /// <summary>
            /// Hides all link icons and shows no-Wi-Fi, and re-enables both buttons, so the next
            /// OnOpen starts from an idle state.
            /// </summary>
            public void OnRecycle()
            {
                _routerIcon.color = DISABLE_COLOR;
                _routerIcon.SetActive(false);
                _uwbIcon.color = DISABLE_COLOR;
                _uwbIcon.SetActive(false);
                _usbIcon.color = DISABLE_COLOR;
                _usbIcon.SetActive(false);

                _wifi.SetActive(false);
                _noWifi.SetActive(true);
                _wifiOn.SetActive(false);
                _wifiOff.SetActive(false);
                _wifiSignalTxt.text = string.Empty;

                _startBtn.interactable = true;
                _oneKeyBtn.interactable = true;
            }

            /// <summary>
            /// Selects the dropdown entry without notifying, hides all link icons and then shows
            /// the ones for commType. Wifi and UWB disable the one-key button and the LP mode
            /// dropdown; USB and MIX enable them; MIX shows both the router and USB icons.
            /// </summary>
            public void SetCommType(CommType commType)
            {
                _communDL.SetValueWithoutNotify((int)commType - 1);
                _routerIcon.SetActive(false);
                _uwbIcon.SetActive(false);
                _usbIcon.SetActive(false);

                switch (commType)
                {
                    case CommType.Wifi:
                        _routerIcon.SetActive(true);
                        _wifi.SetActive(true);
                        _oneKeyBtn.interactable = false;
                        _lpModeDown.interactable = false;
                        break;
                    case CommType.UWB:
                        _uwbIcon.SetActive(true);
                        _wifi.SetActive(true);
                        _oneKeyBtn.interactable = false;
                        _lpModeDown.interactable = false;
                        break;
                    case CommType.USB:
                        _usbIcon.SetActive(true);
                        _wifi.SetActive(false);
                        _oneKeyBtn.interactable = true;
                        _lpModeDown.interactable = true;
                        break;
                    case CommType.MIX:
                        _routerIcon.SetActive(true);
                        _usbIcon.SetActive(true);
                        _wifi.SetActive(true);
                        _oneKeyBtn.interactable = true;
                        _lpModeDown.interactable = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(commType), commType, null);
                }
            }

            public void SetRouterStatus(bool status)
            {
                _routerIcon.color = status ? ABLE_COLOR : DISABLE_COLOR;
            }

            public void SetUwbStatus(bool status)
            {
                _uwbIcon.color = status ? ABLE_COLOR : DISABLE_COLOR;
            }

            public void SetUSBStatus(bool status)
            {
                _usbIcon.color = status ? ABLE_COLOR : DISABLE_COLOR;
            }

            /// <summary>
            /// None hides the Wi-Fi block. The other states show it with one of three icons. WifiNo
            /// clears the strength text, while WifiOn and WifiOff print signalStrength.
            /// </summary>
            public void SetWifi(WifiStatus wifiStatus, uint signalStrength)
            {
                switch (wifiStatus)
                {
                    case WifiStatus.None:
                        _wifi.SetActive(false);
                        break;
                    case WifiStatus.WifiNo:
                        _wifi.SetActive(true);
                        _wifiOn.SetActive(false);
                        _wifiOff.SetActive(false);
                        _noWifi.SetActive(true);
                        _wifiSignalTxt.text = string.Empty;
                        break;
                    case WifiStatus.WifiOn:
                        _wifi.SetActive(true);
                        _wifiOn.SetActive(true);
                        _wifiOff.SetActive(false);
                        _noWifi.SetActive(false);
                        _wifiSignalTxt.text = signalStrength.ToString();
                        break;
                    case WifiStatus.WifiOff:
                        _wifi.SetActive(true);
                        _wifiOn.SetActive(false);
                        _wifiOff.SetActive(true);
                        _noWifi.SetActive(false);
                        _wifiSignalTxt.text = signalStrength.ToString();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(wifiStatus), wifiStatus, null);
                }
            }

            public void SetStartBtnInteractable(bool value)
            {
                _startBtn.interactable = value;
            }

            /// <summary>
            /// Sets the index without notifying, so the controller pushing a mode does not trigger
            /// OnValueChangedLPModeDownHandler and send the mode back.
            /// </summary>
            public void SetLPMode(int input)
            {
                _lpModeDown.SetValueWithoutNotify(input);
            }

            private void AddListeners()
            {
                _routerIcon.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterRouterIconHandler);
                _routerIcon.AddEventTriggerHandler(EventTriggerType.PointerExit,
                                                   ControllerForm.OnPointerExitHandler);
                _uwbIcon.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterUwbIconHandler);
                _uwbIcon.AddEventTriggerHandler(EventTriggerType.PointerExit, ControllerForm.OnPointerExitHandler);
                _usbIcon.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterUsbIconHandler);
                _usbIcon.AddEventTriggerHandler(EventTriggerType.PointerExit, ControllerForm.OnPointerExitHandler);
                _wifi.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterWifiStateHandler);
                _wifi.AddEventTriggerHandler(EventTriggerType.PointerExit, ControllerForm.OnPointerExitHandler);
                _communDL.onValueChanged.AddListener(OnValueChangedCommunDLHandler);
                _lpModeDown.onValueChanged.AddListener(OnValueChangedLPModeDownHandler);
                _startBtn.onClick.AddListener(OnClickStartBtnHandler);
                _startBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter,
                                                 _ => { TipShowForm.Instance.ShowLocMessage("Message.Hover.StartCnct"); });
                _startBtn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitHandler);
                _oneKeyBtn.onClick.AddListener(OnClickOneKeyBtnHandler);
                _oneKeyBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter,
                                                  _ => { TipShowForm.Instance.ShowLocMessage("Message.Hover.OneKeyCal"); });
                _oneKeyBtn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitHandler);
            }

            private void OnPointerEnterRouterIconHandler(BaseEventData eventData)
            {
                string routerIconState = LocalizationExtension.GetString(_localizationComponent,
                                             _procedureController.RouterRelayState);
                string tip = _localizationComponent.GetString("Message.Hover.CurCommunStateFormat", routerIconState);
                TipShowForm.Instance.ShowMessage(tip);
            }

            private void OnPointerEnterUwbIconHandler(BaseEventData eventData)
            {
                string uwbIconState = LocalizationExtension.GetString(_localizationComponent,
                                          _procedureController.UwbRelayState);
                string tip = _localizationComponent.GetString("Message.Hover.CurCommunStateFormat", uwbIconState);
                TipShowForm.Instance.ShowMessage(tip);
            }

            private void OnPointerEnterUsbIconHandler(BaseEventData eventData)
            {
                string usbIconState = LocalizationExtension.GetString(_localizationComponent,
                                          _procedureController.UsbRelayState);
                string tip = _localizationComponent.GetString("Message.Hover.CurCommunStateFormat", usbIconState);
                TipShowForm.Instance.ShowMessage(tip);
            }

            private void OnPointerEnterWifiStateHandler(BaseEventData eventData)
            {
                string wifiState =
                    LocalizationExtension.GetString(_localizationComponent, _procedureController.WifiStatus);
                TipShowForm.Instance.ShowMessage(wifiState);
            }

            /// <summary>
            /// Snaps the dropdown back to the current CommType and only requests the new one (index
            /// + 1). The dropdown shows the new choice once SetCommType is called on this panel.
            /// </summary>
            private void OnValueChangedCommunDLHandler(int value)
            {
                _communDL.SetValueWithoutNotify((int)_procedureController.CommType - 1);
                _procedureController.SetCommType((CommType)(value + 1));
            }

            private void OnValueChangedLPModeDownHandler(int value)
            {
                _procedureController.SetLPMode(value);
            }

            /// <summary>
            /// Disabled at once to block double clicks. The completion callback enables it again,
            /// and ControllerForm.OnOpenCompleted also sets it from the open result.
            /// </summary>
            private void OnClickStartBtnHandler()
            {
                _startBtn.interactable = false;

                _procedureController.StartCommun(() => { _startBtn.interactable = true; });
            }

            private void OnClickOneKeyBtnHandler()
            {
                _procedureController.StartOneKeyCal();
            }

            /// <summary>
            /// Builds one localized option per CommType value and drops the last value, so it
            /// cannot be chosen here. With five enum values there are four options, and the
            /// template is 4 × 27 = 108 high.
            /// </summary>
            private void InitCommunDropDown()
            {
                List<string> CommunTypes = Enum.GetValues(typeof(CommType))
                                               .Cast<CommType>()
                                               .Select(commType =>
                                                           LocalizationExtension.GetString(_localizationComponent,
                                                               commType))
                                               .ToList();
                Dropdown communDl = _communDL;
                CommunTypes.RemoveAt(CommunTypes.Count - 1);
                communDl.ClearOptions();
                communDl.AddOptions(CommunTypes);
                communDl.template.sizeDelta = new Vector2(0, 27 * CommunTypes.Count);
            }

            /// <summary>
            /// Option texts are the LP mode names. The current mode is found by name; if it is not
            /// in the list, IndexOf gives −1, which is passed on as it is.
            /// </summary>
            private void InitLPMode()
            {
                Dropdown dropdown = _lpModeDown;
                dropdown.interactable = true;
                dropdown.ClearOptions();
                List<string> modeIds = _procedureController.LPModes.Select(lpMode => lpMode.Name).ToList();
                dropdown.AddOptions(modeIds);
                int curLPModeIndex = modeIds.IndexOf(_procedureController.CurLPMode.Name);
                dropdown.SetValueWithoutNotify(curLPModeIndex);
            }
        }

        /// <summary>
        /// Detail view for the selected slot: telemetry, a light button, a land button and a colour
        /// picker made from preset swatches plus R, G and B fields. Actions go to MainBroad by
        /// identity, and MainBroad resolves the drone id.
        /// </summary>
        public class InfoPanel : MonoBehaviour
        {
            private Text _identityTxt;
            private Text _voltageTxt;
            private Text _statusTxt;
            private Text _xPosTxt;
            private Text _yPosTxt;
            private Text _zPosTxt;
            private Text _versionTxt;
            private Text _curTimeTxt;

            private Button _lightBtn;
            private Button _landBtn;

            private Button _openColorBtn;
            private Transform _colorBroad;
            private InputField _rInput;
            private InputField _gInput;
            private InputField _bInput;
            private Image _colorImg;
            private Transform _colorPrefab;

            private MainBroad _mainBroad;
            private LocalizationComponent _localizationComponent;

            /// <summary>
            /// _identity is 0 while nothing is selected, which matches no slot's Identity.
            /// </summary>
            private int _identity;
            /// <summary>
            /// _color32 holds the chosen light colour. InitColorItems seeds it with the first
            /// colour in the data table, and it stays null only if the table is empty.
            /// </summary>
            private Color32? _color32;

            public InfoPanel OnInit()
            {
                transform.RecursionSetValue(this);
                AddListeners();
                _localizationComponent = GameEntry.LocalizationComponent;
                InitColorItems();

                return this;
            }

            public void OnOpen(MainBroad mainBroad)
            {
                _mainBroad = mainBroad;
            }

            /// <summary>
            /// Called by MainBroad.DeselectItem. It clears the text, disables the buttons and
            /// collapses the colour board with its arrow back at 270 degrees.
            /// </summary>
            public void OnRecycle()
            {
                _identity = 0;
                _identityTxt.text = string.Empty;
                SetUncnct();
                _colorBroad.SetActive(false);
                _openColorBtn.RectTransform().localEulerAngles = new Vector3(0, 0, 270);
            }

            /// <summary>
            /// Disconnect is shown like Unconnect, so the light and land buttons work only for a
            /// connected drone. The last report stays visible because SetFrmInfo runs first and
            /// SetUncnct only clears the texts.
            /// </summary>
            public void SetOrderItemParam(OrderItemParam orderItemParam)
            {
                int identity = orderItemParam.Identity;
                _identityTxt.text = identity.ToString();
                _identity = identity;

                FormationInfo frmInfo = orderItemParam.frmInfo;
                if (frmInfo != null)
                {
                    SetFrmInfo(frmInfo);
                }

                switch (orderItemParam.itemStatus)
                {
                    case ItemStatus.Unconnect:
                        SetUncnct();
                        break;
                    case ItemStatus.Connected:
                        SetCncted();
                        break;
                    case ItemStatus.Disconnect:
                        SetUncnct();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// Writes one report into the texts. The version is shown as (version + 10) × 0.1 with
            /// one decimal: version 5 shows "1.5". The timing is shown with two decimals.
            /// </summary>
            public void SetFrmInfo(FormationInfo frmInfo)
            {
                _voltageTxt.text = $"{frmInfo.vol:F1}v";
                _statusTxt.text = frmInfo.status.taskerStat
                    ? _localizationComponent.GetString("Message.Hover.TaskerStatTrue")
                    : _localizationComponent.GetString("Message.Hover.TaskerStatFalse");

                Vector3Int pos = frmInfo.pos;
                // Each axis goes through ToUnityVector before formatting, as the grid's height
                // text does.
                _xPosTxt.text = $"{pos.x.ToUnityVector():F}m";
                _yPosTxt.text = $"{pos.y.ToUnityVector():F}m";
                _zPosTxt.text = $"{pos.z.ToUnityVector():F}m";
                _versionTxt.text = ((frmInfo.version + 10) * 0.1f).ToString("F1");
                _curTimeTxt.text = frmInfo.timing.ToString("F2");
            }

            public void SetUncnct()
            {
                _voltageTxt.text = string.Empty;
                _statusTxt.text = string.Empty;
                _xPosTxt.text = string.Empty;
                _yPosTxt.text = string.Empty;
                _zPosTxt.text = string.Empty;
                _versionTxt.text = string.Empty;
                _curTimeTxt.text = string.Empty;
                SetBtnInteractable(false);
            }

            public void SetCncted()
            {
                SetBtnInteractable(true);
            }

            private void AddListeners()
            {
                _lightBtn.onClick.AddListener(OnClickLightBtnHandler);
                _landBtn.onClick.AddListener(OnClickLandBtnHandler);
                _openColorBtn.onClick.AddListener(OnClickOpenColorBtnHandler);
                _rInput.onEndEdit.AddListener(OnEndEditRInputHandler);
                _gInput.onEndEdit.AddListener(OnEndEditGInputHandler);
                _bInput.onEndEdit.AddListener(OnEndEditBInputHandler);
            }

            /// <summary>
            /// Falls back to full white when no colour was ever chosen.
            /// </summary>
            private void OnClickLightBtnHandler()
            {
                Color32 color32 = _color32 ?? new Color32(255, 255, 255, 255);
                _mainBroad.SendOneLightRGBCmd(_identity, color32);
            }

            private void OnClickLandBtnHandler()
            {
                _mainBroad.Land(_identity);
            }

            private void OnClickOpenColorBtnHandler()
            {
                bool active = _colorBroad.IsActive();
                _colorBroad.SetActive(!active);
                // The arrow points to 90 degrees while the board is open and to 270 while it is
                // closed, matching OnRecycle.
                _openColorBtn.RectTransform().localEulerAngles =
                    active ? new Vector3(0, 0, 270) : new Vector3(0, 0, 90);
            }

            /// <summary>
            /// The field is first reset to the stored red value, so text that does not parse leaves
            /// the field showing the current value. Parsed text is clamped: "300" becomes 255 and
            /// "-5" becomes 0. The G and B handlers work the same way.
            /// </summary>
            private void OnEndEditRInputHandler(string value)
            {
                Color32 color32 = _color32 ?? new Color32(255, 255, 255, 255);

                _rInput.SetTextWithoutNotify(color32.r.ToString());

                if (value.TryToIntWithCur(out int result))
                {
                    byte apply = (byte)Mathf.Clamp(result, 0, 255);
                    color32.r = apply;
                    _rInput.SetTextWithoutNotify(apply.ToString());
                    _color32 = color32;
                    _colorImg.color = color32;
                }
            }

            private void OnEndEditGInputHandler(string value)
            {
                Color32 color32 = _color32 ?? new Color32(255, 255, 255, 255);

                _gInput.SetTextWithoutNotify(color32.g.ToString());

                if (value.TryToIntWithCur(out int result))
                {
                    byte apply = (byte)Mathf.Clamp(result, 0, 255);
                    color32.g = apply;
                    _gInput.SetTextWithoutNotify(apply.ToString());
                    _color32 = color32;
                    _colorImg.color = color32;
                }
            }

            private void OnEndEditBInputHandler(string value)
            {
                Color32 color32 = _color32 ?? new Color32(255, 255, 255, 255);

                _bInput.SetTextWithoutNotify(color32.b.ToString());

                if (value.TryToIntWithCur(out int result))
                {
                    byte apply = (byte)Mathf.Clamp(result, 0, 255);
                    color32.b = apply;
                    _bInput.SetTextWithoutNotify(apply.ToString());
                    _color32 = color32;
                    _colorImg.color = color32;
                }
            }

            private void SetBtnInteractable(bool value)
            {
                _lightBtn.interactable = value;
                _landBtn.interactable = value;
            }

            /// <summary>
            /// Makes one swatch per row of the light-colour data table, as a clone beside the
            /// prefab. Left-clicking a swatch sets the chosen colour and fills the R, G and B
            /// fields with its byte values. The first row also becomes the starting colour.
            /// </summary>
            private void InitColorItems()
            {
                IDataTable<DataRowLightColor> lightColorDt = GameEntry.DataTableComponent.GetDataTable<DataRowLightColor>();
                foreach (DataRowLightColor drRow in lightColorDt.GetAllDataRows())
                {
                    Color color = drRow.Color;
                    if (_color32 == null)
                    {
                        _color32 = color;
                        _colorImg.color = color;
                    }

                    Transform colorItem = Instantiate(_colorPrefab, _colorPrefab.parent);
                    colorItem.SetActive(true);
                    colorItem.Find("ColorImg").GetComponent<Image>().color = color;
                    // Each loop pass captures its own color, so every swatch applies the colour of
                    // its own row.
                    colorItem.AddEventTriggerHandler(EventTriggerType.PointerClick, eventData =>
                    {
                        if (eventData is PointerEventData { button: PointerEventData.InputButton.Left })
                        {
                            _colorImg.color = color;
                            _color32 = color;
                            if (_color32 == null)
                                return;

                            Color32 color32 = _color32.Value;
                            _rInput.SetTextWithoutNotify(color32.r.ToString(CultureInfo.InvariantCulture));
                            _gInput.SetTextWithoutNotify(color32.g.ToString(CultureInfo.InvariantCulture));
                            _bInput.SetTextWithoutNotify(color32.b.ToString(CultureInfo.InvariantCulture));
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Grid controller. It spawns and pools slots, keeps the map from drone id to slot, handles
        /// each report and disconnect, and turns operator actions on a slot identity into
        /// controller commands by drone id. ControllerForm reads its counts to update the header.
        /// </summary>
        public class MainBroad : MonoBehaviour
        {
            private static readonly Color32 CHECKED_BG_COLOR = new(0X56, 0XB6, 0X40, 0XFF);
            private static readonly Color32 CHECKED_TXT_COLOR = new(0XF2, 0XF2, 0XF2, 0XFF);
            private static readonly Color32 UNCHECKED_BG_COLOR = new(0XF2, 0XF2, 0XF2, 0XFF);
            private static readonly Color32 UNCHECKED_TXT_COLOR = new(0X15, 0X15, 0X15, 0XFF);
            /// <summary>
            /// Cell edge length for each layout; SetOrderType applies it to the GridLayoutGroup.
            /// </summary>
            private const float CELL_32_SIZE = 136f;
            private const float CELL_50_SIZE = 108f;
            private const float CELL_128_SIZE = 67f;
            private const float CELL_200_SIZE = 53f;

            private Button _order_32Btn;
            private Button _order_50Btn;
            private Button _order_128Btn;
            private Button _order_200Btn;

            private Image _order_32BtnBg;
            private Image _order_50BtnBg;
            private Image _order_128BtnBg;
            private Image _order_200BtnBg;

            private Text _order_32BtnTxt;
            private Text _order_50BtnTxt;
            private Text _order_128BtnTxt;
            private Text _order_200BtnTxt;

            private GridLayoutGroup _itemContent;
            private Transform _orderItemPrefab;

            private ControllerForm _controllerForm;
            private InfoPanel _infoPanel;
            private ProcedureController _procedureController;

            /// <summary>
            /// _itemPool holds hidden slots for reuse. _orderItems holds the visible slots in grid
            /// order, so position i has Identity i + 1. _orderItemDic maps a drone id to its bound
            /// slot; only slots in the map take part in reports and commands.
            /// </summary>
            private List<OrderItem> _itemPool;
            private List<OrderItem> _orderItems;
            private Dictionary<int, OrderItem> _orderItemDic;
            private OrderItem _selectedItem;

            /// <summary>
            /// Computed by scanning every slot on each read, so every header refresh costs O(n).
            /// </summary>
            public int OnlineCount => _orderItems.Count(item => item.OrderItemParam.itemStatus == ItemStatus.Connected);

            public int ChecksumCount
            {
                get
                {
                    return _orderItems.Count(item =>
                    {
                        OrderItemParam orderItemParam = item.OrderItemParam;
                        return orderItemParam.itemStatus    == ItemStatus.Connected &&
                               orderItemParam.checksumStatus == ChecksumStatus.Success;
                    });
                }
            }

            public int RunTaskerCount
            {
                get
                {
                    return _orderItems.Count(item =>
                    {
                        OrderItemParam orderItemParam = item.OrderItemParam;
                        return orderItemParam.itemStatus == ItemStatus.Connected && orderItemParam.taskerStat;
                    });
                }
            }

            /// <summary>
            /// True for an empty grid too, so the send and take-off checks report that no drone is
            /// online.
            /// </summary>
            public bool IsNoneOnline => _orderItems.All(item => item.OrderItemParam.itemStatus != ItemStatus.Connected);

            public bool IsAllOnline => _orderItems.All(item => item.OrderItemParam.itemStatus == ItemStatus.Connected);

            /// <summary>
            /// Considers only slots that are connected and verified, and is true when none of them
            /// exist. PlayCountDown uses it to decide whether the whole verified fleet started.
            /// </summary>
            public bool IsAllRunning
            {
                get
                {
                    return _orderItems.Where(item => item.OrderItemParam is
                                                     {
                                                         itemStatus    : ItemStatus.Connected,
                                                         checksumStatus: ChecksumStatus.Success
                                                     })
                                      .All(item => item.OrderItemParam.isRunning);
                }
            }

            /// <summary>
            /// The three collections are sized for 200, the largest grid, so a full 200 grid does
            /// not grow them.
            /// </summary>
            public MainBroad OnInit(ControllerForm controllerForm, InfoPanel infoPanel)
            {
                transform.RecursionSetValue(this);
                AddListeners();

                _controllerForm = controllerForm;
                _infoPanel = infoPanel;
                _itemPool = new List<OrderItem>(200);
                _orderItems = new List<OrderItem>(200);
                _orderItemDic = new Dictionary<int, OrderItem>(200);
                return this;
            }

            public void OnOpen(ProcedureController procedureController)
            {
                _procedureController = procedureController;
            }

            /// <summary>
            /// Moves every slot back to the pool, clears the map and then drops the selection,
            /// which also blanks InfoPanel.
            /// </summary>
            public void OnRecycle()
            {
                RecycleOrderBtn();
                RecycleAllItem();
                _orderItemDic.Clear();
                DeselectItem();
            }

            /// <summary>
            /// Resets all four layout buttons, highlights the chosen one, sets the cell size and
            /// switches every visible slot to the matching layout.
            /// </summary>
            public void SetOrderType(OrderType orderType)
            {
                RecycleOrderBtn();
                switch (orderType)
                {
                    case OrderType.Order_32:
                        _itemContent.cellSize = new Vector2(CELL_32_SIZE, CELL_32_SIZE);
                        _order_32BtnBg.color = CHECKED_BG_COLOR;
                        _order_32BtnTxt.color = CHECKED_TXT_COLOR;
                        break;
                    case OrderType.Order_50:
                        _itemContent.cellSize = new Vector2(CELL_50_SIZE, CELL_50_SIZE);
                        _order_50BtnBg.color = CHECKED_BG_COLOR;
                        _order_50BtnTxt.color = CHECKED_TXT_COLOR;
                        break;
                    case OrderType.Order_128:
                        _itemContent.cellSize = new Vector2(CELL_128_SIZE, CELL_128_SIZE);
                        _order_128BtnBg.color = CHECKED_BG_COLOR;
                        _order_128BtnTxt.color = CHECKED_TXT_COLOR;
                        break;
                    case OrderType.Order_200:
                        _itemContent.cellSize = new Vector2(CELL_200_SIZE, CELL_200_SIZE);
                        _order_200BtnBg.color = CHECKED_BG_COLOR;
                        _order_200BtnTxt.color = CHECKED_TXT_COLOR;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(orderType), orderType, null);
                }

                _orderItems.ForEach(orderItem => { orderItem.SetOrderType(orderType); });
            }

            /// <summary>
            /// Rebuilds the grid for a show: one slot per command entry, in file order. It
            /// recomputes the check codes and binds slots that have a saved record as Disconnect
            /// under their drone id. Selection and the map are cleared first so no old drone id
            /// points at a recycled slot.
            /// </summary>
            public IEnumerator ReloadItemsCor(FormationCommand formationCommand, BindRecord bindRecord,
                                              List<Record> records)
            {
                DeselectItem();
                RecycleAllItem();
                _orderItemDic.Clear();

                int[] cmdItemIndexes =
                    formationCommand.itemCommands.Select(p => p.Item1).ToArray();
                OrderType orderType = (OrderType)bindRecord.orderType;

                // The spawning is done in a local coroutine so that the outer coroutine can wait
                // for it with yield return.
                IEnumerator SpawnItemsCor(IReadOnlyList<int> p_cmdItemIndexes,
                                          IReadOnlyCollection<Record> p_records, OrderType p_orderType)
                {
                    int count = 0;
                    for (int i = 0; i < p_cmdItemIndexes.Count; i++)
                    {
                        OrderItem orderItem = SpawnItem(p_orderType, out bool instance);
                        orderItem.SetActive(true);
                        // The sibling index keeps the display order equal to i, because pooled
                        // slots come back in any order.
                        orderItem.transform.SetSiblingIndex(i);

                        int cmdItemIndex = p_cmdItemIndexes[i];
                        (TaskCommand[] taskCommands, DevCommand[] devCommands, Vector3 originalPos) =
                            GetCommandTuple(cmdItemIndex, true);
                        // The check codes are computed with the Wait commands replaced by NewCal,
                        // because GetCommandTuple is called with true here; waitCheckCode keeps
                        // them, for drones that do not take NewCal.
                        ushort checkCode = MKLinkPilotUtility.GetCheckCode(taskCommands, devCommands);
                        ushort waitCheckCode = MKLinkPilotUtility.GetCheckCode(GetCommandTuple(cmdItemIndex, false).Item1, devCommands);
                        (ushort crc16CheckCode, ushort newCrc16CheckCode) =
                            MKLinkPilotUtility.GetCrc16CheckCodeTuple(taskCommands, devCommands);
                        bool has16versionCmd = Contain16VersionCommandType(taskCommands);

                        orderItem.OnOpen(i, cmdItemIndex, checkCode, _procedureController.CaseCode, originalPos,
                                         crc16CheckCode, newCrc16CheckCode, has16versionCmd, waitCheckCode);
                        _orderItems.Add(orderItem);

                        // A saved record points to a slot by its 0-based index. A matched slot
                        // shows Disconnect until its drone reports.
                        Record record = p_records.FirstOrDefault(record => record.itemIndex ==
                                                                            orderItem.OrderItemParam
                                                                                     .index);
                        if (record != null)
                        {
                            orderItem.SetDiscnct();
                            _orderItemDic[record.droneID] = orderItem;
                        }

                        // Only newly created slots count toward the frame budget. The coroutine
                        // yields after every 20 of them: 50 new slots yield after the 20th and
                        // 40th and once more at the end, while slots taken from the pool cost
                        // nothing.
                        if (instance)
                        {
                            count++;
                        }

                        if (count < 20)
                            continue;

                        yield return null;
                        count = 0;
                    }

                    yield return null;
                }

                yield return SpawnItemsCor(cmdItemIndexes, records, orderType);
            }

            /// <summary>
            /// Acts only when a bound slot goes from Connected to Disconnect. A repeated disconnect
            /// or an unknown id does nothing, so the counters and AutoSortForm are not told twice.
            /// </summary>
            public void OnDisconnected(int droneId)
            {
                if (!_orderItemDic.TryGetValue(droneId, out OrderItem orderItem))
                    return;
                if (orderItem.OrderItemParam.itemStatus != ItemStatus.Connected)
                    return;

                orderItem.SetDiscnct();
                _controllerForm.ResetOnlineCount();
                _controllerForm.ResetChecksumCount();
                _controllerForm.ResetRunTaskerCount();

                if (_selectedItem == orderItem)
                {
                    _infoPanel.SetUncnct();
                }

                if (_controllerForm.AutoSortFormAvailable)
                {
                    _controllerForm.AutoSortForm.OnDisconnected(droneId);
                }
            }

            /// <summary>
            /// A bound drone is revived if it was Disconnect and then gets its report. An unbound
            /// drone is given the first Unconnect slot if it has no saved record and the show still
            /// has free slots. The counters and, when open, InfoPanel and AutoSortForm are updated
            /// in the same pass.
            /// </summary>
            public void OnReceived(FormationInfo frmInfo)
            {
                int id = frmInfo.id;
                if (_orderItemDic.TryGetValue(id, out OrderItem orderItem))
                {
                    if (orderItem.OrderItemParam.itemStatus == ItemStatus.Disconnect)
                    {
                        Reconnect(orderItem);
                    }

                    orderItem.SetFrmInfo(frmInfo);
                    _controllerForm.ResetRunTaskerCount();
                    _controllerForm.ResetChecksumCount();

                    if (_selectedItem == orderItem)
                    {
                        _infoPanel.SetFrmInfo(frmInfo);
                    }

                    if (_controllerForm.AutoSortFormAvailable)
                    {
                        int identity = orderItem.OrderItemParam.Identity;
                        _controllerForm.AutoSortForm.OnReceived(identity, frmInfo);
                    }
                }
                else
                {
                    // Drones the controller already has on record, bound elsewhere, are not given
                    // a new slot here.
                    if (_procedureController.IsRecord(id))
                        return;

                    // With itemCount 50 and 50 drones mapped, a 51st drone is ignored.
                    if (_procedureController.ForInfo.itemCount > _orderItemDic.Count)
                    {
                        orderItem = GetUncnctItem();
                        NewConnect(id, orderItem);
                        orderItem.SetFrmInfo(frmInfo);
                        _controllerForm.ResetRunTaskerCount();
                        _controllerForm.ResetChecksumCount();

                        if (_selectedItem == orderItem)
                        {
                            _infoPanel.SetFrmInfo(frmInfo);
                        }

                        if (_controllerForm.AutoSortFormAvailable)
                        {
                            int identity = orderItem.OrderItemParam.Identity;
                            _controllerForm.AutoSortForm.OnReceived(identity, frmInfo);
                        }
                    }
                }
            }

            public void OnSigQuaCallback(int droneId, SignalQuality signalQuality, int sigQuaNum)
            {
                if (_orderItemDic.TryGetValue(droneId, out OrderItem orderItem))
                {
                    orderItem.SetSignalQuality(signalQuality, sigQuaNum);
                }
            }

            public void OnUsbSigQuaCallback(int droneId, SignalQuality signalQuality, int sigQuaNum)
            {
                if (_orderItemDic.TryGetValue(droneId, out OrderItem orderItem))
                {
                    orderItem.SetUsbSignalQuality(signalQuality, sigQuaNum);
                }
            }

            public void OnWifiSigQuaCallback(int droneId, SignalQuality signalQuality, int sigQuaNum)
            {
                if (_orderItemDic.TryGetValue(droneId, out OrderItem orderItem))
                {
                    orderItem.SetWifiSignalQuality(signalQuality, sigQuaNum);
                }
            }

            /// <summary>
            /// The reported colour is shown even when sending failed, and the failure adds a tip
            /// naming the slot identity.
            /// </summary>
            public void OnSendRGBCmdCompleted(int droneId, Color32 color32, bool success)
            {
                if (_orderItemDic.TryGetValue(droneId, out OrderItem orderItem))
                {
                    orderItem.SetRGBColor(color32);
                    if (!success)
                    {
                        int identity = orderItem.OrderItemParam.Identity;
                        string tip = GameEntry.LocalizationComponent.GetString(MessageType.SendRGBCmdFail, identity);
                        TipShowForm.Instance.AddTipMessage(tip);
                    }
                }
            }

            public void OnChecksumCompleted(int droneId, bool success)
            {
                if (_orderItemDic.TryGetValue(droneId, out OrderItem orderItem))
                {
                    orderItem.OnChecksumCompleted(success);
                }
            }

            /// <summary>
            /// The success flag is not read; any completed clear resets the slot's checksum to
            /// None.
            /// </summary>
            public void OnSendClearCmdCompleted(int droneId, bool a)
            {
                if (_orderItemDic.TryGetValue(droneId, out OrderItem orderItem))
                {
                    orderItem.SetSetChecksumStatusNone();
                }
            }

            public void OnSendStartTaskCmdCompleted(int droneId, bool success)
            {
                if (_orderItemDic.TryGetValue(droneId, out OrderItem orderItem))
                {
                }
            }

            public void OnSendLandTaskCmdCompleted(int droneId, bool success)
            {
                if (_orderItemDic.TryGetValue(droneId, out OrderItem orderItem))
                {
                }
            }

            /// <summary>
            /// True when a connected drone still needs its tasks but cannot take them because of
            /// the warning mask. OnClickSendTaskBtnHandler uses it to warn before sending.
            /// </summary>
            public bool HasCannotSendCmd()
            {
                foreach ((_, OrderItem value) in _orderItemDic)
                {
                    OrderItemParam orderItemParam = value.OrderItemParam;
                    if (orderItemParam.itemStatus == ItemStatus.Connected &&
                        orderItemParam.checksumStatus != ChecksumStatus.Success &&
                        orderItemParam.CannotSendCmd)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Builds the send list. It skips drones that are unbound, not connected, already
            /// verified or masked. Each remaining drone gets its commands with Wait turned into
            /// NewCal when it reports useNewCal, plus its useNewTaskItem flag.
            /// </summary>
            public List<(TaskCommand[], DevCommand[], int, bool)> GetPackList()
            {
                List<(TaskCommand[], DevCommand[], int, bool)> result = new();
                foreach ((int droneId, OrderItem orderItem) in _orderItemDic)
                {
                    OrderItemParam orderItemParam = orderItem.OrderItemParam;
                    if (orderItemParam.itemStatus != ItemStatus.Connected)
                        continue;
                    if (orderItemParam.checksumStatus == ChecksumStatus.Success)
                        continue;
                    if (orderItemParam.CannotSendCmd)
                        continue;

                    (TaskCommand[] taskCommands, DevCommand[] devCommands, _) =
                        GetCommandTuple(orderItemParam.cmdItemIndex, orderItemParam.useNewCal);

                    result.Add((taskCommands, devCommands, droneId, orderItemParam.useNewTaskItem));
                }

                return result;
            }

            /// <summary>
            /// Counts over the map, while GetChecksumSuccessfulIDs lists over the grid. The two
            /// agree because every connected slot is bound.
            /// </summary>
            public int GetChecksumSuccessful()
            {
                return _orderItemDic.Count(keyValue => keyValue.Value.OrderItemParam is
                                                       {
                                                           itemStatus    : ItemStatus.Connected,
                                                           checksumStatus: ChecksumStatus.Success
                                                       });
            }

            /// <summary>
            /// Returns the drone ids taken from frmInfo, which every connected slot holds, because
            /// it became connected through a report.
            /// </summary>
            public int[] GetChecksumSuccessfulIDs()
            {
                return _orderItems.Where(item => item.OrderItemParam is
                                                 {
                                                     itemStatus    : ItemStatus.Connected,
                                                     checksumStatus: ChecksumStatus.Success
                                                 })
                                  .Select(item => item.OrderItemParam.frmInfo.id)
                                  .ToArray();
            }

            public int GetChecksumUnsuccessful()
            {
                return _orderItemDic.Count(keyValue => keyValue.Value.OrderItemParam is
                                                       {
                                                           itemStatus    : ItemStatus.Connected,
                                                           checksumStatus: not ChecksumStatus.Success
                                                       });
            }

            public int[] GetChecksumUnsuccessfulIDs()
            {
                return _orderItems.Where(item => item.OrderItemParam is
                                                 {
                                                     itemStatus    : ItemStatus.Connected,
                                                     checksumStatus: not ChecksumStatus.Success
                                                 })
                                  .Select(item => item.OrderItemParam.frmInfo.id)
                                  .ToArray();
            }

            /// <summary>
            /// Returns slot identities, not drone ids, because the list is shown to the operator in
            /// the resend dialog.
            /// </summary>
            public int[] GetNotRunning()
            {
                return _orderItems.Where(item => item.OrderItemParam is {itemStatus: ItemStatus.Connected} &&
                                                 item.OrderItemParam.isRunning         == false)
                                  .Select(item => item.OrderItemParam.Identity)
                                  .ToArray();
            }

            public int[] GetAllConnected()
            {
                return _orderItems.Where(item => item.OrderItemParam is {itemStatus: ItemStatus.Connected})
                                  .Select(item => item.OrderItemParam.frmInfo.id)
                                  .ToArray();
            }

            /// <summary>
            /// Finds the slot by identity, refuses with a dialog if it is not connected, and then
            /// finds the drone id by scanning the map for that slot.
            /// </summary>
            public void StartLightRGBCmd(int identity)
            {
                OrderItem orderItem = _orderItems.FirstOrDefault(a => a.OrderItemParam.Identity == identity);
                if (orderItem.OrderItemParam.itemStatus != ItemStatus.Connected)
                {
                    UIExtension.ShowConfirmDialog(GameEntry.UIComponent, MessageType.UnableLight01, identity);
                    return;
                }

                int droneId = _orderItemDic.FirstOrDefault(keyValue => keyValue.Value == orderItem).Key;
                _procedureController.StartLightRGBCmd(droneId);
            }

            public void SendOneLightRGBCmd(int identity, Color32 color32)
            {
                OrderItem orderItem = _orderItems.FirstOrDefault(a => a.OrderItemParam.Identity == identity);
                if (orderItem.OrderItemParam.itemStatus != ItemStatus.Connected)
                {
                    UIExtension.ShowConfirmDialog(GameEntry.UIComponent, MessageType.UnableLight01, identity);
                    return;
                }

                int droneId = _orderItemDic.FirstOrDefault(keyValue => keyValue.Value == orderItem).Key;
                _procedureController.SendOneLightRGBCmd(droneId, color32);
            }

            /// <summary>
            /// Sends land and, up to ResendLandTimes more times, waits ResendLandDeltaTime seconds
            /// and sends again while the slot is still connected and running. With ResendLandTimes
            /// 3, at most four land commands go out.
            /// </summary>
            public void Land(int identity, int resendLandTimes = 0)
            {
                OrderItem orderItem = _orderItems.FirstOrDefault(d => d.OrderItemParam.Identity == identity);
                OrderItemParam orderItemParam = orderItem.OrderItemParam;
                if (orderItemParam.itemStatus != ItemStatus.Connected)
                {
                    UIExtension.ShowConfirmDialog(GameEntry.UIComponent, MessageType.UnableLand01, identity);
                    return;
                }

                int droneId = _orderItemDic.FirstOrDefault(keyValue => keyValue.Value == orderItem).Key;
                _procedureController.SendLandCmd(droneId);

                if (resendLandTimes >= GameEntry.ConstantComponent.ResendLandTimes)
                    return;

                UnityTask.Delay(TimeSpan.FromSeconds(GameEntry.ConstantComponent.ResendLandDeltaTime))
                         .ContinueWith(_ =>
                         {
                             if (orderItemParam is {itemStatus: ItemStatus.Connected, isRunning: true})
                             {
                                 Land(identity, resendLandTimes + 1);
                             }
                         });
            }

            /// <summary>
            /// Asks first, then runs through the dialog's confirmAction callback. The ids of
            /// connected drones are gathered first, every Disconnect slot is unbound and made
            /// Unconnect, and the gathered ids go to RemoveAndSaveAllBindRecord.
            /// </summary>
            public void RemoveDroneRecord()
            {
                UIExtension.ShowConfirmCancelDialog(GameEntry.UIComponent, MessageType.WhetherDelDeviceRecord,
                                                    confirmAction:
                                                    () =>
                                                    {
                                                        int[] removeDroneIds = _orderItems
                                                                              .Where(orderItem =>
                                                                                         orderItem.OrderItemParam
                                                                                                  .itemStatus ==
                                                                                         ItemStatus.Connected)
                                                                              .Select(orderItem =>
                                                                                          _orderItemDic
                                                                                             .FirstOrDefault(
                                                                                                  keyValue =>
                                                                                                      keyValue
                                                                                                          .Value ==
                                                                                                      orderItem).Key)
                                                                              .ToArray();
                                                        foreach (OrderItem orderItem in _orderItems.Where(
                                                                     orderItem => orderItem.OrderItemParam.itemStatus ==
                                                                         ItemStatus.Disconnect))
                                                        {
                                                            KeyValuePair<int, OrderItem> keyValue = _orderItemDic
                                                               .FirstOrDefault(keyValue => keyValue.Value ==
                                                                                   orderItem);
                                                            orderItem.SetUncnct();
                                                            _orderItemDic.Remove(keyValue.Key);
                                                        }

                                                        _procedureController
                                                           .RemoveAndSaveAllBindRecord(removeDroneIds);
                                                    });
            }

            /// <summary>
            /// Replaces every binding: the map is cleared, all slots become Unconnect, and each
            /// (droneId, identity) pair binds the slot with that identity as Disconnect. A pair
            /// with no matching identity is skipped.
            /// </summary>
            public void ApplyRecords((int, int)[] tuples)
            {
                _orderItemDic.Clear();
                foreach (OrderItem orderItem in _orderItems)
                {
                    orderItem.SetUncnct();
                }

                foreach ((int droneId, int identity) in tuples)
                {
                    OrderItem recordItem = _orderItems.FirstOrDefault(item => item.OrderItemParam.Identity == identity);
                    if (recordItem != null)
                    {
                        recordItem.SetDiscnct();
                        _orderItemDic[droneId] = recordItem;
                    }
                }
            }

            /// <summary>
            /// After confirmation through confirmAction, it acts only on a slot that is Disconnect.
            /// The Value null check guards FirstOrDefault's default pair when the slot is not
            /// mapped.
            /// </summary>
            public void RemoveDroneRecord(int identity)
            {
                UIExtension.ShowConfirmCancelDialog(GameEntry.UIComponent, MessageType.WhetherDelDeviceRecord,
                                                    confirmAction: () =>
                                                    {
                                                        OrderItem orderItem = _orderItems
                                                           .FirstOrDefault(a => a.OrderItemParam
                                                                                 .Identity == identity);
                                                        if (orderItem.OrderItemParam.itemStatus !=
                                                            ItemStatus.Disconnect)
                                                            return;
                                                        KeyValuePair<int, OrderItem> keyValue = _orderItemDic
                                                           .FirstOrDefault(keyValue => keyValue.Value ==
                                                                               orderItem);
                                                        if (keyValue.Value != null)
                                                        {
                                                            int removeDroneId = keyValue.Key;
                                                            orderItem.SetUncnct();
                                                            _orderItemDic.Remove(removeDroneId);
                                                            _procedureController
                                                               .RemoveAndSaveBindRecord(new[]
                                                                    {removeDroneId});
                                                        }
                                                    });
            }

            /// <summary>
            /// Gives AutoSortForm each slot's identity and ground position in grid order.
            /// </summary>
            public (int, Vector3)[] GetOriginalItemInfos()
            {
                return _orderItems
                      .Select(item => (item.OrderItemParam.Identity,
                                       item.OrderItemParam.originalPos))
                      .ToArray();
            }

            private void AddListeners()
            {
                _order_32Btn.onClick.AddListener(OnClickOrder32BtnHandler);
                _order_50Btn.onClick.AddListener(OnClickOrder50BtnHandler);
                _order_128Btn.onClick.AddListener(OnClickOrder128BtnHandler);
                _order_200Btn.onClick.AddListener(OnClickOrder200BtnHandler);
            }

            private void OnClickOrder32BtnHandler()
            {
                _procedureController.SetOrderType(OrderType.Order_32);
            }

            private void OnClickOrder50BtnHandler()
            {
                _procedureController.SetOrderType(OrderType.Order_50);
            }

            private void OnClickOrder128BtnHandler()
            {
                _procedureController.SetOrderType(OrderType.Order_128);
            }

            private void OnClickOrder200BtnHandler()
            {
                _procedureController.SetOrderType(OrderType.Order_200);
            }

            private void RecycleOrderBtn()
            {
                _order_32BtnBg.color = UNCHECKED_BG_COLOR;
                _order_32BtnTxt.color = UNCHECKED_TXT_COLOR;
                _order_50BtnBg.color = UNCHECKED_BG_COLOR;
                _order_50BtnTxt.color = UNCHECKED_TXT_COLOR;
                _order_128BtnBg.color = UNCHECKED_BG_COLOR;
                _order_128BtnTxt.color = UNCHECKED_TXT_COLOR;
                _order_200BtnBg.color = UNCHECKED_BG_COLOR;
                _order_200BtnTxt.color = UNCHECKED_TXT_COLOR;
            }

            /// <summary>
            /// The slots are pooled in grid order and the visible list is emptied. The map is not
            /// touched here, so callers clear it themselves.
            /// </summary>
            private void RecycleAllItem()
            {
                foreach (OrderItem orderItem in _orderItems)
                {
                    orderItem.OnRecycle();
                    orderItem.SetActive(false);
                    _itemPool.Add(orderItem);
                }

                _orderItems.Clear();
            }

            /// <summary>
            /// Reuses the front of the pool and switches it to the requested layout. Otherwise it
            /// clones the prefab and attaches the select toggle. Pooled slots keep the click
            /// listener added at creation, so the listener is added only once per slot.
            /// </summary>
            private OrderItem SpawnItem(OrderType orderType, out bool instance)
            {
                List<OrderItem> itemPool = _itemPool;
                if (itemPool.Count > 0)
                {
                    OrderItem itemFromPool = itemPool[0];
                    itemPool.RemoveAt(0);
                    itemFromPool.SetOrderType(orderType);
                    instance = false;
                    return itemFromPool;
                }

                Transform itemTransform = Instantiate(_orderItemPrefab, _orderItemPrefab.parent);
                OrderItem itemCache = itemTransform.GetComponentSafely<OrderItem>();
                itemTransform.GetComponentSafely<Button>().onClick.AddListener(() =>
                {
                    if (itemCache == _selectedItem)
                    {
                        DeselectItem();
                    }
                    else
                    {
                        SelectedItem(itemCache);
                    }
                });
                itemCache.OnInit(this, orderType);
                instance = true;
                return itemCache;
            }

            /// <summary>
            /// Deselects first, so only one slot is ever highlighted, then fills InfoPanel from the
            /// new slot's param.
            /// </summary>
            private void SelectedItem(OrderItem orderItem)
            {
                DeselectItem();
                orderItem.Selected();
                _selectedItem = orderItem;
                _infoPanel.SetOrderItemParam(orderItem.OrderItemParam);
            }

            /// <summary>
            /// InfoPanel is blanked only when something was selected, so calling this with nothing
            /// selected does nothing.
            /// </summary>
            private void DeselectItem()
            {
                if (_selectedItem == null)
                    return;
                _selectedItem.Deselect();
                _selectedItem = null;
                _infoPanel.OnRecycle();
            }

            private void Reconnect(OrderItem orderItem)
            {
                if (_selectedItem == orderItem)
                {
                    _infoPanel.SetCncted();
                }

                orderItem.SetCncted();
                _controllerForm.ResetOnlineCount();
            }

            /// <summary>
            /// Binds the drone id to the slot and has the controller save the pair by slot index,
            /// so the binding comes back in the next session's records.
            /// </summary>
            private void NewConnect(int droneId, OrderItem orderItem)
            {
                if (_selectedItem == orderItem)
                {
                    _infoPanel.SetCncted();
                }

                orderItem.SetCncted();
                _controllerForm.ResetOnlineCount();

                _orderItemDic[droneId] = orderItem;

                _procedureController.AddAndSaveBindRecord(droneId, orderItem.OrderItemParam.index);
            }

            private OrderItem GetUncnctItem()
            {
                return _orderItems.FirstOrDefault(item => item.OrderItemParam.itemStatus == ItemStatus.Unconnect);
            }

            /// <summary>
            /// Finds the command entry by index and returns its tasks, device commands and ground
            /// position (x, 0, z), or the zero vector without one. When isNewVersion is true, each
            /// Wait command becomes a NewCal with the same time and data. An index with no entry
            /// returns default (null).
            /// </summary>
            private Tuple<TaskCommand[], DevCommand[], Vector3> GetCommandTuple(int cmdItemIndex, bool isNewVersion)
            {
                Tuple<int, TaskCommand[], DevCommand[], Tuple<float, float>> tuple =
                    _procedureController.ForInfo.formationCommand.itemCommands.FirstOrDefault(item =>
                        item.Item1 == cmdItemIndex);

                if (tuple == null)
                    return default;

                Tuple<float, float> originalPosTuple = tuple.Item4;
                Vector3 originalPos = originalPosTuple == null
                    ? Vector3.zero
                    : new Vector3(originalPosTuple.Item1, 0, originalPosTuple.Item2);

                if (isNewVersion)
                {
                    return Tuple.Create(tuple.Item2.Select(p =>
                                            p.taskType == TaskType.Wait
                                                ? new TaskCommand
                                                {
                                                    taskType = TaskType.NewCal, time = p.time,
                                                    taskData = p.taskData
                                                }
                                                : p).ToArray(), tuple.Item3,
                                        originalPos);
                }

                return Tuple.Create(tuple.Item2, tuple.Item3, originalPos);
            }

            private Tuple<TaskCommand[], DevCommand[], Vector3> GetCommandTuple01(int cmdItemIndex, bool isNewVersion)
            {
                Tuple<int, TaskCommand[], DevCommand[], Tuple<float, float>> tuple =
                    _procedureController.ForInfo.formationCommand.itemCommands.FirstOrDefault(item =>
                        item.Item1 == cmdItemIndex);

                if (tuple == null)
                    return default;

                Tuple<float, float> originalPosTuple = tuple.Item4;
                Vector3 originalPos = originalPosTuple == null
                    ? Vector3.zero
                    : new Vector3(originalPosTuple.Item1, 0, originalPosTuple.Item2);

                if (isNewVersion)
                {
                    List<TaskCommand> mergedTasks = new();
                    foreach (TaskCommand taskCommand in tuple.Item2)
                    {
                        if (taskCommand.taskType == TaskType.Wait)
                        {
                            int mergeTime = taskCommand.time;
                            TaskCommand mergeTask = new() { taskType = TaskType.NewCal, time = mergeTime, taskData = taskCommand.taskData };
                            mergedTasks.Add(mergeTask);
                            if (mergeTime >= 100)
                            {
                                mergeTime -= 50;
                                mergeTask.time = mergeTime;
                                mergeTask = new TaskCommand { taskType = TaskType.NewCal, time = mergeTime + 50, taskData = taskCommand.taskData };
                                mergedTasks.Add(mergeTask);
                            }
                        }
                        else
                        {
                            mergedTasks.Add(taskCommand);
                        }
                    }

                    return Tuple.Create(mergedTasks.ToArray(), tuple.Item3, originalPos);
                }

                return Tuple.Create(tuple.Item2, tuple.Item3, originalPos);
            }
        }

        /// <summary>
        /// Read-only show summary with buttons that open the case list or the preview.
        /// </summary>
        public class SysPanel : MonoBehaviour
        {
            private Button _caseBtn;
            private Button _previewBtn;
            private Text _nameTxt;
            private Text _countTxt;
            private Text _timeTxt;
            private Text _groundTxt;
            private Text _audioTxt;
            private ProcedureController _procedureController;

            public SysPanel OnInit()
            {
                transform.RecursionSetValue(this);
                AddListeners();
                return this;
            }

            public void OnOpen(ProcedureController procedureController)
            {
                _procedureController = procedureController;
            }

            public void OnRecycle()
            {
                ClearPanel();
            }

            /// <summary>
            /// The ground size is shown only when both grid dimensions are set, for example "20m X
            /// 30m". The audio line joins name and type with no separator.
            /// </summary>
            public void SetValue(ForInfo forInfo)
            {
                _nameTxt.text = forInfo.caseName;
                _countTxt.text = forInfo.itemCount.ToString();
                _timeTxt.text = forInfo.totalTime.GetStdTimeStr();

                if (forInfo.gridX != null && forInfo.gridZ != null)
                {
                    _groundTxt.text = $"{forInfo.gridX}m X {forInfo.gridZ}m";
                }
                else
                {
                    _groundTxt.text = string.Empty;
                }

                Audio audioInfo = forInfo.audio;
                _audioTxt.text = audioInfo == null ? string.Empty : $"{audioInfo.name}{audioInfo.type}";
            }

            private void AddListeners()
            {
                _caseBtn.onClick.AddListener(OnClickCaseBtnHandler);
                _previewBtn.onClick.AddListener(OnClickPreviewBtnHandler);
            }

            private void OnClickCaseBtnHandler()
            {
                _procedureController.OpenExeCasesForm();
            }

            private void OnClickPreviewBtnHandler()
            {
                _procedureController.EnterPreviewModule();
            }

            private void ClearPanel()
            {
                _nameTxt.text = string.Empty;
                _countTxt.text = string.Empty;
                _timeTxt.text = string.Empty;
                _groundTxt.text = string.Empty;
                _audioTxt.text = string.Empty;
            }
        }

        private UnityEngine.UI.Button _acctSetBtn;
        private UnityEngine.UI.Button _exitModBtn;

        private UnityEngine.UI.Text _nameTxt;

        private UnityEngine.UI.Button _sendTaskBtn;
        private UnityEngine.UI.Button _takeOffBtn;
        private UnityEngine.UI.Button _lanAllBtn;
        private UnityEngine.UI.Button _takeOffAllBtn;

        private UnityEngine.Transform _online;
        private UnityEngine.UI.Text _onlineTxt;
        private UnityEngine.Transform _checksum;
        private UnityEngine.UI.Text _checksumTxt;
        private UnityEngine.Transform _runTasker;
        private UnityEngine.UI.Text _runTaskerTxt;
        private UnityEngine.Transform _countDown;
        private UnityEngine.UI.Text _countDownTxt;

        private UnityEngine.Transform _sysPanel;
        private UnityEngine.Transform _communPanel;
        private UnityEngine.Transform _infoPanel;
        private UnityEngine.Transform _audioPanel;

        private UnityEngine.Transform _mainBroad;

        private UnityEngine.UI.Button _toolBtn;
        private UnityEngine.Transform _toolBroad;

        private UnityEngine.UI.Button _delRecordBtn;

        private UnityEngine.UI.Button _readTaskBtn;
        private UnityEngine.UI.Button _writeTaskBtn;

        private UnityEngine.UI.Button _openEfenceBtn;
        private UnityEngine.UI.Button _closeEfenceBtn;

        private UnityEngine.UI.Toggle _windModelTog;

        private UnityEngine.UI.Button _autoSortBtn;
        
        private UnityEngine.Transform _sendingCountdown;
        private UnityEngine.UI.Text _sendingText;
        private UnityEngine.UI.Text _runningTimeTxt;

        private SysPanel _sysPanelMono;
        private CommunPanel _communPanelMono;
        private InfoPanel _infoPanelMono;
        private AudioPanel _audioPanelMono;
        private MainBroad _mainBroadMono;

        private ProcedureController _procedureController;
        private AutoSortForm _autoSortForm;

        /// <summary>
        /// _isSending and _sendDelayTime run the send countdown in OnUpdate, with _sendDelayTime in
        /// seconds.
        /// </summary>
        private bool _isSending;
        private float _sendDelayTime;
        /// <summary>
        /// Base station positions stored by SetBaseStation and passed on when AutoSortForm opens.
        /// </summary>
        private Vector3Int _ag0Pos;
        private Vector3Int _ag1Pos;
        private Vector3Int _ag2Pos;
        private Vector3Int _ag3Pos;

        /// <summary>
        /// _isRunningTime and _runningTime hold the show timer, counted in seconds since the start.
        /// </summary>
        private bool _isRunningTime;
        private float _runningTime;

        /// <summary>
        /// Key of the running countdown action, used to cancel it when a new countdown starts.
        /// </summary>
        private string _timerKey;

        public void OnSendClearCmdCompleted(int droneId, bool success)
        {
            _mainBroadMono.OnSendClearCmdCompleted(droneId, success);
        }

        public void OnSendStartTaskCmdCompleted(int droneId, bool success)
        {
            _mainBroadMono.OnSendStartTaskCmdCompleted(droneId, success);
        }

        public void OnSendLandTaskCmdCompleted(int droneId, bool success)
        {
            _mainBroadMono.OnSendLandTaskCmdCompleted(droneId, success);
        }

        /// <summary>
        /// The start button stays disabled after a successful open and becomes usable again only
        /// when opening failed.
        /// </summary>
        public void OnOpenCompleted(bool success)
        {
            _communPanelMono.SetStartBtnInteractable(!success);
        }

        public void SetLPMode(int input)
        {
            _communPanelMono.SetLPMode(input);
        }

        public void OnUSBStatusChanged(bool status)
        {
            _communPanelMono.SetUSBStatus(status);
        }

        public void OnUWBStatusChanged(bool status)
        {
            _communPanelMono.SetUwbStatus(status);
        }

        public void OnNetworkStatusChanged(bool status)
        {
            _communPanelMono.SetRouterStatus(status);
        }

        public void OnDisconnected(int droneId)
        {
            _mainBroadMono.OnDisconnected(droneId);
        }

        public void OnReceived(FormationInfo frmInfo)
        {
            _mainBroadMono.OnReceived(frmInfo);
        }

        public void OnSigQuaCallback(int droneId, SignalQuality signalQuality, int sigQuaNum)
        {
            _mainBroadMono.OnSigQuaCallback(droneId, signalQuality, sigQuaNum);
        }

        public void OnUsbSigQuaCallback(int droneId, SignalQuality signalQuality, int sigQuaNum)
        {
            _mainBroadMono.OnUsbSigQuaCallback(droneId, signalQuality, sigQuaNum);
        }

        public void OnWifiSigQuaCallback(int droneId, SignalQuality signalQuality, int sigQuaNum)
        {
            _mainBroadMono.OnWifiSigQuaCallback(droneId, signalQuality, sigQuaNum);
        }

        public void OnSendRGBCmdCompleted(int droneId, Color32 color32, bool success)
        {
            _mainBroadMono.OnSendRGBCmdCompleted(droneId, color32, success);
        }

        public void OnChecksumCompleted(int droneId, bool success)
        {
            _mainBroadMono.OnChecksumCompleted(droneId, success);
        }

        /// <summary>
        /// The send button is enabled again whatever the result, undoing the disable in SendTasks.
        /// </summary>
        public void OnSendFrmCompleted(SendFrmStatus a)
        {
            _sendTaskBtn.interactable = true;
        }

        public void OnResendCommand(int resendTaskTimes = 0)
        {
            SendTasks(resendTaskTimes);
        }

        /// <summary>
        /// sendDelayTime is in milliseconds. The label counts in tenths: 5000 gives 5.0 s
        /// internally and a total of 50 units on both sides of "/". OnUpdate later rewrites only
        /// the left part.
        /// </summary>
        public void StartSendCommand(int sendDelayTime)
        {
            _isSending = true;
            _sendingCountdown.SetActive(true);
            _sendDelayTime = sendDelayTime * 0.001f; // 转换我秒
            int curSecond = sendDelayTime / 100;
            _sendingText.text = curSecond.GetStdTimeStr() + "/" + curSecond.GetStdTimeStr();
        }

        public void StopSendCommand()
        {
            _isSending = false;
            _sendingCountdown.SetActive(false);
        }

        public void SetBaseStation(Vector3Int ag0Pos, Vector3Int ag1Pos, Vector3Int ag2Pos, Vector3Int ag3Pos)
        {
            _ag0Pos = ag0Pos;
            _ag1Pos = ag1Pos;
            _ag2Pos = ag2Pos;
            _ag3Pos = ag3Pos;
        }

        /// <summary>
        /// True only while an AutoSortForm was opened from this form and is still available;
        /// MainBroad checks this before forwarding reports.
        /// </summary>
        public bool AutoSortFormAvailable => _autoSortForm != null && _autoSortForm.Available;

        public AutoSortForm AutoSortForm => _autoSortForm;

        #region 生命周期

        /// <summary>
        /// Each panel is initialised once and keeps its reference for the form's lifetime.
        /// MainBroad needs the InfoPanel instance, so it is built after it.
        /// </summary>
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);

            _sysPanelMono = _sysPanel.GetComponentSafely<SysPanel>().OnInit();
            _communPanelMono = _communPanel.GetComponentSafely<CommunPanel>().OnInit();
            _infoPanelMono = _infoPanel.GetComponentSafely<InfoPanel>().OnInit();
            _audioPanelMono = _audioPanel.GetComponentSafely<AudioPanel>().OnInit();
            _mainBroadMono = _mainBroad.GetComponentSafely<MainBroad>().OnInit(this, _infoPanelMono);
        }

        /// <summary>
        /// The current procedure must be a ProcedureController; the cast throws otherwise. The
        /// e-fence buttons and the wind toggle are set from the controller without notifying, so
        /// opening the form sends no commands.
        /// </summary>
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            var procedureController = (ProcedureController)GameEntry.ProcedureComponent.CurrentProcedure;
            _mainBroadMono.OnOpen(procedureController);
            _sysPanelMono.OnOpen(procedureController);
            _communPanelMono.OnOpen(procedureController);
            _infoPanelMono.OnOpen(_mainBroadMono);
            _audioPanelMono.OnOpen(procedureController);
            _procedureController = procedureController;
            if (procedureController.EnableEfence)
            {
                _openEfenceBtn.SetActive(false);
                _closeEfenceBtn.SetActive(true);
            }
            else
            {
                _openEfenceBtn.SetActive(true);
                _closeEfenceBtn.SetActive(false);
            }

            bool openYaw = procedureController.OpenYaw;
            // The wind toggle is the inverse of OpenYaw, matching
            // OnValueChangedWindModelTogHandler.
            _windModelTog.SetIsOnWithoutNotify(!openYaw);
        }

        /// <summary>
        /// Clears the header and recycles every panel, so reopening starts from an empty grid and
        /// idle controls.
        /// </summary>
        protected override void OnRecycle()
        {
            base.OnRecycle();

            ClearPanel();
            _sysPanelMono.OnRecycle();
            _communPanelMono.OnRecycle();
            _infoPanelMono.OnRecycle();
            _audioPanelMono.OnRecycle();
            _mainBroadMono.OnRecycle();
        }

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);

            root.RecursionSetValue(this);
        }

        /// <summary>
        /// Tooltips and button handlers for the header and toolbar. RemoveListeners undoes exactly
        /// this set.
        /// </summary>
        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);

            _acctSetBtn.onClick.AddListener(OnClickAcctSetBtnHandler);
            _acctSetBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter,
                                               _ => { TipShowForm.Instance.ShowLocMessage("Message.Hover.NoFunction"); });
            _acctSetBtn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitHandler);
            _exitModBtn.onClick.AddListener(OnClickExitModBtnHandler);
            _exitModBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter,
                                               _ => { TipShowForm.Instance.ShowLocMessage("Message.Hover.ExitMod"); });
            _exitModBtn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitHandler);
            _online.AddEventTriggerHandler(EventTriggerType.PointerEnter,
                                           _ => { TipShowForm.Instance.ShowLocMessage("Message.Hover.CnctCount"); });
            _online.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitHandler);
            _checksum.AddEventTriggerHandler(EventTriggerType.PointerEnter,
                                             _ => { TipShowForm.Instance.ShowLocMessage("Message.Hover.ChecksumCount"); });
            _checksum.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitHandler);
            _runTasker.AddEventTriggerHandler(EventTriggerType.PointerEnter,
                                              _ => { TipShowForm.Instance.ShowLocMessage("Message.Hover.RunTaskerCount"); });
            _runTasker.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitHandler);

            _sendTaskBtn.onClick.AddListener(OnClickSendTaskBtnHandler);
            _takeOffBtn.onClick.AddListener(OnClickTakeOffBtnHandler);
            _lanAllBtn.onClick.AddListener(OnClickLandAllBtnHandler);
            _takeOffAllBtn.onClick.AddListener(OnClickTakeOffAllBtnHandler);
            _toolBtn.onClick.AddListener(OnClickToolBtnHandler);
            _delRecordBtn.onClick.AddListener(OnClickDelRecordBtnHandler);
            _readTaskBtn.onClick.AddListener(OnClickReadTaskBtnHandler);
            _writeTaskBtn.onClick.AddListener(OnClickWriteTaskBtnHandler);
            _openEfenceBtn.onClick.AddListener(OnClickOpenEfenceBtnHandler);
            _closeEfenceBtn.onClick.AddListener(OnClickCloseEfenceBtnHandler);
            _windModelTog.onValueChanged.AddListener(OnValueChangedWindModelTogHandler);
            _autoSortBtn.onClick.AddListener(OnClickAutoSortBtnHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            _acctSetBtn.RemoveAllListeners();
            _acctSetBtn.RemoveAllEventTriggerHandlers();
            _exitModBtn.RemoveAllListeners();
            _exitModBtn.RemoveAllEventTriggerHandlers();
            _online.RemoveAllEventTriggerHandlers();
            _checksum.RemoveAllEventTriggerHandlers();
            _runTasker.RemoveAllEventTriggerHandlers();

            _sendTaskBtn.onClick.RemoveAllListeners();
            _takeOffBtn.onClick.RemoveAllListeners();
            _lanAllBtn.onClick.RemoveAllListeners();
            _takeOffAllBtn.onClick.RemoveAllListeners();
            _toolBtn.onClick.RemoveAllListeners();
            _delRecordBtn.onClick.RemoveAllListeners();
            _readTaskBtn.onClick.RemoveAllListeners();
            _writeTaskBtn.onClick.RemoveAllListeners();
            _openEfenceBtn.onClick.RemoveAllListeners();
            _closeEfenceBtn.onClick.RemoveAllListeners();
            _windModelTog.onValueChanged.RemoveAllListeners();
            _autoSortBtn.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Checks keyboard shortcuts and advances the send countdown and the show timer once per
        /// frame on real (unscaled) time.
        /// </summary>
        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);

            // Down Arrow triggers the same path as the land-all button, including its check that
            // some drone is online.
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                OnClickLandAllBtnHandler();
            }

            if (Input.GetKeyDown(KeyCode.Space))
            {
                OnClickTakeOffBtnHandler();
            }

            // Ctrl+Shift+L shows or hides the take-off-all button.
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    if (Input.GetKeyDown(KeyCode.L))
                    {
                        _takeOffAllBtn.SetActive(!_takeOffAllBtn.gameObject.activeSelf);
                    }
                }
            }

            // The remaining time is clamped at 0 and shown in tenths. The total is read back from
            // the label's text after the last "/", so the label holds the total that
            // StartSendCommand wrote. Example: 3.77 s left shows 37 over the original total.
            if (_isSending)
            {
                _sendDelayTime -= realElapseSeconds;
                if (_sendDelayTime < 0)
                {
                    _sendDelayTime = 0;
                }

                int curSecond = (int)(_sendDelayTime * 10);
                string totalSecond = _sendingText.text.Split('/').Last();
                _sendingText.text = curSecond.GetStdTimeStr() + "/" + totalSecond;
            }

            // The timer counts up in tenths and stops itself once it reaches totalTime × 0.1
            // seconds, so totalTime is in tenths: 1200 ends at 120 s.
            if (_isRunningTime)
            {
                _runningTime += realElapseSeconds;
                int curSecond = (int)(_runningTime * 10);
                _runningTimeTxt.text = curSecond.GetStdTimeStr();
                if (_runningTime >= _procedureController.ForInfo.totalTime * 0.1f)
                {
                    EndRunningTime();
                }
            }
        }

        #endregion

        #region 监听事件

        private void OnClickAcctSetBtnHandler()
        {
        }

        /// <summary>
        /// Static, so the nested panels can share it as their PointerExit handler to hide the tip.
        /// </summary>
        private static void OnPointerExitHandler(BaseEventData eventData)
        {
            TipShowForm.Instance.HideMessage();
        }

        private void OnClickExitModBtnHandler()
        {
            _procedureController.ExitModule();
        }

        /// <summary>
        /// The checks run in order: no link at all refuses; no drone online refuses; a partly
        /// online fleet asks first. execute then warns about masked drones before it sends anyway.
        /// </summary>
        private void OnClickSendTaskBtnHandler()
        {
            void execute()
            {
                if (_mainBroadMono.HasCannotSendCmd())
                {
                    UIExtension.ShowConfirmDialog(GameEntry.UIComponent, MessageType.CannotSendCmd, confirmAction:
                                                      () => { SendTasks(); });
                    return;
                }

                SendTasks();
            }

            UIComponent uiComponent = GameEntry.UIComponent;
            if (_procedureController.CommState == CommState.Idle)
            {
                UIExtension.ShowConfirmDialog(uiComponent, MessageType.UnableSendFrmTask02);
                return;
            }

            if (_mainBroadMono.IsNoneOnline)
            {
                UIExtension.ShowConfirmDialog(uiComponent, MessageType.UnableSendFrmTask01);
                return;
            }

            if (!_mainBroadMono.IsAllOnline)
            {
                // execute is passed as the dialog's yesAction, so sending goes ahead only
                // through that callback.
                UIExtension.ShowYesNoDialog(uiComponent, MessageType.WhetherContinueSendFrmTask, yesAction: execute);
                return;
            }

            execute();
        }

        /// <summary>
        /// Uses the same link and online checks as sending, then hands over to SendStartTask, which
        /// requires verified drones.
        /// </summary>
        private void OnClickTakeOffBtnHandler()
        {
            UIComponent uiComponent = GameEntry.UIComponent;
            if (_procedureController.CommState == CommState.Idle)
            {
                UIExtension.ShowConfirmDialog(uiComponent, MessageType.UnableTakeOff02);
                return;
            }

            if (_mainBroadMono.IsNoneOnline)
            {
                UIExtension.ShowConfirmDialog(uiComponent, MessageType.UnableTakeOff03);
                return;
            }

            if (!_mainBroadMono.IsAllOnline)
            {
                UIExtension.ShowYesNoDialog(uiComponent, MessageType.WhetherContinueSendFrmTask, yesAction:
                                                SendStartTask);
                return;
            }

            SendStartTask();
        }

        /// <summary>
        /// Also stops the show timer at once, before any land resends happen.
        /// </summary>
        private void OnClickLandAllBtnHandler()
        {
            if (_mainBroadMono.IsNoneOnline)
            {
                UIExtension.ShowConfirmDialog(GameEntry.UIComponent, MessageType.UnableLand03);
                return;
            }

            SendLanAllTask();
            EndRunningTime();
        }

        /// <summary>
        /// Fails silently when nothing is online, since the button is a hidden operator shortcut.
        /// </summary>
        private void OnClickTakeOffAllBtnHandler()
        {
            if (_mainBroadMono.IsNoneOnline)
            {
                return;
            }

            SendTakeOffAllTask();
        }

        /// <summary>
        /// Collapses or expands the tool board and turns its arrow to match, as ClearPanel does for
        /// the collapsed state.
        /// </summary>
        private void OnClickToolBtnHandler()
        {
            bool isActive = _toolBroad.IsActive();
            _toolBroad.SetActive(!isActive);
            _toolBtn.transform.Find("ArrowImg").GetComponent<RectTransform>().localEulerAngles =
                isActive ? new Vector3(0, 0, 270) : new Vector3(0, 0, 90);
        }

        private void OnClickDelRecordBtnHandler()
        {
            _mainBroadMono.RemoveDroneRecord();
        }

        /// <summary>
        /// The read request targets connected drones that are not verified; the write request below
        /// targets verified ones. An empty list only shows a dialog.
        /// </summary>
        private void OnClickReadTaskBtnHandler()
        {
            int[] notConnectingDroneIds = _mainBroadMono.GetChecksumUnsuccessfulIDs();
            if (notConnectingDroneIds.Length == 0)
            {
                UIExtension.ShowConfirmDialog(GameEntry.UIComponent, MessageType.NoneReadTaskData);
                return;
            }

            _procedureController.SendReadTaskCmd(notConnectingDroneIds);
        }

        private void OnClickWriteTaskBtnHandler()
        {
            int[] connectingDroneIds = _mainBroadMono.GetChecksumSuccessfulIDs();
            if (connectingDroneIds.Length == 0)
            {
                UIExtension.ShowConfirmDialog(GameEntry.UIComponent, MessageType.NoneWriteTaskData);
                return;
            }

            _procedureController.SendWriteTaskCmd(connectingDroneIds);
        }

        /// <summary>
        /// The buttons swap at once without waiting for the controller to confirm the e-fence
        /// change.
        /// </summary>
        private void OnClickOpenEfenceBtnHandler()
        {
            _openEfenceBtn.SetActive(false);
            _closeEfenceBtn.SetActive(true);
            _procedureController.SetEnableEfence(true);
        }

        private void OnClickCloseEfenceBtnHandler()
        {
            _openEfenceBtn.SetActive(true);
            _closeEfenceBtn.SetActive(false);
            _procedureController.SetEnableEfence(false);
        }

        private void OnValueChangedWindModelTogHandler(bool value)
        {
            _procedureController.SetOpenYaw(!value);
        }

        /// <summary>
        /// Once the form opens, it gets the grid layout and the base station positions. The
        /// reference is kept so MainBroad can forward reports while the form is available.
        /// </summary>
        private void OnClickAutoSortBtnHandler()
        {
            UIExtension.OpenUIForm(GameEntry.UIComponent, UIFormID.AutoSortForm, uiFormLogic =>
            {
                if (uiFormLogic is AutoSortForm autoSortForm)
                {
                    autoSortForm.LoadOriginalItems(_mainBroadMono.GetOriginalItemInfos());
                    _autoSortForm = autoSortForm;
                    autoSortForm.UpdateBaseStation(_ag0Pos, _ag1Pos, _ag2Pos, _ag3Pos);
                }
            });
        }

        #endregion

        #region 通信/展示/外部调用

        /// <summary>
        /// Sends to every drone that GetPackList selects and disables the send button until
        /// OnSendFrmCompleted. An empty list shows the nobody-online dialog. Any exception is
        /// logged and not thrown on, so one failed send does not break the UI.
        /// </summary>
        private void SendTasks(int resendTaskTimes = 0)
        {
            try
            {
                List<(TaskCommand[] TaskCommands, DevCommand[] DevCommands, int DroneId, bool)> packList =
                    _mainBroadMono.GetPackList();
                if (packList.Count == 0)
                {
                    UIExtension.ShowConfirmDialog(GameEntry.UIComponent, MessageType.UnableSendFrmTask01);
                }
                else
                {
                    _procedureController.SendCommands(packList, resendTaskTimes);
                    _sendTaskBtn.interactable = false;
                }
            }
            catch (Exception e)
            {
                Log.Error($"Send formation failure, message: {e.Message}");
            }
        }

        /// <summary>
        /// Needs at least one verified drone. If some connected drones are not verified, the
        /// operator confirms through yesAction first. The countdown starts only when
        /// SendStartCmd returns true.
        /// </summary>
        private void SendStartTask()
        {
            if (_mainBroadMono.GetChecksumSuccessful() > 0)
            {
                if (_mainBroadMono.GetChecksumUnsuccessful() > 0)
                {
                    UIExtension.ShowYesNoDialog(GameEntry.UIComponent, MessageType.WhetherContinueSendTakeOffCmd,
                                                yesAction: () =>
                                                {
                                                    if (_procedureController.SendStartCmd())
                                                    {
                                                        PlayCountDown();
                                                    }
                                                }, noAction: null);
                }
                else
                {
                    if (_procedureController.SendStartCmd())
                    {
                        PlayCountDown();
                    }
                }
            }
            else
            {
                UIExtension.ShowConfirmDialog(GameEntry.UIComponent, MessageType.UnableTakeOff04);
            }
        }

        /// <summary>
        /// Shows 3, and the repeating action then lowers the number once per 1000 ms tick, showing
        /// 2, 1 and 0. On the fourth tick the number is −1: the action cancels itself, hides the
        /// overlay, and either starts audio and the timer, or lands everyone and offers a restart
        /// listing the slots that did not start.
        /// </summary>
        private void PlayCountDown()
        {
            // Cancels any countdown still running, so a restart never leaves two actions writing
            // to the same label.
            if (_timerKey != null)
            {
                ForegroundProcessor.CancelAction(_timerKey);
            }

            _countDown.SetActive(true);
            var number = 3;
            _countDownTxt.text = number.ToString();
            _timerKey = ForegroundProcessor.AppendAction(() =>
            {
                int subtract = --number;
                if (subtract < 0)
                {
                    ForegroundProcessor.CancelAction(_timerKey);
                    _countDown.SetActive(false);

                    // If any verified drone failed to start, the start is undone with land-all,
                    // the identities of the idle slots are shown, and a new start runs through
                    // yesAction.
                    if (!_mainBroadMono.IsAllRunning)
                    {
                        SendLanAllTask();

                        int[] runningList = _mainBroadMono.GetNotRunning();
                        UIExtension.ShowYesNoDialog(GameEntry.UIComponent, MessageType.WhetherResendTakeOffCmd,
                                                    runningList, yesAction:
                                                    () =>
                                                    {
                                                        if (_procedureController.SendStartCmd())
                                                        {
                                                            PlayCountDown();
                                                        }
                                                    });
                    }
                    else
                    {
                        // The audio is rewound to 0 before play, so the music and the timer begin
                        // together.
                        _procedureController.SetAudioTime(0, true);
                        _procedureController.SetAudioPlayOrPause(true);
                        StartRunningTime();
                    }
                }
                else
                {
                    _countDownTxt.text = number.ToString();
                }
            }, repeatCount: -1, delayTime: 1000, interval: 1000);
        }

        private void SendTakeOffAllTask()
        {
            _procedureController.SendTakeOffAllCmd();
        }

        /// <summary>
        /// Sends land-all when any drone is online and shows a dialog otherwise. Either way it
        /// plans to send again up to ResendLandTimes times, every ResendLandDeltaTime seconds, for
        /// as long as some connected drone still reports its tasker running.
        /// </summary>
        private void SendLanAllTask(int resendLandTimes = 0)
        {
            if (_mainBroadMono.OnlineCount > 0)
            {
                _procedureController.SendLandAllCmd();
            }
            else
            {
                UIExtension.ShowConfirmDialog(GameEntry.UIComponent, MessageType.UnableLand03);
            }

            ConstantComponent constantComponent = GameEntry.ConstantComponent;
            if (resendLandTimes >= constantComponent.ResendLandTimes)
                return;

            UnityTask.Delay(TimeSpan.FromSeconds(constantComponent.ResendLandDeltaTime))
                     .ContinueWith(_ =>
                     {
                         if (_mainBroadMono.RunTaskerCount > 0)
                         {
                             SendLanAllTask(resendLandTimes + 1);
                         }
                     });
        }

        /// <summary>
        /// Resets the header: empty name, send button enabled, all three counters at "0", and the
        /// tool board collapsed with its arrow at 270 degrees.
        /// </summary>
        private void ClearPanel()
        {
            _nameTxt.text = string.Empty;

            _sendTaskBtn.interactable = true;

            _onlineTxt.text = "0";
            _checksumTxt.text = "0";
            _runTaskerTxt.text = "0";

            _toolBroad.SetActive(false);
            _toolBtn.transform.Find("ArrowImg").GetComponent<RectTransform>().localEulerAngles =
                new Vector3(0, 0, 270);
        }

        /// <summary>
        /// 开始运行指令
        /// </summary>
        private void StartRunningTime()
        {
            // The timer restarts from 0 and the label shows 0 at once, not one frame later.
            _isRunningTime = true;
            _runningTime = 0;
            int curSecond = (int)(_runningTime * 10);
            _runningTimeTxt.text = curSecond.GetStdTimeStr();
        }

        /// <summary>
        /// 结束运行指令
        /// </summary>
        private void EndRunningTime()
        {
            _isRunningTime = false;
            _runningTime = 0;
            int curSecond = (int)(_runningTime * 10);
            _runningTimeTxt.text = curSecond.GetStdTimeStr();
        }

        /// <summary>
        /// Fills the header and summary and applies the bound layout. The audio panel is hidden
        /// when the show has no audio; SetValue then returns early.
        /// </summary>
        public void SetDisplay(ForInfo forInfo, BindRecord bindRecord)
        {
            _nameTxt.text = GetName(forInfo);
            _sysPanelMono.SetValue(forInfo);
            _mainBroadMono.SetOrderType((OrderType)bindRecord.orderType);

            Audio audio = forInfo.audio;
            _audioPanel.SetActive(audio != null);
            _audioPanelMono.SetValue(audio);
        }

        public void SetAudioPlayOrPause(bool isPlay)
        {
            _audioPanelMono.SetAudioPlayOrPause(isPlay);
        }

        public void SetVolume(float volume)
        {
            _audioPanelMono.SetVolume(volume);
        }

        public void SetAudioTime(int time)
        {
            _audioPanelMono.SetAudioTime(time);
        }

        /// <summary>
        /// Runs the grid rebuild coroutine as a UnityTask, so the caller can wait until every slot
        /// is spawned.
        /// </summary>
        public UnityTask ReloadItemsTask(ForInfo forInfo, BindRecord bindRecord, List<Record> records)
        {
            return UnityTask.Run(() => _mainBroadMono.ReloadItemsCor(forInfo.formationCommand, bindRecord, records));
        }

        public void SetCommType(CommType commType)
        {
            _communPanelMono.SetCommType(commType);
        }

        public void SetWifi(WifiStatus wifiStatus, uint signalStrength)
        {
            _communPanelMono.SetWifi(wifiStatus, signalStrength);
        }

        public void SetOrderType(OrderType orderType)
        {
            _mainBroadMono.SetOrderType(orderType);
        }

        /// <summary>
        /// Each counter refresh rescans all slots through MainBroad, so it always matches the
        /// current state.
        /// </summary>
        public void ResetOnlineCount()
        {
            const string format = "{0}";
            _onlineTxt.text = string.Format(format, _mainBroadMono.OnlineCount);
        }

        public void ResetChecksumCount()
        {
            const string format = "{0}";
            _checksumTxt.text = string.Format(format, _mainBroadMono.ChecksumCount);
        }

        public void ResetRunTaskerCount()
        {
            const string format = "{0}";
            _runTaskerTxt.text = string.Format(format, _mainBroadMono.RunTaskerCount);
        }

        public void ApplyRecords((int, int)[] tuples)
        {
            _mainBroadMono.ApplyRecords(tuples);
        }

        /// <summary>
        /// Joins the case name with the audio name and type, for example "Show + songmp3" style
        /// text, or returns the case name alone when there is no audio.
        /// </summary>
        private static string GetName(ForInfo forInfo)
        {
            string name = forInfo.caseName;
            Audio audio = forInfo.audio;
            if (audio == null)
                return name;

            return $"{name} + {audio.name}{audio.type}";
        }
        #endregion

        #region 逻辑函数

        /// <summary>
        /// True if any task is AroundD or BezierCurve. OrderItem combines this with the drone's
        /// useNewTaskItem to decide the warning mask.
        /// </summary>
        private static bool Contain16VersionCommandType(TaskCommand[] taskCommands)
        {
            return taskCommands.Count(taskCommand => taskCommand.taskType is TaskType.AroundD or TaskType.BezierCurve) >
                   0;
        }
        #endregion
    }
}
