using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Position;
using Zenteto.CommonModelLibrary.Model.Vision;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class ModelVisionTests
    {
        private sealed class Buffer : ICloneable
        {
            public object Clone() { return new Buffer(); }
        }

        #region results
        [Fact]
        public void ResultInfoReportsTheFirstFailure()
        {
            var info = new VisionAlgorithmResultInfo();
            info.AddOperateResult(ProcessResultCode.Pass, "ok").AddOperateResult(ProcessResultCode.NG1, "bad");
            Assert.Equal(ProcessResultCode.NG1, info.ResultCode);
            Assert.Equal("bad", info.ResultRemark);
            Assert.Equal("Pass:ok,NG1:bad", info.ResultDetail);

            info.AddOperateResult(VisionAlgorithmOperateResult.CreateFailedResult(ProcessResultCode.NG5, "later"));
            Assert.Equal(ProcessResultCode.NG1, info.ResultCode);
            Assert.Equal("ok,later", info.FirstOperateResult.ResultRemark + "," + info.LastOperateResult.ResultRemark);
        }

        [Fact]
        public void ResultInfoWithoutFailuresPassesOrIsUnknown()
        {
            var info = new VisionAlgorithmResultInfo();
            Assert.Equal(ProcessResultCode.Unkown, info.ResultCode);
            Assert.Equal(string.Empty, info.ResultRemark + info.ResultDetail);

            info.AddRangeOperateResult(new List<VisionAlgorithmOperateResult>
            {
                VisionAlgorithmOperateResult.CreateSuccessResult(),
                new VisionAlgorithmOperateResult(ProcessResultCode.Pass, "found")
            });
            Assert.Equal(ProcessResultCode.Pass, info.ResultCode);
            Assert.Equal("found", info.ResultRemark);
            Assert.Equal("Pass,Pass:found", info.ResultDetail);
            Assert.Throws<InvalidOperationException>(() => info.AddOperateResult(ProcessResultCode.Unkown, "x"));
        }

        [Fact]
        public void ResultInfoFindsRemovesAndClones()
        {
            var info = new VisionAlgorithmResultInfo { AlgorithmName = "edge", ExposureIndex = 2, Caller = "Cam1" };
            info.AddOperateResult(ProcessResultCode.NG1, "a").AddOperateResult(ProcessResultCode.Pass, "b")
                .AddOperateResult(ProcessResultCode.NG1, "c").AddOperateResult(ProcessResultCode.NG2, "d");

            Assert.Equal("a", info.FindOperateResult(r => r.ResultCode == ProcessResultCode.NG1).ResultRemark);
            Assert.Equal("c", info.FindOperateResultByDesc(r => r.ResultCode == ProcessResultCode.NG1).ResultRemark);
            Assert.Equal("b", info.ForEachOperateResult(r => r.IsSuccess).ResultRemark);
            Assert.Null(info.FindOperateResult(r => r.ResultCode == ProcessResultCode.NG9));

            var clone = (VisionAlgorithmResultInfo)info.Clone();
            Assert.Equal("edge,2,Cam1", string.Join(",", clone.AlgorithmName, clone.ExposureIndex, clone.Caller));
            Assert.Equal(info.ResultDetail, clone.ResultDetail);
            Assert.NotSame(info.ResultList[0], clone.ResultList[0]);

            info.RemoveOperateResult(r => r.ResultCode == ProcessResultCode.NG1);
            Assert.Equal("Pass:b,NG2:d", info.ResultDetail);
            Assert.Equal(ProcessResultCode.NG2, info.ResultCode);
            info.ResetOperateResult();
            Assert.Equal(ProcessResultCode.Unkown, info.ResultCode);
            Assert.Equal(4, clone.ResultList.Length);
        }

        [Fact]
        public void OperateResultStringsAndCopies()
        {
            var fail = VisionAlgorithmOperateResult.CreateFailedResult(ProcessResultCode.NG2, "scratch");
            Assert.Equal("NG2:scratch", fail.ToString());
            Assert.False(fail.IsSuccess || fail.IsUnkown);
            Assert.Equal("Pass", VisionAlgorithmOperateResult.CreateSuccessResult().ToString());
            Assert.True(new VisionAlgorithmOperateResult(ProcessResultCode.Unkown, null).IsUnkown);

            var copy = (VisionAlgorithmOperateResult)fail.Clone();
            Assert.False(copy.Equals(fail));
            Assert.Equal("NG2:scratch", copy.ToString());
        }

        [Fact]
        public void ResultWithImageClonesAndDisposesItsImage()
        {
            var img = new Bitmap(3, 2);
            var r = new VisionAlgorithmOperateResultWithImage(VisionAlgorithmOperateResult.CreateFailedResult(ProcessResultCode.NG1, "x"), img);
            Assert.Equal("NG1:x", r.ToString());

            var c = (VisionAlgorithmOperateResultWithImage)r.Clone();
            Assert.NotSame(img, c.Image);
            Assert.Equal(new Size(3, 2), c.Image.Size);

            var shared = new VisionAlgorithmOperateResultWithImage();
            shared.CopyFrom(r, false);
            Assert.Same(img, shared.Image);

            var info = new VisionAlgorithmResultInfo();
            info.AddOperateResult(r);
            info.DisposeDeep();
            Assert.Null(r.Image);
            Assert.Throws<ArgumentException>(() => img.Width);
            Assert.Equal(3, c.Image.Width);
            c.DisposeDeep();
            Assert.Null(c.Image);
        }
        #endregion

        #region trace
        [Fact]
        public void TraceExposureTakesOneToSeven()
        {
            var t = new VisionImageProcessTraceInfo { RunParameter = EnumVisionModuleRunParameter.ParallelMode };
            t.ExposureIndex = 7;
            Assert.Equal(7, t.ExposureIndex);
            Assert.Equal((EnumVisionModuleRunParameter)0x140, t.RunParameter);
            t.ExposureIndex = 1;
            Assert.Equal((EnumVisionModuleRunParameter)0x101, t.RunParameter);
            t.ExposureIndex = 8;
            Assert.Equal(0, t.ExposureIndex);
            Assert.Equal(EnumVisionModuleRunParameter.ParallelMode, t.RunParameter);

            t.RunParameter = (EnumVisionModuleRunParameter)0x0C;
            Assert.Equal(3, t.ExposureIndex);
        }

        [Fact]
        public void TraceStoreFilePathNamesTheShot()
        {
            var t = new VisionImageProcessTraceInfo { PSN = "SN01", Caller = "Cam1", Slot = 2, ExposureIndex = 2, ResultCode = ProcessResultCode.NG3 };
            var path = t.FormatStoreFilePath("png", "/data", null);
            Assert.Equal("/data/Cam1", Path.GetDirectoryName(path));
            Assert.Matches(new Regex(@"^SN01-Cam1-Slot2-Shot2-NG3-\d{14}\.png$"), Path.GetFileName(path));

            t.PSN = string.Empty;
            t.VSN = 0xABC;
            path = t.FormatStoreFilePath(".jpg", "/data", "day1");
            Assert.Equal("/data/Cam1/day1", Path.GetDirectoryName(path));
            Assert.Matches(new Regex(@"^00000ABC-Cam1-Slot2-Shot2-NG3-\d{14}\.jpg$"), Path.GetFileName(path));

            t.VSN = 0;
            Assert.Matches(new Regex(@"^\d{14}-Cam1-Slot2-Shot2-NG3\.bmp$"), Path.GetFileName(t.FormatStoreFilePath(null, "/data", null)));
        }

        [Fact]
        public void TraceParametersRoundTripThroughADictionary()
        {
            var t = new VisionImageProcessTraceInfo
            {
                Caller = "Cam2", ProjectCode = "P1", PSN = "SN9", FSN = "F9", Slot = 3, VSN = 77, TriggerIndex = 4,
                RunParameter = EnumVisionModuleRunParameter.GenerateOutputImage, CaptureUtcTimeTicks = 11,
                CaptureDurationTime = 12, StartRunUtcTimeTicks = 13, RunDurationTime = 14
            };
            t.ExposureIndex = 6;
            var dict = new Dictionary<string, object> { { "Slot", 1 } };
            t.FillParameterToDictionary(ref dict);
            Assert.Equal(6, dict["Exposure"]);
            Assert.Equal(3, dict["Slot"]);
            Assert.Equal(0x820UL, dict["RunParameter"]);

            var back = new VisionImageProcessTraceInfo();
            back.ParseParameterFromDictionary(dict);
            Assert.Equal("Cam2|P1|SN9|F9|3|77|4|6|11|12|13|14", string.Join("|", back.Caller, back.ProjectCode, back.PSN, back.FSN,
                back.Slot, back.VSN, back.TriggerIndex, back.ExposureIndex, back.CaptureUtcTimeTicks, back.CaptureDurationTime,
                back.StartRunUtcTimeTicks, back.RunDurationTime));
            Assert.Equal(t.RunParameter, back.RunParameter);

            var empty = new Dictionary<string, object>();
            new VisionImageProcessTraceInfo().FillParameterToDictionary(ref empty);
            Assert.False(empty.ContainsKey("Exposure"));
            Assert.False(empty.ContainsKey("PSN"));
            Assert.True(empty.ContainsKey("TriggerIndex"));
        }

        [Fact]
        public void RequestTraceSumsUpItsAlgorithms()
        {
            var edge = new VisionAlgorithmResultInfo { AlgorithmName = "edge" };
            edge.AddOperateResult(ProcessResultCode.Pass, "ok");
            var blob = new VisionAlgorithmResultInfo { AlgorithmName = "blob" };
            blob.AddOperateResult(ProcessResultCode.NG4, "stain");

            var req = new RequestRunVisionImageProcessTraceInfo { ResultCode = ProcessResultCode.Pass, ResultRemark = "own", InputObject = new Buffer() };
            Assert.Equal(ProcessResultCode.Pass, req.ResultCode);
            Assert.Equal("own", req.ResultRemark);

            req.ProcessResultDetail.Add(edge);
            req.ProcessResultDetail.Add(blob);
            req.ProcessResultDetail.Add(new VisionAlgorithmResultInfo { AlgorithmName = "none" });
            Assert.Equal(ProcessResultCode.NG4, req.ResultCode);
            Assert.Equal("stain", req.ResultRemark);
            Assert.Equal("[edge:Pass,Pass:ok], [blob:NG4,NG4:stain], [none:Unkown], ", req.ResultDetail);

            var c = (RequestRunVisionImageProcessTraceInfo)req.Clone();
            Assert.Equal(3, c.ProcessResultDetail.Count);
            Assert.NotSame(req.ProcessResultDetail, c.ProcessResultDetail);
            Assert.IsType<Buffer>(c.InputObject);
            Assert.NotSame(req.InputObject, c.InputObject);

            req.Dispose();
            Assert.Empty(req.ProcessResultDetail);
            Assert.Null(req.InputObject);
            Assert.Equal(ProcessResultCode.Unkown, blob.ResultCode);
        }
        #endregion

        #region performance
        [Fact]
        public void AlgorithmPerformanceKeepsTheLastHundredRuns()
        {
            var perf = new AlgorithmPerformanceInfo { AlgorithmName = "edge" };
            perf.AddRunResult(ProcessResultCode.Pass, 10);
            perf.AddRunResult(ProcessResultCode.NG1, 30);
            Assert.Equal(0.5, perf.Yield);
            Assert.Equal("20,30,10,30", string.Join(",", perf.AverageRunTime, perf.MaxRunTime, perf.MinRunTime, perf.LastRunTime));

            for (int i = 1; i <= 100; i++)
            {
                perf.AddRunResult(ProcessResultCode.Pass, 100 + i);
            }
            Assert.Equal("102,1,101,200,150", string.Join(",", perf.TotalRunCount, perf.TotalRunFailCount, perf.MinRunTime, perf.MaxRunTime, perf.AverageRunTime));

            var c = (AlgorithmPerformanceInfo)perf.Clone();
            perf.AddRunResult(ProcessResultCode.Pass, 1);
            Assert.Equal(200, c.LastRunTime);
            Assert.Equal("edge", c.AlgorithmName);
        }

        [Fact]
        public void CameraPerformanceCountsCaptures()
        {
            var cam = new CameraPerformanceInfo();
            Assert.Equal(0, cam.Yield);
            Assert.Equal(0, cam.AverageCaptureTime);
            cam.AddCaptureResult(ProcessResultCode.Pass, 40);
            cam.AddCaptureResult(ProcessResultCode.Pass, 60);
            cam.AddCaptureResult(ProcessResultCode.MethodInvokeFail, 5);
            cam.AddCaptureResult(ProcessResultCode.Pass, 55);
            Assert.Equal(0.75, cam.Yield);
            Assert.Equal("40,5,60,55", string.Join(",", cam.AverageCaptureTime, cam.MinCaptureTime, cam.MaxCaptureTime, cam.LastCaptureTime));
        }
        #endregion

        #region calibration
        [Fact]
        public void NPointCalibrationCloneKeepsEverything()
        {
            var src = new CameraNPointCalibrationProfile { RotationInterval = 30, ProcessImageToolName = "/cal/tool.vpp", NPointCalibrationResultToolName = @"n9.vpp" };
            src.CalibrationPoints.Add(new PointXY(1, 2));
            src.MoveInterval = new PointXY(7, 8);
            src.RotationCenterPoint = new PointXY(3, 4);

            var c = (CameraNPointCalibrationProfile)src.Clone();
            Assert.Equal("30,tool.vpp,n9.vpp,7,8,3,4", string.Join(",", c.RotationInterval, c.ProcessImageToolName,
                c.NPointCalibrationResultToolName, c.MoveInterval, c.RotationCenterPoint));
            Assert.Equal("1,2", Assert.Single(c.CalibrationPoints).ToString());
            Assert.NotSame(src.CalibrationPoints[0], c.CalibrationPoints[0]);
            Assert.NotSame(src.MoveInterval, c.MoveInterval);

            var shallow = new CameraNPointCalibrationProfile();
            shallow.CopyFrom(src, false);
            Assert.Same(src.CalibrationPoints[0], shallow.CalibrationPoints[0]);
            Assert.NotSame(src.MoveInterval, shallow.MoveInterval);
            Assert.Equal("7,8", shallow.MoveInterval.ToString());
        }

        [Fact]
        public void DistortionAndReferenceProfilesCloneEverything()
        {
            var d = new CameraDistortionCalibrationProfile { CheckerboardCalibrationResultToolName = "/a/board.vpp", ProcessImageToolName = "proc.vpp" };
            var dc = (CameraDistortionCalibrationProfile)d.Clone();
            Assert.Equal("board.vpp", dc.CheckerboardCalibrationResultToolName);
            Assert.Equal("proc.vpp", dc.ProcessImageToolName);

            var r = new CameraReferenceRobotPointProfile { Name = "ref1" };
            r.RobotPoint = new PointXYZR(1, 2, 3, 4);
            r.ImagePoint.X = 5;
            r.OffsetPoint.R = 0.5;
            var rc = (CameraReferenceRobotPointProfile)r.Clone();
            Assert.Equal("ref1|1,2,3,4|5,0,0,0|0,0,0,0.5", string.Join("|", rc.Name, rc.RobotPoint, rc.ImagePoint, rc.OffsetPoint));
            Assert.NotSame(r.RobotPoint, rc.RobotPoint);

            var shallow = new CameraReferenceRobotPointProfile();
            var own = shallow.RobotPoint;
            shallow.CopyFrom(r, false);
            Assert.Same(own, shallow.RobotPoint);
            Assert.Equal("1,2,3,4", shallow.RobotPoint.ToString());
            shallow.CopyFrom(new CameraDistortionCalibrationProfile(), true);
            Assert.Equal("ref1", shallow.Name);
        }
        #endregion
    }
}
