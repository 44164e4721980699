/*
 * Describes a named vision tool that runs on an input image and exposes the image it produced.
 */
using System;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Communication.Transfer.Vision
{
    public interface IVisionToolBlock
    {
        String Name { get; set; }

        Object InputImage { get; set; }

        Object OutputImage { get; }

        OperateResult Run(Object input_image, Object value);
    }
}
