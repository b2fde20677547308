using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class MathTests
    {
        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected.ToString("F5") + " got " + actual.ToString("F5"));
        }

        [Fact]
        public void EulerRotatesZThenXThenYAndReadsBack()
        {
            Near(Vector3.right, Quaternion.Euler(0, 90, 0) * Vector3.forward);
            Near(Vector3.down, Quaternion.Euler(90, 90, 0) * Vector3.forward);
            Near(Vector3.up, Quaternion.Euler(0, 90, 90) * Vector3.right);
            Near(new Vector3(30, 60, 45), Quaternion.Euler(30, 60, 45).eulerAngles);
            Near(new Vector3(0, 180, 0), Quaternion.Euler(0, 180, 0).eulerAngles);
            Near(Vector3.forward, Quaternion.LookRotation(Vector3.right) * Vector3.left);
        }

        [Fact]
        public void TrsInverseRoundTrip()
        {
            var m = Matrix4x4.TRS(new Vector3(1, 2, 3), Quaternion.Euler(10, 20, 30), new Vector3(2, 3, 4));
            var p = new Vector3(-5, 7, 0.5f);
            Near(m.MultiplyPoint3x4(Vector3.zero), new Vector3(1, 2, 3));
            Near(p, m.inverse.MultiplyPoint(m.MultiplyPoint(p)));
            Assert.True(m * m.inverse == Matrix4x4.identity);
        }
    }
}
