using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using Xunit;
using Zenteto.CommonModelLibrary.Model.Motion;
using Zenteto.CommonModelLibrary.Model.Motion.IO;
using Zenteto.CommonModelLibrary.Model.Motion.Motor;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class ModelMotionTests
    {
        [Fact]
        public void MotorProfileTypeRoundTripsThroughItsString()
        {
            var p = new MotorMovePositionProfile(3) { Position = 1000 };
            Assert.Equal("MotorMovePositionProfile, 3", p.ConvertTypeToString());

            var back = AbstractMotorMoveProfile.ConvertTypeFromString("MotorMovePositionProfile, 07");
            Assert.IsType<MotorMovePositionProfile>(back);
            Assert.Equal(7, back.Axis);

            var full = AbstractMotorMoveProfile.ConvertTypeFromString(typeof(MotorBackHomeProfile).FullName + ",2");
            Assert.IsType<MotorBackHomeProfile>(full);
            Assert.Equal(2, full.Axis);

            Assert.Equal(0, AbstractMotorMoveProfile.ConvertTypeFromString("motormovedirectionprofile").Axis);
            Assert.Null(AbstractMotorMoveProfile.ConvertTypeFromString("NoSuchProfile, 1"));
            Assert.Null(AbstractMotorMoveProfile.ConvertTypeFromString(string.Empty));
        }

        [Fact]
        public void MotorProfileConverterServesThePropertyGrid()
        {
            var p = new MotorMoveDirectionProfile(4) { Direction = EnumMotorMoveDirection.Back, RunSpeed = 50 };
            var conv = TypeDescriptor.GetConverter(p);
            Assert.IsType<MotorMoveProfileTypeConverter>(conv);
            Assert.Equal("MotorMoveDirectionProfile, 4", conv.ConvertToString(p));
            Assert.Equal(4, ((AbstractMotorMoveProfile)conv.ConvertFromString("MotorMoveDirectionProfile, 4")).Axis);

            var desc = (InstanceDescriptor)conv.ConvertTo(p, typeof(InstanceDescriptor));
            var made = Assert.IsType<MotorMoveDirectionProfile>(desc.Invoke());
            Assert.Equal(EnumMotorMoveDirection.Back, made.Direction);
            Assert.Equal(50, made.RunSpeed);

            var types = conv.GetStandardValues().Cast<System.Type>().ToList();
            Assert.Contains(typeof(MotorBackHomeWithPositionProfile), types);
            Assert.DoesNotContain(typeof(AbstractMotorMoveProfile), types);
        }

        [Fact]
        public void MotorProfilesCloneTheirOwnFields()
        {
            var move = (MotorMoveProfile)new MotorMoveProfile(1, 10, 100, 5, 200, 300).Clone();
            Assert.Equal("1,10,100,5,200,300", string.Join(",", move.Axis, move.StartSpeed, move.RunSpeed, move.StopSpeed, move.TimeAcc, move.TimeDec));

            var pos = (MotorMovePositionProfile)new MotorMovePositionProfile(2) { Position = -5, AbsolutePosi = false, RunSpeed = 8 }.Clone();
            Assert.Equal(-5, pos.Position);
            Assert.False(pos.AbsolutePosi);
            Assert.Equal(8, pos.RunSpeed);

            var line = (MotorMovePositionWithLineTwoAxisProfile)new MotorMovePositionWithLineTwoAxisProfile(1, 6) { Position = 9 }.Clone();
            Assert.Equal(6, line.SlaveAxis);
            Assert.Equal(9, line.Position);

            var dir = (MotorMoveDirectionProfile)new MotorMoveDirectionProfile(3) { Direction = EnumMotorMoveDirection.Back }.Clone();
            Assert.Equal(EnumMotorMoveDirection.Back, dir.Direction);

            var home = new MotorBackHomeProfile(2, new MotorMoveProfile(5, 1, 2, 3, 4, 6));
            var homeClone = (MotorBackHomeProfile)home.Clone();
            Assert.Equal("5,2,2,4", string.Join(",", homeClone.Axis, homeClone.BackHomeMode, homeClone.RunSpeed, homeClone.TimeAcc));

            var withPos = (MotorBackHomeWithPositionProfile)new MotorBackHomeWithPositionProfile(3, 1234) { BackHomeMode = 1 }.Clone();
            Assert.Equal("3,1234,1", string.Join(",", withPos.Axis, withPos.Position, withPos.BackHomeMode));
        }

        [Fact]
        public void MotorProfileCopiesOnlyWhatTheSourceHas()
        {
            var pos = new MotorMovePositionProfile(2) { Position = 77 };
            pos.CopyFrom(new MotorMoveProfile(9, 1, 2, 3, 4, 5));
            pos.CopyFrom(null);
            Assert.Equal(9, pos.Axis);
            Assert.Equal(2, pos.RunSpeed);
            Assert.Equal(77, pos.Position);

            var log = new List<string>();
            pos.PropertyChanged += (s, e) => log.Add(e.ToString());
            Assert.Same(pos, pos.ResetAxis(4));
            pos.Axis = 4;
            pos.Axis = 5;
            pos.Position = 77;
            Assert.Equal(new[] { "Axis, 4 -> 5" }, log);
        }

        [Fact]
        public void IoActionCopiesAndClones()
        {
            var a = new IoInputRelateOutputAction(3, 8, "lamp", true);
            var c = a.Clone();
            Assert.NotSame(a, c);
            Assert.Equal("3,8,lamp,True", string.Join(",", c.InputIoIndex, c.OutputIoIndex, c.Remark, c.Negate));

            var d = new IoInputRelateOutputAction();
            Assert.Equal(-1, d.InputIoIndex);
            d.CopyForm(a);
            Assert.Equal("3,8,lamp,True", string.Join(",", d.InputIoIndex, d.OutputIoIndex, d.Remark, d.Negate));

            var log = new List<string>();
            d.PropertyChanged += (s, e) => log.Add(e.ToString());
            d.Remark = "LAMP";
            d.OutputIoIndex = 9;
            Assert.Equal(new[] { "OutputIoIndex, 8 -> 9" }, log);
        }
    }
}
