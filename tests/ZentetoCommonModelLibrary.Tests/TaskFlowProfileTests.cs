using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Controller;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Dgs;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Io;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Vision;
using Zenteto.CommonModelLibrary.Machine.Vision.Profile;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Tests
{
    /// <summary>A caller's profile kind whose default module is the caller's.</summary>
    [Serializable]
    public class TfProfile : CustomTaskFlowModuleProfile
    {
        public TfProfile() : base(typeof(TfModule)) { }
    }

    public class TaskFlowProfileTests
    {
        private static readonly Type[] Simple = { typeof(int), typeof(long), typeof(double), typeof(string), typeof(bool) };

        private static IEnumerable<PropertyInfo> SimpleProps(Type t)
        {
            return t.GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetSetMethod() != null
                                               && (Simple.Contains(p.PropertyType) || p.PropertyType.IsEnum));
        }

        // Gives each writable simple property a value other than its current one; returns what the getters read back.
        private static Dictionary<string, object> Fill(object o)
        {
            int n = 1;
            foreach (var p in SimpleProps(o.GetType()))
            {
                object cur = p.GetValue(o), v;
                var t = p.PropertyType;
                n++;
                if (t == typeof(int)) v = 100 + n;
                else if (t == typeof(long)) v = 100L + n;
                else if (t == typeof(double)) v = n + 0.5;
                else if (t == typeof(string)) v = "v" + n;
                else if (t == typeof(bool)) v = !(bool)cur;
                else v = Enum.GetValues(t).Cast<object>().LastOrDefault(x => !x.Equals(cur)) ?? cur;
                p.SetValue(o, v);
            }
            return SimpleProps(o.GetType()).ToDictionary(p => p.Name, p => p.GetValue(o));
        }

        [Fact]
        public void EveryProfileKindClonesItsSettings()
        {
            var kinds = typeof(AbstractTaskFlowProfile).Assembly.GetTypes()
                .Where(t => typeof(AbstractTaskFlowProfile).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .ToList();
            Assert.True(kinds.Count > 30);
            var lost = new List<string>();
            foreach (var k in kinds)
            {
                var p = (AbstractTaskFlowProfile)Activator.CreateInstance(k);
                var set = Fill(p);
                var q = p.Clone();
                Assert.IsType(k, q);
                Assert.NotSame(p, q);
                foreach (var kv in set)
                {
                    var got = k.GetProperty(kv.Key).GetValue(q);
                    if (!Equals(kv.Value, got)) lost.Add(k.Name + "." + kv.Key);
                }
            }
            Assert.Empty(lost);
        }

        [Fact]
        public void CloneIsDeepAndCopyFromCanShare()
        {
            var p = new CylinderTaskFlowModuleProfile { Name = "c1", TriggerIoIndex = 3 };
            p.AddCustomProperty("a", "7");
            var child = new InputTaskFlowModuleProfile { Name = "in", IoIndex = 4 };
            p.Childs.Add(child);
            var q = (CylinderTaskFlowModuleProfile)p.Clone();
            Assert.Equal(3, q.TriggerIoIndex);
            Assert.NotSame(p.CustomValues[0], q.CustomValues[0]);
            q.AddCustomProperty("a", "8");
            Assert.Equal(7, p.GetCustomPropertyInteger("a", 0));
            var qc = Assert.IsType<InputTaskFlowModuleProfile>(Assert.Single(q.Childs));
            Assert.NotSame(child, qc);
            Assert.Equal(4, qc.IoIndex);

            var s = new CylinderTaskFlowModuleProfile();
            s.CopyFrom(p, false);
            Assert.Same(child, Assert.Single(s.Childs));

            var ctl = new TaskFlowControllerProfile("ctl") { MachineStopIoIndex = 5 };
            ctl.TaskModules.Add(p);
            var ctlc = (TaskFlowControllerProfile)ctl.Clone();
            Assert.Equal(5, ctlc.MachineStopIoIndex);
            var pc = Assert.IsType<CylinderTaskFlowModuleProfile>(Assert.Single(ctlc.TaskModules));
            Assert.NotSame(p, pc);
            Assert.Equal("in", pc.Childs[0].Name);

            var vis = new RunVisionAlgorithmMultiExposureTaskFlowModuleProfile { CameraID = 2, LightControlDeviceName = "L1", SlaveExposureValue = 1.5 };
            vis.SupportAlgorithm.Add(new VisionAlgorithmModuleProfile("alg") { VersionCode = "3" });
            var visc = (RunVisionAlgorithmMultiExposureTaskFlowModuleProfile)vis.Clone();
            Assert.Equal(new object[] { 2, "L1", 1.5, "alg", "3" },
                         new object[] { visc.CameraID, visc.LightControlDeviceName, visc.SlaveExposureValue, visc.SupportAlgorithm[0].Name, visc.SupportAlgorithm[0].VersionCode });
            Assert.NotSame(vis.SupportAlgorithm[0], visc.SupportAlgorithm[0]);

            var loc = new LocationTaskFlowModuleProfile { ProcessImageToolName = "/tools/find.vpp" };
            loc.CameraReferenceRobot.Add(new Zenteto.CommonModelLibrary.Model.Vision.CameraReferenceRobotPointProfile());
            var locc = (LocationTaskFlowModuleProfile)loc.Clone();
            Assert.Equal("find.vpp", locc.ProcessImageToolName);
            Assert.NotSame(loc.CameraReferenceRobot[0], Assert.Single(locc.CameraReferenceRobot));
            Assert.NotSame(loc.CameraDistortionCalibration, locc.CameraDistortionCalibration);
        }

        [Fact]
        public void CustomValuesAreKeptByKey()
        {
            var p = new TaskFlowModuleProfile();
            p.AddCustomProperty("a", "7");
            p.AddCustomProperty("a", "8");
            p.AddCustomProperty("b", "x");
            Assert.Equal(2, p.CustomValues.Count);
            Assert.Equal(8, p.GetCustomPropertyInteger("a", 0));
            Assert.Equal(-1, p.GetCustomPropertyInteger("b", -1));
            Assert.Equal(-1, p.GetCustomPropertyInteger("A", -1));
            Assert.Equal("x", p.GetCustomPropertyValue("b"));
            Assert.Equal(string.Empty, p.GetCustomPropertyValue("c"));
            var seen = new List<string>();
            p.EnumCustomProperty((k, v) => seen.Add(k + "=" + v));
            Assert.Equal(new[] { "a=8", "b=x" }, seen);
            Assert.Equal("a", p.RemoveCustomProperty("a").Key);
            Assert.Null(p.RemoveCustomProperty("a"));
            Assert.Single(p.CustomValues);

            p.CustomValues = null;
            Assert.Equal(string.Empty, p.GetCustomPropertyValue("a"));
            p.CheckAndInitialize(null);
            Assert.NotNull(p.CustomValues);
        }

        [Fact]
        public void RenamedDeviceIsFollowedThroughTheTree()
        {
            var a = new CylinderTaskFlowModuleProfile { Name = "a", DeviceName = "PLC1" };
            var b = new TaskFlowModuleProfile { Name = "b", DeviceName = "XPLC1" };
            var lt = new LogicTraceTaskFlowModuleProfile { Name = "lt", DeviceName = "plc1", AttachDeviceName = "XPLC1,PLC1,PLC1X,PLC1" };
            var tail = new LogicTraceTaskFlowModuleProfile { Name = "tail", AttachDeviceName = "PLC1," };
            a.Childs.Add(lt);
            var ctl = new TaskFlowControllerProfile("ctl");
            ctl.TaskModules.AddRange(new TaskFlowModuleProfile[] { a, b, tail });

            ctl.CheckAndChangeDeviceName("PLC1", "PLC2");
            Assert.Equal("PLC2", a.DeviceName);
            Assert.Equal("XPLC1", b.DeviceName);
            Assert.Equal("PLC2", lt.DeviceName);
            Assert.Equal("XPLC1,PLC2,PLC1X,PLC2", lt.AttachDeviceName);
            Assert.Equal("PLC2,", tail.AttachDeviceName);

            Assert.Equal("ctl", ctl.ChangeCopyObjectName());
            Assert.Equal(new[] { "ctl_Copy", "a_Copy", "b_Copy", "tail_Copy" },
                         new[] { ctl.Name, a.Name, b.Name, tail.Name });
            Assert.Equal("lt", lt.Name);
        }

        [Fact]
        public void MultiExposureCountStaysWithinSevenExposures()
        {
            var p = new RunVisionAlgorithmMultiExposureTaskFlowModuleProfile { MaxExposureCount = 3 };
            p.MaxExposureCount = 9;
            Assert.Equal(7, p.MaxExposureCount);
            p.MaxExposureCount = -1;
            Assert.Equal(7, p.MaxExposureCount);
        }

        [Fact]
        public void CallersProfileKindGeneratesItsModule()
        {
            var p = new TfProfile { Name = "own" };
            var m = Assert.IsType<TfModule>(p.GenerateTaskFlowModule());
            Assert.Same(p, m.Profile);
        }
    }
}
