using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Communication.Transfer;
using Zenteto.CommonModelLibrary.Machine;
using Zenteto.CommonModelLibrary.Machine.LogicTrace;
using Zenteto.CommonModelLibrary.Machine.TaskFlow;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Controller;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Io;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Tests
{
    /// <summary>A caller's task-flow module.</summary>
    [Serializable]
    public class TfModule : AbstractTaskFlowModuleBase
    {
        public TfModule(TaskFlowModuleProfile profile) : base(profile) { }
        public TfModule(string name) : this(new TaskFlowModuleProfile { Name = name }) { }
        public override bool CheckExecuteAble() { return true; }
        public override bool WaitExecuteAble() { return true; }
        public override bool WaitExecuteAble(int timeout) { return true; }
        public void Put(string key, object value) { AddSerializedObject(key, value); }
        public object Get(string key) { object v; GetSerializedObject(key, out v); return v; }
        public bool Take(string key) { object v; return RemoveSerializedObject(key, out v); }
    }

    /// <summary>A caller's machine: the controller that hands out devices.</summary>
    public class TfController : AbstractTaskFlowControllerBase, ILineMachineTrace
    {
        public object Asked;
        public readonly TfDevice Device = new TfDevice();
        public TfController(TaskFlowControllerProfile profile) : base(profile) { }
        public TfController(string name) : this(new TaskFlowControllerProfile(name)) { }
        protected override AbstractTaskFlowModuleBase CreateTaskModule(TaskFlowModuleProfile profile) { return profile.GenerateTaskFlowModule(); }
        public override bool SetTaskAction(EnumTaskFlowAction act) { Action = act; return true; }
        public override bool CheckExecuteAble() { return true; }
        public override bool WaitExecuteAble() { return true; }
        public override bool WaitExecuteAble(int timeout) { return true; }
        public override IConnection GetConnection(string name) { Asked = name; return null; }
        public override IConnection GetConnection(EnumCommunicationDevice device_type) { Asked = device_type; return null; }
        public override IMachineDeviceTrace GetMachineDeviceTrace(string name) { return GetTraceDevice(name); }
        public override IMachineDeviceTrace GetMachineDeviceTrace(EnumCommunicationDevice device_type) { return GetTraceDevice(device_type); }
        public IMachineDeviceTrace GetTraceDevice(string name) { Asked = name; return name == "D1" ? Device : null; }
        public IMachineDeviceTrace GetTraceDevice(EnumCommunicationDevice device_type) { Asked = device_type; return Device; }
    }

    public class TfDevice : IMachineDeviceTrace
    {
#pragma warning disable 67
        public event NotifyConnected OnConnected;
        public event NotifyDisconnected OnDisconnected;
#pragma warning restore 67
    }

    public class TaskFlowTreeTests
    {
        private static string[] Names(ITaskFlowModule[] modules)
        {
            return modules.Select(m => m.Name).ToArray();
        }

        [Fact]
        public void TreeIsBuiltAndQueried()
        {
            var c = new TfController("tree");
            TfModule a = new TfModule("A"), b = new TfModule("B"), cc = new TfModule("C"),
                     p = new TfModule("P"), d = new TfModule("D"), e = new TfModule("E");
            c.AppendModule(a);
            a.AppendModule(b);
            a.AppendNext(cc);
            a.AppendPrevious(p);
            c.AppendBeforeModule(cc, d);
            b.AppendNext(e);
            Assert.Equal(new[] { "P", "A", "D", "C" }, Names(c.Modules));
            Assert.Equal(new[] { "B", "E" }, Names(a.Modules));

            Assert.Same(b, c.GetTaskFlowModule("b"));
            Assert.Same(e, c.GetTaskFlowModule(m => m.Name == "E"));
            Assert.Null(c.GetTaskFlowModule("nothing"));
            Assert.Same(a, b.Parent);
            Assert.Null(a.Parent);
            Assert.Same(p, a.Previous);
            Assert.Same(d, a.Next);
            Assert.Null(p.Previous);
            Assert.Null(cc.Next);
            Assert.Same(b, a.FirstChild);
            Assert.Same(c, e.Machine);
            Assert.Same(cc, e.FindTaskFlowModule("c"));
            Assert.Same(d, b.FindTaskFlowModule(m => m.Name.StartsWith("D")));
            Assert.Same(a, a.GetChildTaskFlowModule("A"));
            Assert.Null(d.GetChildTaskFlowModule("B"));

            var order = new System.Collections.Generic.List<string>();
            Assert.False(c.ForeachTaskFlowModule(m => { order.Add(m.Name); return false; }));
            Assert.Equal(new[] { "P", "A", "B", "E", "D", "C" }, order);
            Assert.True(c.ForeachTaskFlowModule(m => m.Name == "E"));
            Assert.Same(d, c.ForeachCurrentChild(m => m.Name == "D"));
            Assert.Null(c.ForeachCurrentChild(m => m.Name == "B"));

            var other = new TfController("other");
            other.Modules = new ITaskFlowModule[] { cc };
            Assert.Same(other, cc.Machine);
            Assert.Equal(new[] { "C" }, Names(other.Modules));
        }

        [Fact]
        public void TreeRefusesMissingNodesAndParents()
        {
            var c = new TfController("tree2");
            var lone = new TfModule("lone");
            Assert.Throws<ArgumentNullException>(() => c.AppendModule(null));
            Assert.Throws<ArgumentNullException>(() => lone.AppendModule(null));
            Assert.Throws<ArgumentNullException>(() => lone.AppendNext(new TfModule("x")));
            Assert.Throws<ArgumentNullException>(() => lone.AppendPrevious(new TfModule("y")));
            Assert.Throws<ArgumentNullException>(() => c.GetTaskFlowModule(""));
            Assert.Throws<ArgumentNullException>(() => c.ForeachTaskFlowModule(null));
            Assert.Null(lone.Machine);

            var a = new TfModule("a");
            c.AppendModule(a);
            c.AppendAfterModule(new TfModule("notThere"), new TfModule("z"));
            c.AppendAfterModule(a, new TfModule("a2"));
            Assert.Equal(new[] { "a", "a2", "z" }, Names(c.Modules));
        }

        [Fact]
        public void StateChangesKeepRequestsAndAreNotified()
        {
            var c = new TfController("state");
            var m = new TfModule("s1");
            c.AppendModule(m);
            var seen = new BlockingCollection<Tuple<ITaskFlowBase, EnumMachineMode, EnumTaskStatus>>();
            m.OnStateChanged += (t, mode, st) => seen.Add(Tuple.Create(t, mode, st));
            Func<EnumTaskStatus> next = () =>
            {
                Tuple<ITaskFlowBase, EnumMachineMode, EnumTaskStatus> x;
                Assert.True(seen.TryTake(out x, 2000));
                Assert.Same(m, x.Item1);
                Assert.Equal(EnumMachineMode.Normal, x.Item2);
                return x.Item3;
            };

            Assert.True(m.SetTaskState(EnumTaskStatus.RequestExecute));
            Assert.Equal(EnumTaskStatus.Idle, next());
            Assert.True(m.IsRunning());
            Assert.False(m.IsFinished());

            Assert.True(m.SetTaskState(EnumTaskStatus.Running));
            Assert.Equal(EnumTaskStatus.RequestExecute | EnumTaskStatus.Running, m.Status);
            Assert.Equal(EnumTaskStatus.Running, next());

            Assert.True(m.SetTaskState(EnumTaskStatus.Paused));
            Assert.Equal(EnumTaskStatus.Paused, next());
            Assert.True(m.IsPaused());

            Assert.True(m.SetTaskState(EnumTaskStatus.Finished));
            Assert.Equal(EnumTaskStatus.RequestExecute | EnumTaskStatus.Finished, m.Status);
            Assert.Equal(EnumTaskStatus.Finished, next());
            Assert.True(m.IsRunning());
            Assert.True(m.IsFinished());
            Assert.False(m.IsPaused());

            Assert.True(m.SetTaskState(EnumTaskStatus.Aborted));
            Assert.Equal(EnumTaskStatus.Aborted, next());

            Assert.True(m.SetTaskState(EnumTaskStatus.Prepared, false));
            Assert.False(m.IsFinished());
            Assert.True(m.IsContainState(EnumTaskStatus.Prepared, EnumTaskStatus.Paused));
            Assert.False(m.IsContainState());
            Assert.False(m.IsReseting());
            m.Enable = false;
            Assert.True(m.IsFinished());

            Assert.True(c.SetTaskState(EnumTaskStatus.Running, false));
            Assert.False(c.SetTaskState(EnumTaskStatus.Running));
            c.Dispose();
            Assert.True(m.IsDisposed);
            Assert.Equal(EnumTaskStatus.Disposed, next());
            Assert.Equal(0, seen.Count);
        }

        [Fact]
        public void RunModeChangeReachesTheControllerEvent()
        {
            var c = new TfController("mode");
            var m = new TfModule("mode1");
            c.AppendModule(m);
            var seen = new System.Collections.Generic.List<string>();
            c.OnRunModeChangedHandler += (ctl, from, to) => seen.Add(ctl.Name + ":" + (int)from + ">" + (int)to);

            c.RunMode = (EnumMachineMode)1;
            c.RunMode = (EnumMachineMode)1;
            Assert.Equal((EnumMachineMode)1, m.RunMode);
            c.RunMode = EnumMachineMode.Normal;
            Assert.Equal(new[] { "mode:0>1", "mode:1>0" }, seen);

            c.Dispose();
            c.RunMode = (EnumMachineMode)1;
            Assert.Equal(2, seen.Count);
        }

        [Fact]
        public void ScratchStoreSurvivesDisposeForTheSameName()
        {
            var file = Path.Combine(AppHelper.GetApplicationCommonDataPath(), "common", "TaskModule_TfModule_scratch1.dat");
            try
            {
                var c = new TfController("scratch");
                var m = new TfModule("scratch1");
                c.AppendModule(m);
                m.Put("k", 5);
                m.Put("k", 6);
                m.Put("s", "text");
                Assert.Throws<InvalidCastException>(() => m.Put("bad", new TfDevice()));
                c.Dispose();
                Assert.True(File.Exists(file));

                var again = new TfModule("scratch1");
                Assert.Equal(6, again.Get("k"));
                Assert.Equal("text", again.Get("s"));
                Assert.Null(new TfModule("scratch2").Get("k"));
                Assert.True(again.Take("k"));
                Assert.False(again.Take("k"));
                Assert.True(again.Take("s"));
                var c2 = new TfController("scratch");
                c2.AppendModule(again);
                c2.Dispose();
                Assert.False(File.Exists(file));
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
            }
        }

        [Fact]
        public void BinaryCopyOfANodeKeepsItsStoreAndTakesChildren()
        {
            var m = new TfModule("ser1");
            m.Put("k", 7);
            var bf = new BinaryFormatter();
            using (var ms = new MemoryStream())
            {
                bf.Serialize(ms, m);
                ms.Position = 0;
                var copy = (TfModule)bf.Deserialize(ms);
                Assert.Equal("ser1", copy.Name);
                Assert.Equal(7, copy.Get("k"));
                Assert.Empty(copy.Modules);
                copy.AppendModule(new TfModule("child"));
                Assert.Equal(new[] { "child" }, Names(copy.Modules));
            }
        }

        [Fact]
        public void DeviceAccessIsForwardedToTheMachine()
        {
            var c = new TfController("dev");
            var m = new TfModule(new TaskFlowModuleProfile { Name = "dev1", DeviceName = "D1" });
            c.AppendModule(m);
            m.AppendModule(new TfModule("dev2"));
            var child = (TfModule)m.FirstChild;

            Assert.Null(m.GetConnection());
            Assert.Equal("D1", c.Asked);
            child.GetConnection("D9");
            Assert.Equal("D9", c.Asked);
            m.GetConnection(EnumCommunicationDevice.Robot);
            Assert.Equal(EnumCommunicationDevice.Robot, c.Asked);
            Assert.Same(c.Device, m.GetMachineDeviceTrace());
            Assert.Same(c.Device, child.GetMachineDeviceTrace(EnumCommunicationDevice.PLC));
            Assert.Equal(EnumCommunicationDevice.PLC, c.Asked);
            child.GetConnection();
            Assert.Equal(string.Empty, c.Asked);
            Assert.Null(child.GetMachineDeviceTrace());

            var lone = new TfModule(new TaskFlowModuleProfile { Name = "lone", DeviceName = "D1" });
            Assert.Null(lone.GetConnection());
            Assert.Null(lone.GetMachineDeviceTrace());
        }

        [Fact]
        public void ProfilesGenerateTheCallersTypes()
        {
            var p = new CustomTaskFlowModuleProfile(typeof(TfModule)) { Name = "g1" };
            var m = p.GenerateTaskFlowModule();
            Assert.IsType<TfModule>(m);
            Assert.Same(p, m.Profile);
            Assert.Equal("g1", m.Name);
            Assert.IsType<TfModule>(p.GenerateTaskFlowModuleByCustomModule());

            var cy = new CylinderTaskFlowModuleProfile { CustomModuleTypeName = typeof(TfModule).AssemblyQualifiedName };
            Assert.Same(cy, cy.GenerateTaskFlowModule().Profile);
            Assert.IsType<TfModule>(new TaskFlowModuleProfile().GenerateTaskFlowModule(typeof(TfModule)));
            Assert.IsType<TfModule>(new TaskFlowModuleProfile().GenerateInstance(typeof(TfModule)));
            var asm = typeof(TfModule).Assembly.GetName().Name;
            Assert.IsType<TfModule>(new TaskFlowModuleProfile().GenerateTaskFlowModule(asm, typeof(TfModule).FullName));

            Assert.Null(new CustomTaskFlowModuleProfile().GenerateTaskFlowModule());
            Assert.Null(new CustomTaskFlowModuleProfile().GenerateTaskFlowModuleByCustomModule());
            Assert.Null(new CylinderTaskFlowModuleProfile { CustomModuleTypeName = "No.Such.Type,NoSuch" }.GenerateTaskFlowModule());
            Assert.Null(new TaskFlowModuleProfile().GenerateInstance());
            Assert.Null(new TaskFlowModuleProfile().GenerateTaskFlowModule(typeof(TfController)));
            Assert.Throws<ArgumentNullException>(() => new TaskFlowModuleProfile().GenerateTaskFlowModule("", "x"));

            var cp = new CustomTaskFlowControllerProfile(typeof(TfController)) { Name = "ctl" };
            var ctl = cp.GenerateTaskFlowController();
            Assert.IsType<TfController>(ctl);
            Assert.Same(cp, ctl.Profile);
            Assert.Null(new CustomTaskFlowControllerProfile().GenerateTaskFlowController());
            Assert.Null(new TaskFlowControllerProfile().GenerateTaskFlowController());
        }

        [Fact]
        public void RegistriesFindTheCallersTypes()
        {
            var before = SerializerHelper.DumpSerializerClazz();
            try
            {
                SerializerHelper.InitAssemblyClazz(typeof(TfModule).Assembly);
                Assert.Same(typeof(TfModule), TaskFlowModuleTypeConverterManager.Instance().GetByName("tfmodule"));
                Assert.Same(typeof(TfController), TaskFlowControllerTypeConverterManager.Instance().GetByFullName(typeof(TfController).FullName));
                Assert.Same(typeof(TfProfile), Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.TaskFlowProfileTypeConverterManager.Instance().GetByName("TfProfile"));
                Assert.Same(typeof(CylinderTaskFlowModuleProfile), Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.TaskFlowProfileTypeConverterManager.Instance().GetByName("CylinderTaskFlowModuleProfile"));
                Assert.Same(typeof(TfAlgo), Zenteto.CommonModelLibrary.Machine.Vision.VisionAlgorithmModuleTypeConverterManager.Instance().GetByName("TfAlgo"));
                Assert.Same(typeof(TfAlgoProfile), Zenteto.CommonModelLibrary.Machine.Vision.Profile.VisionAlgorithmModuleProfileTypeConverterManager.Instance().GetByName("TfAlgoProfile"));
                Assert.Null(TaskFlowModuleTypeConverterManager.Instance().GetByName("AbstractTaskFlowModuleBase"));
                Assert.Null(TaskFlowModuleTypeConverterManager.Instance().GetByName("TfController"));
            }
            finally
            {
                foreach (var t in SerializerHelper.DumpSerializerClazz().Except(before)) SerializerHelper.RemoveCustomSerializerClazz(t);
            }
        }
    }
}
