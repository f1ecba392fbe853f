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

    /// <summary>A camera following a target; with a local user viewing, its camera mode turns the user's look into the target's aim.</summary>
    public partial class CameraRigController : MonoBehaviour
    {
        private static readonly List<CameraRigController> instances = new List<CameraRigController>();
        public static readonly ReadOnlyCollection<CameraRigController> readOnlyInstancesList = instances.AsReadOnly();

        public LocalUser localUserViewer;
        public GameObject target;
        private CameraModeBase mode;
        internal object cameraModeInstanceData;

        public CameraModeBase cameraMode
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
    public abstract partial class CameraModeBase
    {
        public object DebugGetInstanceData(CameraRigController rig) => rig.cameraMode == this ? rig.cameraModeInstanceData : null;
        internal abstract object CreateInstanceData(CameraRigController rig);
        internal abstract void Update(CameraRigController rig, object instanceData);
    }

    /// <summary>The player's camera: behind the target at its ideal local position, looking where the user looks; the look is the body's aim.</summary>
    public partial class CameraModePlayerBasic : CameraModeBase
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

        internal override object CreateInstanceData(CameraRigController rig)
        {
            var data = new InstanceData();
            if (rig.target) data.SetPitchYawFromLookVector(rig.target.transform.forward);
            return data;
        }

        internal override void Update(CameraRigController rig, object instanceData)
        {
            var data = (InstanceData)instanceData;
            var look = data.lookVector;
            var body = rig.target.GetComponent<CharacterBody>();
            if (body && body.inputBank) body.inputBank.aimDirection = look;
            var camParams = rig.target.GetComponent<CameraTargetParams>()?.cameraParams;
            var offset = camParams ? camParams.data.idealLocalCameraPos.value : new Vector3(0f, 0f, -10f);
            var rotation = Quaternion.LookRotation(look);
            rig.transform.SetPositionAndRotation((body ? body.corePosition : rig.target.transform.position) + rotation * offset, rotation);
        }
    }
}
