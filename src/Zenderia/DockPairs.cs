/*
 * Describes a connection between a dock on a parent component and a dock on a child, either at a
 * single point or along a line with extra endpoints. ConvertToViewSpace turns incoming values into
 * view conventions, and ApplyMatrix then moves them into world space. ApplyMatrix feeds rotation
 * to Quaternion.Euler, so it expects the degrees that ConvertToViewSpace produces.
 */
using UnityEngine;

namespace Zenderia
{
    namespace Configurator
    {
        public struct DockPairToLine
        {
            public int parentId;
            public int parentDockId;
            public int childId;
            public int childDockId;
            public Vector3 position;
            public Vector3 rotation;

            public Vector3 positionFrom;
            public Vector3 positionTo;
            public Vector3 lineFrom;
            public Vector3 lineTo;

            public void ConvertToViewSpace()
            {
                VectorExtension.PositionModelToView(ref position);
                VectorExtension.PositionModelToView(ref positionFrom);
                VectorExtension.PositionModelToView(ref positionTo);
                VectorExtension.PositionModelToView(ref lineFrom);
                VectorExtension.PositionModelToView(ref lineTo);
                // Converts radians to degrees, then negates and swaps y and z: (0, π/2, 0) becomes
                // (0, 90, 0) and then (0, 0, -90). Each call scales again, so it must run only
                // once per value.
                rotation *= Mathf.Rad2Deg;
                rotation = new Vector3(-rotation.x, -rotation.z, -rotation.y);
            }

            public void ApplyMatrix(Matrix4x4 localToWorld)
            {
                // MultiplyPoint3x4 applies only the affine part of the matrix.
                position = localToWorld.MultiplyPoint3x4(position);
                positionFrom = localToWorld.MultiplyPoint3x4(positionFrom);
                positionTo = localToWorld.MultiplyPoint3x4(positionTo);
                lineFrom = localToWorld.MultiplyPoint3x4(lineFrom);
                lineTo = localToWorld.MultiplyPoint3x4(lineTo);
                Quaternion quatM = LinearAlgebraUtils.QuaternionFromMatrix(localToWorld);
                // eulerAngles returns each angle in the 0 to 360 range, whatever range came in.
                rotation = (quatM * Quaternion.Euler(rotation)).eulerAngles;
            }

            public override string ToString()
            {
                return string.Format("[DockPairToLine {0}({1})->{2}({3}) at:{4} rot:{5} pos:{6}-{7} line:pos:{8}-{9}]",
                    parentId, parentDockId, childId, childDockId, position, rotation.ToString("F"), positionFrom, positionTo,
                    lineFrom, lineTo);
            }
        }

        public struct DockPairToPoint
        {
            public int parentId;
            public int parentDockId;
            public int childId;
            public int childDockId;
            public Vector3 position;
            public Vector3 rotation;

            public void ConvertToViewSpace()
            {
                VectorExtension.PositionModelToView(ref position);
                rotation *= Mathf.Rad2Deg;

                rotation = new Vector3(-rotation.x, -rotation.z, -rotation.y);
            }

            public void ApplyMatrix(Matrix4x4 localToWorld)
            {
                position = localToWorld.MultiplyPoint3x4(position);
                Quaternion quatM = LinearAlgebraUtils.QuaternionFromMatrix(localToWorld);
                rotation = (quatM * Quaternion.Euler(rotation)).eulerAngles;
            }

            public override string ToString()
            {
                return string.Format(
                    "[DockPairToPoint {0}({1})->{2}({3}) at:{4} rot:{5}]",
                    parentId, parentDockId, childId, childDockId, position, rotation.ToString("F"));
            }
        }
    }
}
