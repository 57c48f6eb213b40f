// Stand-in for the Cinemachine package: a virtual camera that holds its lens and its pipeline
// components and moves nothing. Not Cinemachine: only the members this project calls.
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float FieldOfView;
    }

    public class CinemachineCore
    {
        public enum Stage { Body, Aim }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
        public abstract CinemachineCore.Stage Stage { get; }
    }

    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset;

        public override CinemachineCore.Stage Stage => CinemachineCore.Stage.Body;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens = new LensSettings { FieldOfView = 60 };

        /// <summary>The pipeline component of that stage on this camera's object, or null.</summary>
        public CinemachineComponentBase GetCinemachineComponent(CinemachineCore.Stage stage)
        {
            var component = GetComponent<CinemachineComponentBase>();
            return component != null && component.Stage == stage ? component : null;
        }
    }
}
