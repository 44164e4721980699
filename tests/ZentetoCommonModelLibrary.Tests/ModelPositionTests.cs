using System.Text;
using Xunit;
using Zenteto.CommonModelLibrary.Model.Position;
using Zenteto.CommonModelLibrary.Model.Vision;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class ModelPositionTests
    {
        [Fact]
        public void PointsAddSubtractAndOffset()
        {
            Assert.Equal("11,22", (new PointXY(1, 2) + new PointXY(10, 20)).ToString());
            Assert.Equal("9,18", (new PointXY(10, 20) - new PointXY(1, 2)).ToString());

            var r = new PointXYZR(1, 2, 3, 45) + new PointXYZR(0.5, 0.5, 0.5, 15);
            Assert.Equal("1.5,2.5,3.5,60", r.ToString());
            Assert.Equal("0.5,1.5,2.5,30", (new PointXYZR(1, 2, 3, 45) - new PointXYZR(0.5, 0.5, 0.5, 15)).ToString());

            r.Offset(1, -1, 2, 0.5);
            Assert.Equal("2.5,1.5,5.5,60.5", r.ToString());
            var p = new PointXY(1, 2);
            p.Offset(3, -4);
            Assert.Equal("4,-2", p.ToString());
        }

        [Fact]
        public void SettersRaiseOneEventPerChangedCoordinate()
        {
            var p = new PointXYZABCD();
            var log = new StringBuilder();
            p.PropertyChanged += (s, e) => log.Append(e).Append(';');
            p.X = 5;
            p.X = 5;
            p.Y = -1;
            p.Z = 2;
            p.RZ = 1;
            p.D = 3;
            Assert.Equal("X, 0 -> 5;Y, 0 -> -1;Z, 0 -> 2;RZ, 0 -> 1;D, 0 -> 3;", log.ToString());

            log.Clear();
            p.Reset();
            Assert.Equal("0,0,0,0,0,0,0", p.ToString());
            Assert.Equal("X, 5 -> 0;Y, -1 -> 0;Z, 2 -> 0;RZ, 1 -> 0;D, 3 -> 0;", log.ToString());
        }

        [Fact]
        public void PointChangeIsForwardedToTheOwningProfile()
        {
            var profile = new CameraReferenceRobotPointProfile();
            profile.CheckAndInitialize(null);
            object sender = null;
            string seen = null;
            profile.PropertyChanged += (s, e) => { sender = s; seen = e.ToString(); };
            profile.RobotPoint.X = 3;
            Assert.Same(profile.RobotPoint, sender);
            Assert.Equal("X, 0 -> 3", seen);
        }

        [Fact]
        public void CloneAndCopyFromKeepTheAxesOfEachKind()
        {
            var abcd = new PointXYZABCD(1, 2, 3) { RX = 4, RY = 5, RZ = 6, D = 7 };
            var c = abcd.Clone();
            Assert.IsType<PointXYZABCD>(c);
            Assert.NotSame(abcd, c);
            Assert.Equal("1,2,3,4,5,6,7", c.ToString());
            Assert.Equal("1,2,3,4,5,6", new PointXYZABC(1, 2, 3) { RX = 4, RY = 5, RZ = 6 }.Clone().ToString());
            Assert.Equal("1,2,3,4", new PointXYZR(1, 2, 3, 4).Clone().ToString());
            Assert.Equal("1,2,3", new PointXYZ(1, 2, 3).Clone().ToString());
            Assert.Equal("1,2", new PointXY(1, 2).Clone().ToString());
            Assert.Equal(new[] { 2, 3, 4, 6, 7 }, new[] { new PointXY().AxisCount, new PointXYZ().AxisCount,
                new PointXYZR().AxisCount, new PointXYZABC().AxisCount, c.AxisCount });

            var xyz = new PointXYZ();
            xyz.CopyFrom(abcd);
            Assert.Equal("1,2,3", xyz.ToString());

            var wide = new PointXYZR(9, 9, 9, 9);
            wide.CopyFrom(new PointXY(1, 2));
            wide.CopyFrom(null);
            Assert.Equal("1,2,9,9", wide.ToString());
        }

        [Fact]
        public void RectangleContainsItsEdgesAndNothingPast()
        {
            var rect = new Rectangle { Left = 0, Top = 0, Right = 10, Bottom = 5 };
            Assert.True(rect.Contains(10, 5));
            Assert.True(rect.Contains(0, 0));
            Assert.False(rect.Contains(10.01, 5));
            Assert.False(rect.Contains(5, -0.01));

            var copy = rect.Clone();
            copy.Right = 20;
            Assert.True(copy.Contains(15, 1));
            Assert.False(rect.Contains(15, 1));

            var other = new Rectangle();
            other.CopyFrom(copy);
            Assert.True(other.Contains(20, 5));
            Assert.False(other.Contains(-1, 5));
        }
    }
}
