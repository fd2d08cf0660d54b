using System.Drawing.Drawing2D;
using System.Drawing;

namespace Common
{
    /// <summary>
    /// 需要传入偏移量
    /// </summary>
    public class CalculateShape
    {
        /// <summary>
        /// 获取表示圆单偏移量的GraphicsPath图形
        /// </summary>
        /// <param name="offSet"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="circleWidth"></param>
        /// <param name="circleHeight"></param>
        /// <returns></returns>
        public static GraphicsPath GetCircleOffSetGraphicsPath(int offSet, int x, int y,int circleWidth, int circleHeight)
        {
            // The origin moves by offSet and the size shrinks by offSet on both sides. For x 0,
            // width 100 and offSet 2, the ellipse spans 2 to 98, concentric with the original.
            GraphicsPath offsetPath = new GraphicsPath();
            offsetPath.AddEllipse(x+offSet ,y+offSet ,circleWidth - 2 * offSet,circleHeight - 2 * offSet);
            return offsetPath;
        }

        /// <summary>
        /// 获取表示偏移量的GraphicsPath图形
        /// </summary>
        /// <param name="offSet"></param>
        /// <param name="ptArray"></param>
        /// <returns></returns>
        public static GraphicsPath GetOffSetGraphicsPath(int offSet, Point[] ptArray)
        {
            GraphicsPath offsetPath = new GraphicsPath();
            Point[] points = GetOffSetPolygonPtArray(offSet, ptArray);
            offsetPath.AddPolygon(points);
            return offsetPath;
        }

        /// <summary>
        /// 获取有偏移量的顶点数组
        /// </summary>
        /// <param name="offSet">偏移量</param>
        /// <param name="ptArray">原始顶点数组</param>
        /// <returns>增加偏移量的顶点数组</returns>
        public static Point[] GetOffSetPolygonPtArray(int offSet, Point[] ptArray)
        {
            //将Polygon的坐标逆转排列
            //因为坐标顺序对阴影的向量计算会有影响
            Point[] points_reverse = new Point[ptArray.Length];
            for (int i = 0; i < ptArray.Length; i++)
            {
                points_reverse[ptArray.Length - 1 - i] = ptArray[i];
            }

            Point[] points = new Point[ptArray.Length];
            int n = points_reverse.Length;

            PointF p1;
            PointF p2;

            //计算所有顶点的各自单位向量 a1，a2
            //       p
            //   a1 /  \ a2
            //     /    \ 
            // p1 /      \ p2
            //将a2 - a1，得到向量x轴向量v
            //取v的单位向量
            //将向量v乘以一半的偏移量即得到了各顶点的原始偏移量
            //最后计算与原始偏移量相同量的X，Y轴偏移量
            for (int i = 0; i < points_reverse.Length; i++)
            {
                // Point converts implicitly to PointF. The modulo wraps the first vertex back to
                // the last and the last vertex forward to the first.
                p1 = VectorMatch.ccpSub(points_reverse[i], points_reverse[((i - 1) + n) % n]);
                p2 = VectorMatch.ccpSub(points_reverse[(i + 1) % n], points_reverse[i]);

                p1 = VectorMatch.ccpNormalize(p1);
                p2 = VectorMatch.ccpNormalize(p2);

                PointF preSub = VectorMatch.ccpMult(VectorMatch.ccpAdd(p1, p2), 0.5f);
                PointF normal = VectorMatch.ccpSub(p2, preSub);
                normal = VectorMatch.ccpNormalize(normal);

                // The cross product sign flips the normal at vertices that turn the other way,
                // keeping the offset on one side.
                if ((p1.X * p2.Y - p1.Y * p2.X) > 0)
                    normal = VectorMatch.ccpMult(normal, -1);
                //此处是获取原始偏移量
                PointF finalOffset = VectorMatch.ccpAdd(points_reverse[i],
                    VectorMatch.ccpMult(normal, offSet / VectorMatch.ccpLength(preSub)));

                // The cast truncates toward zero, so fractional offsets round toward the origin.
                points[i] = new Point((int)finalOffset.X, (int)finalOffset.Y);
            }
            

            return points;
        }

    }
}
