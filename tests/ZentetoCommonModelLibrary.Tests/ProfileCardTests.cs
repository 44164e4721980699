using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zenteto.CommonModelLibrary.Communication.Profile.MotionCard;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Motion;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class ProfileCardTests
    {
        private static IoCardProfile TwoModuleCard()
        {
            var card = new IoCardProfile("io");
            card.InsertIoModule("A", 16, false, 8, false);
            card.InsertIoModule("B", 4, true, 4, true);
            return card;
        }

        [Fact]
        public void GlobalIoIndexMapsToItsModule()
        {
            var card = TwoModuleCard();
            int inputs, outputs;
            card.GetTotalIoCount(out inputs, out outputs);
            Assert.Equal(20, inputs);
            Assert.Equal(12, outputs);
            Assert.Equal("A", card.CardVersion);
            Assert.Equal(20, card.InputPorts.Count);

            var b = card.GetExtendModule(1);
            Assert.Same(b.InputPorts[1], card.GetIoProperty(17, true));
            Assert.Same(b.OutputPorts[1], card.GetIoProperty(9, false));
            Assert.Same(card.GetExtendModule(0).InputPorts[15], card.GetIoProperty(15, true));
            Assert.Null(card.GetIoProperty(20, true));
            Assert.Null(card.GetIoProperty(-1, true));
        }

        [Fact]
        public void PortDetailsAndSearchesCarryGlobalIndexes()
        {
            var card = TwoModuleCard();
            var ins = new List<IoBitProfile>();
            var outs = new List<IoBitProfile>();
            card.GetIoCardPortsDetail(ref ins, ref outs);
            Assert.Equal(Enumerable.Range(0, 20), ins.Select(m => m.Index));
            Assert.Equal(Enumerable.Range(0, 12), outs.Select(m => m.Index));
            Assert.Equal(1, card.GetExtendModule(1).InputPorts[1].Index);

            var low = new List<IoBitProfile>();
            card.FindIoProperty(true, ref low, m => m.LowValid);
            Assert.Equal(new[] { 16, 17, 18, 19 }, low.Select(m => m.Index));
            var lowOut = new List<IoBitProfile>();
            card.FindIoProperty(false, ref lowOut, m => m.LowValid);
            Assert.Equal(new[] { 8, 9, 10, 11 }, lowOut.Select(m => m.Index));
        }

        [Fact]
        public void ModulesInsertAndRemoveByIndex()
        {
            var card = TwoModuleCard();
            card.InsertIoModule("C", 2, false, 0, false, 0);
            card.InsertIoModule("D", 0, false, 2, false, 2);
            card.InsertIoModule("E", 1, false, 1, false, 99);
            Assert.Equal("C,A,D,B,E", string.Join(",", card.ExtendModules.Select(m => m.CardVersion)));

            Assert.Equal("D", card.RemoveExtendModule(2).CardVersion);
            Assert.Equal("C,A,B,E", string.Join(",", card.ExtendModules.Select(m => m.CardVersion)));
            Assert.Throws<ArgumentOutOfRangeException>(() => card.RemoveExtendModule(4));
            Assert.Throws<ArgumentOutOfRangeException>(() => card.GetExtendModule(-1));
            Assert.Throws<ArgumentOutOfRangeException>(() => card.InsertIoModule("F", 0, false, 0, false));
            Assert.Throws<ArgumentNullException>(() => card.InsertIoModule("None", 1, false, 1, false));
            Assert.Throws<ArgumentNullException>(() => card.InsertIoModule("", 1, false, 1, false));
        }

        [Fact]
        public void CardCloneCopiesModules()
        {
            var card = TwoModuleCard();
            card.LoopReadInterval = 30;
            var clone = (IoCardProfile)card.Clone();
            Assert.Equal("io(20x12)", clone.ToString());
            Assert.Equal(30, clone.LoopReadInterval);
            Assert.NotSame(card.ExtendModules[1], clone.ExtendModules[1]);
            Assert.NotSame(card.GetIoProperty(17, true), clone.GetIoProperty(17, true));
            Assert.True(clone.GetIoProperty(17, true).LowValid);
        }

        [Fact]
        public void MotionCardFindsAxisInMotionModules()
        {
            var card = new MotionCardProfile("mc");
            card.InsertIoModule("IO", 8, false, 8, false);
            var motion = new ExtendMotionModuleProfile("M", 4, false, 4, false);
            motion.Axes.Add(new MotorAxisProfile { Axis = 0, Remark = "X" });
            motion.Axes.Add(new MotorAxisProfile { Axis = 1, Remark = "Y" });
            card.ExtendModules.Add(motion);

            Assert.Equal("Y", card.GetAxisProfile(1).Remark);
            Assert.Null(card.GetAxisProfile(2));
            Assert.Equal(12, card.InputPortCount);

            var clone = (MotionCardProfile)card.Clone();
            Assert.Equal("X", clone.GetAxisProfile(0).Remark);
            Assert.NotSame(card.GetAxisProfile(0), clone.GetAxisProfile(0));
        }

        [Fact]
        public void AxisIoDefinesAreSetReadAndRemoved()
        {
            var axis = new MotorAxisProfile { Axis = 2 };
            Assert.True(axis.SetIoDefile(EnumFunctionCode.Home, 3, true));
            Assert.False(axis.SetIoDefile(EnumFunctionCode.Home, 3, true));
            Assert.Equal("R(03)", axis.GetIoDefineRemark(EnumFunctionCode.Home));
            Assert.True(axis.SetIoDefile(EnumFunctionCode.Home, 12, false));
            Assert.Equal("12", axis.GetIoDefineRemark(EnumFunctionCode.Home));
            Assert.Equal(12, axis.GetIoIndex(EnumFunctionCode.Home));
            Assert.False(axis.SetIoDefile(EnumFunctionCode.None, 1, false));
            Assert.True(axis.SetIoDefile(EnumFunctionCode.Home, -1, false));
            Assert.Equal("None", axis.GetIoDefineRemark(EnumFunctionCode.Home));
            Assert.Equal(-1, axis.GetIoIndex(EnumFunctionCode.Home));
            Assert.False(axis.SetIoDefile(EnumFunctionCode.Alarm, -1, false));

            axis.AddIoDefile(5, EnumFunctionCode.PositiveLimit, false);
            axis.AddIoDefile(5, EnumFunctionCode.NegativeLimit, true);
            Assert.Single(axis.IoDefile);
            Assert.Equal(5, axis.GetIoIndex(EnumFunctionCode.NegativeLimit));
            Assert.Null(axis.GetIoDefine(EnumFunctionCode.PositiveLimit));

            var clone = axis.Clone();
            Assert.NotSame(axis.IoDefile[0], clone.IoDefile[0]);
            Assert.Equal("R(05)", clone.GetIoDefineRemark(EnumFunctionCode.NegativeLimit));

            Assert.Equal(EnumFunctionCode.NegativeLimit, axis.RemoveIoDefine(5).FunCode);
            Assert.Null(axis.RemoveIoDefine(5));
            Assert.Empty(axis.IoDefile);
        }

        [Fact]
        public void AxisMotorPropertiesAreFlags()
        {
            var axis = new MotorAxisProfile();
            axis.AddMotorProperty(EnumMotorProperty.ServoMotor, EnumMotorProperty.AbsoluteEncoder);
            Assert.Equal((EnumMotorProperty)5, axis.Properties);
            Assert.True(axis.IsSupportMotorProperty(EnumMotorProperty.ServoMotor | EnumMotorProperty.AbsoluteEncoder));
            Assert.False(axis.IsSupportMotorProperty(EnumMotorProperty.ServoMotor | EnumMotorProperty.StepperMotor));
            Assert.True(axis.IsSupportAnyMotorProperty(EnumMotorProperty.StepperMotor, EnumMotorProperty.ServoMotor));

            axis.RemoveMotorProperty(EnumMotorProperty.ServoMotor);
            Assert.Equal(EnumMotorProperty.AbsoluteEncoder, axis.Properties);
            Assert.False(axis.IsSupportAnyMotorProperty(EnumMotorProperty.StepperMotor, EnumMotorProperty.ServoMotor));
        }
    }
}
