// Stand-in for the game's camera (RoR2, RoR2.CameraModes): the camera rig that follows a local user's body and turns its look into the body's aim, and the body's camera parameters.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RoR2.CameraModes;
using UnityEngine;

namespace RoR2
{
    public partial struct BlendableVector3
    {
        public Vector3 value;
        public static implicit operator BlendableVector3(Vector3 value) => new BlendableVector3 { value = value };
    }

    public partial struct CharacterCameraParamsData
    {
        public BlendableVector3 idealLocalCameraPos;
    }

    public partial class CharacterCameraParams : ScriptableObject
    {
        public CharacterCameraParamsData data;
    }

    public partial class CameraTargetParams : MonoBehaviour
    {
        public CharacterCameraParams cameraParams;
    }

    public partial class CameraRigController : MonoBehaviour
    {
        private static readonly List<CameraRigController> instances = new List<CameraRigController>();
        public static readonly ReadOnlyCollection<CameraRigController> readOnlyInstancesList = instances.AsReadOnly();

        public LocalUser localUserViewer;
        public GameObject target;
        private CameraModePlayerBasic mode;
        internal CameraModePlayerBasic.InstanceData cameraModeInstanceData;

        public CameraModePlayerBasic cameraMode
        {
            get => mode;
            set
            {
                mode = value;
                cameraModeInstanceData = value?.CreateInstanceData(this);
            }
        }

        private void Awake() => instances.Add(this);
        private void OnDestroy() => instances.Remove(this);
        private void LateUpdate()
        {
            if (target) mode?.Update(this, cameraModeInstanceData);
        }
    }
}

namespace RoR2.CameraModes
{
    /// <summary>The player's camera: behind the target, looking where the user looks, which is the body's aim.</summary>
    public partial class CameraModePlayerBasic
    {
        public static readonly CameraModePlayerBasic playerBasic = new CameraModePlayerBasic();

        public partial class InstanceData
        {
            public float pitch, yaw;
            public Vector3 lookVector => Quaternion.Euler(pitch, yaw, 0f) * Vector3.forward;

            public void SetPitchYawFromLookVector(Vector3 lookVector)
            {
                var v = lookVector.normalized;
                pitch = -(float)System.Math.Asin(Mathf.Clamp(v.y, -1f, 1f)) * Mathf.Rad2Deg;
                yaw = (float)System.Math.Atan2(v.x, v.z) * Mathf.Rad2Deg;
            }
        }

        public object DebugGetInstanceData(CameraRigController rig) => rig.cameraModeInstanceData;

        internal InstanceData CreateInstanceData(CameraRigController rig)
        {
            var data = new InstanceData();
            data.SetPitchYawFromLookVector(rig.target.transform.forward);
            return data;
        }

        /// <summary>
        /// This stub reads no look input, so pitch and yaw change only when something outside sets
        /// them. The camera sits at the ideal offset without the game's collision handling.
        /// </summary>
        internal void Update(CameraRigController rig, InstanceData data)
        {
            var look = data.lookVector;
            var body = rig.target.GetComponent<CharacterBody>();
            body.inputBank.aimDirection = look;
            var rotation = Quaternion.LookRotation(look);
            rig.transform.SetPositionAndRotation(body.corePosition + rotation * rig.target.GetComponent<CameraTargetParams>().cameraParams.data.idealLocalCameraPos.value, rotation);
        }
    }
}
