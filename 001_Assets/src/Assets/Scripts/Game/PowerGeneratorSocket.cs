/*
 * Drives one outlet on a power generator. Awake subscribes to the plug holder's attach and detach,
 * which only refresh the generator's rigidbody, and to the generator's disable event, which
 * presses stop. RefreshPowerConsumer follows the plugged rope to its far end to find the
 * PowerConsumer and its connection type. RefreshName then shows a matching name mesh on two
 * labels. The start and stop buttons switch the consumer's EnabledInPowerStation, and start
 * refuses when the generator isn't working or no consumer was found.
 */
using System.Collections.Generic;
using UnityEngine;
using SaveSystem;

namespace GoldDigger
{
    public class PowerGeneratorSocket : MonoBehaviour, ISerializableComponent
    {
        /// <summary>
        /// Values from SHAKER = 0 upward index PluggedNameMeshes, so the mesh list must follow this
        /// declaration order.
        /// </summary>
        public enum PluggedName
        {
            /// <summary>
            /// NOTHING hides the labels and is never used as an index.
            /// </summary>
            NOTHING = -1,
            SHAKER = 0,
            DUPLEX_JIG,
            TROMMEL,
            MOBILE_WASHPLANT,
            MAGNETITE_SEPARATOR,
            WAVE_TABLE,
            LIGHTS,
            CONVEYOR_ELEVATOR,
            CONVEYOR_CONTAINER,
            POWER_SPLITTER,
            TROMMEL_NEW,
            TROMMEL_OLD,
            GLACIER_CREEK,
            DEROCKER,
            GRAVEL_PUMP,
            PLANTER
        }

        /// <summary>
        /// Both labels always receive the same mesh and visibility.
        /// </summary>
        public MeshFilter ObjectPluggedName;
        public MeshFilter ObjectPluggedName2;
        public ToggleShifter StartButton;
        public ToggleShifter StopButton;
        public PowerGenerator MyPowerGenerator;
        /// <summary>
        /// Indexed by (int)PluggedName, so 16 entries cover every name: TROMMEL is 2 and takes the
        /// third mesh, PLANTER is 15 and takes the last.
        /// </summary>
        public List<Mesh> PluggedNameMeshes;

        public Holder PluginHolder;
        /// <summary>
        /// Null until RefreshPowerConsumer resolves a consumer at the far end of the plugged rope.
        /// </summary>
        public PowerConsumer MyConsumer;

        public void Awake()
        {
            // Needs a PowerGenerator among the parents.
            MyPowerGenerator = GetComponentInParent<PowerGenerator>();
            MyPowerGenerator.OnGeneratorDisable += OnDisableGenerator;
            PluginHolder.OnAttach += OnAttachPlugin;
            PluginHolder.OnDetach += OnDetachPlugin;
        }

        public void OnDestroy()
        {
            // Removes the holder subscriptions added in Awake.
            PluginHolder.OnAttach -= OnAttachPlugin;
            PluginHolder.OnDetach -= OnDetachPlugin;
        }

        public void Start()
        {
            // Shows the label for whatever MyConsumer and the connection type hold at this point.
            RefreshName();
        }

        public void OnAttachPlugin()
        {
            // Plugging in only updates the generator's rigidbody; consumer and label refresh
            // through PowerGenerator.RefreshSockets.
            MyPowerGenerator.IsKinematicRefresh();
        }

        public void OnDetachRopePlugin()
        {
        }

        public void OnAttachRopePlugin()
        {
        }

        public void OnDetachPlugin()
        {
            MyPowerGenerator.IsKinematicRefresh();
        }

        public void StartPressed()
        {
            // The else-if is the exact complement of this test, so exactly one branch runs. With
            // no power or no consumer, the button is toggled with true and the consumer is left
            // untouched; otherwise it is toggled with false and the consumer is enabled.
            if (!MyPowerGenerator.HavePower || MyConsumer == null)
            {
                _isOn = false;
                StartButton.Toggle(this, true);
            }
            else if (MyPowerGenerator.HavePower && MyConsumer != null)
            {
                _isOn = true;
                StartButton.Toggle(this, false);
                MyConsumer.EnabledInPowerStation = true;
            }
        }

        public void StartPressedUp()
        {
        }


        /// <summary>
        /// Works with nothing plugged, since the consumer is only touched when present.
        /// </summary>
        public void StopPressed()
        {
            if (StartButton.IsOn())
            {
                StartButton.Toggle(this, false);
            }

            StopButton.Toggle(this, true);
            if (MyConsumer)
            {
                MyConsumer.EnabledInPowerStation = false;
            }

            _isOn = false;
        }

        public void StopPressedUp()
        {
        }

        /// <summary>
        /// Written by the button handlers only; Serialize saves StartButton.IsOn() rather than this
        /// field.
        /// </summary>
        private bool _isOn;

        public void OnDisableGenerator()
        {
            // Invoked through the generator's OnGeneratorDisable, so disabling the generator
            // switches this socket's consumer off.
            StopPressed();
        }

        public void RefreshPowerConsumer()
        {
            // Reset first, so an empty holder or an unresolved rope leaves no consumer and no
            // label.
            MyConsumer = null;
            ConnectetToType = RopeConnectable.RopeConnectedTo.Nothing;
            if (PluginHolder.ObjectInHolder != null)
            {

                // The held object is expected to be a RopeConnectable; the as cast otherwise
                // yields null, which is dereferenced next.
                var ropePlugin = (PluginHolder.ObjectInHolder as RopeConnectable);
                var connectedTo = ropePlugin.GetOtherConnectionType();
                // An electric extent is asked for its own consumer, and it also supplies the
                // connection type.
                if (connectedTo == RopeConnectable.RopeConnectedTo.ElectricExtent)
                {
                    var eleExtent = ropePlugin.GetOtherConnectionLogic().GetComponent<ElectricExtent>();
                    if (eleExtent)
                    {

                        // The out argument writes ConnectetToType directly.
                        MyConsumer = eleExtent.GetPowerConsumer(out ConnectetToType);

                    }
                }
                else if(connectedTo != RopeConnectable.RopeConnectedTo.Nothing)
                {
                    var plugedSocket = ropePlugin.GetOtherConnectionLogic();
                    if (plugedSocket)
                    {
                        MyConsumer = plugedSocket.GetComponent<PowerConsumer>();
                        ConnectetToType = ropePlugin.GetOtherConnectionType();
                    }
                }
            }
        }

        /// <summary>
        /// Labels show only when there is a consumer and its type maps to a name.
        /// </summary>
        public void RefreshName()
        {
            if (MyConsumer)
            {
                var name = CheckConnection(ConnectetToType);
                if (name != PluggedName.NOTHING)
                {
                    ObjectPluggedName.gameObject.SetActive(true);
                    ObjectPluggedName.mesh = PluggedNameMeshes[(int) name];

                    ObjectPluggedName2.gameObject.SetActive(true);
                    ObjectPluggedName2.mesh = PluggedNameMeshes[(int) name];
                }
                else
                {
                    ObjectPluggedName.gameObject.SetActive(false);
                    ObjectPluggedName2.gameObject.SetActive(false);
                }
            }
            else
            {
                ObjectPluggedName.gameObject.SetActive(false);
                ObjectPluggedName2.gameObject.SetActive(false);
            }
        }

        RopeConnectable.RopeConnectedTo ConnectetToType;
        /// <summary>
        /// Maps the rope's far-end type to a label name. Example: PowerWashplantShaker gives
        /// SHAKER, index 0, the first mesh. Types without a case, including Nothing and
        /// ElectricExtent, give NOTHING, which hides the labels.
        /// </summary>
        private PluggedName CheckConnection(RopeConnectable.RopeConnectedTo ropeConnectedTo)
        {
            PluggedName toReturn = PluggedName.DUPLEX_JIG;
            switch (ropeConnectedTo)
            {
                case RopeConnectable.RopeConnectedTo.WaveTable:
                    toReturn = PluggedName.WAVE_TABLE;
                    break;

                case RopeConnectable.RopeConnectedTo.PowerWashplantTrommel:
                    toReturn = PluggedName.TROMMEL;
                    break;

                case RopeConnectable.RopeConnectedTo.PowerWashplantDuplex:
                    toReturn = PluggedName.DUPLEX_JIG;
                    break;

                case RopeConnectable.RopeConnectedTo.PowerWashplantShaker:
                    toReturn = PluggedName.SHAKER;
                    break;

                case RopeConnectable.RopeConnectedTo.MagnetiteSeparator:
                    toReturn = PluggedName.MAGNETITE_SEPARATOR;
                    break;

                case RopeConnectable.RopeConnectedTo.MobileWashplant:
                    toReturn = PluggedName.MOBILE_WASHPLANT;
                    break;

                case RopeConnectable.RopeConnectedTo.WorkLight:
                    toReturn = PluggedName.LIGHTS;
                    break;

                case RopeConnectable.RopeConnectedTo.ConveyorContainer:
                    toReturn = PluggedName.CONVEYOR_CONTAINER;
                    break;

                case RopeConnectable.RopeConnectedTo.ConveyorElevator:
                    toReturn = PluggedName.CONVEYOR_ELEVATOR;
                    break;

                case RopeConnectable.RopeConnectedTo.PowerSplitter:
                    toReturn = PluggedName.POWER_SPLITTER;
                    break;

                case RopeConnectable.RopeConnectedTo.TrommelNew:
                    toReturn = PluggedName.TROMMEL_NEW;
                    break;

                case RopeConnectable.RopeConnectedTo.TrommelOld:
                    toReturn = PluggedName.TROMMEL_OLD;
                    break;

                case RopeConnectable.RopeConnectedTo.GlacierCreek:
                    toReturn = PluggedName.GLACIER_CREEK;
                    break;

                case RopeConnectable.RopeConnectedTo.DeRocker:
                    toReturn = PluggedName.DEROCKER;
                    break;

                case RopeConnectable.RopeConnectedTo.GravelPump:
                    toReturn = PluggedName.GRAVEL_PUMP;
                    break;

                case RopeConnectable.RopeConnectedTo.Planter:
                    toReturn = PluggedName.PLANTER;
                    break;

                default:
                    toReturn = PluggedName.NOTHING;
                    break;
            }

            return toReturn;
        }

        /// <summary>
        /// Saves the consumer reference and the start button state; the label and connection type
        /// are rebuilt by the refresh methods.
        /// </summary>
        public List<XmlKey> Serialize()
        {
            var list = new List<XmlKey>();
            list.Add(new XmlKey("MyConsumer", MyConsumer));
            list.Add(new XmlKey("IsOn", StartButton.IsOn()));
            return list;
        }

        public void AfterDeserialize()
        {
        }
    }
}
