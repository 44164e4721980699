/*
 * Keeps task-flow controllers, found by device name plus controller name. DumpController lists one
 * device's controllers, and RemoveController returns a controller rather than a flag.
 */
using Zenteto.CommonModelLibrary.Communication;
using System.Collections.Generic;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow
{
    public interface ITaskFlowManager
    {
        IList<ITaskFlowController> DumpController(string devicename);

        ITaskFlowController GetController(string devicename, string name);

        bool AddController(ITaskFlowController item);

        ITaskFlowController RemoveController(string devicename, string name);
    }
}
