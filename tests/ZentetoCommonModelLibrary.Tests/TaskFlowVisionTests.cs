using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Xunit;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Communication.Transfer;
using Zenteto.CommonModelLibrary.Machine.LogicTrace;
using Zenteto.CommonModelLibrary.Machine.Vision;
using Zenteto.CommonModelLibrary.Machine.Vision.Profile;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Vision;

namespace Zenteto.CommonModelLibrary.Tests
{
    /// <summary>A caller's vision algorithm.</summary>
    public class TfAlgo : AbstractVisionAlgorithmModuleBase
    {
        public Func<VisionAlgorithmOperateResult> Body = VisionAlgorithmOperateResult.CreateSuccessResult;
        public int Inits;
        public TfAlgo(VisionAlgorithmModuleProfile profile) : base(profile) { }
        protected override OperateResult OnInitialized(Action<object, string> prompt_action) { Inits++; return base.OnInitialized(prompt_action); }
        protected override VisionAlgorithmOperateResult doRun(string sender, object input_image, Dictionary<string, object> value) { return Body(); }
        public override IConnection GetConnection(string name) { return null; }
        public override IConnection GetConnection(EnumCommunicationDevice device_type) { return null; }
        public override IMachineDeviceTrace GetMachineDeviceTrace(string name) { return null; }
        public override IMachineDeviceTrace GetMachineDeviceTrace(EnumCommunicationDevice device_type) { return null; }
    }

    /// <summary>A caller's algorithm profile kind.</summary>
    [Serializable]
    public class TfAlgoProfile : VisionAlgorithmModuleProfile
    {
    }

    public class TaskFlowVisionTests
    {
        private static TfAlgo Algo(EnumVisionModuleRunParameter run = EnumVisionModuleRunParameter.None, bool multi = true)
        {
            return new TfAlgo(new VisionAlgorithmModuleProfile("a1") { VersionCode = "1.2", RunParameter = run, AllowMultiThreadRun = multi });
        }

        private static Dictionary<string, object> Args(string key, object value)
        {
            return new Dictionary<string, object> { { key, value } };
        }

        [Fact]
        public void RunGivesTheResultAndCounts()
        {
            var a = Algo();
            var image = new object();
            var r = a.Run("t", image, Args("Exposure", 2));
            Assert.Equal(ProcessResultCode.Pass, r.ResultCode);
            Assert.Equal(2, r.ExposureIndex);
            Assert.Equal("t", r.Caller);
            Assert.Equal("a1", r.AlgorithmName);
            Assert.Equal("1.2", r.AlgorithmVersion);
            Assert.Same(image, r.InputImage);
            Assert.Same(r, a.LastRunResult);
            Assert.Equal(1, a.TotalRunCount);
            Assert.Equal(0, a.TotalRunFailCount);
            Assert.False(a.IsRunning);

            a.Body = () => VisionAlgorithmOperateResult.CreateFailedResult(ProcessResultCode.NG1, "dirty");
            r = a.Run("t", null, null);
            Assert.Equal(ProcessResultCode.NG1, r.ResultCode);
            Assert.Equal("dirty", r.ResultRemark);
            Assert.Equal(0, r.ExposureIndex);

            a.Body = () => { throw new InvalidOperationException("boom"); };
            r = a.Run("t", null, null);
            Assert.Equal(ProcessResultCode.MethodInvokeFail, r.ResultCode);
            Assert.Contains("boom", r.ResultRemark);
            Assert.Equal(3, a.TotalRunCount);
            Assert.Equal(2, a.TotalRunFailCount);
            Assert.True(a.WaitingForIdle(0));
        }

        [Fact]
        public void RunTimesAreKeptForTheLast200Runs()
        {
            var a = Algo();
            Assert.Equal(0, a.RunElapsedTimeMax);
            Assert.Equal(0, a.RunElapsedTimeLast);

            a.Body = () => { Thread.Sleep(120); return VisionAlgorithmOperateResult.CreateSuccessResult(); };
            a.Run("t", null, null);
            a.Body = () => { Thread.Sleep(30); return VisionAlgorithmOperateResult.CreateSuccessResult(); };
            var r = a.Run("t", null, null);
            Assert.Equal(r.RunDurationMilliseconds, a.RunElapsedTimeLast);
            Assert.True(a.RunElapsedTimeMax >= 120);
            Assert.True(a.RunElapsedTimeMin >= 30 && a.RunElapsedTimeMin < a.RunElapsedTimeMax);
            Assert.Equal((a.RunElapsedTimeMax + a.RunElapsedTimeMin) / 2.0, a.RunElapsedTimeAverage, 0);

            a.Body = () => { Thread.Sleep(2); return VisionAlgorithmOperateResult.CreateSuccessResult(); };
            for (int i = 0; i < 198; i++) a.Run("t", null, null);
            Assert.True(a.RunElapsedTimeMax >= 120);
            a.Run("t", null, null);
            Assert.True(a.RunElapsedTimeMax < 120);
            Assert.Equal(201, a.TotalRunCount);
        }

        [Fact]
        public void RunsAreSerialUnlessTheAlgorithmAllowsParallel()
        {
            Func<TfAlgo, int> peak = a =>
            {
                int inside = 0, max = 0;
                a.Body = () =>
                {
                    int n = Interlocked.Increment(ref inside);
                    lock (a) max = Math.Max(max, n);
                    Thread.Sleep(300);
                    Interlocked.Decrement(ref inside);
                    return VisionAlgorithmOperateResult.CreateSuccessResult();
                };
                var t1 = new Thread(() => a.Run("1", null, null));
                var t2 = new Thread(() => a.Run("2", null, null));
                t1.Start(); t2.Start();
                Assert.True(SpinWait.SpinUntil(() => a.IsRunning, 2000));
                Assert.False(a.WaitingForIdle(10));
                t1.Join(); t2.Join();
                Assert.True(a.WaitingForIdle(0));
                return max;
            };
            Assert.Equal(1, peak(Algo(multi: false)));
            Assert.Equal(2, peak(Algo(multi: true)));
            Assert.Equal(2, peak(Algo(EnumVisionModuleRunParameter.ParallelMode, false)));
        }

        [Fact]
        public void InitializeReInitializeAndDispose()
        {
            var a = Algo();
            var prompts = new List<string>();
            Assert.True(a.Initialize((s, text) => prompts.Add(text)).IsSuccess);
            Assert.Equal(1, a.Inits);
            Assert.Single(prompts);
            Assert.Contains("a1", prompts[0]);
            Assert.True(a.ReInitialize().IsSuccess);
            Assert.Equal(2, a.Inits);

            a.Run("t", null, null);
            a.Dispose();
            Assert.True(a.IsDisposed);
            Assert.Null(a.LastRunResult);
            Assert.False(a.WaitingForIdle(0));
        }

        [Fact]
        public void RunParametersComeFromTheArgumentsOrTheProfile()
        {
            var a = Algo();
            Assert.Equal(3, a.GetExposureIndex(Args("Exposure", "3")));
            Assert.Equal(0, a.GetExposureIndex(Args("Exposure", "x")));
            Assert.Equal(0, a.GetExposureIndex(null));
            Assert.Equal(4, a.GetTriggerIndex(Args("TriggerIndex", 4L)));
            Assert.Equal(0, a.GetTriggerIndex(Args("Trigger", 4)));

            Assert.True(a.CheckParallelModeRunAlgorithm(Args("ParallelMode", true)));
            Assert.True(a.CheckParallelModeRunAlgorithm(Args("RunParameter", 0x100UL)));
            Assert.False(a.CheckParallelModeRunAlgorithm(Args("RunParameter", 0x200UL)));
            Assert.False(a.CheckParallelModeRunAlgorithm(null));

            Assert.True(a.CheckSimplingMode(Args("SimplingMode", "true")));
            Assert.False(a.CheckSimplingMode());
            Assert.True(a.CheckSupportImageInputFromLastOutput(Args("RunParameter", 0x400UL)));
            Assert.False(a.CheckSupportImageInputFromLastOutput(Args("ImageInputFromLastOutput", false)));
            Assert.True(a.CheckSupportGenerateResultImage(Args("RunParameter", 0x1000UL)));
            Assert.True(a.CheckSupportGenerateResultImage(Args("GenerateOutputImageAndReplaceInputImage", true)));
            Assert.False(a.CheckSupportGenerateResultImage());
            Assert.True(a.CheckSupportGenerateResultImageAndReplaceInputImage(Args("RunParameter", 0x1800UL)));
            Assert.False(a.CheckSupportGenerateResultImageAndReplaceInputImage(Args("RunParameter", 0x800UL)));

            Assert.Equal(EnumVisionModuleRunParameter.SimplingMode, a.GetCustomVisionModuleRunParameter(Args("RunParameter", EnumVisionModuleRunParameter.SimplingMode)));
            Assert.Equal(EnumVisionModuleRunParameter.None, a.GetCustomVisionModuleRunParameter(Args("RunParameter", "SimplingMode")));

            var p = Algo(EnumVisionModuleRunParameter.SimplingMode | EnumVisionModuleRunParameter.ImageInputFromLastOutput
                         | EnumVisionModuleRunParameter.GenerateOutputImageAndReplaceInputImage);
            Assert.True(p.CheckSimplingMode());
            Assert.False(p.CheckSimplingMode(Args("SimplingMode", false)));
            Assert.True(p.CheckSupportImageInputFromLastOutput());
            Assert.True(p.CheckSupportGenerateResultImage());
            Assert.True(p.CheckSupportGenerateResultImageAndReplaceInputImage());
            Assert.False(p.CheckParallelModeRunAlgorithm(null));
        }

        [Fact]
        public void ExposureBitsSelectTheExposuresAnAlgorithmRunsFor()
        {
            Assert.Equal((EnumVisionModuleRunParameter)0x7F, AbstractVisionAlgorithmModuleBase.MaxSupportExposureValue());
            var a = Algo((EnumVisionModuleRunParameter)0x05 | EnumVisionModuleRunParameter.ParallelMode);
            Assert.True(a.CheckSupportRunByExposure(1));
            Assert.False(a.CheckSupportRunByExposure(2));
            Assert.True(a.CheckSupportRunByExposure(3));
            Assert.False(a.CheckSupportRunByExposure(7));
            Assert.True(a.CheckSupportRunByExposure(8));
            Assert.True(a.CheckSupportRunByExposure(0));
            Assert.False(a.CheckSupportRunByExposure(Args("Exposure", 2)));
            Assert.True(a.CheckSupportRunByExposure(Args("Exposure", 3)));
            Assert.True(a.CheckSupportRunByExposure((Dictionary<string, object>)null));

            var any = Algo(EnumVisionModuleRunParameter.ParallelMode);
            Assert.True(any.CheckSupportRunByExposure(2));
            Assert.True(any.CheckSupportRunByExposure(Args("Exposure", 6)));
        }

        [Fact]
        public void LockRunIsExclusive()
        {
            var a = Algo();
            Assert.Equal(5, a.LockRun(() => 5));
            Assert.Equal(5, a.LockRun(x => x + 1, 4));
            int got = 0;
            a.LockRun<int>(x => got = x, 3);
            Assert.Equal(3, got);
            Assert.Throws<InvalidOperationException>(() => a.LockRun(() => { throw new InvalidOperationException(); }));
            Assert.Throws<ArgumentNullException>(() => a.LockRun((Action)null));

            var hold = new ManualResetEventSlim();
            var entered = new ManualResetEventSlim();
            var second = new ManualResetEventSlim();
            var t1 = new Thread(() => a.LockRun(() => { entered.Set(); hold.Wait(2000); }));
            t1.Start();
            Assert.True(entered.Wait(2000));
            var t2 = new Thread(() => a.LockRun(() => second.Set()));
            t2.Start();
            Assert.False(second.Wait(100));
            hold.Set();
            Assert.True(second.Wait(2000));
            t1.Join(); t2.Join();
        }

        [Fact]
        public void ProfileGeneratesTheCallersAlgorithm()
        {
            var p = new VisionAlgorithmModuleProfile("g") { CustomModuleTypeName = typeof(TfAlgo).AssemblyQualifiedName };
            p.SetCustomValue("x", "3");
            var a = p.GenerateInstance();
            Assert.IsType<TfAlgo>(a);
            Assert.Same(p, a.Profile);
            Assert.Equal("g", a.Name);
            Assert.Equal(3, a.GetProfileCustomInteger("x", 0));
            Assert.Equal("3", a.GetProfileCustomValue("x"));

            Assert.Null(new VisionAlgorithmModuleProfile("d").GenerateInstance());
            Assert.Null(new CommonAiVisionAlgorithmModuleProfile("ai").GenerateInstance());
            Assert.Null(new VisionAlgorithmModuleProfile("n") { CustomModuleTypeName = "No.Such,NoSuch" }.GenerateInstance());
            Assert.Null(p.GenerateInstance(typeof(TfModule)));
            Assert.IsType<TfAlgo>(p.GenerateInstance(typeof(TfAlgo).Assembly.GetName().Name, typeof(TfAlgo).FullName));
            Assert.Throws<ArgumentNullException>(() => p.GenerateInstance((Type)null));
        }

        [Fact]
        public void ProfileCustomValues()
        {
            var p = new VisionAlgorithmModuleProfile("cv");
            p.SetCustomValue("x", "3");
            p.SetCustomValue("x", "4");
            p.SetCustomValue("y", "text");
            Assert.Equal(2, p.CustomValues.Count);
            Assert.Equal(4, p.GetCustomInteger("x", 0));
            Assert.Equal(9, p.GetCustomInteger("y", 9));
            Assert.Equal(9, p.GetCustomInteger("X", 9));
            Assert.Equal(string.Empty, p.GetCustomValue("z"));
            var seen = new List<string>();
            p.ForeachCustomValues((k, v) => seen.Add(k + "=" + v));
            Assert.Equal(new[] { "x=4", "y=text" }, seen);
            Assert.Equal("y", p.ForeachCustomValues(kv => kv.Value == "text").Key);
            Assert.Null(p.ForeachCustomValues(kv => false));
            Assert.Equal("x", p.RemoveCustomValue("x").Key);
            Assert.Null(p.RemoveCustomValue("x"));
            Assert.Equal("text", p.GetCustomValue("y"));
        }

        [Fact]
        public void ProfileKindsCloneTheirFields()
        {
            var b = new VisionAlgorithmModuleProfile("b")
            {
                CustomModuleTypeName = "T,A", VersionCode = "2", RunParameter = EnumVisionModuleRunParameter.SimplingMode,
                Priority = 3, NgResultCode = ProcessResultCode.NG2, NgResultRemark = "r", AllowMultiThreadRun = false,
            };
            b.SetCustomValue("k", "v");
            var bc = (VisionAlgorithmModuleProfile)b.Clone();
            Assert.NotSame(b, bc);
            Assert.Equal("b", bc.Name);
            Assert.Equal("T,A", bc.CustomModuleTypeName);
            Assert.Equal("2", bc.VersionCode);
            Assert.Equal(EnumVisionModuleRunParameter.SimplingMode, bc.RunParameter);
            Assert.Equal(3, bc.Priority);
            Assert.Equal(ProcessResultCode.NG2, bc.NgResultCode);
            Assert.Equal("r", bc.NgResultRemark);
            Assert.False(bc.AllowMultiThreadRun);
            Assert.NotSame(b.CustomValues[0], bc.CustomValues[0]);
            bc.SetCustomValue("k", "w");
            Assert.Equal("v", b.GetCustomValue("k"));

            var ai = (CommonAiVisionAlgorithmModuleProfile)new CommonAiVisionAlgorithmModuleProfile("ai")
            { ModuleFileName = "m.dll", ModelFolderPath = "/m", Timeout = 500, VersionCode = "9" }.Clone();
            Assert.Equal(new object[] { "ai", "m.dll", "/m", 500, "9", EnumVisionAlgorithmType.AiDetect },
                         new object[] { ai.Name, ai.ModuleFileName, ai.ModelFolderPath, ai.Timeout, ai.VersionCode, ai.VisionAlgorithmType });

            var mi = (MergeImagesVisionAlgorithmModuleProfile)new MergeImagesVisionAlgorithmModuleProfile
            { RowCount = 3, ColumnCount = 4, HorizontalPriority = false, BackgroundColor = Color.White }.Clone();
            Assert.Equal(new object[] { 3, 4, false, Color.White.ToArgb() },
                         new object[] { mi.RowCount, mi.ColumnCount, mi.HorizontalPriority, mi.BackgroundColor.ToArgb() });

            var rc = (RemoteClientVisionAlgorithmModuleProfile)new RemoteClientVisionAlgorithmModuleProfile("rc")
            { BalanceMode = EnumBalanceMode.Source, RemoteVisionTaskName = "task", RemoteServerDeviceName = "S1,S2" }.Clone();
            Assert.Equal(new object[] { EnumBalanceMode.Source, "task", "S1,S2" },
                         new object[] { rc.BalanceMode, rc.RemoteVisionTaskName, rc.RemoteServerDeviceName });

            var box = new VisionAlgorithmModuleContainerProfile("box");
            box.Childs = new List<VisionAlgorithmModuleProfile> { b, ai };
            var boxc = (VisionAlgorithmModuleContainerProfile)box.Clone();
            Assert.Equal(2, boxc.Childs.Count);
            Assert.NotSame(b, boxc.Childs[0]);
            Assert.Equal("b", boxc.Childs[0].Name);
            Assert.IsType<CommonAiVisionAlgorithmModuleProfile>(boxc.Childs[1]);
        }
    }
}
