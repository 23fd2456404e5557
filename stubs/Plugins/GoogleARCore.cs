// Stand-in for the ARCore SDK for Unity, a device service: the availability check answers the
// status the host set, and the session keeps the settings the scripts write.
using UnityEngine;

namespace GoogleARCore
{
    public enum ApkAvailabilityStatus
    {
        UnsupportedDeviceNotCapable,
        SupportedNotInstalled,
        SupportedApkTooOld,
        SupportedInstalled
    }

    public enum CameraFocusMode
    {
        Fixed,
        Auto
    }

    public enum DeviceCameraDirection
    {
        BackFacing,
        FrontFacing
    }

    public static class Session
    {
        internal static ApkAvailabilityStatus availability = ApkAvailabilityStatus.SupportedInstalled;

        public static AsyncTask<ApkAvailabilityStatus> CheckApkAvailability()
        {
            return new AsyncTask<ApkAvailabilityStatus>(availability);
        }
    }

    public class AsyncTask<T>
    {
        internal AsyncTask(T result)
        {
            Result = result;
        }

        public T Result { get; }

        public CustomYieldInstruction WaitForCompletion()
        {
            return new WaitUntil(() => true);
        }
    }

    public class ARCoreSessionConfig
    {
        public CameraFocusMode CameraFocusMode;
    }

    /// <summary>The scene's session; it hands itself to the lifecycle manager.</summary>
    public class ARCoreSession : MonoBehaviour
    {
        public ARCoreSessionConfig SessionConfig = new ARCoreSessionConfig();
        public DeviceCameraDirection DeviceCameraDirection;

        private void Awake()
        {
            GoogleARCoreInternal.ARCoreAndroidLifecycleManager.Instance.SessionComponent = this;
        }
    }
}

namespace GoogleARCore.Examples.RawImage
{
    /// <summary>Only so that the namespace exists for the scripts' usings.</summary>
    internal static class Namespace
    {
    }
}

namespace GoogleARCoreInternal
{
    public class ARCoreAndroidLifecycleManager
    {
        public static ARCoreAndroidLifecycleManager Instance { get; } = new ARCoreAndroidLifecycleManager();

        public GoogleARCore.ARCoreSession SessionComponent { get; internal set; }
    }
}
