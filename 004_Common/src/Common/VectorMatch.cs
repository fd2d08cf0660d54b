using System;
using System.Drawing;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// These helpers treat PointF as a 2D vector. Point arguments convert implicitly.
    /// </summary>
    public class VectorMatch
    {
        /// <summary>
        /// 加法
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static PointF ccpAdd(PointF v1, PointF v2)
        {
            return new PointF(v1.X + v2.X, v1.Y + v2.Y);
        }

        /// <summary>
        /// 减法
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static PointF ccpSub(PointF v1, PointF v2)
        {
            return new PointF(v1.X - v2.X, v1.Y - v2.Y);
        }

        /// <summary>
        /// 乘以
        /// </summary>
        /// <param name="v"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public static PointF ccpMult(PointF v, float s)
        {
            return new PointF(v.X * s, v.Y * s);
        }

        /// <summary>
        /// 点乘
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static float ccpDot(PointF v1, PointF v2)
        {
            return v1.X * v2.X + v1.Y * v2.Y;
        }

        /// <summary>
        /// 乘长
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static float ccpLengthSQ(PointF v)
        {
            // This is the squared length. For example, (3,4) gives 25.
            return ccpDot(v, v);
        }


        /// <summary>
        /// 长度
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static float ccpLength(PointF v)
        {
            // For example, (3,4) gives 5.
            return (float)Math.Sqrt(ccpLengthSQ(v));
        }

        /// <summary>
        /// 标准化，单位向量
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static PointF ccpNormalize(PointF v)
        {
            // A zero vector has length 0, so the factor is infinity and both components become
            // NaN.
            return ccpMult(v, 1f / ccpLength(v));
        }
    }
}
