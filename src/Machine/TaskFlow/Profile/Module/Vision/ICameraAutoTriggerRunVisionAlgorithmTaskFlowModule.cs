/*
 * A vision module that adds PushCustomImage to the shared vision base, so a caller can hand it a
 * Bitmap directly.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Plugin.Vision;
using System.Drawing;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Vision
{
    public interface ICameraAutoTriggerRunVisionAlgorithmTaskFlowModule : IRunVisionAlgorithmTaskFlowModuleBase, ITaskFlowModule
    {
        void PushCustomImage(Bitmap img);
    }
}
