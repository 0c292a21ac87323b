#region using
using System;
#endregion

namespace RALNOLIO.Multitouch
{
		internal class TouchUtil
		{
				#region Properties

				/// <summary>
				/// Tolerance for AreClose. Values are treated as equal when they differ by less
				/// than about 1.5e-6.
				/// </summary>
				const double Epsilon = 0.00000153;                       //Adjust this value up or down to suit
				internal const double RADIAN2DEGREEFACTOR = 180.0 / Math.PI;

				#endregion


				#region private funcs

				internal static bool AreClose (double value1, double value2)
				{
						// Exact match first, so two equal infinities count as close instead of
						// going through inf - inf = NaN.
						if (value1 == value2) {
								return true;
						}

						double eq = value1 - value2;

						return eq < Epsilon && eq > -Epsilon;
				}

				/// <summary>
				/// ratio 0 gives pt1 and ratio 1 gives pt2. For example, (0,0) and (10,20) with
				/// ratio 0.25 give (2.5,5). Ratios outside 0..1 extrapolate.
				/// </summary>
				internal static Point Interpolate (Point pt1, Point pt2, double ratio)
				{
						Point ptResult = new Point ();

						ptResult.X = pt1.X + (pt2.X - pt1.X) * ratio;
						ptResult.Y = pt1.Y + (pt2.Y - pt1.Y) * ratio;

						return ptResult;
				}

				///<summary>
				/// 兼容.net 3.0(silverlight)
				///</summary>
				private static double DotProduct (Vector v1, Vector v2)
				{
						return (v1.X * v2.X + v1.Y * v2.Y);
				}

				/// <summary>
				/// Both arguments are normalized in place, so the caller's vectors change. A zero
				/// vector throws. The result is 0..π.
				/// </summary>
				internal static double RadianBetween (Vector v1, Vector v2)
				{
						v1.Normalize ();
						v2.Normalize ();

						double a = v1.X * v2.X + v1.Y * v2.Y;

						// Rounding can push the dot product of two unit vectors just past ±1, and
						// Acos would then return NaN.
						if (a > 1.0) a = 1;//Clamp to [-1, 1] for Acos.
						else if (a < -1.0) a = -1.0;

						return Math.Acos (a); //The dot product of two unit vectors is the cosine of their angle.
				}


        #endregion

        #region For Gesture LifeTime 状态切换判断


        /// <summary>
        /// Rotates outPt about centerPt, then scales its offset per axis. For example, centre
        /// (0,0), point (1,0), rotation π/2 and scale 2 give (0,2), up to rounding.
        /// </summary>
        internal static void TransformPointAroundPoint( Point centerPt, double rotateRadian, double scaleRatioX, double scaleRatioY, ref Point outPt)
        {
            double length_rt = Point.Subtract(outPt, centerPt).Length;

            //方向向量和x轴正向的逆时针方向夹角
            double theta = Math.Atan2(outPt.Y - centerPt.Y, outPt.X - centerPt.X);

            // 新点坐标
            double ptX2 = length_rt * Math.Cos(theta + rotateRadian);
            outPt.X = centerPt.X + ptX2 * scaleRatioX;
            double ptY2 = length_rt * Math.Sin(theta + rotateRadian);
            outPt.Y = ptY2 * scaleRatioY + centerPt.Y;
        }


        #endregion

        #region SwipeGesture手势算法

        //垂直方程坐标系
        public static Direction Cal4Direction(Vector vect)
        {
            int i;

            Direction d;//left, up, right, down
            Direction[] DirectionArray = new Direction[4];

            DirectionArray[0] = Direction.UP;
            DirectionArray[1] = Direction.DOWN;
            DirectionArray[2] = Direction.LEFT;
            DirectionArray[3] = Direction.RIGHT;

            d = DirectionArray[0];

            // On a tie, |Y| == |X|, the horizontal direction wins. A zero vector gives LEFT.
            if (Math.Abs(vect.Y) > Math.Abs(vect.X))//直接计算比较正负就行
            {
                // Y grows downward, so positive Y means DOWN.
                i = vect.Y > 0 ? 1 : 0;
            }
            else
            {
                i = vect.X > 0 ? 3 : 2;
            }
            d = DirectionArray[i];

            return d;
        }

        public static Direction Cal8Direction(Vector vect)
        {
            // Angle in degrees, -180..180, with Y pointing down. For example, (1,1) gives 45,
            // which is DOWNRIGHT, and (0,-1) gives -90, which is UP.
            double angle = Math.Atan2(vect.Y, vect.X) * RADIAN2DEGREEFACTOR;

            Direction d = Direction.UP;

            if (angle > -22.5 && angle <= 22.5)
            {
                d = Direction.RIGHT;
            }
            else if (angle > 22.5 && angle <= 67.5)
            {
                d = Direction.DOWNRIGHT;
            }
            else if (angle > 67.5 && angle <= 112.5)
            {
                d = Direction.DOWN;
            }
            else if (angle > 112.5 && angle <= 157.5)
            {
                d = Direction.DOWNLEFT;
            }
            else if (angle > -67.5 && angle <= -22.5)
            {
                d = Direction.UPRIGHT;
            }
            else if (angle > -112.5 && angle <= -67.5)
            {
                d = Direction.UP;
            }
            else if (angle > -157.5 && angle <= -112.5)
            {
                d = Direction.UPLEFT;
            }
            else
            {
                // Covers the sectors above 157.5 and at or below -157.5. It also catches NaN,
                // since every comparison above fails for NaN.
                d = Direction.LEFT;
            }

            return d;
        }

        #endregion


				#region  VectorCross
				/*
				 * 
				 * 
				 * Point P1 and P2 define a single point in defining vector V1
				 * Point P3 and P4 define a single point in defining vector V2
				 *
				 *
				 * V1 = P2 - P1
				 * V2 = P4 - P3
				 *
				 * According to the parametric vector equation
				 * P2 = P1 + t1 * V1
				 * P4 = P3 + t2 * V2
				 *
				 * Find an intersection, so P2 = P4
				 *
				 * P1.X + t1 * V1.X = P3.X + t2 * V2.X
				 * P1.Y + t1 * V1.Y = P3.Y + t2 * V2.Y
				 *
				 * Swap to find t1 and t2
				 *
				 * t1 * V1.X - t2 * V2.X = P3.X - P1.X
				 * t1 * V1.Y - t2 * V2.Y = P3.Y - P1.Y
				 *
				 * Solve for t1 and t2 to find P2 = P4
				 *
				 * We need to check to see if the lines cross, otherwise we would just find the intersection of 2 infinite lines.
				 *
				 * Once we find the intersection of 2 infinite lines, we need to see if that point lies in the range of our 2 vectors
				 * We'll take the point of intersection, plug it into the parametric formula and check to see if 0 < t1 < 1 and 0 < t2 < 1
				 *
				 * http://geometryalgorithms.com/Archive/algorithm_0104/algorithm_0104B.htm
				 */

				public static Point vectorCrossing (Point startPt1, Vector v1, Point startPt2, Vector v2)
				{
						double resultX = 0.0;
						double resultY = 0.0;

						// A vertical vector (X = 0) gives an infinite slope. That case is handled
						// below and not treated as an error.
						double k1 = v1.Y / v1.X;
						double k2 = v2.Y / v2.X;

						// Equal slopes mean the lines are parallel, so there is no single
						// crossing.
						if (k1 == k2) {
								//即向量平行
								return null;
						}

						if (double.IsInfinity(k2))//液滴2,即轨迹2垂直线段
            {
								resultX = startPt2.X;
								// The crossing must also lie within the vertical segment's Y range.
								if (isInRange(resultX, startPt1.X, startPt1.X + v1.X) && isInRange(resultX, startPt2.X, startPt2.X + v2.X)) {
										resultY = startPt1.Y - k1 * (startPt1.X - resultX);

										if (isInRange(resultY, startPt2.Y, startPt2.Y + v2.Y))
												return new Point(resultX, resultY);
								}
						}
						else if (double.IsInfinity(k1))//液滴1,即轨迹1垂直线段
            {
								resultX = startPt1.X;
								if (isInRange(resultX, startPt1.X, startPt1.X + v1.X) && isInRange(resultX, startPt2.X, startPt2.X + v2.X)) {
										resultY = startPt2.Y - k2 * (startPt2.X - resultX);

										if (isInRange(resultY, startPt1.Y, startPt1.Y + v1.Y))
												return new Point(resultX, resultY);
								}
						}
						else {
								double c1 = startPt1.Y - k1 * startPt1.X;
								double c2 = startPt2.Y - k2 * startPt2.X;
								// Intersection of y = k1·x + c1 and y = k2·x + c2. For example, k1
								// = 1, c1 = 0 and k2 = -1, c2 = 2 give x = 1 and y = 1.
								resultX = (c2 - c1) / (k1 - k2);

								if (isInRange(resultX, startPt1.X, (startPt1.X + v1.X))
                    && isInRange(resultX, startPt2.X, startPt2.X + v2.X)) {
										resultY = k1 * resultX + c1;

										return new Point(resultX, resultY);
								}
						}

						return null;
				}

				/// <summary>
				/// Inclusive at both ends, and the bounds can be given in either order.
				/// </summary>
				static private bool isInRange (double v, double v1, double v2)
				{
						double minxval = Math.Min(v1, v2);
						double maxval = Math.Max(v1, v2);

						return (v >= minxval && v <= maxval);
				}

				#endregion
		}
}
