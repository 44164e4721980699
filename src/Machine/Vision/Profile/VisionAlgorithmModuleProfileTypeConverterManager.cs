/*
 * A sealed UserClazzTypeManager specialization for VisionAlgorithmModuleProfile whose private
 * constructor blocks ordinary construction outside the class.
 */
using Zenteto.CommonModelLibrary.Common;

namespace Zenteto.CommonModelLibrary.Machine.Vision.Profile
{
    public sealed class VisionAlgorithmModuleProfileTypeConverterManager : UserClazzTypeManager<VisionAlgorithmModuleProfileTypeConverterManager, VisionAlgorithmModuleProfile>
    {
        private VisionAlgorithmModuleProfileTypeConverterManager()
        {

        }
    }
}
