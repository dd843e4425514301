/*
 * Builds vector shapes in a GDI+ GraphicsPath and hands them to the current NSGraphicsContext for
 * stroking, filling or clipping. The line methods draw from a tracked current point. moveToPoint
 * sets that point and starts a new figure, so a shape is built with a moveToPoint followed by line
 * calls. fill and setClip close the open figure before they use the path.
 */
using System;

using System.Drawing.Drawing2D;
using System.Drawing;
using NextStep.Definitions;

namespace NextStep
{
	//--------------------------------------------------
	// Class NSBezierPath
	//--------------------------------------------------
	public class NSBezierPath : NSObject
	{
		private static NSRect _rect;
		private NSPoint _currentPoint;
		private GraphicsPath _bezierPath;
		private float _lineWidth = 1;

		public NSBezierPath()
		{
			_bezierPath = new GraphicsPath();
		}

		public void appendBezierPathWithOvalInRect(NSRect rect)
		{
			// Adds the ellipse as a single arc that starts at -90 degrees with a full negative
			// sweep.
			_bezierPath.AddArc((RectangleF)rect, -90, -360);
		}

		public void fill()
		{
			closePath();
			NSGraphicsContext.currentContext().FillPath(_bezierPath);
		}

		public static void clipRect(NSRect rect)
		{
			NSGraphicsContext.currentContext().clipRect(rect);
		}

		public GraphicsPath winBezier
		{
			get { return _bezierPath; }
		}

		public static NSBezierPath bezierPath()
		{
			return new NSBezierPath();
		}

		public static NSBezierPath bezierPathWithRect(NSRect rect)
		{
			NSBezierPath bezier = new NSBezierPath();
			bezier.winBezier.AddRectangle((RectangleF)rect);
			return bezier;
		}

		public static NSBezierPath bezierPathWithOvalInRect(NSRect rect)
		{
			NSBezierPath bezier = new NSBezierPath();
			bezier.winBezier.AddEllipse((RectangleF)rect);
			return bezier;
		}

		public static NSBezierPath new_()
		{
			return (NSBezierPath)new NSBezierPath().init();
		}

		public void relativeLineToPoint(NSPoint point)
		{
			// The offsets are added to the current point: from (10, 5), point (3, -2) draws to
			// (13, 3), which becomes the new current point.
			NSPoint p = _currentPoint;
			point.x += p.x;
			point.y += p.y;
			_bezierPath.AddLine(p.x, p.y, point.x, point.y);
			_currentPoint = point;
		}

		public void stroke()
		{
			NSGraphicsContext.currentContext().DrawPath(_bezierPath, _lineWidth);
		}

		public void setClip()
		{
			closePath();
			NSGraphicsContext.currentContext().setClip(_bezierPath);
		}

		public void moveToPoint(NSPoint aPoint)
		{
			_currentPoint = aPoint;
			// Starting a new figure keeps the next line from being joined to the previous figure;
			// no point is added until a line is drawn.
			_bezierPath.StartFigure();
		}

		public void moveToPoint(float x, float y)
		{
			moveToPoint(new NSPoint(x, y));
		}

		public void lineToPoint(NSPoint aPoint)
		{
			_bezierPath.AddLine(_currentPoint.x, _currentPoint.y, aPoint.x, aPoint.y);
			_currentPoint = aPoint;
		}
		public void lineToPoint(float x, float y)
		{
			lineToPoint(new NSPoint(x, y));
		}

		public void closePath()
		{
			_bezierPath.CloseFigure();
		}

		public void setLineWidth(float lineWidth)
		{
			_lineWidth = lineWidth;
		}

		public bool containsPoint(NSPoint point)
		{
			PointF[] pointFArray;
			try
			{
				// Any exception while reading the points is taken to mean the path does not
				// contain the point.
				pointFArray = _bezierPath.PathPoints;
			}
			catch (System.Exception)
			{
				return false;
			}
			// A point that exactly equals a path vertex counts as contained, even where IsVisible,
			// which tests the filled interior, might say otherwise.
			foreach (PointF p in pointFArray)
				if (p.X == point.x && p.Y == point.y)
					return true;
			return _bezierPath.IsVisible(point.x, point.y);
		}

		public void appendBezierPathWithRect(NSRect rect)
		{
			_bezierPath.AddRectangle((RectangleF)rect);
		}

		public NSRect bounds()
		{
			return _bezierPath.GetBounds();
		}
	}
}
