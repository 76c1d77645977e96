/*
 * Turns the Ulitka3D shape, held as twelve 3D points, in quarter steps and projects it to 2D, and
 * handles 2D axonometric line pieces. Ulitka3D resets its points with InitPoints and rotates them
 * through ZenneFen.Rotate. It rebuilds its AxonoUlitka after every change, and RotationCounter
 * supplies the quarter-turn counts. AxonoVector keeps a piece from an in point to an out point,
 * with intersection points between them: IsIntersects finds a crossing, AddIntersectPoint and
 * RemoveIntersectPoint edit the list, and Draw and OutDXFElementAx0 render the piece with gaps
 * around each interior point. Pens picks a GDI+ pen from a condition's flags.
 */
using System;
using System.Drawing;
using ZenneFen = ZENNEFEN.SVent;

namespace ZENNEFEN{
	/// <summary>
	/// Holds the twelve 3D points, the in and out directions, and a 2D projection that is rebuilt
	/// whenever the points change.
	/// </summary>
	[Serializable]
	public class Ulitka3D{
		public AxonoUlitka _axonoUlitka;
		public AxonoUlitka axonoUlitka{get{return _axonoUlitka;}set{_axonoUlitka=value;}}

		public Dir3D dir3DIn, dir3DOut;
		/// <summary>
		/// Point 11 is the out end and point 0 is the in end, so the array must keep at least
		/// twelve entries.
		/// </summary>
		public PointF3D outPointF3D {get{return ulitkaPoints[11];}}
		public PointF3D inPointF3D {get{return ulitkaPoints[0];}}
		public PointF3D[] ulitkaPoints;
		/// <summary>
		/// Shifts every point in place by the same delta, replacing each entry with a new PointF3D.
		/// </summary>
		static void Move3D(ref PointF3D[] ulitkaPoints, float deltaX, float deltaY, float deltaZ) {
			for (int j=0;j<ulitkaPoints.Length;j++) {
				ulitkaPoints[j]=new PointF3D(ulitkaPoints[j].x+deltaX, ulitkaPoints[j].y+deltaY, ulitkaPoints[j].z+deltaZ);
			}
		}
		/// <summary>
		/// Rewrites entries 0 to 11 with the base shape, which discards any earlier rotation. With
		/// movePoints false, point 0 sits at the origin. With true, the set is shifted so point 11
		/// is at the origin instead; for example, point 0 then ends at (-3.06, 0, -2.57).
		/// </summary>
		public static void InitPoints(ref PointF3D[] pointsF3D, bool movePoints) {
			pointsF3D[0] = new PointF3D(0f, 0f, 0f);
			pointsF3D[1] = new PointF3D(2.53f, 0f, 0.98f);
			pointsF3D[2] = new PointF3D(1.77f, 0f, -2f);
			pointsF3D[3] = new PointF3D(0f, 0f, -3.06f);
			pointsF3D[4] = new PointF3D(-2.73f, 0f, -2.21f);
			pointsF3D[5] = new PointF3D(-3.66f, 0f, 0f);
			pointsF3D[6] = new PointF3D(-2.93f, 0f, 2.48f);
			pointsF3D[7] = new PointF3D(0f, 0f, 4.14f);
			pointsF3D[8] = new PointF3D(3.06f, 0f, 4.09f);
			pointsF3D[9] = new PointF3D(3.06f, 0f, 1f);
			pointsF3D[10] = new PointF3D(2.56f, 0f, 0.96f);
			pointsF3D[11]=new PointF3D(3.06f, 0f, 2.57f);
			if (movePoints) {
				// The three deltas are read before Move3D runs, so the shift stays fixed even
				// though point 11 itself is replaced during the loop.
				Move3D(ref pointsF3D,-pointsF3D[11].x,-pointsF3D[11].y,-pointsF3D[11].z);
			}
		}
		/// <summary>
		/// Counts, per axis, the quarter turns made through Rotate.
		/// </summary>
		RotationCounter rotationCounter=new RotationCounter();

		/// <summary>
		/// For the inflate system type the out end is placed at the origin; otherwise the in end
		/// is. The in direction starts as pY and the out direction as pX, and the caller's cozhuh
		/// is overwritten with RightCozhuh.
		/// </summary>
		public Ulitka3D(ref Cozhuh cozhuh,SystemType selectedSystemType){
			ulitkaPoints = new PointF3D[12];
			InitPoints(ref ulitkaPoints, selectedSystemType==SystemType.InflateSystem);
			Dir3D.GetDir3D(PoluOs.pY,out dir3DIn);
			Dir3D.GetDir3D(PoluOs.pX, out dir3DOut);
			cozhuh=Cozhuh.RightCozhuh;
			_axonoUlitka=new AxonoUlitka(ulitkaPoints);
		}
		/// <summary>
		/// Turns the current points a further quarter turn about the given half-axis and records
		/// the turn. It then replaces axonoUlitka so the projection matches.
		/// </summary>
		public void Rotate(PoluOs poluOs){
			rotationCounter.Account(poluOs);
			ZenneFen.Rotate(poluOs, (float)(Math.PI/2), ref ulitkaPoints);
			axonoUlitka=new AxonoUlitka(ulitkaPoints);
		}
		/// <summary>
		/// Starts again from the base shape and turns it to face poluOs. For the inflate system the
		/// out direction is set to poluOs, otherwise the in direction. GetPath adds its counts to
		/// the starting Z count; the points then turn about Z and afterwards about Y, each count
		/// being quarter turns.
		/// </summary>
		public void RotateTo(PoluOs poluOs){
			InitPoints(ref ulitkaPoints,ZenneFen.selectedSystemType==SystemType.InflateSystem);

			int RotateCountX, RotateCountY, RotateCountZ;
			if(ZenneFen.selectedSystemType==SystemType.InflateSystem){
				RotateCountZ=0;
				Dir3D.GetDir3D(poluOs,out dir3DOut);
			}
			else{
				// The non-inflate case starts one quarter turn back about Z. For example, target
				// nX gives -1 + 2 = 1 quarter turn, and pX gives -1.
				RotateCountZ=-1;
				Dir3D.GetDir3D(poluOs,out dir3DIn);
			}
			RotateCountX=0;RotateCountY=0;
			RotationCounter.GetPath(poluOs, ref RotateCountX, ref RotateCountY, ref RotateCountZ);
			// Order matters here: rotations about different axes do not commute, so swapping these
			// two lines would give a different pose.
			ZenneFen.Rotate(PoluOs.pZ, (float)(RotateCountZ*Math.PI/2),ref ulitkaPoints);
			ZenneFen.Rotate(PoluOs.pY, (float)(RotateCountY*Math.PI/2), ref ulitkaPoints);
			axonoUlitka=new AxonoUlitka(ulitkaPoints);
		}
	}

	/// <summary>
	/// A 2D line piece in the projection. points[0] and the last entry are the fixed ends, and
	/// entries between them are intersection points. axonoDir is taken once, from the two ends.
	/// </summary>
	[Serializable]
	public class AxonoVector{
		#region Fields
		AxonoDir axonoDir;
		PointF[] points;
		#endregion
		#region Properties
		/// <summary>
		/// Bounding box built only from the two end points, starting at inPoint and widened to take
		/// in outPoint.
		/// </summary>
		public ExtenceF extenceF{get{
			ExtenceF result=new ExtenceF(inPoint.X,inPoint.Y);
			if(result.lt.X>outPoint.X) result.lt.X=outPoint.X;
			if(result.lt.Y>outPoint.Y) result.lt.Y=outPoint.Y;
			if(result.rb.X<outPoint.X) result.rb.X=outPoint.X;
			if(result.rb.Y<outPoint.Y) result.rb.Y=outPoint.Y;
			return result;
		}}
		#endregion
		#region Static Methods
		/// <summary>
		/// Passes the six axis and axono directions through unchanged. For any other direction it
		/// checks the ends: it reports pY when they share X, or pX when they share Y, so
		/// IsIntersects can use its simpler vertical and horizontal cases.
		/// </summary>
		static PoluOs LineDir(AxonoVector vector){
			PoluOs poluOs=vector.axonoDir.poluOs;
			switch(poluOs){
				case PoluOs.pY:
				case PoluOs.nY:
				case PoluOs.pX:
				case PoluOs.nX:
				case PoluOs.pAxono:
				case PoluOs.nAxono:
					return poluOs;
				default:
					if(CommonUse.FSingle.F1EqualF2(vector.outPoint.X,vector.inPoint.X)){
						return PoluOs.pY;
					}
					else if(CommonUse.FSingle.F1EqualF2(vector.outPoint.Y,vector.inPoint.Y)){
						return PoluOs.pX;
					}
					return poluOs;
			}
		}
		/// <summary>
		/// Describes each piece as x = const, y = const or y = kx + b, solves for the crossing, and
		/// accepts it only if it lies on both pieces. intersectPoint stays (0,0) unless a crossing
		/// or the overlap check sets it.
		/// </summary>
		public static bool IsIntersects(AxonoVector oneVector,AxonoVector anotherVector,out PointF intersectPoint){
			intersectPoint =new PointF(0,0);
			float k2 = 0, b2 = 0;
			float value;
			object xObject=null,yObject=null,k1Object=null,b1Object=null;
			float X0, Y0;
			switch(LineDir(oneVector)){
				case PoluOs.pY:
				case PoluOs.nY:
					xObject=oneVector.outPoint.X;
					break;
				case PoluOs.pX:
				case PoluOs.nX:
					yObject=oneVector.outPoint.Y;
					break;
				case PoluOs.pAxono:
				case PoluOs.nAxono:
					k1Object=oneVector.axonoDir.k;
					// Intercept taken from the out point: b = y - kx.
					b1Object=oneVector.outPoint.Y-(float)k1Object*oneVector.outPoint.X;
					break;
				default:
					// Intercept of the line through both ends, b = (y1·x2 - y2·x1)/(x2 - x1). For
					// (0,1) to (2,5) this gives (2 - 0)/2 = 1. The slope comes from axonoDir, not
					// from the ends.
					b1Object=(oneVector.inPoint.Y*oneVector.outPoint.X-oneVector.outPoint.Y*oneVector.inPoint.X)/(oneVector.outPoint.X-oneVector.inPoint.X);
					k1Object=oneVector.axonoDir.k;
					break;
			}
			switch(LineDir(anotherVector)){
				case PoluOs.pY:
				case PoluOs.nY:
					value=anotherVector.outPoint.X;
					// Both pieces are vertical. A different X means they are parallel with no
					// crossing; an equal X puts them on one line, and IsPointFBelongToVectors
					// decides the result.
					if(xObject!=null){
						if(CommonUse.FSingle.F1EqualF2((float)xObject,value)){
							if(ZenneFen.IsPointFBelongToVectors(ref intersectPoint,oneVector,anotherVector)){
								return true;
							}
							else{
								return false;
							}
						}
						else{
							return false;
						}
					}
					xObject=value;
					break;
				case PoluOs.pX:
				case PoluOs.nX:
					value=anotherVector.outPoint.Y;
					if(yObject!=null){
						if(CommonUse.FSingle.F1EqualF2((float)yObject,value)){
							if(ZenneFen.IsPointFBelongToVectors(ref intersectPoint,oneVector,anotherVector)){
								return true;
							}
							else{
								return false;
							}
						}
						else{
							return false;
						}
					}
					yObject=value;
					break;
				case PoluOs.pAxono:
				case PoluOs.nAxono:
					k2=anotherVector.axonoDir.k;
					b2=anotherVector.outPoint.Y-k2*anotherVector.outPoint.X;
					// A vertical or horizontal first piece leaves no line equation, so the second
					// piece's k and b are used in the solve below.
					if(b1Object==null){
						b1Object=b2;
						k1Object=k2;
					}
					break;
				default:
					b2=(anotherVector.inPoint.Y*anotherVector.outPoint.X-anotherVector.outPoint.Y*anotherVector.inPoint.X)/(anotherVector.outPoint.X-anotherVector.inPoint.X);
					k2=anotherVector.axonoDir.k;
					if(b1Object==null){
						b1Object=b2;
						k1Object=k2;
					}
					break;
			}
			// One piece is horizontal and the other sloped: x = (y - b)/k. When one piece is
			// vertical and the other horizontal, both values are already set and no solve is
			// needed.
			if(xObject==null && yObject!=null) {
				value=((float)yObject-(float)b1Object)/(float)k1Object;
				xObject=value;
			}
			else if(xObject!=null && yObject==null){
				value=(float)k1Object*(float)xObject+(float)b1Object;
				yObject=value;
			}
			else if(xObject==null && yObject==null){
				// Two sloped pieces with equal slopes are either parallel (different b) or on one
				// line (same b); the second case is handed to IsPointFBelongToVectors.
				if(CommonUse.FSingle.F1EqualF2(k2,(float)k1Object)){
					if(!CommonUse.FSingle.F1EqualF2((float)b1Object,b2)){
						return false;
					}
					else if(ZenneFen.IsPointFBelongToVectors(ref intersectPoint,oneVector,anotherVector)){
						return true;
					}
					else{
						return false;
					}
				}
				else{
					// Crossing of y = k1x + b1 and y = k2x + b2. With k1 = 1, b1 = 0, k2 = -1 and
					// b2 = 2: x = (0 - 2)/(-2) = 1 and y = (0 - 2)/(-2) = 1.
					value=((float)b1Object-b2)/(k2-(float)k1Object);
					xObject=value;
					value=(k2*(float)b1Object-(float)k1Object*b2)/(k2-(float)k1Object);
					yObject=value;
				}
			}
			X0=(float)xObject;
			Y0=(float)yObject;
			// The point solves both infinite lines, and it is kept only if it falls within both
			// pieces.
			if(
				ZenneFen.IsPointFBelongToVector(new PointF(X0,Y0),oneVector.inPoint,oneVector.outPoint) &&
				ZenneFen.IsPointFBelongToVector(new PointF(X0,Y0),anotherVector.inPoint,anotherVector.outPoint)
			){
				intersectPoint=new PointF(X0,Y0);
				return true;
			}
			else{
				return false;
			}
		}
		#endregion
		#region Methods
		public PointF inPoint { get { return points[0];} }
		public PointF outPoint {get {return points[points.Length-1];}}
		/// <summary>
		/// Finds the first piece whose start is nearer the new point than the piece's own end,
		/// measured as |dx| + |dy|, and inserts the point there, shifting later points right. For
		/// ends (0,0) and (10,0) with point (4,0), 4 &lt; 10, giving (0,0), (4,0), (10,0). If the
		/// point equals an existing entry after the slot, the method returns and points stay
		/// unchanged.
		/// </summary>
		public void AddIntersectPoint(PointF intersectPoint){//Добавляет точку пересечения между существующими точками
			int j;
			int p = points.Length;
			PointF[] tmpPoints=new PointF[p+1];
			tmpPoints[0]=points[0]; tmpPoints[p]=points[p-1];
			j = 0;
			while((j=j+1)<p){
				if(Math.Abs(intersectPoint.X-points[j-1].X)+Math.Abs(intersectPoint.Y-points[j-1].Y)
					<Math.Abs(points[j].X-points[j-1].X)+Math.Abs(points[j].Y-points[j-1].Y)
				){
					tmpPoints[j]=intersectPoint;
					while((j=j+1)<p){
						if(CommonUse.FSingle.F1EqualF2(intersectPoint.X,points[j-1].X) && CommonUse.FSingle.F1EqualF2(intersectPoint.Y,points[j-1].Y)){
							return;
						}
						tmpPoints[j]=points[j-1];
					}
					break;
				}
				else{
					tmpPoints[j]=points[j];
				}
			}
			points = tmpPoints;
		}
		/// <summary>
		/// Keeps only the two ends; an array that already has two entries is left as it is.
		/// </summary>
		public void RemoveAllIntersectPoints(){
			int p = points.Length;
			if(p==2){
				return;
			}
			PointF[] tmpPoints;
			tmpPoints=new PointF[2];
			tmpPoints[0]=points[0];
			tmpPoints[1]=points[p-1];
			points=tmpPoints;
		}
		/// <summary>
		/// Copies all interior entries except the first one equal to intersectPoint. The new array
		/// is exactly one shorter, so the method is written for a point that is among the interior
		/// entries.
		/// </summary>
		public void RemoveIntersectPoint(PointF intersectPoint){
			int j;
			int p = points.Length-1,k;
			PointF[] tmpPoints;
			tmpPoints=new PointF[p];
			tmpPoints[0]=points[0];tmpPoints[p-1]=points[p];
			j = 0; k = 0;
			while((j=j+1)<p){
				if(CommonUse.FSingle.F1EqualF2(intersectPoint.X,points[j].X) && CommonUse.FSingle.F1EqualF2(intersectPoint.Y,points[j].Y)){
					while((j=j+1)<p){
						tmpPoints[++k]=points[j];
					}
					break;
				}
				else{
					tmpPoints[++k]=points[j];
				}
			}
			points = tmpPoints;
		}
		/// <summary>
		/// Both ends are projected to 2D before the direction is taken, so axonoDir describes the
		/// projected piece.
		/// </summary>
		public AxonoVector(PointF3D inPointF3D,PointF3D outPointF3D){
			Func<PointF3D,PointF> convert=delegate(PointF3D pp){return ZenneFen.ConvertPointF3DTo2D(pp);};
			points=new PointF[]{convert(inPointF3D),convert(outPointF3D)};
			ZenneFen.direction.GetAxonoDir(points[0],points[1],out axonoDir);
		}
		public AxonoVector(PointF inPointF,PointF outPointF){
			points=new PointF[]{inPointF,outPointF};
			ZenneFen.direction.GetAxonoDir(points[0],points[1],out axonoDir);
		}
		/// <summary>
		/// A vector at least twice conventionBreak long is drawn piece by piece. Each piece is
		/// pulled back by conventionBreak along axonoDir on any side that meets an interior point,
		/// leaving gaps, while the outer ends stay put. Pieces shorter than twice conventionBreak
		/// are not drawn. A shorter whole vector is drawn as one line between its ends.
		/// </summary>
		public void Draw(Graphics graphics, Pen pen){
			int n = points.GetUpperBound(0);
			int j = 1;
			if(Math.Sqrt(Math.Pow(points[n].X - points[0].X,2)+Math.Pow(points[n].Y - points[0].Y,2))>=ZenneFen.conventionBreak*2){
				while(j<=n){
					if(Math.Sqrt(Math.Pow(points[j].X - points[j-1].X,2)+Math.Pow(points[j].Y - points[j-1].Y,2))>=ZenneFen.conventionBreak*2){
						PointF inPoint=j-1==0?points[j-1]:new PointF(points[j-1].X+ZenneFen.conventionBreak*axonoDir.x,points[j-1].Y+ZenneFen.conventionBreak*axonoDir.y);
						PointF outPoint=j==n?points[j]:new PointF(points[j].X-ZenneFen.conventionBreak*axonoDir.x,points[j].Y-ZenneFen.conventionBreak*axonoDir.y);
						graphics.DrawLine(pen,inPoint,outPoint);
					}
					j++;
				}
			}
			else{
				graphics.DrawLine(pen,points[0],points[n]);
			}
 		}
		/// <summary>
		/// Writes a DXF POLYLINE header as code/value lines: layer 0 (code 8), colour code 62, the
		/// vertices-follow flag 66 set to 1, a zero base point (10, 20, 30), and zero start and end
		/// widths (40, 41). Vertex entries and then endPLine must follow.
		/// </summary>
		private void startPLine(System.IO.StreamWriter sr){
			// An explicit dot separator keeps decimal output independent of the current culture.
			System.Globalization.NumberFormatInfo infoN=new System.Globalization.NumberFormatInfo();
			infoN.NumberDecimalSeparator=".";
			sr.Write(0.ToString()+"\n");
			sr.Write("POLYLINE\n");
			sr.Write(8.ToString()+"\n");
			sr.Write(0.ToString()+"\n");
			sr.Write(62.ToString()+"\n");
			sr.Write(0.ToString()+"\n");
			sr.Write(66.ToString()+"\n");
			sr.Write(1.ToString()+"\n");
			sr.Write(10.ToString()+"\n");
			sr.Write(0.0.ToString("0.0",infoN)+"\n");
			sr.Write(20.ToString()+"\n");
			sr.Write(0.0.ToString("0.0",infoN)+"\n");
			sr.Write(30.ToString()+"\n");
			sr.Write(0.0.ToString("0.0",infoN)+"\n");
			sr.Write(40.ToString()+"\n");
			sr.Write(0.0.ToString("0.0",infoN)+"\n");
			sr.Write(41.ToString()+"\n");
			sr.Write(0.0.ToString("0.0",infoN)+"\n");
		}//startPLine
		/// <summary>
		/// Closes the polyline opened by startPLine with SEQEND on layer 0.
		/// </summary>
		private void endPLine(System.IO.StreamWriter sr){
			System.Globalization.NumberFormatInfo infoN=new System.Globalization.NumberFormatInfo();
			infoN.NumberDecimalSeparator=".";
			sr.Write(0.ToString()+"\n");
			sr.Write("SEQEND\n");
			sr.Write(8.ToString()+"\n");
			sr.Write(0.ToString()+"\n");
		}//endPLine
		/// <summary>
		/// Writes one VERTEX with X and Y scaled by MultiplyUnits, Y negated, Z zero, and six
		/// decimals.
		/// </summary>
		private void Vertex(System.IO.StreamWriter sr,PointF pointF){
			System.Globalization.NumberFormatInfo infoN=new System.Globalization.NumberFormatInfo();
			infoN.NumberDecimalSeparator=".";
			sr.Write(0.ToString()+"\n");
			sr.Write("VERTEX\n");
			sr.Write(8.ToString()+"\n");
			sr.Write(0.ToString()+"\n");
			sr.Write(10.ToString()+"\n");
			sr.Write((ZenneFen.MultiplyUnits*pointF.X).ToString("0.000000",infoN)+"\n");
			sr.Write(20.ToString()+"\n");
			sr.Write((ZenneFen.MultiplyUnits*(-pointF.Y)).ToString("0.000000",infoN)+"\n");
			sr.Write(30.ToString()+"\n");
			sr.Write(0.0.ToString("0.0",infoN)+"\n");
		}
		/// <summary>
		/// Uses the same scaling as Vertex; scaledY applies the same Y negation. Both are used for
		/// the AutoLISP output.
		/// </summary>
		private string scaledX(PointF pointF){
			System.Globalization.NumberFormatInfo infoN=new System.Globalization.NumberFormatInfo();
			infoN.NumberDecimalSeparator=".";
			return (ZenneFen.MultiplyUnits*pointF.X).ToString("0.000000",infoN);
		}
		private string scaledY(PointF pointF){
			System.Globalization.NumberFormatInfo infoN=new System.Globalization.NumberFormatInfo();
			infoN.NumberDecimalSeparator=".";
			return (-ZenneFen.MultiplyUnits*pointF.Y).ToString("0.000000",infoN);
		}
		/// <summary>
		/// Mirrors Draw for file output, using conventionBreakDXF. With isDXF, each long-enough
		/// piece becomes a two-vertex polyline trimmed at interior points. Otherwise it appends
		/// AutoLISP setq forms: the in end to AxStartList, the out end to AxFinList, and the start
		/// and end of each interior gap to breakStartList and breakFinList.
		/// </summary>
		public void OutDXFElementAx0(System.IO.StreamWriter sr,bool isDXF){
			System.Globalization.NumberFormatInfo infoN=new System.Globalization.NumberFormatInfo();
			infoN.NumberDecimalSeparator=".";
			int n = points.GetUpperBound(0);
			PointF inPoint,outPoint;
			string coordStr1="";
			string coordStr2="";
			int j=1;
			if(Math.Sqrt(Math.Pow(points[n].X - points[0].X,2)+Math.Pow(points[n].Y - points[0].Y,2))>=ZenneFen.conventionBreakDXF*2){
				while(j<=n){
					if(isDXF && Math.Sqrt(Math.Pow(points[j].X - points[j-1].X,2)+Math.Pow(points[j].Y - points[j-1].Y,2))>=ZenneFen.conventionBreakDXF*2){
						inPoint=j-1==0?points[j-1]:new PointF(points[j-1].X+ZenneFen.conventionBreakDXF*axonoDir.x,points[j-1].Y+ZenneFen.conventionBreakDXF*axonoDir.y);
						outPoint=j==n?points[j]:new PointF(points[j].X-ZenneFen.conventionBreakDXF*axonoDir.x,points[j].Y-ZenneFen.conventionBreakDXF*axonoDir.y);
						startPLine(sr);
						Vertex(sr,inPoint);
						Vertex(sr,outPoint);
						endPLine(sr);
					}
					else if(!isDXF){
						// In AutoLISP mode every piece comes here, whatever its length, so the
						// break pairs are written even for short pieces; in DXF a short piece is
						// skipped, as Draw skips it on screen.
						if(j-1==0){
							coordStr1="(setq AxStartList (append AxStartList (list '("+scaledX(points[j-1])+" "+scaledY(points[j-1])+"))))";
							sr.Write(coordStr1);
						}
						if(j==n){
							coordStr2="(setq AxFinList (append AxFinList (list '("+scaledX(points[j])+" "+scaledY(points[j])+"))))";
							sr.Write(coordStr2);
						}
						else{
							// The gap around an interior point runs from conventionBreakDXF before
							// it to conventionBreakDXF after it, along axonoDir.
							inPoint=new PointF(points[j].X-ZenneFen.conventionBreakDXF*axonoDir.x,points[j].Y-ZenneFen.conventionBreakDXF*axonoDir.y);
							outPoint=new PointF(points[j].X+ZenneFen.conventionBreakDXF*axonoDir.x,points[j].Y+ZenneFen.conventionBreakDXF*axonoDir.y);
							coordStr1="(setq breakStartList (append breakStartList (list '("+scaledX(inPoint)+" "+scaledY(inPoint)+"))))";
							coordStr2="(setq breakFinList (append breakFinList (list '("+scaledX(outPoint)+" "+scaledY(outPoint)+"))))";
							sr.Write(coordStr1+coordStr2);
						}
					}
					j++;
				}
			}
			else{
				// The vector is too short for gaps, so it is written as its two ends only.
				if(isDXF){
					startPLine(sr);
					Vertex(sr,points[0]);
					Vertex(sr,points[n]);
					endPLine(sr);
				}
				else{
					coordStr1="(setq AxStartList (append AxStartList (list '("+scaledX(points[0])+" "+scaledY(points[0])+"))))";
					coordStr2="(setq AxFinList (append AxFinList (list '("+scaledX(points[n])+" "+scaledY(points[n])+"))))";
					sr.Write(coordStr1+coordStr2);
				}
			}
		}

		#endregion
	}//end axonoVector
	/// <summary>
	/// Maps a TwoBindPointElement's condition flags to a Pen. Each access creates a new Pen,
	/// leaving the caller to dispose it.
	/// </summary>
	public class Pens{
		public Pen this[TwoBindPointElement twoBindPointElement]{get{
			Pen result;
			Color penColor=Color.Blue;
			float penSize=0;
			System.Drawing.Drawing2D.LineCap penStartCap=System.Drawing.Drawing2D.LineCap.Flat;
			{
				float[] dashPattern = null;
				// Checks run in order and later colours win: Current gives green, then Closeness3D
				// purple, Intersected3D red, and Invisible the control background colour. Only
				// Current changes the width and start cap.
				if((twoBindPointElement.conditionType & ConditionType.Current)==ConditionType.Current){
					penColor=Color.Green;
					penSize=ZenneFen.reverseScale*2f;
					penStartCap=System.Drawing.Drawing2D.LineCap.RoundAnchor;
				}
				if((twoBindPointElement.conditionType & ConditionType.Closeness3D)==ConditionType.Closeness3D){
					penColor=Color.Purple;
				}
				if((twoBindPointElement.conditionType & ConditionType.Intersected3D)==ConditionType.Intersected3D){
					penColor=Color.Red;
				}
				// GDI+ scales dash lengths by pen width, so a widened pen uses 3 and 3. Otherwise
				// conventionBreak is used for each dash and gap.
				if((twoBindPointElement.conditionType & ConditionType.Selected)==ConditionType.Selected){
					if(penSize !=0) {
						dashPattern = new float[] { 3, 3 };
					}
					else{
						dashPattern = new float[]{ZenneFen.conventionBreak,ZenneFen.conventionBreak};
					}
				}
				if((twoBindPointElement.conditionType & ConditionType.Invisible)==ConditionType.Invisible){
					penColor=SystemColors.Control;
				}
				result=new Pen(penColor,penSize);
				result.StartCap=penStartCap;
				if(dashPattern != null) {
					result.DashStyle=System.Drawing.Drawing2D.DashStyle.Custom;
					result.DashPattern = dashPattern;
				}
			}
			return result;
		}}
	}//end class Pens
	/// <summary>
	/// Per-axis quarter-turn counts, kept between -3 and 3. Because this is a struct, copying it
	/// copies the counts.
	/// </summary>
	[Serializable]
	public struct RotationCounter{
		int _rotateCountX;
		int _rotateCountY;
		int _rotateCountZ;
		/// <summary>
		/// Adds the quarter turns that take the base direction pX to poluOs: nY adds 1, nX 2 and pY
		/// 3 about Z, while pZ adds 1 and nZ 3 about Y. pX adds nothing, and any other value
		/// throws.
		/// </summary>
		public static void GetPath(PoluOs poluOs, ref int rotateCountX ,ref int rotateCountY ,ref int rotateCountZ ){
			if(poluOs==PoluOs.pX){
				
			}
			else if(poluOs==PoluOs.nY){
				rotateCountZ+=1;
			}
			else if(poluOs==PoluOs.nX){
				rotateCountZ+=2;
			}
			else if(poluOs==PoluOs.pY){
				rotateCountZ+=3;
			}
			else if(poluOs==PoluOs.pZ){
				rotateCountY+=1;
			}
			else if(poluOs==PoluOs.nZ){
				rotateCountY += 3;
			}
			else throw new ExProgrammer("Не найдено направление.");
		}
		/// <summary>
		/// The positive and negative half-axes share one counter.
		/// </summary>
		public int Count(PoluOs poluOs){
			switch (poluOs){
				case PoluOs.pX:
				case PoluOs.nX:
					return _rotateCountX;
				case PoluOs.pY:
				case PoluOs.nY:
					return _rotateCountY;
				case PoluOs.pZ:
				case PoluOs.nZ:
					return _rotateCountZ;
				default:
					throw ZenneFen.NewExConstruction("WrongDir" ,poluOs);
			}
		}
		/// <summary>
		/// Increments and wraps, so 3 becomes 4 and then 0. Together with MinusRotation this keeps
		/// the count within -3..3.
		/// </summary>
		int PlusRotation(ref int Count){
			Count++;
			if (Count==4|Count==-4){
				Count=0;
			}
			return Count;
		}
		int MinusRotation(ref int Count){
			Count--;
			if (Count==4|Count==-4){
				Count=0;
			}
			return Count;
		}
		/// <summary>
		/// Records one quarter turn, counting up for positive half-axes and down for negative ones,
		/// and returns the new count.
		/// </summary>
		public int Account(PoluOs poluOs){
			switch (poluOs){
				case PoluOs.pX:
					return PlusRotation(ref _rotateCountX);
				case PoluOs.nX:
					return MinusRotation(ref _rotateCountX);
				case PoluOs.pY:
					return PlusRotation(ref _rotateCountY);
				case PoluOs.nY:
					return MinusRotation(ref _rotateCountY);
				case PoluOs.pZ:
					return PlusRotation(ref _rotateCountZ);
				case PoluOs.nZ:
					return MinusRotation(ref _rotateCountZ);
				default: throw ZenneFen.NewExConstruction("WrongDir",poluOs);
			}
		}
	}
}
